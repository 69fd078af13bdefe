namespace MotionStudio
{
    /// <summary>
    /// The kinds of file the resource list keeps.
    /// </summary>
    public enum DataResourceType
    {
        PlayableObject,
        DanceModel,
        DanceMotion,
        SongInformation,
        Stage,
        PlayList,
    }

    /// <summary>
    /// Switches for testing, read from their own file (LanroviaApplicationSetting.LoadTestMode).
    /// </summary>
    public class DebugModeSetting
    {
        public bool CharacterStageLoadTest;
    }

    public delegate void SendSystemInfohandler();

    /// <summary>
    /// The build's signs: empty for a release.
    /// </summary>
    public static class Resource
    {
        public const string BetaSign = "";
        public const string CreatorSign = "";
        public const string Copyright = "LorneRa Corporation";
        public const string PoweredBy = "Lanrovia";
    }
}
