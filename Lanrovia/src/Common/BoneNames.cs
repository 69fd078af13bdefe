namespace Lanrovia.Common
{
    /// <summary>
    /// The bones a dance pose names, root first.
    /// </summary>
    public static class BoneNames
    {
        public static readonly string[] Values = new string[]
        {
            "Hips", "Chest", "Chest2", "Neck", "Head",
            "LeftCollar", "LeftShoulder", "LeftElbow", "LeftWrist",
            "RightCollar", "RightShoulder", "RightElbow", "RightWrist",
            "LeftHip", "LeftKnee", "LeftAnkle",
            "RightHip", "RightKnee", "RightAnkle",
        };
    }
}
