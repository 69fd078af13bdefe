/*
 * Defines the rows shown in music list views: a library song, or a song whose load task is still
 * running. Each row reports a status and column text. Songs are compared by their playable object
 * and loading rows by their task, so rebuilt rows equal the old ones. The abstract source
 * subscribes to the data manager's load and removal events and replays them on the UI thread
 * through a supplied callback. It keeps a dictionary of the load tasks it shows and raises
 * ItemsChanged so the views refresh; Dispose removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanrovia.Common.DataManager;

namespace MotionStudio
{
    public enum MusicItemColumns
    {
        Title,
        Artist,
        Album,
    }

    /// <summary>
    /// The names are the keys of the list views' status images.
    /// </summary>
    public enum MusicItemStatus
    {
        Waiting,
        Analyzing,
        OK,
        Error,
    }

    /// <summary>
    /// A row of a music list: a library song, or a song still loading.
    /// </summary>
    public interface IMusicItem
    {
        MusicItemStatus Status { get; }
        string GetText(MusicItemColumns column);
    }

    public interface IPlayableMusicItem : IMusicItem
    {
        LanroviaPlayableObject PlayableObj { get; }
    }

    public interface ILoadingMusicItem : IMusicItem
    {
        SongLoadTask Task { get; }
    }

    public interface IMusicListViewItemsSource
    {
        IEnumerable<IMusicItem> Items { get; }
        event EventHandler ItemsChanged;
    }

    /// <summary>
    /// Equal to any item of the same song, so a selection survives the list being rebuilt.
    /// </summary>
    class PlayableMusicItem : IPlayableMusicItem
    {
        public LanroviaPlayableObject PlayableObj { get; private set; }

        public PlayableMusicItem(LanroviaPlayableObject mpo)
        {
            PlayableObj = mpo;
        }

        public MusicItemStatus Status
        {
            // Checked against the disk on every read, so a song whose file is deleted shows Error
            // on the next refresh.
            get { return File.Exists(PlayableObj.SongInformation.MusicFileName) ? MusicItemStatus.OK : MusicItemStatus.Error; }
        }

        public string GetText(MusicItemColumns column)
        {
            switch (column)
            {
                // Missing tags show as empty text, never null.
                case MusicItemColumns.Artist: return PlayableObj.SongInformation.Artist ?? "";
                case MusicItemColumns.Album: return PlayableObj.SongInformation.Album ?? "";
                // Title and any other column fall through to the song name.
                default: return PlayableObj.SongInformation.SongName ?? "";
            }
        }

        public override bool Equals(object obj)
        {
            PlayableMusicItem other = obj as PlayableMusicItem;
            // Compares the playable objects by reference.
            return other != null && other.PlayableObj == PlayableObj;
        }

        public override int GetHashCode()
        {
            return PlayableObj.GetHashCode();
        }
    }

    /// <summary>
    /// Follows its load task; equal to any item of the same task.
    /// </summary>
    class LoadingMusicItem : ILoadingMusicItem
    {
        /// <summary>
        /// Used for any task state other than Analyzing, OK or Error, so each list can choose how a
        /// queued task looks.
        /// </summary>
        private readonly MusicItemStatus waitingStatus;

        public SongLoadTask Task { get; private set; }

        public LoadingMusicItem(SongLoadTask task, MusicItemStatus status)
        {
            Task = task;
            waitingStatus = status;
        }

        public MusicItemStatus Status
        {
            get
            {
                switch (Task.State)
                {
                    case SongLoadTaskState.Analyzing: return MusicItemStatus.Analyzing;
                    case SongLoadTaskState.OK: return MusicItemStatus.OK;
                    case SongLoadTaskState.Error: return MusicItemStatus.Error;
                    default: return waitingStatus;
                }
            }
        }

        public string GetText(MusicItemColumns column)
        {
            // Only the title column has text while loading: a task for "Song.mp3" shows "Song".
            return column == MusicItemColumns.Title ? Path.GetFileNameWithoutExtension(Task.FileName) : "";
        }

        public override bool Equals(object obj)
        {
            LoadingMusicItem other = obj as LoadingMusicItem;
            return other != null && other.Task == Task;
        }

        public override int GetHashCode()
        {
            return Task.GetHashCode();
        }
    }

    /// <summary>
    /// A music list fed from the data manager: it follows the load tasks it shows on the UI thread.
    /// </summary>
    abstract class AbstractMusicListViewItemsSource : IMusicListViewItemsSource, IDisposable
    {
        protected readonly LanroviaDataManager _manager = LanroviaDataManager.GetManager();
        /// <summary>
        /// Tasks this list shows as loading; the subclass fills it and the load handler removes
        /// tasks that finish OK.
        /// </summary>
        protected readonly Dictionary<SongLoadTask, ILoadingMusicItem> _loadNotYetFinishedMusics = new Dictionary<SongLoadTask, ILoadingMusicItem>();
        private readonly EventHandler<SongLoadedEventArgs> _loadTaskChanged;
        private readonly EventHandler _playableObjectRemoved;

        protected AbstractMusicListViewItemsSource(Action<Action> beginInvokeByUIThread)
        {
            // The manager's events may arrive on another thread, so the handler does its work
            // inside beginInvokeByUIThread.
            _loadTaskChanged = (sender, e) =>
            {
                beginInvokeByUIThread(() =>
                {
                    // Events for tasks this list does not show are ignored.
                    if (!_loadNotYetFinishedMusics.ContainsKey(e.Task)) return;
                    // A task that ends in Error stays in the dictionary, so its row keeps showing
                    // the Error status.
                    if (e.Task.State == SongLoadTaskState.OK)
                    {
                        OnLoadTaskFinished(e.Task);
                        // OnLoadTaskFinished runs before the task is removed, so the subclass can
                        // still see it in the dictionary.
                        _loadNotYetFinishedMusics.Remove(e.Task);
                    }
                    // Raised for starts and for finishes of either outcome, so status icons
                    // update.
                    RaiseItemsChanged();
                });
            };
            _manager.LoadTaskStarted += _loadTaskChanged;
            _manager.LoadTaskFinished += _loadTaskChanged;
            _playableObjectRemoved = (sender, e) => beginInvokeByUIThread(RaiseItemsChanged);
            _manager.PlayableObjectRemoved += _playableObjectRemoved;
        }

        public abstract IEnumerable<IMusicItem> Items { get; }

        public event EventHandler ItemsChanged;

        public void RaiseItemsChanged()
        {
            EventHandler handler = ItemsChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// A task this list shows has loaded its song.
        /// </summary>
        protected virtual void OnLoadTaskFinished(SongLoadTask task)
        {
        }

        /// <summary>
        /// The manager outlives each list, so without Dispose it would keep this object alive and
        /// keep calling it.
        /// </summary>
        public virtual void Dispose()
        {
            _manager.LoadTaskStarted -= _loadTaskChanged;
            _manager.LoadTaskFinished -= _loadTaskChanged;
            _manager.PlayableObjectRemoved -= _playableObjectRemoved;
        }

        /// <summary>
        /// Subclasses build rows only through these factories, so the equality the views rely on
        /// comes from the concrete classes above.
        /// </summary>
        protected static IPlayableMusicItem CreatePlayableMusicItem(LanroviaPlayableObject mpo)
        {
            return new PlayableMusicItem(mpo);
        }

        protected static ILoadingMusicItem CreateLoadingMusicItem(SongLoadTask task, MusicItemStatus status)
        {
            return new LoadingMusicItem(task, status);
        }
    }

    interface IPlayListsListViewItemsSource
    {
        IEnumerable<ViewModels.PlayListViewModel> Items { get; }
        ViewModels.PlayListViewModel SelectedPlayList { get; }
        event EventHandler ItemsChanged;
        event EventHandler SelectedPlayListChanged;
    }
}
