/*
 * Holds a measure with an integer evaluation and turns raw 8-bit audio bytes into 320-entry
 * spectral feature vectors in two ways. One reads consecutive 2048-byte blocks from the start, and
 * the other reads 40 windows spread over the whole buffer. Both keep the largest bin magnitude in
 * fixed bands covering bins 1 to 512, so bin 0 is never read, and then scale the result.
 */
using System;
using System.Linq;

namespace BrasaZo
{
    using Lanrovia.Common.Song;
    using Lanrovia.Common.Analyze;
    using Lanrovia.SongLoader;

    public class EvaluatableBattuta
    {
        public Battuta Battuta;

        public int Evaluation;

        public MsVector featureVector;

        public EvaluatableBattuta()
        {
        }

        public EvaluatableBattuta(Battuta ba)
        {
            Battuta = ba;
        }

        public static MsVector FeatureMethod2(byte[] bytes)
        {
            int div = 2;

            // 1280 / 2 / 2 = 320 entries.
            MsVector features = new MsVector(1280/div/2);

            int th = 0;

            int size = 11;
            int FFT_SIZE = 1 << size;
            float[] fftX = new float[FFT_SIZE];
            float[] fftY = new float[FFT_SIZE];

            if (bytes != null)
            {
                // Only whole 2048-byte blocks are read, so a trailing partial block is ignored. A
                // null or short array leaves entries unwritten before scaling.
                for (int buffer = 0; buffer < bytes.Length / (2048); buffer++)
                {
                    float[] input = new float[2048];
                    // Each byte is read as unsigned and centred on 128, so 0 maps to about −1.008,
                    // 128 to 0, and 255 to 1.
                    for (int i = 0; (i < 2048) && ((2048 * buffer) + i < bytes.Length); i++)
                        input[i] = (float)((bytes[2048 * buffer + i] - 128.0) / 127.0);

                    // A real signal: the imaginary input is zero for every block.
                    WaveAnalyzer.FFT(input, new float[FFT_SIZE], ref fftX, ref fftY, size);

                    int j = 1;
                    // Bands of 128 bins across 512 bins give 4 features per block, so the 320
                    // entries are full after 80 blocks, or 163,840 bytes.
                    int t = 64 * div;

                    for (int lower = 0; lower < 512; lower += t)
                    {
                        double rate = 0;

                        for (int inner = 0; inner < t; inner++)
                        {
                            // fftX and fftY are taken as the real and imaginary parts of bin j, so
                            // d is that bin's magnitude.
                            var d = Math.Sqrt(fftX[j] * fftX[j] + fftY[j] * fftY[j]);

                            if (d > rate)
                                rate = d;
                            j++;
                        }

                        // This guard and the check after the band loop stop reading as soon as
                        // every entry is set.
                        if (th < features.Count)
                        {
                            features[th] = rate;
                            th++;
                        }
                        else
                            break;
                    }

                    if (th >= features.Count)
                        break;
                }
            }

            features = features / 1000;
            return features;
        }

        public static MsVector FeatureMethod3(byte[] bytes)
        {
            MsVector features = new MsVector(1280/4);

            int th = 0;

            int num_of_buffer_divisions = 40;
            int size = 11;
            int FFT_SIZE = 1 << size;
            float[] fftX = new float[FFT_SIZE];
            float[] fftY = new float[FFT_SIZE];

            if (bytes != null)
            {
                for (int buffer = 0; buffer < num_of_buffer_divisions; buffer++)
                {
                    float[] input = new float[2048];

                    // Windows are spread evenly from the start; when bytes is shorter than 2048
                    // every window starts at 0 and the remainder is zero-filled.
                    int dis = Math.Max(0, (buffer * (bytes.Length - 2048)) / num_of_buffer_divisions);
                    // Window k starts at k × (Length − 2048) / 40, so the first window starts at 0
                    // and the last stops short of the end. With 22,048 bytes, window k starts at
                    // 500k and the last one at 19,500.
                    for (int i = 0; (i < 2048) && (dis + i < bytes.Length); i++)
                        input[i] = (float)((bytes[dis + i] - 128.0) / 127.0);

                    // A real signal: the imaginary input is zero for every block.
                    WaveAnalyzer.FFT(input, new float[FFT_SIZE], ref fftX, ref fftY, size);

                    int j = 1;
                    // Bands of 64 bins give 8 features per window, and 40 windows × 8 = 320 fill
                    // the vector exactly.
                    int used = 64;

                    for (int lower = 0; lower < 512; lower += used)
                    {
                        double rate = 0;

                        for (int inner = 0; inner < used; inner++)
                        {
                            var d = Math.Sqrt(fftX[j] * fftX[j] + fftY[j] * fftY[j]);

                            if (d > rate)
                                rate = d;
                            j++;
                        }

                        if (th < features.Count)
                        {
                            features[th] = rate;
                            th++;
                        }
                        else
                            break;
                    }

                    if (th >= features.Count)
                        break;
                }
            }

            features = features / 200;
            return features;
        }
    }
}
