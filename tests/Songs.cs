using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lanrovia.Common;
using OMPPlugins;

/// <summary>
/// Audio files made for the tests with ffmpeg: a click track at a known tempo, its downbeats
/// accented, as WAV and as tagged MP3.
/// </summary>
public static class Songs
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "lanrovia-tests-" + Process.GetCurrentProcess().Id);
    public const double BeatSeconds = 0.6;

    static readonly object makeLock = new object();

    public static string ClickWav { get { return make("click.wav", ""); } }
    public static string ClickMp3 { get { return make("click.mp3", "-metadata title=Clicks -metadata artist=Tester -metadata album=Tempo100 -id3v2_version 3"); } }
    /// <summary>
    /// The clicks over pink noise.
    /// </summary>
    public static string NoisyClickWav { get { return make("noisy.wav", "-f lavfi -i anoisesrc=c=pink:r=22050:a=0.1:d=30:seed=1 -filter_complex amix=inputs=2:normalize=0"); } }

    static string make(string name, string args)
    {
        lock (makeLock)
        {
            string path = Path.Combine(Folder, name);
            if (File.Exists(path)) return path;
            Directory.CreateDirectory(Folder);
            // 100 BPM for 30 s: a 30 ms click every 0.6 s, the first of every four louder and lower.
            string expr = "if(lt(mod(t\\,2.4)\\,0.03)\\,0.9*sin(2*PI*440*t)\\,if(lt(mod(t\\,0.6)\\,0.03)\\,0.4*sin(2*PI*1760*t)\\,0))";
            Run("ffmpeg", string.Format("-y -loglevel error -f lavfi -i aevalsrc=\"{0}\":s=22050:d=30 {1} \"{2}\"", expr, args, path));
            return path;
        }
    }

    /// <summary>
    /// The motions the build ships beside the tests.
    /// </summary>
    public static readonly string MotionFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "motions");

    /// <summary>
    /// Pumps the UI thread's messages until done, at most tries times 25 ms.
    /// </summary>
    public static void PumpUntil(Func<bool> done, int tries)
    {
        for (int i = 0; i < tries && !done(); i++)
        {
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(25);
        }
        Xunit.Assert.True(done());
    }

    /// <summary>
    /// Closes each modal window (a message box) that comes up on this thread until disposed.
    /// </summary>
    public static System.Windows.Forms.Timer CloseModals()
    {
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) if (f.Modal) f.Close();
        };
        timer.Start();
        return timer;
    }

    public static void Run(string file, string args)
    {
        var psi = new ProcessStartInfo(file, args) { UseShellExecute = false };
        using (Process p = Process.Start(psi)) p.WaitForExit();
    }

    /// <summary>
    /// The plug-in decoder, registered with the song loader the way the player registers it.
    /// </summary>
    public static FFMpegAudioDecoder Decoder()
    {
        lock (Lanrovia.SongLoader.SongLoaderOriginal.AudioDecoders)
        {
            foreach (IAudioDecoder d in Lanrovia.SongLoader.SongLoaderOriginal.AudioDecoders)
                if (d is FFMpegAudioDecoder) return (FFMpegAudioDecoder)d;
            var dec = new FFMpegAudioDecoder();
            // Under the test host the start path is the SDK's; the build laid out plugins/ beside the tests.
            typeof(FFMpegAudioDecoder).GetField("ffmpegPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(dec, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins", "ffmpeg.exe"));
            Lanrovia.SongLoader.SongLoaderOriginal.AudioDecoders.Insert(0, dec);
            return dec;
        }
    }
}
