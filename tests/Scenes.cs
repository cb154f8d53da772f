/*
 * Each test gets a fresh temporary folder, with PLAYERPREFS_FILE and OPENJTALK_OUT pointed at it
 * before any scene opens, and the folder is deleted in Dispose. The helpers call Engine.Frame
 * directly instead of Engine.Run, so time moves only by the steps they pass.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the start's scenes and drives the engine's loop frame by frame, with stored data and sound in a folder
/// of the test's own.
/// </summary>
public abstract class Scenes : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

    protected Scenes()
    {
        // These variables are process-wide, which is why the assembly turns off parallel tests.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "PlayerPrefs.txt"));
        Environment.SetEnvironmentVariable("OPENJTALK_OUT", folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    protected static void Open(string scene, params string[] fields)
    {
        Program.Setup(fields);
        Engine.quit = false;
        Engine.LoadScene(scene);
        Engine.Frame("", 0.02f);
    }

    protected static void Press(string keys)
    {
        Engine.Frame(keys, 0.02f);
    }

    protected static void Wait(float seconds)
    {
        // Wait rounds up to quarter seconds: Wait(2.6) runs 11 frames, 2.75 s.
        for (float waited = 0; waited < seconds; waited += 0.25f) Engine.Frame("", 0.25f);
    }

    protected static GameObject Object(string name)
    {
        return Engine.scene.FirstOrDefault(o => o.name == name);
    }

    protected static string Shown(string name)
    {
        return Object(name).GetComponent<Text>().text;
    }
}
