/*
 * Calls OpenJTalk.VoiceTypeInfo once when the component starts.
 */
using UnityEngine;

public class VoiceTypeInfo : MonoBehaviour
{
    void Start()
    {
        OpenJTalk.VoiceTypeInfo();
    }
}
