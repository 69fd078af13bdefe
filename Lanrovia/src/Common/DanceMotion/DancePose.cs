using System.Collections.Generic;
using CTUtilCLR;

namespace Lanrovia.Common.DanceMotion
{
    /// <summary>
    /// A pose: each bone's rotation (Euler angles in degrees, X then Y then Z, relative to its
    /// parent) and the root's offset from its rest position.
    /// </summary>
    public class DancePose
    {
        public Dictionary<string, CtVector3D> Rotations = new Dictionary<string, CtVector3D>();
        public CtVector3D RootPosition;

        public DancePose(IEnumerable<string> boneNames)
        {
            foreach (string name in boneNames)
            {
                Rotations[name] = CtVector3D.Zero;
            }
        }

        public CtVector3D GetRotation(string boneName)
        {
            CtVector3D r;
            return Rotations.TryGetValue(boneName, out r) ? r : CtVector3D.Zero;
        }

        /// <summary>
        /// t = 0 gives a, t = 1 gives b; rotations and the root move linearly between them.
        /// </summary>
        public static DancePose Lerp(DancePose a, DancePose b, double t)
        {
            DancePose ret = new DancePose(a.Rotations.Keys);
            foreach (string name in b.Rotations.Keys)
            {
                ret.Rotations[name] = lerp(a.GetRotation(name), b.GetRotation(name), (float)t);
            }
            ret.RootPosition = lerp(a.RootPosition, b.RootPosition, (float)t);
            return ret;
        }

        private static CtVector3D lerp(CtVector3D a, CtVector3D b, float t)
        {
            return a * (1.0f - t) + b * t;
        }
    }
}
