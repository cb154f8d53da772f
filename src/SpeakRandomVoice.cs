/*
 * Speaks the inspector text once at start through OpenJTalk.SpeakRandomVoice, with no voice name
 * given.
 */
using UnityEngine;

public class SpeakRandomVoice : MonoBehaviour
{
    [Header("実行するたびに声が変わります")]
    [SerializeField]
    private string text = "おはようございます。今日は良い天気ですね。";

    void Start()
    {
        OpenJTalk.SpeakRandomVoice(text, 1.0);
    }
}
