/*
 * A console tool that runs library jobs chosen by the first argument and prints their results.
 * Each job decodes or loads its input itself. The audio jobs decode through AudioDecodeWithFFMpeg
 * and read the raw PCM bytes by hand. The BrasaZo jobs load a song from an analysis JSON and the
 * motions from the "motions" folder beside the executable. Main returns the job's result, 0 on
 * success, or 2 for a usage error or an unknown command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaZo;
using CharaminDecoder;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Maker;
using Lanrovia.SongLoader;
using NordeRel;
using OMP;

/// <summary>
/// The library jobs that no program path reaches:
///   decode FILE      decode in process (CharaminDecoder) and print the sample count
///   spectrum FILE    run the Calnora spectrum analyser over the file and print its figures
///   perceptron FILE  parse a Calnora perceptron model file
///   project JSON PROJECT  BrasaZo: dance the song of an analysis JSON, write the evaluation
///                    project, read it back and make the dance from its stored assignments
///   features JSON    BrasaZo: feature vectors of the JSON song's first measure (its mp3 beside
///                    the JSON) and of the first motion
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: LibraryExamples.exe decode|spectrum|perceptron|features FILE, or project JSON PROJECT");
            return 2;
        }
        switch (args[0])
        {
            case "decode": return decode(args[1]);
            case "spectrum": return spectrum(args[1]);
            case "perceptron": return perceptron(args[1]);
            // Paths are made absolute before they reach the jobs, which pass them on to the
            // project and loader code.
            case "project": return project(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]));
            case "features": return features(Path.GetFullPath(args[1]));
        }
        Console.Error.WriteLine("unknown command: " + args[0]);
        return 2;
    }

    static int decode(string file)
    {
        MemoryStream ms = new AudioDecodeWithFFMpeg(file).Decode(44100, 16, 2);
        // With 16-bit stereo, each sample frame takes 4 bytes. For example, 176400 bytes gives
        // 44100 samples, which is 1.000 s.
        long samples = ms.Length / 4;
        Console.WriteLine("samples per channel: {0} ({1:0.000} s at 44100 Hz, 16 bit, 2 channels)", samples, samples / 44100.0);
        return 0;
    }

    static int spectrum(string file)
    {
        const int rate = 22050;
        byte[] pcm = new AudioDecodeWithFFMpeg(file).Decode(rate, 16, 1).ToArray();
        using (var anz = new CalnoraSpectrumAnalyzer(rate, 1024))
        {
            Console.WriteLine("HzCount {0}, SpectrumLength {1}, HzScale {2:0.00} Hz", anz.HzCount, anz.SpectrumLength, anz.HzScale);
            float[] block = new float[anz.SpectrumLength];
            float[] spec = new float[anz.HzCount];
            float[] rais = new float[anz.HzCount];
            double[] total = new double[anz.HzCount];
            int frames = 0;
            // Each block takes SpectrumLength 16-bit mono samples, so it uses twice that many
            // bytes, for example 2048 bytes for 1024 samples. A trailing part shorter than a full
            // block is not analysed.
            for (int start = 0; start + block.Length * 2 <= pcm.Length; start += block.Length * 2)
            {
                for (int i = 0; i < block.Length; i++)
                    block[i] = (short)(pcm[start + 2 * i] | (pcm[start + 2 * i + 1] << 8)) / 32768f;
                // The loop stops at the first block the analyser rejects. Only blocks analysed
                // before that are counted.
                if (!anz.AnalyzeSpectrum(block, spec, rais)) break;
                for (int k = 0; k < spec.Length; k++) total[k] += spec[k];
                frames++;
            }
            anz.EndAnalyze();
            var tracker = new CalnoraBeatTracker(anz);
            Console.WriteLine("beat tracker: half-speed check by threshold {0}, by perceptron {1}", tracker.IsUseEasyHalfSpeedTrack, tracker.IsUsePerceptronHalfSpeedTrack);
            // The search for the strongest bin starts at index 1, so bin 0 never wins. The
            // frequency printed is the bin index times HzScale.
            int peak = 1;
            for (int k = 1; k < total.Length; k++) if (total[k] > total[peak]) peak = k;
            // Mono 16-bit means 2 bytes per sample, so 441000 bytes at 22050 Hz gives 10 s.
            double seconds = (double)pcm.Length / 2 / rate;
            Console.WriteLine("frames {0}, last frame index {1}, strongest frequency {2:0} Hz", frames, anz.GetFrameIndexFromTime(seconds), peak * anz.HzScale);
        }
        return 0;
    }

    static int perceptron(string file)
    {
        CalnoraPerceptronModelData model;
        using (var sr = new StreamReader(file)) model = new CalnoraPerceptronModelData(sr);
        Console.WriteLine("inputs {0}, inner {1}, outputs {2}", model.InputCount, model.InnerCount, model.OutputCount);
        for (int i = 0; i < model.OutputNeurons.Length; i++)
            Console.WriteLine("output {0}: V {1}, weights {2}", i, model.OutputNeurons[i].V, string.Join(" ", model.OutputNeurons[i].Weights));
        return 0;
    }

    /// <summary>
    /// Each call builds a new MotionPack from the folder beside the executable, so callers get
    /// separate lists.
    /// </summary>
    static List<IDanceMotion> motions()
    {
        string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "motions");
        return new MotionPack("default", folder).Motions.Cast<IDanceMotion>().ToList();
    }

    static int project(string json, string projectFile)
    {
        var model = new OmpDanceModel("default", null);
        SongInformation song = SongLoaderFromJSON.Load(json, false);
        var maker = new DanceMaker(motions());
        // The motions are analysed against the model before MakeDance uses them.
        maker.AnalyzeMotions(model);
        maker.MakeDance(song, model);
        // One EvaluatableBattuta is made for each measure of the song that was just danced.
        var written = new EvaluatorProject(motions(), song, song.Battutas.Select(b => new EvaluatableBattuta(b)).ToList());
        written.WriteProjectFile(projectFile, json);
        Console.WriteLine("wrote {0}: {1} measures", projectFile, written.EvaluatableBattutas.Count);

        var read = new EvaluatorProject();
        // The motions are added to the new project before its file is read.
        read.MotionList.AddRange(motions());
        read.LoadProjectFromFile(projectFile);
        IDanceMotion dance = read.MakeDance(read.CurrentSongInfo, model);
        Console.WriteLine("read back: song {0}, dance of {1} beats", read.CurrentSongInfo.SongName, dance.BeatCount);
        foreach (EvaluatableBattuta eb in read.EvaluatableBattutas)
            Console.WriteLine("  measure {0}: {1} x{2}", eb.Battuta.BattutaIndex, eb.Battuta.AssignedDanceMotion, eb.Battuta.MotionRepeatCount);
        return 0;
    }

    static int features(string json)
    {
        SongInformation song = SongLoaderFromJSON.Load(json, false);
        const int rate = 22050;
        // The decode is 8-bit mono, so there is one byte per sample and a time in seconds times
        // the rate gives a byte offset. For example, a start of 1.5 s gives byte 33075.
        byte[] pcm = new AudioDecodeWithFFMpeg(song.MusicFileName).Decode(rate, 8, 1).ToArray();
        Battuta first = song.Battutas[0];
        int from = (int)(first.StartTime * rate), to = Math.Min(pcm.Length, (int)(first.EndTime * rate));
        // Math.Max keeps the length at 0 when the measure starts past the end of the decoded
        // audio.
        byte[] measure = new byte[Math.Max(0, to - from)];
        Array.Copy(pcm, from, measure, 0, measure.Length);
        var m2 = EvaluatableBattuta.FeatureMethod2(measure);
        // Only the first eight feature values are printed, to three decimals.
        Console.WriteLine("measure 0 ({0:0.00}-{1:0.00} s), method 2: {2}", first.StartTime, first.EndTime, string.Join(" ", Enumerable.Range(0, 8).Select(i => m2[i].ToString("0.000"))));
        var m3 = EvaluatableBattuta.FeatureMethod3(measure);
        Console.WriteLine("measure 0, method 3: {0}", string.Join(" ", Enumerable.Range(0, 8).Select(i => m3[i].ToString("0.000"))));
        var container = new DanceMotionContainer(motions()[0]);
        container.ComputeFeatureVector(new OmpDanceModel("default", null));
        // The motion's feature vector is computed with a fresh default model, and its first four
        // values are printed.
        Console.WriteLine("motion {0}: {1} values, first {2}", container.Motion.Name, container.FeatureVector.Count, string.Join(" ", Enumerable.Range(0, 4).Select(i => container.FeatureVector[i].ToString("0.000"))));
        return 0;
    }
}
