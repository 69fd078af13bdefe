/*
 * Gives fixed English texts through read-only properties, one text per property.
 * Util.GetMusicItemStatusString maps the Waiting, Analyzing and Error statuses to their texts and
 * every other status to OK.
 */
namespace MotionStudio
{
    /// <summary>
    /// The texts the library tab's controls show.
    /// </summary>
    internal static class Strings
    {
        public static string TabTitle { get { return "Library"; } }
        public static string CommandCreateNewPlaylist { get { return "new"; } }
        public static string MusicItemColumns_Artist { get { return "Artist"; } }
        public static string MusicItemColumns_Album { get { return "Album"; } }
        /// <summary>
        /// Waiting, Analyzing and Error are the statuses the Util mapping turns into text. Any
        /// other status shows as OK.
        /// </summary>
        public static string MusicItemStatus_Waiting { get { return "Waiting"; } }
        public static string MusicItemStatus_Analyzing { get { return "Analyzing"; } }
        public static string MusicItemStatus_OK { get { return "OK"; } }
        public static string MusicItemStatus_Error { get { return "Error"; } }
        public static string MusicItemStatus_Playing { get { return "Playing"; } }
        public static string MusicItemStatus_Current { get { return "Current"; } }
        /// <summary>
        /// The Msg texts are prompts and confirmations. The two deleting texts go to
        /// Util.ShowWarningOKCancelDialog, which returns true only on OK.
        /// </summary>
        public static string MsgErrorMP3FileDoesNotExist { get { return "The music file does not exist."; } }
        public static string MsgInputPlaylistName { get { return "Enter a playlist name."; } }
        public static string MsgWarningMusicAnalysisDataDeleting { get { return "The selected songs and their analysis data will be deleted. Continue?"; } }
        public static string MsgWarningPlaylistDeleting { get { return "The selected playlist will be deleted. Continue?"; } }
    }
}
