/*
 * Setup stores a builder in Engine.sceneBuilder, so every load goes through Build, including loads
 * that scripts ask for later. After Build, each `field=value` override is applied to each script
 * that Build returns. Build creates the objects and wires the references a scene file would hold.
 * A new GameObject joins Engine.scene by itself, so Build returns only the scripts the overrides
 * should reach. Set works by reflection and skips fields a script lacks, so one override list
 * serves every scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds each scene from the real scripts as the engine's scene files would, sets the serialized fields
/// that `field=value` arguments name, and runs the engine's loop on the console.
/// Usage: dotnet run -- [scene] [field=value ...]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Setup(args);
        // The first argument without '=' names the scene, so `MainQuizScreen mode=PracticeMode`
        // opens MainQuizScreen; with no such argument, StartScene opens.
        Engine.Run(args.FirstOrDefault(a => !a.Contains('=')) ?? "StartScene");
    }

    public static void Setup(string[] args)
    {
        // Each argument is split at its first '=' only, so a value may hold '=' itself: text=a=b
        // sets text to a=b.
        var fields = args.Where(a => a.Contains('=')).Select(a => a.Split('=', 2)).ToList();
        // The closure keeps these overrides for every later load; calling Setup again, as the
        // tests do, replaces them.
        Engine.sceneBuilder = name =>
        {
            foreach (var script in Build(name))
                foreach (var field in fields) Set(script, field[0], field[1]);
        };
    }

    private static IEnumerable<MonoBehaviour> Build(string scene)
    {
        switch (scene)
        {
            case "StartScene":
                var title = new GameObject("Title").AddComponent<Title>();
                Set(title, "highScoreText", NewText("highScoreText"));
                return new[] { title };
            case "MainQuizScreen":
                var quizObject = new GameObject("Quiz");
                var quiz = quizObject.AddComponent<Quiz>();
                var quizData = quizObject.AddComponent<QuizData>();
                Set(quizData, "quiz", quiz);
                foreach (var field in new[] { "questionText", "firstletterText", "responseText", "resultText", "timerText", "scoreText", "highScoreText" })
                    Set(quiz, field, NewText(field));
                var q = new GameObject("Q");
                q.AddComponent<Text>().text = "Q: タイトルへ戻る";
                // Q starts inactive, so Draw leaves its text off the screen until a script
                // activates it.
                q.SetActive(false);
                Set(quiz, "Q", q);
                return new MonoBehaviour[] { quiz, quizData };
            case "Speak":
                return new[] { new GameObject(scene).AddComponent<Speak>() };
            case "SpeakRandomVoice":
                return new[] { new GameObject(scene).AddComponent<SpeakRandomVoice>() };
            case "SpeakVoiceSelected":
                return new[] { new GameObject(scene).AddComponent<SpeakVoiceSelected>() };
            case "VoiceTypeInfo":
                return new[] { new GameObject(scene).AddComponent<VoiceTypeInfo>() };
            case "Stoppable":
                var stoppable = new GameObject(scene).AddComponent<Stoppable>();
                // The buttons join the scene when they are created but are not returned, so
                // overrides skip them.
                NewButton("[S] StartSpeaking", KeyCode.S, stoppable.StartSpeaking);
                NewButton("[X] Stop", KeyCode.X, stoppable.Stop);
                return new[] { stoppable };
            default:
                throw new ArgumentException("No scene named " + scene);
        }
    }

    private static Text NewText(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }

    // A button of the scene, pressed with a key.
    private static void NewButton(string label, KeyCode key, Action onClick)
    {
        var button = new GameObject(label);
        button.AddComponent<Text>().text = label;
        var keyButton = button.AddComponent<KeyButton>();
        keyButton.key = key;
        keyButton.onClick = onClick;
    }

    /// <summary>
    /// Stands in for a clicked UI button: onClick runs in each frame whose typed keys include its
    /// key.
    /// </summary>
    private class KeyButton : MonoBehaviour
    {
        public KeyCode key;
        public Action onClick;

        void Update()
        {
            if (Input.GetKeyDown(key)) onClick();
        }
    }

    // Sets a field as the inspector does; a text value is converted to the field's type.
    private static void Set(MonoBehaviour script, string name, object value)
    {
        var field = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null) return;
        // Only text is converted, e.g. mode=PracticeMode through Enum.Parse and startRange=5 to an
        // int; a Text from Build is set unchanged, and text that fails to parse throws.
        if (value is string text && field.FieldType != typeof(string))
            value = field.FieldType.IsEnum ? Enum.Parse(field.FieldType, text) : Convert.ChangeType(text, field.FieldType);
        field.SetValue(script, value);
    }
}
