using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lanrovia.Common.Song;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// The player's library: songs, playable objects, playlists, motions, song load tasks and play
    /// history. One per process (GetManager).
    /// </summary>
    public class LanroviaDataManager
    {
        private static LanroviaDataManager manager = new LanroviaDataManager();

        public static LanroviaDataManager GetManager()
        {
            return manager;
        }

        private readonly List<LanroviaPlayableObject> playableObjects = new List<LanroviaPlayableObject>();
        private readonly List<SongInformation> songInformations = new List<SongInformation>();
        private readonly List<SongInformation> addedSongInformations = new List<SongInformation>();
        private readonly List<LanroviaPlayList> playLists = new List<LanroviaPlayList>();
        private readonly List<PlayHistory> playHistories = new List<PlayHistory>();
        private readonly List<MotionPack> motionPacks = new List<MotionPack>();
        private readonly Queue<SongLoadTask> loadTasks = new Queue<SongLoadTask>();
        private Thread loadThread;

        /// <summary>
        /// Copies, taken under the lock the load thread adds under.
        /// </summary>
        public List<LanroviaPlayableObject> PlayableObjectList { get { lock (playableObjects) return new List<LanroviaPlayableObject>(playableObjects); } }
        public List<SongInformation> SongInformationList { get { lock (playableObjects) return new List<SongInformation>(songInformations); } }
        public List<LanroviaPlayList> PlayLists { get { return playLists; } }
        public List<MotionPack> MotionPacks { get { return motionPacks; } }
        public List<PlayHistory> PlayHistoryList { get { return playHistories; } }
        public LanroviaPlayList CurrentPlayList { get; set; }

        /// <summary>
        /// Songs analysed in this run.
        /// </summary>
        public SongInformation[] AddedSongInformationList
        {
            get { lock (addedSongInformations) return addedSongInformations.ToArray(); }
        }

        public int PlayHistoryCount
        {
            get { lock (playHistories) return playHistories.Count; }
        }

        public void AddSongInformation(SongInformation si)
        {
            lock (playableObjects)
            {
                if (!songInformations.Contains(si)) songInformations.Add(si);
            }
        }

        public void AddPlayableObject(LanroviaPlayableObject mpo)
        {
            lock (playableObjects)
            {
                if (!playableObjects.Contains(mpo)) playableObjects.Add(mpo);
            }
        }

        /// <summary>
        /// Removes the song from the library and from every playlist, and deletes its saved
        /// analysis and playable-object files, so the saved resource list drops them.
        /// </summary>
        public void RemovePlayableObject(LanroviaPlayableObject mpo)
        {
            lock (playableObjects)
            {
                playableObjects.Remove(mpo);
                songInformations.Remove(mpo.SongInformation);
                foreach (LanroviaPlayList pl in playLists) pl.PlayList.Remove(mpo);
            }
            foreach (string file in new[] { mpo.SavedFileName, mpo.SongInformation.SavedFileName })
            {
                if (!string.IsNullOrEmpty(file)) File.Delete(file);
            }
            if (PlayableObjectRemoved != null) PlayableObjectRemoved(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when a song has left the library and its playlists.
        /// </summary>
        public event EventHandler PlayableObjectRemoved;

        public void SortPlayableObject(Comparison<LanroviaPlayableObject> comparison)
        {
            lock (playableObjects)
            {
                // OrderBy is a stable sort, so equal keys keep their order.
                List<LanroviaPlayableObject> sorted = playableObjects.OrderBy(p => p, Comparer<LanroviaPlayableObject>.Create(comparison)).ToList();
                playableObjects.Clear();
                playableObjects.AddRange(sorted);
            }
        }

        /// <summary>
        /// A new playlist with a name no playlist has yet; it is not added.
        /// </summary>
        public LanroviaPlayList CreateNewPlayList()
        {
            string name = "PlayList";
            for (int i = 1; playLists.Any(p => p.ListName == name); i++)
            {
                name = string.Format("PlayList({0})", i);
            }
            return new LanroviaPlayList(name);
        }

        public void AddPlayList(LanroviaPlayList playList)
        {
            if (!playLists.Contains(playList)) playLists.Add(playList);
        }

        public bool RemovePlayList(LanroviaPlayList playList)
        {
            return playLists.Remove(playList);
        }

        public void AddPlayHistory(PlayHistory history)
        {
            lock (playHistories) playHistories.Add(history);
        }

        public void ClearPlayHistory()
        {
            lock (playHistories) playHistories.Clear();
        }

        /// <summary>
        /// Raised when a load task is queued, when its analysis starts, and when it ends (OK or Error).
        /// </summary>
        public event EventHandler<SongLoadedEventArgs> LoadTaskPosted;
        public event EventHandler<SongLoadedEventArgs> LoadTaskStarted;
        public event EventHandler<SongLoadedEventArgs> LoadTaskFinished;

        /// <summary>
        /// Keeps an analysed song (saves it and adds it to the library) and gives its playable
        /// object; set by the player, whose folders the files go to.
        /// </summary>
        public Func<SongInformation, LanroviaPlayableObject> SongLoadedHandler;

        /// <summary>
        /// Queues the file for analysis; the songs are analysed one at a time off the calling thread.
        /// </summary>
        public SongLoadTask PostLoadTask(string fileName, LanroviaPlayList playList, bool autoList, bool autoListAndPlay)
        {
            SongLoadTask task = new SongLoadTask(fileName, playList, autoList, autoListAndPlay);
            Thread start = null;
            lock (loadTasks)
            {
                loadTasks.Enqueue(task);
                if (loadThread == null)
                {
                    start = loadThread = new Thread(processLoadTasks);
                    loadThread.IsBackground = true;
                }
            }
            // Listeners hear of the task before its analysis can start.
            raise(LoadTaskPosted, task);
            if (start != null) start.Start();
            return task;
        }

        private void raise(EventHandler<SongLoadedEventArgs> handler, SongLoadTask task)
        {
            if (handler != null) handler(this, new SongLoadedEventArgs(task));
        }

        private void processLoadTasks()
        {
            while (true)
            {
                SongLoadTask task;
                lock (loadTasks)
                {
                    if (loadTasks.Count == 0)
                    {
                        loadThread = null;
                        return;
                    }
                    task = loadTasks.Dequeue();
                }
                task.State = SongLoadTaskState.Analyzing;
                raise(LoadTaskStarted, task);
                try
                {
                    SongInformation si = task.SongLoader.Load(task.FileName);
                    if (si != null && SongLoadedHandler != null)
                    {
                        task.PlayableObject = SongLoadedHandler(si);
                    }
                    if (task.PlayableObject != null)
                    {
                        lock (addedSongInformations) addedSongInformations.Add(si);
                        if (task.PlayList != null)
                        {
                            lock (task.PlayList.PlayList)
                            {
                                if (!task.PlayList.PlayList.Contains(task.PlayableObject)) task.PlayList.PlayList.Add(task.PlayableObject);
                            }
                        }
                        task.State = SongLoadTaskState.OK;
                    }
                    else
                    {
                        task.State = SongLoadTaskState.Error;
                    }
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("Load " + task.FileName, ex);
                    task.State = SongLoadTaskState.Error;
                }
                raise(LoadTaskFinished, task);
            }
        }
    }
}
