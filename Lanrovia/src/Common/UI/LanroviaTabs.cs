using System.Drawing;
using System.Windows.Forms;
using Lanrovia.Common.DataManager;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// The player window that hosts the tabs and plays songs.
    /// </summary>
    public interface ILanroviaTabOwner
    {
        /// <summary>
        /// Queues the audio files for analysis (into the playlist, when given); with autoPlay the
        /// first loaded song plays.
        /// </summary>
        void LoadSongs(string[] files, LanroviaPlayList playList, bool autoPlay);
        LanroviaPlayableObject CurrentPlayingObject { get; set; }
        bool IsPlaying { get; }
        void Play();
    }

    public static class LanroviaTabOwnerManager
    {
        public static ILanroviaTabOwner TabOwner { get; set; }
    }

    public enum TabState
    {
        Normal,
        Active,
    }

    /// <summary>
    /// A tab of the player window.
    /// </summary>
    public interface ILanroviaTabContainer
    {
        string TabTitle { get; set; }
        RectangleF TabRegion { get; set; }
        TabState CurrentTabState { get; set; }
        bool IsTabHovered { get; set; }
        Control TabUserControl { get; }
        void OnTabContainerResized(SizeF clientSize);
        void TabActivate(SizeF clientSize);
        void TabDisactivate(SizeF clientSize);
    }
}
