// Stand-in for CALNORA, the native beat-analysis engine under NordeRel (no package serves it). The
// spectrum analyser computes from its input: a magnitude spectrum of each data block, its rise over
// the previous block, its Hz count, spectrum length and Hz scale, and the frame index of a time.
// The beat rows and the perceptron keep what they are given; nothing else of the engine is here.
using System;
using System.Runtime.InteropServices;

namespace NordeRel
{
    public unsafe struct CALNORA_SpectrumAnalyzer
    {
        public int SampleRate;
        public int Slen;
        public int FrameCount;
        public float* PreSpectrum;
    }

    public struct CALNORA_BeatInfo
    {
        public int FrameNumber, BeatIndex;
        public int IsBassDrum, IsSnareDrum, IsHihatDrum, IsMelody;
        public unsafe float* Scores;
        public int ScoreCount;
        public float TotalScore, PreAverage, TargetSpan;
        public int Modified;
        public unsafe float* BarEstimateVector;
        public int BarEstimateCount;
        public double BarEstimateValue;
    }

    public unsafe struct CALNORA_BeatRow
    {
        public uint Count;
        public CALNORA_BeatInfo* Items;
    }

    public unsafe struct CALNORA_SubBeatTracker
    {
        public float Score, TargetSpan, CurrentHalfScore, CurrentBassRate;
        public CALNORA_BeatRow* Beats;
    }

    public struct CALNORA_Perceptron
    {
        public int OutputCount;
    }

    internal static unsafe class NativeMethods
    {
        public static void* malloc(int size) { return (void*)Marshal.AllocHGlobal(Math.Max(1, size)); }
        public static void free(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
        public static int GetCount(int* count) { return *count; }

        public static int CALNORA_BeatRow_getCount(CALNORA_BeatRow* row) { return (int)row->Count; }
        public static CALNORA_BeatInfo* CALNORA_BeatRow_get(CALNORA_BeatRow* row, uint index) { return row->Items + index; }

        /// <summary>The stand-in has no trained network: every output is 0.</summary>
        public static void CALNORA_Perceptron_GetOutput(CALNORA_Perceptron* p, double* result)
        {
            for (int i = 0; i < p->OutputCount; i++) result[i] = 0.0;
        }
        public static void CALNORA_Perceptron_delete(CALNORA_Perceptron* p) { free(p); }

        public static CALNORA_SpectrumAnalyzer* CALNORA_SpectrumAnalyzer_new(int sampleRate, int slen)
        {
            CALNORA_SpectrumAnalyzer* a = (CALNORA_SpectrumAnalyzer*)malloc(sizeof(CALNORA_SpectrumAnalyzer));
            a->SampleRate = sampleRate;
            a->Slen = slen;
            a->FrameCount = 0;
            a->PreSpectrum = (float*)malloc(slen / 2 * sizeof(float));
            for (int i = 0; i < slen / 2; i++) a->PreSpectrum[i] = 0.0f;
            return a;
        }
        public static void CALNORA_SpectrumAnalyzer_delete(CALNORA_SpectrumAnalyzer* a)
        {
            free(a->PreSpectrum);
            free(a);
        }
        public static int CALNORA_SpectrumAnalyzer_getHzCount(CALNORA_SpectrumAnalyzer* a) { return a->Slen / 2; }
        public static int CALNORA_SpectrumAnalyzer_getSlen(CALNORA_SpectrumAnalyzer* a) { return a->Slen; }
        public static float CALNORA_SpectrumAnalyzer_getHzScale(CALNORA_SpectrumAnalyzer* a) { return (float)a->SampleRate / a->Slen; }
        /// <summary>One frame per block of Slen samples.</summary>
        public static int CALNORA_SpectrumAnalyzer_GetFrameIndexFromTime(CALNORA_SpectrumAnalyzer* a, double time)
        {
            return (int)Math.Round(time * a->SampleRate / a->Slen);
        }
        public static void CALNORA_SpectrumAnalyzer_endAnalyze(CALNORA_SpectrumAnalyzer* a) { }

        /// <summary>
        /// Magnitude spectrum of the first Slen samples (Hann window), its positive rise over the
        /// previous block, and that previous block's spectrum. 0 when the block is too short.
        /// </summary>
        public static int CALNORA_SpectrumAnalyzer_analyze(CALNORA_SpectrumAnalyzer* a, float* data, int dataCount, float* outSpectrum, float* outRais, float* outPreSpectrum)
        {
            int n = a->Slen;
            if (dataCount < n) return 0;
            double[] re = new double[n], im = new double[n];
            for (int i = 0; i < n; i++) re[i] = data[i] * (0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n));
            fft(re, im);
            for (int k = 0; k < n / 2; k++)
            {
                float mag = (float)Math.Sqrt(re[k] * re[k] + im[k] * im[k]);
                if (outPreSpectrum != null) outPreSpectrum[k] = a->PreSpectrum[k];
                if (outRais != null) outRais[k] = Math.Max(0.0f, mag - a->PreSpectrum[k]);
                if (outSpectrum != null) outSpectrum[k] = mag;
                a->PreSpectrum[k] = mag;
            }
            a->FrameCount++;
            return 1;
        }

        /// <summary>In-place recursive radix-2 transform (the length is a power of two).</summary>
        static void fft(double[] re, double[] im)
        {
            int n = re.Length;
            if (n == 1) return;
            double[] er = new double[n / 2], ei = new double[n / 2], or = new double[n / 2], oi = new double[n / 2];
            for (int i = 0; i < n / 2; i++)
            {
                er[i] = re[2 * i]; ei[i] = im[2 * i];
                or[i] = re[2 * i + 1]; oi[i] = im[2 * i + 1];
            }
            fft(er, ei);
            fft(or, oi);
            for (int k = 0; k < n / 2; k++)
            {
                double c = Math.Cos(-2 * Math.PI * k / n), s = Math.Sin(-2 * Math.PI * k / n);
                double tr = or[k] * c - oi[k] * s, ti = or[k] * s + oi[k] * c;
                re[k] = er[k] + tr; im[k] = ei[k] + ti;
                re[k + n / 2] = er[k] - tr; im[k + n / 2] = ei[k] - ti;
            }
        }
    }
}
