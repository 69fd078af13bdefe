// Stand-in for the model engine's dance model (OMP.OmpDanceModel): not the real character engine.
// Its skeleton is the 19 bones of the player's default bone list, placed by forward kinematics
// from the pose it is given, so bone positions follow the dance. It draws nothing.
using System;
using System.Collections.Generic;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;

namespace OMP
{
    public class OmpDanceModel : IDanceModel
    {
        /// <summary>
        /// Each bone's parent and its rest offset from that parent (the model stands about 17
        /// units tall, facing -Z, its left side at +X).
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, CtVector3D>> skeleton = new Dictionary<string, KeyValuePair<string, CtVector3D>>
        {
            { "Hips", bone(null, 0, 9, 0) },
            { "Chest", bone("Hips", 0, 1.5f, 0) }, { "Chest2", bone("Chest", 0, 1.5f, 0) },
            { "Neck", bone("Chest2", 0, 1.5f, 0) }, { "Head", bone("Neck", 0, 1, 0) },
            { "LeftCollar", bone("Chest2", 0.5f, 1.2f, 0) }, { "LeftShoulder", bone("LeftCollar", 1.2f, 0, 0) },
            { "LeftElbow", bone("LeftShoulder", 2.5f, 0, 0) }, { "LeftWrist", bone("LeftElbow", 2.3f, 0, 0) },
            { "RightCollar", bone("Chest2", -0.5f, 1.2f, 0) }, { "RightShoulder", bone("RightCollar", -1.2f, 0, 0) },
            { "RightElbow", bone("RightShoulder", -2.5f, 0, 0) }, { "RightWrist", bone("RightElbow", -2.3f, 0, 0) },
            { "LeftHip", bone("Hips", 0.9f, -0.5f, 0) }, { "LeftKnee", bone("LeftHip", 0, -4, 0) }, { "LeftAnkle", bone("LeftKnee", 0, -4, 0) },
            { "RightHip", bone("Hips", -0.9f, -0.5f, 0) }, { "RightKnee", bone("RightHip", 0, -4, 0) }, { "RightAnkle", bone("RightKnee", 0, -4, 0) },
        };

        private static KeyValuePair<string, CtVector3D> bone(string parent, float x, float y, float z)
        {
            return new KeyValuePair<string, CtVector3D>(parent, new CtVector3D(x, y, z));
        }

        private Dictionary<string, CtVector3D> positions = new Dictionary<string, CtVector3D>();
        private Dictionary<string, double[]> rotations = new Dictionary<string, double[]>();

        public string FileName { get; private set; }

        public OmpDanceModel(string modelFile, CtGraphicsInterface gi)
        {
            FileName = modelFile;
            SetPose(new DancePose(BoneNames.Values));
        }

        public void SetPose(DancePose pose)
        {
            positions.Clear();
            rotations.Clear();
            // BoneNames lists every parent before its children.
            foreach (string name in BoneNames.Values)
            {
                KeyValuePair<string, CtVector3D> b = skeleton[name];
                double[] local = euler(pose.GetRotation(name));
                if (b.Key == null)
                {
                    positions[name] = b.Value + pose.RootPosition;
                    rotations[name] = local;
                }
                else
                {
                    double[] parent = rotations[b.Key];
                    positions[name] = positions[b.Key] + apply(parent, b.Value);
                    rotations[name] = mul(parent, local);
                }
            }
        }

        public CtVector3D GetBonePosition(string boneName)
        {
            CtVector3D p;
            return positions.TryGetValue(boneName, out p) ? p : CtVector3D.Zero;
        }

        /// <summary>
        /// Rz * Ry * Rx of the angles in degrees, as a row-major 3x3 matrix for column vectors.
        /// </summary>
        private static double[] euler(CtVector3D deg)
        {
            double x = deg.X * Math.PI / 180, y = deg.Y * Math.PI / 180, z = deg.Z * Math.PI / 180;
            double[] rx = { 1, 0, 0, 0, Math.Cos(x), -Math.Sin(x), 0, Math.Sin(x), Math.Cos(x) };
            double[] ry = { Math.Cos(y), 0, Math.Sin(y), 0, 1, 0, -Math.Sin(y), 0, Math.Cos(y) };
            double[] rz = { Math.Cos(z), -Math.Sin(z), 0, Math.Sin(z), Math.Cos(z), 0, 0, 0, 1 };
            return mul(rz, mul(ry, rx));
        }

        private static double[] mul(double[] a, double[] b)
        {
            double[] r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            return r;
        }

        private static CtVector3D apply(double[] m, CtVector3D v)
        {
            return new CtVector3D(
                (float)(m[0] * v.X + m[1] * v.Y + m[2] * v.Z),
                (float)(m[3] * v.X + m[4] * v.Y + m[5] * v.Z),
                (float)(m[6] * v.X + m[7] * v.Y + m[8] * v.Z));
        }
    }
}
