using System;
using System.Collections.Generic;
using CTUtilCLR;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    /// <summary>
    /// A motion's figures on one model, sampled by DanceMotionInformationFactory.
    /// </summary>
    public class DanceMotionInformation
    {
        /// <summary>
        /// How far the hips move over one play.
        /// </summary>
        public CtVector3D Displacement;
        /// <summary>
        /// How much the bones move per beat.
        /// </summary>
        public float Intensity;
        /// <summary>
        /// Each bone's position from the hips in the first and in the last pose.
        /// </summary>
        public CtVector3D[] InitialPoseVectors;
        public CtVector3D[] LastPoseVectors;
        /// <summary>
        /// Which way the dancer faces (radians about the vertical) in the first and the last pose.
        /// </summary>
        public double InitialDirection;
        public double LastDirection;
        /// <summary>
        /// The head's position from the hips at each sample.
        /// </summary>
        public List<CtVector3D> HeadTrajectory = new List<CtVector3D>();

        /// <summary>
        /// Sum of the distances between the bones of two poses.
        /// </summary>
        public static double DistancePoseVectors(CtVector3D[] a, CtVector3D[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                sum += CtVector3D.GetDistance(a[i], b[i]);
            }
            return sum;
        }

        /// <summary>
        /// How far the next motion's first facing turns from where the previous one ended (radians, 0 to pi).
        /// </summary>
        public static double GetAngleDiff(DanceMotionInformation pre, DanceMotionInformation next)
        {
            double d = Math.Abs(next.InitialDirection - pre.LastDirection) % (2 * Math.PI);
            return d > Math.PI ? 2 * Math.PI - d : d;
        }

        /// <summary>
        /// The next motion starts facing within 45 degrees of where the previous one ended.
        /// </summary>
        public static bool IsSameDirection(DanceMotionInformation pre, DanceMotionInformation next)
        {
            return GetAngleDiff(pre, next) < Math.PI / 4;
        }
    }

    /// <summary>
    /// Plays a motion on a model and measures it.
    /// </summary>
    public class DanceMotionInformationFactory
    {
        private const int sampleCount = 16;

        public DanceMotionInformation Create(IDanceMotion motion, IDanceModel model)
        {
            lock (model)
            {
                DanceMotionInformation info = new DanceMotionInformation();
                CtVector3D[] previous = null;
                CtVector3D firstHips = CtVector3D.Zero;
                double moved = 0;
                for (int s = 0; s <= sampleCount; s++)
                {
                    model.SetPose(motion.GetPose((double)s / sampleCount * motion.BeatCount));
                    CtVector3D hips = model.GetBonePosition("Hips");
                    CtVector3D[] bones = new CtVector3D[BoneNames.Values.Length];
                    for (int b = 0; b < bones.Length; b++)
                    {
                        bones[b] = model.GetBonePosition(BoneNames.Values[b]) - hips;
                    }
                    info.HeadTrajectory.Add(model.GetBonePosition("Head") - hips);
                    CtVector3D across = model.GetBonePosition("LeftHip") - model.GetBonePosition("RightHip");
                    // Facing is the way the hips' left-to-right line turns from +X.
                    double direction = Math.Atan2(-across.Z, across.X);
                    if (s == 0)
                    {
                        firstHips = hips;
                        info.InitialPoseVectors = bones;
                        info.InitialDirection = direction;
                    }
                    else
                    {
                        for (int b = 0; b < bones.Length; b++) moved += CtVector3D.GetDistance(bones[b], previous[b]);
                    }
                    if (s == sampleCount)
                    {
                        info.LastPoseVectors = bones;
                        info.LastDirection = direction;
                        info.Displacement = hips - firstHips;
                    }
                    previous = bones;
                }
                info.Intensity = (float)(moved / Math.Max(1, motion.BeatCount));
                return info;
            }
        }
    }
}
