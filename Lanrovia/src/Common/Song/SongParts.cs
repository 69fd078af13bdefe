namespace Lanrovia.Common.Song
{
    /// <summary>
    /// 声情報: the voice pitch of one 10 ms frame.
    /// </summary>
    public class VoiceInfo
    {
        public float Time;
        public float F0;
        public float initial_F0;
    }

    /// <summary>
    /// One occurrence of a repeated segment; occurrences of the same segment share an Index.
    /// </summary>
    public class SegmentInfo
    {
        public int Index;
        public float StartTime;
        public float EndTime;
    }

    public interface ISongLoader
    {
        SongInformation Load(string fileName);
        double ProgressRate { get; }
    }
}
