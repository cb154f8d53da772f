/*
 * Speaks the inspector text once at start with a fixed voice name.
 */
using UnityEngine;

public class Speak : MonoBehaviour
{
    [SerializeField]
    private string text = "おはようございます。今日は良い天気ですね。";

    void Start()
    {
        OpenJTalk.Speak(text, "tohoku-f01-neutral", 1.0);
    }
}
