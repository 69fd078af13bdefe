using CTUtilCLR;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.Model
{
    /// <summary>
    /// A character that takes dance poses.
    /// </summary>
    public interface IDanceModel
    {
        void SetPose(DancePose pose);
        /// <summary>
        /// Where the bone is in the current pose.
        /// </summary>
        CtVector3D GetBonePosition(string boneName);
    }
}
