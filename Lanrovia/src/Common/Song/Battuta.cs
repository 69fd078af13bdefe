using System.Collections.Generic;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.Song
{
    public enum BattutaCategory
    {
        /// <summary>
        /// 決めポーズ (the opening and the closing measure)
        /// </summary>
        SignaturePose,
        Walk,
        NormalPhrase,
        /// <summary>
        /// サビ
        /// </summary>
        Sabi,
        In,
    }

    /// <summary>
    /// 小節
    /// </summary>
    public class Battuta
    {
        public List<BeatInfo> Beats = new List<BeatInfo>();
        public int BattutaIndex;
        /// <summary>
        /// Time of the measure's first beat, and of the next measure's first beat (seconds).
        /// </summary>
        public float StartTime;
        public float EndTime;
        /// <summary>
        /// Boundaries halfway between this measure's first beat and the beat before it.
        /// </summary>
        public float BattutaStartTime;
        public float BattutaEndTime;
        /// <summary>
        /// Length of the measure and time of its last beat, set by SongInformation.Initalize.
        /// </summary>
        public double Span;
        public double LastBeatTime;
        public BattutaCategory Category = BattutaCategory.NormalPhrase;
        /// <summary>
        /// Index of the repeated segment this measure starts in, or -1.
        /// </summary>
        public int SegmentCategory = -1;
        /// <summary>
        /// The motion the dance maker gave this measure, and how often it plays there.
        /// </summary>
        public IDanceMotion AssignedDanceMotion;
        public int MotionRepeatCount;
    }

    /// <summary>
    /// A phrase: consecutive measures that one chain of motions dances.
    /// </summary>
    public class BattutaGroup
    {
        public List<Battuta> Leaves = new List<Battuta>();
        public BattutaCategory Category = BattutaCategory.NormalPhrase;

        public List<Battuta> AllLeaves
        {
            get { return Leaves; }
        }

        public bool IsContainSabi
        {
            get { return Leaves.Exists(b => b.Category == BattutaCategory.Sabi); }
        }
    }
}
