// Stand-in for FFmpeg's libraries (libavcodec, libavformat, libavfilter) that CharaminDecoder was
// written against: the registration calls do nothing, and AVSampleFormat keeps libav's values.
// The decoding itself hands on to Debian's ffmpeg program (AudioDecodeWithFFMpeg.audio_decode).
namespace CharaminDecoder
{
    internal enum AVSampleFormat
    {
        AV_SAMPLE_FMT_NONE = -1,
        AV_SAMPLE_FMT_U8,
        AV_SAMPLE_FMT_S16,
        AV_SAMPLE_FMT_S32,
        AV_SAMPLE_FMT_FLT,
        AV_SAMPLE_FMT_DBL,
        AV_SAMPLE_FMT_U8P,
        AV_SAMPLE_FMT_S16P,
        AV_SAMPLE_FMT_S32P,
        AV_SAMPLE_FMT_FLTP,
        AV_SAMPLE_FMT_DBLP,
        AV_SAMPLE_FMT_NB,
    }

    internal static class LibAv
    {
        public static void avcodec_register_all() { }
        public static void av_register_all() { }
        public static void avfilter_register_all() { }
    }
}
