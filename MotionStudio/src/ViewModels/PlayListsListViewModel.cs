/*
 * Presents the data manager's playlists as cached view models for a playlist list view, and keeps
 * the selection in the manager's CurrentPlayList rather than in this object. The constructor
 * subscribes to the manager's LoadTaskPosted event. Each posted task is marshalled to the UI
 * thread, and qualifying tasks are added to the currently selected playlist. Changes made here
 * (create, delete, rename, select) are pushed to the manager first, then announced through
 * ItemsChanged and SelectedPlayListChanged. Dispose disposes every cached view model and
 * unsubscribes the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common.DataManager;

namespace MotionStudio.ViewModels
{
    class PlayListsListViewModel :
        IPlayListsListViewItemsSource, IDisposable
    {
        /// <summary>
        /// Kept in a field so that Dispose can remove the exact delegate instance it subscribed.
        /// </summary>
        private readonly EventHandler<SongLoadedEventArgs> _loadTaskPosted;
        private readonly System.Action<System.Action> _beginInvokeByUIThread;

        private readonly LanroviaDataManager _manager = LanroviaDataManager.GetManager();
        /// <summary>
        /// Each manager playlist maps to a single view model, so Items and SelectedPlayList hand
        /// out the same object for the same playlist; entries are added lazily by getItem and never
        /// removed here.
        /// </summary>
        private readonly Dictionary<LanroviaPlayList, PlayListViewModel> _playListViewModels = new Dictionary<LanroviaPlayList, PlayListViewModel>();

        public PlayListsListViewModel(System.Action<System.Action> beginInvokeByUIThread)
        {
            _beginInvokeByUIThread = beginInvokeByUIThread;
            _loadTaskPosted = (sender, e) =>
            {
                beginInvokeByUIThread(
                    () =>
                    {
                        // A task counts only if it is flagged for auto-listing or carries a
                        // playlist; if nothing is selected at that moment, the task is dropped.
                        if (e.Task.AutoList || e.Task.AutoListAndPlay || e.Task.PlayList != null)
                        {
                            if (SelectedPlayList != null)
                            {
                                SelectedPlayList.AddMusicItem(e.Task);
                            }
                        }
                    });
            };
            _manager.LoadTaskPosted += _loadTaskPosted;
        }

        public void Dispose()
        {
            foreach (PlayListViewModel item in _playListViewModels.Values)
            {
                item.Dispose();
            }
            _manager.LoadTaskPosted -= _loadTaskPosted;
        }

        public IEnumerable<PlayListViewModel> Items
        {
            get
            {
                // Lazy: each enumeration re-reads the manager's list and creates view models for
                // playlists not seen before.
                return _manager.PlayLists
                    .Select(key => getItem(key));
            }
        }

        public event EventHandler ItemsChanged;

        private void raiseItemsChanged()
        {
            if (ItemsChanged != null)
            {
                ItemsChanged(this, EventArgs.Empty);
            }
        }

        public PlayListViewModel SelectedPlayList
        {
            get
            {
                // The getter goes through the cache, so repeated reads return the same instance.
                return _manager.CurrentPlayList != null ?
                    getItem(_manager.CurrentPlayList) : null;
            }
            set
            {
                LanroviaPlayList newPlayList = value != null ? value.SourcePlayList : null;
                // Compares the underlying playlists, so re-selecting the current one raises no
                // event; null clears the selection.
                if (_manager.CurrentPlayList != newPlayList)
                {
                    _manager.CurrentPlayList = newPlayList;
                    raiseSelectedPlayListChanged();
                }
            }
        }

        public event EventHandler SelectedPlayListChanged;

        private void raiseSelectedPlayListChanged()
        {
            if (SelectedPlayListChanged != null)
            {
                SelectedPlayListChanged(this, EventArgs.Empty);
            }
        }

        private PlayListViewModel getItem(LanroviaPlayList key)
        {
            PlayListViewModel value;
            if (!_playListViewModels.TryGetValue(key, out value))
            {
                value = new PlayListViewModel(this, key, _beginInvokeByUIThread);
                _playListViewModels.Add(key, value);
            }
            return value;
        }

        public void CreateNewPlayList()
        {
            // The playlist is added to the manager and ItemsChanged is raised before it is
            // selected, so listeners already see it in Items when SelectedPlayListChanged fires.
            LanroviaPlayList newPlayList = _manager.CreateNewPlayList();
            _manager.AddPlayList(newPlayList);
            raiseItemsChanged();
            PlayListViewModel viewModel = getItem(newPlayList);

            SelectedPlayList = viewModel;
        }

        public void DeleteSelectedPlayList()
        {
            if (SelectedPlayList != null)
            {
                // Nothing is raised when the manager reports that the removal did not happen.
                if (_manager.RemovePlayList(SelectedPlayList.SourcePlayList))
                {
                    raiseItemsChanged();
                    // Clearing the selection also raises SelectedPlayListChanged through the
                    // setter.
                    SelectedPlayList = null;
                }
            }
        }

        public void ChangeSelectedPlayListName(string newName)
        {
            if (SelectedPlayList != null)
            {
                if (SelectedPlayList.Name != newName)
                {
                    string targetName = newName;
                    int count = 0;
                    // Appends a counter until no playlist has the name, e.g. "Rock" taken gives
                    // "Rock(1)", and if that is taken too, "Rock(2)"; the selected playlist's
                    // current name differs from newName, so it cannot block its own rename.
                    while (Items.Any(item => item.Name == targetName))
                    {
                        targetName = string.Format("{0}({1})", newName, ++count);
                    }
                    // The name is written straight to the source playlist, so both change events
                    // have to be raised by hand.
                    SelectedPlayList.SourcePlayList.ListName = targetName;

                    raiseItemsChanged();
                    raiseSelectedPlayListChanged();
                }
            }
        }
    }
}
