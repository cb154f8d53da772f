/*
 * Speaks the inspector text once at start with the voice named in the editable voiceName field.
 */
using UnityEngine;

public class SpeakVoiceSelected : MonoBehaviour
{
    [SerializeField]
    private string text = "おはようございます。今日は良い天気ですね。";

    [SerializeField]
    private string voiceName = "tohoku-f01-sad";

    void Start()
    {
        OpenJTalk.Speak(text, voiceName, 1.0);
    }
}
