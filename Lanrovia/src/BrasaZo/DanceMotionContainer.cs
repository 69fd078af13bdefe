/*
 * Turns a dance motion into a fixed-size feature vector by posing a model at evenly spaced times
 * and recording body-part positions. It also holds a 2D location, thumbnails and SOM data that are
 * set from outside. FeatureVector stays null until ComputeFeatureVector runs, and that call
 * changes the pose of the model it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Lanrovia.Common.Analyze;

namespace BrasaZo
{
    using Lanrovia.Common;
    using Lanrovia.Common.DanceMotion;
    using Lanrovia.Common.Model;
    using CTUtilCLR;

    public class DanceMotionContainer
    {
        public Bitmap[] Thumbnails = new Bitmap[3];

        public DanceMotion Motion;

        private CtVector2D location = new CtVector2D();

        public MsVector featureVector;

        public CtvSomData somData;

        public DanceMotionContainer(IDanceMotion motion)
        {
            // Motion stays null when the argument is not a DanceMotion, and ComputeFeatureVector
            // then has no motion to read.
            this.Motion = motion as DanceMotion;
        }

        public CtVector2D Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public MsVector FeatureVector
        {
	        get 
	        {
                return this.featureVector;
            }
        }

        /// <summary>
        /// Calculate Feature Vector 
        /// </summary>
        /// <param name="dancer"></param>
        public void ComputeFeatureVector(IDanceModel dancer)
        {
            // 8 parts × 3 axes × 16 samples = 384 entries, which the loops below fill exactly.
            this.featureVector = new MsVector(384);

            DanceMotionInformation info = Motion.GetDanceMotionInformation(dancer);

            // Number of elements of Feature Vector per Part: number of samples x 3
            int length = info.HeadTrajectory.Count;
   
            // Parts shape track: Head, shoulder to wrist, shoulder to ankle 8 points
            List<CtVector3D>[] trajs = new List<CtVector3D>[8];
            for (int i = 0; i < trajs.Length; i++)
            {
                trajs[i] = new List<CtVector3D>();
            }
   
            // Sample 16 poses across the motion
            for (int i = 0; i < 16; i++)
            {
                // i/15 spreads the samples from beat 0 to BeatCount inclusive; with 8 beats,
                // sample 5 is at 5/15 × 8 ≈ 2.67 beats. The model is left in the pose at
                // BeatCount.
                dancer.SetPose(Motion.GetPose(i / 15d * Motion.BeatCount));

                var hips = dancer.GetBonePosition("Hips");

                CtVector3D hipsabs = hips;
                // Only the hips keep an absolute position, with X replaced by its magnitude, so an
                // offset of the same size to the left or the right gives the same value.
                hipsabs.X = Math.Abs(hips.X);

                trajs[0].Add(hipsabs);
                trajs[1].Add(dancer.GetBonePosition("Head")            - hips);
                // Adding both sides and subtracting twice the hips gives the sum of the left and
                // right offsets from the hips, so each pair of joints yields one trajectory.
                trajs[2].Add(dancer.GetBonePosition("LeftShoulder")    + dancer.GetBonePosition("RightShoulder") - hips * 2);
                trajs[3].Add(dancer.GetBonePosition("LeftElbow")       + dancer.GetBonePosition("RightElbow")    - hips * 2);
                trajs[4].Add(dancer.GetBonePosition("LeftWrist")       + dancer.GetBonePosition("RightWrist")    - hips * 2);
                trajs[5].Add(dancer.GetBonePosition("LeftHip")         + dancer.GetBonePosition("RightHip")      - hips * 2);
                trajs[6].Add(dancer.GetBonePosition("LeftKnee")        + dancer.GetBonePosition("RightKnee")     - hips * 2);
                trajs[7].Add(dancer.GetBonePosition("LeftAnkle")       + dancer.GetBonePosition("RightAnkle")    - hips * 2);
            }

            int featureCount = 0;
            for (int part = 0; part < trajs.Length; part++)
            {
                // Dimension conversion to float[3, length]
                float[,] swap = new float[3, trajs[part].Count];
                for (int f = 0; f < swap.GetLength(1); f++)
                {
                    swap[0, f] = trajs[part][f].X;
                    swap[1, f] = trajs[part][f].Y;
                    swap[2, f] = trajs[part][f].Z;
                }
                
                // Extract and assign XYZ dimensions
                for (int d = 0; d < 3; d++)
                {
                    // The layout is part-major, then axis, then sample: index = part × 48 + axis ×
                    // 16 + sample. For example, part 2, axis Y, sample 5 goes to index 117.
                    for (int f = 0; f < swap.GetLength(1); f++)
                    {
                        this.featureVector[featureCount] = swap[d, f];
                        featureCount++;
                    }
                }
            }

            this.featureVector /= 50d;
        }
    }
}
