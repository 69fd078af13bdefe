using CTUtilCLR;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    /// <summary>
    /// Plays its motions back to back. Each motion starts where the one before it left the dancer,
    /// and for its first half beat it blends from the previous motion's last pose.
    /// </summary>
    public class DanceMotionAutoLerpSequence : IDanceMotion
    {
        private const double blendBeats = 0.5;
        private IDanceMotion[] motions;
        /// <summary>
        /// What moves each motion's root from its own start to where the motions before it left the dancer.
        /// </summary>
        private CtVector3D[] rootShifts;
        private int beatCount;

        public DanceMotionAutoLerpSequence(IDanceMotion[] motions)
        {
            this.motions = motions;
            rootShifts = new CtVector3D[motions.Length];
            CtVector3D offset = CtVector3D.Zero;
            for (int i = 0; i < motions.Length; i++)
            {
                CtVector3D startRoot = motions[i].GetPose(0).RootPosition;
                rootShifts[i] = offset - startRoot;
                beatCount += motions[i].BeatCount;
                offset = offset + motions[i].GetPose(motions[i].BeatCount).RootPosition - startRoot;
            }
        }

        public IDanceMotion[] Motions
        {
            get { return motions; }
        }

        public string Name
        {
            get { return "Sequence of " + motions.Length; }
        }

        public int BeatCount
        {
            get { return beatCount; }
        }

        public bool IsRepeatable
        {
            get { return false; }
        }

        private DancePose poseOf(int index, double beat)
        {
            DancePose pose = motions[index].GetPose(beat);
            // A copy: the motion may hand out its own key pose, which must stay as it is.
            DancePose ret = DancePose.Lerp(pose, pose, 0);
            ret.RootPosition = pose.RootPosition + rootShifts[index];
            return ret;
        }

        public DancePose GetPose(double beat)
        {
            if (motions.Length == 0) return new DancePose(BoneNames.Values);
            double start = 0;
            for (int i = 0; i < motions.Length; i++)
            {
                double end = start + motions[i].BeatCount;
                if (beat < end || i == motions.Length - 1)
                {
                    double local = System.Math.Max(0, beat - start);
                    DancePose pose = poseOf(i, local);
                    if (i > 0 && local < blendBeats)
                    {
                        DancePose last = poseOf(i - 1, motions[i - 1].BeatCount);
                        pose = DancePose.Lerp(last, pose, local / blendBeats);
                    }
                    return pose;
                }
                start = end;
            }
            return null;
        }

        public DanceMotionInformation GetDanceMotionInformation(IDanceModel model)
        {
            return new DanceMotionInformationFactory().Create(this, model);
        }

        public void CreateDanceMotionInformation(IDanceModel model, DanceMotionInformationFactory factory)
        {
            foreach (IDanceMotion m in motions)
            {
                m.CreateDanceMotionInformation(model, factory);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
