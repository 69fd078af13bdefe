/*
 * Presents one LanroviaPlayList as the list of music items a view shows. Finished songs live in
 * the playlist's own List, always read and changed under a lock on that list. Songs still loading
 * are kept apart in the base class's _loadNotYetFinishedMusics, keyed by their SongLoadTask. When
 * a task finishes, OnLoadTaskFinished moves its song into the playlist, where add keeps each song
 * listed once. Every public change ends with RaiseItemsChanged so the view can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common.DataManager;

namespace MotionStudio.ViewModels
{
    /// <summary>
    /// One playlist's songs, with the songs still loading into it.
    /// </summary>
    class PlayListViewModel : AbstractMusicListViewItemsSource
    {
        public readonly PlayListsListViewModel Owner;
        public readonly LanroviaPlayList SourcePlayList;

        public PlayListViewModel(PlayListsListViewModel owner, LanroviaPlayList source, Action<Action> beginInvokeByUIThread)
            : base(beginInvokeByUIThread)
        {
            Owner = owner;
            SourcePlayList = source;
        }

        public string Name
        {
            get { return SourcePlayList.ListName; }
        }

        public override IEnumerable<IMusicItem> Items
        {
            get
            {
                LanroviaPlayableObject[] songs;
                // A copy is taken under the lock so the list can be enumerated without holding it.
                // The loading entries are appended after all finished songs.
                lock (SourcePlayList.PlayList) songs = SourcePlayList.PlayList.ToArray();
                return songs.Select(mpo => (IMusicItem)CreatePlayableMusicItem(mpo))
                    .Concat(_loadNotYetFinishedMusics.Values.Cast<IMusicItem>()).ToList();
            }
        }

        /// <summary>
        /// Adds a library song, or a loading one (it joins when loaded); a song is listed once.
        /// </summary>
        public void AddMusicItem(IMusicItem item)
        {
            // A playable item joins the playlist directly. A loading item goes through its task,
            // so both kinds end up in the same place.
            if (item is IPlayableMusicItem)
            {
                add(((IPlayableMusicItem)item).PlayableObj);
                RaiseItemsChanged();
            }
            else if (item is ILoadingMusicItem)
            {
                AddMusicItem(((ILoadingMusicItem)item).Task);
            }
        }

        public void AddMusicItem(SongLoadTask task)
        {
            // A task that has already finished is added as a song at once. Otherwise it waits as
            // one loading entry, and adding the same task twice keeps a single entry.
            if (task.State == SongLoadTaskState.OK)
            {
                add(task.PlayableObject);
            }
            else if (!_loadNotYetFinishedMusics.ContainsKey(task))
            {
                _loadNotYetFinishedMusics.Add(task, CreateLoadingMusicItem(task, MusicItemStatus.Waiting));
            }
            // This is raised even when nothing changed, for example when a duplicate song or task
            // was added.
            RaiseItemsChanged();
        }

        private void add(LanroviaPlayableObject mpo)
        {
            lock (SourcePlayList.PlayList)
            {
                // Contains skips a song already in the list, so adding it twice leaves one copy.
                if (!SourcePlayList.PlayList.Contains(mpo)) SourcePlayList.PlayList.Add(mpo);
            }
        }

        /// <summary>
        /// The song of a finished load task joins the playlist through add, so it cannot be
        /// duplicated.
        /// </summary>
        protected override void OnLoadTaskFinished(SongLoadTask task)
        {
            add(task.PlayableObject);
        }

        public void RemoveMusicItems(IMusicItem[] items)
        {
            foreach (IMusicItem item in items)
            {
                if (item is IPlayableMusicItem)
                {
                    lock (SourcePlayList.PlayList) SourcePlayList.PlayList.Remove(((IPlayableMusicItem)item).PlayableObj);
                }
                else if (item is ILoadingMusicItem)
                {
                    // Removing a loading entry only drops it from this view's waiting entries.
                    // Items of any other kind are ignored.
                    _loadNotYetFinishedMusics.Remove(((ILoadingMusicItem)item).Task);
                }
            }
            RaiseItemsChanged();
        }

        public void MoveMusicItemUpward(IMusicItem item)
        {
            move(item, -1);
        }

        public void MoveMusicItemDownward(IMusicItem item)
        {
            move(item, 1);
        }

        /// <summary>
        /// Swaps the song with its neighbour; at either end nothing moves.
        /// </summary>
        private void move(IMusicItem item, int step)
        {
            IPlayableMusicItem playable = item as IPlayableMusicItem;
            if (playable == null) return;
            lock (SourcePlayList.PlayList)
            {
                List<LanroviaPlayableObject> list = SourcePlayList.PlayList;
                int index = list.IndexOf(playable.PlayableObj);
                // For example, with [A, B, C], moving B up gives index 1 and to 0, which results
                // in [B, A, C]. Moving A up gives to = -1, so the method returns with no change
                // and no event.
                int to = index + step;
                // This also covers a song not found in the list (index -1). In that case no event
                // is raised.
                if (index < 0 || to < 0 || to >= list.Count) return;
                list[index] = list[to];
                list[to] = playable.PlayableObj;
            }
            RaiseItemsChanged();
        }
    }
}
