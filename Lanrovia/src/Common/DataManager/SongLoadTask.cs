using System;
using Lanrovia.SongLoader;

namespace Lanrovia.Common.DataManager
{
    public enum SongLoadTaskState
    {
        Waiting,
        Analyzing,
        OK,
        Error,
    }

    /// <summary>
    /// One audio file waiting for, or in, analysis.
    /// </summary>
    public class SongLoadTask
    {
        public readonly string FileName;
        /// <summary>
        /// The playlist the song goes to when loaded, or null.
        /// </summary>
        public readonly LanroviaPlayList PlayList;
        public readonly bool AutoList;
        public readonly bool AutoListAndPlay;
        public readonly SongLoaderOriginal SongLoader = new SongLoaderOriginal();

        public SongLoadTaskState State { get; internal set; }
        /// <summary>
        /// The song once loaded (State OK).
        /// </summary>
        public LanroviaPlayableObject PlayableObject { get; internal set; }

        public SongLoadTask(string fileName, LanroviaPlayList playList, bool autoList, bool autoListAndPlay)
        {
            FileName = fileName;
            PlayList = playList;
            AutoList = autoList;
            AutoListAndPlay = autoListAndPlay;
            State = SongLoadTaskState.Waiting;
        }
    }

    public class SongLoadedEventArgs : EventArgs
    {
        public readonly SongLoadTask Task;

        public SongLoadedEventArgs(SongLoadTask task)
        {
            Task = task;
        }
    }
}
