using System.Collections.Generic;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    public interface IDanceMotion
    {
        /// <summary>
        /// Also what ToString gives.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Length in beats: 2, 4 or 8.
        /// </summary>
        int BeatCount { get; }
        bool IsRepeatable { get; }
        /// <summary>
        /// The pose at a beat from 0 (first pose) to BeatCount (last pose).
        /// </summary>
        DancePose GetPose(double beat);
        /// <summary>
        /// The motion's figures on the model: those made by CreateDanceMotionInformation, or made now.
        /// </summary>
        DanceMotionInformation GetDanceMotionInformation(IDanceModel model);
        void CreateDanceMotionInformation(IDanceModel model, DanceMotionInformationFactory factory);
    }

    /// <summary>
    /// A motion of its own (not a sequence), with the tags the dance maker chooses by.
    /// </summary>
    public interface IDanceMotionLeaf : IDanceMotion
    {
        List<string> Tags { get; }
    }
}
