/*
 * Decodes audio by running ffmpeg as a child process and copying its raw PCM output from stdout
 * into memory.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CharaminDecoder
{
    public partial class AudioDecodeWithFFMpeg
    {
        /// <summary>
        /// Decodes the whole file to interleaved little-endian PCM of the given rate, sample size
        /// (8 unsigned, 16 or 32 signed bits) and channel count, through the ffmpeg program.
        /// </summary>
        private MemoryStream audio_decode(int sampleRate, int bps, int channel)
        {
            AVSampleFormat format;
            // Only 8, 16 and 32 bits are accepted; any other size throws before a process starts.
            switch (bps)
            {
                case 8: format = AVSampleFormat.AV_SAMPLE_FMT_U8; break;
                case 16: format = AVSampleFormat.AV_SAMPLE_FMT_S16; break;
                case 32: format = AVSampleFormat.AV_SAMPLE_FMT_S32; break;
                default: throw new ArgumentException("Unsupported sample size: " + bps);
            }
            // 8-bit output uses "u8". Other sizes use "s", then the bit count looked up for the
            // format, then "le".
            string codec = format == AVSampleFormat.AV_SAMPLE_FMT_U8 ? "u8" : "s" + sampleformatBps[(int)format] + "le";

            // The same name serves as both the output format and the pcm_ codec. -vn drops any
            // video stream, "-" sends the output to stdout, and -nostdin stops ffmpeg from waiting
            // on input.
            ProcessStartInfo psi = new ProcessStartInfo("ffmpeg",
                string.Format("-nostdin -loglevel error -i \"{0}\" -vn -f {1} -acodec pcm_{1} -ac {2} -ar {3} -", audioFileName, codec, channel, sampleRate));
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            MemoryStream ms = new MemoryStream();
            using (Process p = Process.Start(psi))
            {
                // stderr is drained asynchronously and discarded, so the child cannot stall on a
                // full stderr pipe while stdout is copied.
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                // stdout is read to the end before WaitForExit, because waiting first could
                // deadlock on a full pipe.
                p.StandardOutput.BaseStream.CopyTo(ms);
                p.WaitForExit();
                // A nonzero exit throws, and any partial output is discarded.
                if (p.ExitCode != 0)
                    throw new InvalidDataException("Cannot decode " + audioFileName + " as " + sampleformats[(int)format]);
            }
            // The stream is rewound so the caller reads from the start.
            ms.Position = 0;
            return ms;
        }
    }
}
