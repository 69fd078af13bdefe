/*
 * Builds the complete music list from the manager's playable objects, followed by items for load
 * tasks that have not finished yet. Each posted load task is added on the UI thread as a Waiting
 * item, and ItemsChanged is raised. Setting OrderBy sorts the manager's playable list in place by
 * the text of the chosen column. Dispose runs the base cleanup and then unsubscribes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lanrovia.Common.DataManager;
using MotionStudio;

namespace MotionStudio.ViewModels
{
    class WholeMusicListViewModel :
        AbstractMusicListViewItemsSource
    {
        private readonly EventHandler<SongLoadedEventArgs> _loadTaskPosted;

        public WholeMusicListViewModel(System.Action<System.Action> beginInvokeByUIThread)
            : base(beginInvokeByUIThread)
        {
            _loadTaskPosted = (sender, e) =>
            {
                beginInvokeByUIThread(
                    () =>
                    {
                        // Pending items are keyed by their load task; they are not removed here.
                        _loadNotYetFinishedMusics
                            .Add( e.Task, CreateLoadingMusicItem( e.Task, MusicItemStatus.Waiting) );
                        RaiseItemsChanged();
                    });
            };
            _manager.LoadTaskPosted += _loadTaskPosted;
        }

        public override void Dispose()
        {
            base.Dispose();
            _manager.LoadTaskPosted -= _loadTaskPosted;
        }

        public override IEnumerable<IMusicItem> Items
        {
            get
            {
                // Recomputed on each enumeration: playable items come first, then pending ones.
                return _manager.PlayableObjectList
                                .Select(mpo => CreatePlayableMusicItem(mpo))
                                .OfType<IMusicItem>()
                                .Concat(_loadNotYetFinishedMusics.Values.Cast<IMusicItem>());
            }
        }

        private MusicItemColumns? _orderBy = null;
        public MusicItemColumns? OrderBy
        {
            get { return _orderBy; }
            set
            {
                // HasValue is checked too, because GetValueOrDefault alone would treat null and
                // the enum's default value as equal.
                if(_orderBy.GetValueOrDefault() != value.GetValueOrDefault() || _orderBy.HasValue != value.HasValue)
                {
                    _orderBy = value;
                    if(_orderBy.HasValue)
                    {
                        // Compares each item's column text with string.CompareTo; setting null
                        // leaves the manager's current order untouched and only raises
                        // ItemsChanged.
                        _manager.SortPlayableObject( (item1, item2) => 
                        {
                            string com1 = CreatePlayableMusicItem(item1).GetText(_orderBy.Value);
                            string com2 = CreatePlayableMusicItem(item2).GetText(_orderBy.Value);
                            return com1.CompareTo(com2);
                        });
                    }
                    RaiseItemsChanged();
                }
            }
        }

        public void DeleteMusicItems(IMusicItem[] items)
        {
            // Only playable items are removed; pending loading items in the array are skipped, and
            // no ItemsChanged is raised here.
            foreach( IPlayableMusicItem item in items.OfType<IPlayableMusicItem>())
            {
                _manager.RemovePlayableObject(item.PlayableObj);
            }
        }

    }
}
