namespace Lanrovia.Common.Song
{
    /// <summary>
    /// 拍情報
    /// </summary>
    public class BeatInfo
    {
        public int BeatNumber;
        /// <summary>
        /// 小節内の拍位置 (1 is the downbeat).
        /// </summary>
        public int BeatIndex;
        /// <summary>
        /// 時刻 (秒)
        /// </summary>
        public float Time;
        public double PeekPowerDifference;
        public double SumPeek;
        /// <summary>
        /// Onset strength of each analysis band at this beat.
        /// </summary>
        public double[] subSumPeeks = new double[5];
        public bool IsLipCount;
        public float[,] SpectrumsPattern;

        public BeatInfo()
        {
        }

        public BeatInfo(int beatIndex, float time)
        {
            BeatIndex = beatIndex;
            Time = time;
        }
    }
}
