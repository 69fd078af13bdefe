using System;
using System.IO;
using CharaminDecoder;
using NordeRel;

/// <summary>
/// The library jobs that no program path reaches:
///   decode FILE      decode in process (CharaminDecoder) and print the sample count
///   spectrum FILE    run the Calnora spectrum analyser over the file and print its figures
///   perceptron FILE  parse a Calnora perceptron model file
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: LibraryExamples.exe decode|spectrum|perceptron FILE");
            return 2;
        }
        switch (args[0])
        {
            case "decode": return decode(args[1]);
            case "spectrum": return spectrum(args[1]);
            case "perceptron": return perceptron(args[1]);
        }
        Console.Error.WriteLine("unknown command: " + args[0]);
        return 2;
    }

    static int decode(string file)
    {
        MemoryStream ms = new AudioDecodeWithFFMpeg(file).Decode(44100, 16, 2);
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
            for (int start = 0; start + block.Length * 2 <= pcm.Length; start += block.Length * 2)
            {
                for (int i = 0; i < block.Length; i++)
                    block[i] = (short)(pcm[start + 2 * i] | (pcm[start + 2 * i + 1] << 8)) / 32768f;
                if (!anz.AnalyzeSpectrum(block, spec, rais)) break;
                for (int k = 0; k < spec.Length; k++) total[k] += spec[k];
                frames++;
            }
            anz.EndAnalyze();
            int peak = 1;
            for (int k = 1; k < total.Length; k++) if (total[k] > total[peak]) peak = k;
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
}
