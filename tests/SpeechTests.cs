/*
 * Opens the speech scenes, which run open_jtalk with the installed voices, and checks the wav
 * files the stub speaker writes into the test's folder. It checks their length, that they are not
 * silent, the voice in their name, the log for a missing voice, and that a stop cuts speech short.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class SpeechTests : Scenes
{
    private const string Text = "おはようございます。今日は良い天気ですね。";

    private string[] Said => Directory.GetFiles(folder, "*.wav");

    // The sound's bytes once its file is whole: its header then tells the same length that the file holds.
    private static byte[] Sound(string wav)
    {
        for (int tries = 0; tries < 300; tries++, Thread.Sleep(100))
        {
            byte[] bytes = File.ReadAllBytes(wav);
            // The stub speaker fixes the data size at byte 40 only when playing ends, so until
            // then it differs from the file's length; 300 tries 0.1 s apart allow up to 30 s.
            if (bytes.Length >= 44 && BitConverter.ToInt32(bytes, 40) == bytes.Length - 44) return bytes[44..];
        }
        throw new TimeoutException(wav);
    }

    private string FirstSaid()
    {
        for (int tries = 0; tries < 100 && Said.Length == 0; tries++) Thread.Sleep(100);
        return Said[0];
    }

    private static string Logged(Action act)
    {
        var log = new StringWriter();
        Console.SetError(log);
        act();
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        return log.ToString();
    }

    private static byte[] AssertSaid(string wav, double atLeastSeconds)
    {
        byte[] sound = Sound(wav);
        // The check counts 96000 bytes a second, i.e. 48 kHz 16-bit mono, so two seconds need
        // 192000 bytes.
        Assert.True(sound.Length >= atLeastSeconds * 48000 * 2, sound.Length + " bytes");
        // Some sample above 1000 in size shows the sound is not silence.
        Assert.Contains(Enumerable.Range(0, sound.Length / 2), i => Math.Abs(BitConverter.ToInt16(sound, 2 * i)) > 1000);
        return sound;
    }

    [Fact]
    public void SpeakSaysItsTextInTheNeutralVoice()
    {
        Open("Speak");
        AssertSaid(Assert.Single(Said), 2);
        Assert.EndsWith("-tohoku-f01-neutral.wav", Said[0]);
    }

    [Fact]
    public void SpeakRandomVoiceSaysItsTextInAnInstalledVoice()
    {
        Open("SpeakRandomVoice");
        string wav = Assert.Single(Said);
        AssertSaid(wav, 2);
        // Names run date-time-milliseconds-voice; splitting into four parts keeps a voice with
        // hyphens, such as tohoku-f01-neutral, whole.
        string voice = Path.GetFileNameWithoutExtension(wav).Split('-', 4)[3];
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "voices", voice + ".htsvoice")), voice);
    }

    [Fact]
    public void SpeakVoiceSelectedSaysItsTextInTheNamedVoiceAndLogsAMissingOne()
    {
        Open("SpeakVoiceSelected", "voiceName=mei_sad", "text=こんにちは");
        AssertSaid(Assert.Single(Said), 0.5);
        Assert.EndsWith("-mei_sad.wav", Said[0]);

        Assert.Contains("open_jtalk (nobody): ", Logged(() => Open("SpeakVoiceSelected", "voiceName=nobody")));
        // The missing voice adds no file.
        Assert.Single(Said);
    }

    [Fact]
    public void StoppableIsCutOffByStop()
    {
        Open("Stoppable", "text=" + Text);
        Press("s");
        string wav = FirstSaid();
        Thread.Sleep(1000);
        Press("x");
        byte[] stopped = AssertSaid(wav, 0.5);
        File.Delete(wav);

        Press("s");
        // The whole utterance runs more than a second longer than the stopped one.
        Assert.True(stopped.Length < Sound(FirstSaid()).Length - 48000 * 2);
    }

    [Fact]
    public void VoiceTypeInfoLogsEveryInstalledVoice()
    {
        string log = Logged(() => Open("VoiceTypeInfo"));
        var voices = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "voices")).Select(Path.GetFileNameWithoutExtension);
        Assert.Equal(voices.OrderBy(v => v), log.Split('\n', StringSplitOptions.RemoveEmptyEntries).OrderBy(v => v));
        Assert.Contains("tohoku-f01-neutral", voices);
    }
}
