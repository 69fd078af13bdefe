/*
 * Wraps FFmpeg audio decoding for one file. The static constructor runs once, before the type is
 * first used. It registers FFmpeg codecs, formats and filters, then fills two shared tables keyed
 * by sample format value. Each instance keeps only the file name, and Decode returns the
 * MemoryStream built by audio_decode for the requested sample rate, bits per sample and channel
 * count.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CharaminDecoder
{
    public partial class AudioDecodeWithFFMpeg
    {
        /// <summary>
        /// Maps each sample format value to its enum name, covering interleaved and planar variants
        /// plus the NONE and NB markers.
        /// </summary>
        private static readonly Dictionary<int, String> sampleformats = new Dictionary<int, String>();
        /// <summary>
        /// Bits per sample for each format. Planar and interleaved forms of one type share a width,
        /// for example S16 and S16P both give 16, while NONE and NB give 0.
        /// </summary>
        private static readonly Dictionary<int, int> sampleformatBps = new Dictionary<int, int>();

        private string audioFileName = null;

        static AudioDecodeWithFFMpeg()
        {
            // If initialize throws, the type initializer fails and the class stays unusable
            // afterwards.
            initialize();
        }

        private static void initialize()
        {
            // ffmpeg initialization
            LibAv.avcodec_register_all();
            LibAv.av_register_all();
            LibAv.avfilter_register_all();

            // Add throws on a repeated key, so every listed enum value must be distinct.
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_NONE, "AV_SAMPLE_FMT_NONE");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_U8, "AV_SAMPLE_FMT_U8");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S16, "AV_SAMPLE_FMT_S16");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S32, "AV_SAMPLE_FMT_S32");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_FLT, "AV_SAMPLE_FMT_FLT");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_DBL, "AV_SAMPLE_FMT_DBL");

            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_U8P, "AV_SAMPLE_FMT_U8P");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S16P, "AV_SAMPLE_FMT_S16P");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S32P, "AV_SAMPLE_FMT_S32P");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_FLTP, "AV_SAMPLE_FMT_FLTP");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_DBLP, "AV_SAMPLE_FMT_DBLP");
            sampleformats.Add((int)AVSampleFormat.AV_SAMPLE_FMT_NB, "AV_SAMPLE_FMT_NB");

            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_NONE, 0);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_U8, 8);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S16, 16);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S32, 32);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_FLT, 32);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_DBL, 64);

            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_U8P, 8);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S16P, 16);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_S32P, 32);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_FLTP, 32);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_DBLP, 64);
            sampleformatBps.Add((int)AVSampleFormat.AV_SAMPLE_FMT_NB, 0);
        }

        public AudioDecodeWithFFMpeg(string fileName)
        {
            audioFileName = fileName;
        }
        public MemoryStream Decode(int sampleRate, int bps, int channel)
        {
            return audio_decode(sampleRate, bps, channel);
        }
    }
}
