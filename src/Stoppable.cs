/*
 * StartSpeaking runs OpenJTalk.SpeakStoppable on a thread-pool task, so the caller does not wait,
 * and Stop calls OpenJTalk.StopSpeaking.
 */
using UnityEngine;
using System.Threading.Tasks;

public class Stoppable : MonoBehaviour
{
    [SerializeField]
    private string text = "おはようございます。今日は良い天気ですね。";

    [SerializeField]
    private string voiceName = "tohoku-f01-happy";

    public void StartSpeaking()
    {
        Task.Run(() => OpenJTalk.SpeakStoppable(text, voiceName, 1.0));
    }

    public void Stop()
    {
        OpenJTalk.StopSpeaking();
    }
}
