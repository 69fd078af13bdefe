using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Song;

namespace Lanrovia.Maker
{
    /// <summary>
    /// Each element of MotionChain
    /// </summary>
    public class MotionChainElement
    {
        #region Properties
        /// <summary>
        /// DanceMotion to use
        /// </summary>
        public IDanceMotion Motion { get; set; }

        /// <summary>
        /// Start time (seconds)
        /// </summary>
        public double StartTime { get; set; }

        /// <summary>
        /// End time (seconds)
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// Time to match the last pose of motion (seconds)
        /// </summary>
        public double LastBeatTime { get; set; }

        /// <summary>
        /// Number of repetitions
        /// </summary>
        public int RepeatCount { get; set; }

        /// <summary>
        /// Whether the last pose of the motion has reached the last beat of the current element
        /// </summary>
        public bool IsLastPoseOnLastBeat { get; set; }
        #endregion // Properties

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="motion">DanceMotion to use</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="lastBeatTime">Time to match the last PORSE of the motion</param>
        /// <param name="repeatCount">number of times to repeat</param>
        public MotionChainElement(IDanceMotion motion, double startTime, double endTime,
                                  double lastBeatTime, int repeatCount, Battuta bt)
        {
            Motion = motion;
            StartTime = startTime;
            EndTime = endTime;
            LastBeatTime = lastBeatTime;
            RepeatCount = repeatCount;
            IsLastPoseOnLastBeat = false;
            AssignBattuta = bt;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="motion">DanceMotion to use</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="lastBeatTime">Time to match the last PORSE of the motion</param>
        public MotionChainElement(IDanceMotion motion, double startTime, double endTime,
                                  double lastBeatTime, Battuta bt)
            : this(motion, startTime, endTime, lastBeatTime, 1, bt)
        {
        }


        /// <summary>
        /// constructor
        /// The time that matches the last POSE of the motion
        /// Start time and end time matching (ie, no interval)
        /// </summary>
        /// <param name="motion">DanceMotion to use</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        public MotionChainElement(IDanceMotion motion, double startTime, double endTime, Battuta bt)
            : this(motion, startTime, endTime, endTime, bt)
        {
        }

        /// <summary>
        /// Return a copy of yourself
        /// </summary>
        public MotionChainElement GetClone()
        {
            // The motion and Battuta are shared with the clone, not copied.
            return new MotionChainElement(Motion, StartTime, EndTime, LastBeatTime, RepeatCount, this.AssignBattuta) { IsLastPoseOnLastBeat = IsLastPoseOnLastBeat };
        }

        /// <summary>
        /// Battuta element assigned to MotionChain
        /// </summary>
        public Battuta AssignBattuta;
    }
}
