/*
 * Computes an iterative radix-2 FFT: the input is bit-reversed into new arrays, and each stage
 * then doubles the butterfly length.
 */
using System;

namespace Lanrovia.Common.Analyze
{
    public static class WaveAnalyzer
    {
        /// <summary>
        /// Radix-2 FFT of 2^log2N points. The input and output arrays may be the same ones.
        /// </summary>
        public static void FFT(float[] inRe, float[] inIm, ref float[] outRe, ref float[] outIm, int log2N)
        {
            // Example: log2N 10 gives n = 1024.
            int n = 1 << log2N;
            // Working in new arrays lets the output references be the same arrays as the input.
            float[] re = new float[n];
            float[] im = new float[n];
            // ビット反転の並べ替え
            for (int i = 0; i < n; i++)
            {
                int r = 0;
                for (int b = 0; b < log2N; b++)
                {
                    // The index bits are mirrored. Example: with log2N 3, i = 1 (001) gives r = 4
                    // (100).
                    r |= ((i >> b) & 1) << (log2N - 1 - b);
                }
                // Inputs shorter than n are zero-padded, and inputs longer than n are cut to n.
                re[r] = i < inRe.Length ? inRe[i] : 0.0f;
                im[r] = i < inIm.Length ? inIm[i] : 0.0f;
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                // The negative angle makes this the forward transform, and no 1/n scaling is
                // applied.
                double ang = -2.0 * Math.PI / len;
                for (int k = 0; k < len / 2; k++)
                {
                    float wr = (float)Math.Cos(ang * k), wi = (float)Math.Sin(ang * k);
                    for (int i = k; i < n; i += len)
                    {
                        // Each butterfly pairs i with the element half a block ahead.
                        int j = i + len / 2;
                        float tr = re[j] * wr - im[j] * wi;
                        float ti = re[j] * wi + im[j] * wr;
                        re[j] = re[i] - tr;
                        im[j] = im[i] - ti;
                        re[i] += tr;
                        im[i] += ti;
                    }
                }
            }
            // The ref parameters are replaced by the new arrays, so the caller's previous output
            // arrays are left unchanged.
            outRe = re;
            outIm = im;
        }
    }
}
