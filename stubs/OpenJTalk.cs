// Stand-in for the OpenJTalk text-to-speech package for Unity, which no registry here serves: a small working
// replacement that hands the synthesis to Debian's open_jtalk (with its naist-jdic dictionary) and the voices that
// stubs/setup installs. The speaker, a device, is stood in for by a wav file of each utterance in the folder
// OPENJTALK_OUT (by default ./speech), played into at the pace a listener hears it.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class OpenJTalk
{
    private const string Dictionary = "/var/lib/mecab/dic/open-jtalk/naist-jdic";
    private static readonly string VoiceFolder = Path.Combine(AppContext.BaseDirectory, "voices");
    private static CancellationTokenSource speaking = new CancellationTokenSource();

    /// <summary>Says text in the named voice; returns when it has been said.</summary>
    public static void Speak(string text, string voiceName, double speed)
    {
        Say(text, voiceName, speed, CancellationToken.None);
    }

    public static void SpeakRandomVoice(string text, double speed)
    {
        var voices = Voices();
        Say(text, voices[UnityEngine.Random.Range(0, voices.Length)], speed, CancellationToken.None);
    }

    /// <summary>Like Speak, but StopSpeaking, from another thread, cuts it off.</summary>
    public static void SpeakStoppable(string text, string voiceName, double speed)
    {
        speaking = new CancellationTokenSource();
        Say(text, voiceName, speed, speaking.Token);
    }

    public static void StopSpeaking()
    {
        speaking.Cancel();
    }

    public static void VoiceTypeInfo()
    {
        foreach (var voice in Voices()) Debug.Log(voice);
    }

    private static string[] Voices()
    {
        return Directory.GetFiles(VoiceFolder, "*.htsvoice").Select(Path.GetFileNameWithoutExtension).OrderBy(v => v).ToArray();
    }

    private static void Say(string text, string voiceName, double speed, CancellationToken stop)
    {
        string input = Path.GetTempFileName(), wav = Path.GetTempFileName();
        try
        {
            File.WriteAllText(input, text);
            var start = new ProcessStartInfo("open_jtalk") { RedirectStandardError = true };
            foreach (var argument in new[] { "-x", Dictionary, "-m", Path.Combine(VoiceFolder, voiceName + ".htsvoice"), "-r", speed.ToString(CultureInfo.InvariantCulture), "-ow", wav, input })
                start.ArgumentList.Add(argument);
            using var openJTalk = Process.Start(start);
            string error = openJTalk.StandardError.ReadToEnd();
            openJTalk.WaitForExit();
            if (openJTalk.ExitCode != 0)
                Debug.Log("open_jtalk (" + voiceName + "): " + error.Trim());
            else
                Play(File.ReadAllBytes(wav), voiceName, stop);
        }
        finally
        {
            File.Delete(input);
            File.Delete(wav);
        }
    }

    // The speaker: the samples of a canonical wav (44-byte header) go into a file of their own as fast as they are
    // heard, so a stop leaves only what was said before it.
    private static void Play(byte[] wav, string voiceName, CancellationToken stop)
    {
        string folder = Environment.GetEnvironmentVariable("OPENJTALK_OUT") ?? "speech";
        Directory.CreateDirectory(folder);
        string path = Path.GetFullPath(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + voiceName + ".wav"));
        Debug.Log(path);
        int bytesPerSecond = BitConverter.ToInt32(wav, 28), played = 0, samples = wav.Length - 44;
        var clock = Stopwatch.StartNew();
        using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        file.Write(wav, 0, 44);
        while (played < samples && !stop.IsCancellationRequested)
        {
            int chunk = Math.Min(bytesPerSecond / 20, samples - played);
            file.Write(wav, 44 + played, chunk);
            played += chunk;
            var ahead = TimeSpan.FromSeconds((double)played / bytesPerSecond) - clock.Elapsed;
            if (ahead > TimeSpan.Zero) stop.WaitHandle.WaitOne(ahead);
        }
        file.Position = 4;
        file.Write(BitConverter.GetBytes(36 + played));
        file.Position = 40;
        file.Write(BitConverter.GetBytes(played));
    }
}
