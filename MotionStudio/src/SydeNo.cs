/*
 * A user control that shows the whole music list, the list of playlists and the contents of the
 * selected playlist, and passes user actions on to a MainViewModel. The constructor binds each
 * view to a view-model collection and keeps the playlist view following the view model's selected
 * playlist through an event. Event handlers call the view model inside try/catch blocks and send
 * failures to Util.GlobalExceptionHandler. Selection changes in the two lists turn buttons and
 * context menu items on or off, and the view model is disposed only when the handle is destroyed
 * for good.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lanrovia.Common.UI;
using Lanrovia.Common.DataManager;

namespace MotionStudio
{
    public partial class SydeNo : UserControl,  ILanroviaTabContainer
    {
        public SydeNo()
        {
            // InitializeComponent has to run first, because it creates the views that are assigned
            // data sources below.
            InitializeComponent();
            // The view model receives this delegate to run its callbacks on the UI thread;
            // Control.Invoke waits until the action has run and needs the control's handle to
            // exist.
            var invokeWithMainThread = new Action<Action>(action =>
            {
                this.Invoke(action);
            });
            _viewModel = new ViewModels.MainViewModel(invokeWithMainThread);

            musicListView.ItemsSource = _viewModel.WholeMusicList;
            playListsListView.ItemsSource = _viewModel.PlayListsList;
            // Sets the starting playlist once; the subscription below repeats this every time the
            // view model's selection changes.
            playListView.SourcePlayList = _viewModel.PlayListsList.SelectedPlayList;

            _viewModel.PlayListsList.SelectedPlayListChanged += (sender, e) =>
                {
                    playListView.SourcePlayList = _viewModel.PlayListsList.SelectedPlayList;
                };

            // The tab owner is read once here and captured by the drop handler, so dropped files
            // go to whatever owner was registered when this control was built.
            var omp = Lanrovia.Common.UI.LanroviaTabOwnerManager.TabOwner as ILanroviaTabOwner;

            // Accepts every file drag, whatever the file names are.
            musicListView.FilesDragEnterHandler = (filenames) =>
            {
                return true;
            };
            // Dropped files go to the same two loaders as files picked with the Open button, in
            // the same order.
            musicListView.FilesDragDropHandler = (filenames) =>
            {

                omp.LoadSongs(filenames, null, false);
                Util.LoadOMPFiles(filenames);
            };

            TabTitle = Strings.TabTitle;
        }

        /// <summary>
        /// Disposed here because, once the handle is gone, the view model's Invoke delegate can no
        /// longer reach the UI thread; a handle made again for a property change keeps it.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (!RecreatingHandle) _viewModel.Dispose();
            base.OnHandleDestroyed(e);
        }

        #region ILanroviaTabContainer Members

        public string TabTitle
        {
            get;
            set;
        }
        public RectangleF TabRegion
        {
            get;
            set;
        }
        public TabState CurrentTabState
        {
            get;
            set;
        }
        public bool IsTabHovered
        {
            get;
            set;
        }
        public void OnTabContainerResized(SizeF clientSize)
        {
            // Size.Round rounds each dimension separately, so 800.6 by 600.4 becomes 801 by 600.
            this.Size = Size.Round(clientSize);
        }
        public Control TabUserControl
        {
            get { return this; }
        }
        public void TabActivate(SizeF clientSize)
        {

        }
        public virtual void TabDisactivate(SizeF clientSize)
        {

        }

        #endregion

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Divides the space to the right of the playlists list between the two group boxes.
            // For example, a client width of 1000 with playListsListView.Right at 200 gives 770,
            // so each box is 385 wide; with an odd width, integer division drops the last pixel.
            var width = ClientSize.Width - playListsListView.Right - 30;
            gbListEidt.Width = width / 2;
            gbAllList.Width = width / 2;
            gbAllList.Left = gbListEidt.Right + 10;

            // Both boxes stretch down to 10 pixels above the bottom edge, whatever their top
            // positions are.
            gbAllList.Height = this.ClientSize.Height - gbAllList.Top - 10;
            gbListEidt.Height = this.ClientSize.Height - gbListEidt.Top - 10;
            base.OnLayout(e);
        }

        private void SydeNo_Load(object sender, EventArgs e)
        {
            // Replaces the background colour at load time with the system control colour.
            this.BackColor = SystemColors.Control;
        }

        private void menuAddToPlayList_Click(object sender, EventArgs e)
        {
            try
            {
                // Adds the items to the selected playlist in selection order; if an add throws,
                // the items already added stay in the playlist and the selection is not cleared.
                foreach (var item in musicListView.SelectedMusicItems)
                {
                    _viewModel.PlayListsList.SelectedPlayList.AddMusicItem(item);
                }
                musicListView.ClearMusicItemSelection();
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void playListsListView_SelectedPlayListChanged(object sender, EventArgs e)
        {
            try
            {
                _viewModel.PlayListsList.SelectedPlayList = playListsListView.SelectedPlayList;

                // Delete and rename for playlists are only enabled while a playlist is selected.
                menuDeletePlayList.Enabled = playListsListView.SelectedPlayList != null;
                menuEditPlayListName.Enabled = playListsListView.SelectedPlayList != null;
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void menuDelete_Click(object sender, EventArgs e)
        {
            try
            {

                var musicItems = musicListView.SelectedMusicItems;
                // Because of short-circuit evaluation, the warning dialog only appears when at
                // least one item is selected; nothing is deleted unless the user confirms.
                if (musicItems.Length > 0 && Util.ShowWarningOKCancelDialog(Strings.MsgWarningMusicAnalysisDataDeleting) == true)
                {
                    _viewModel.WholeMusicList.DeleteMusicItems(musicItems);
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void musicListView_OrderByChanged(object sender, EventArgs e)
        {
            try
            {
                // A null OrderBy leaves the view model's sort order as it was.
                if (musicListView.OrderBy.HasValue)
                {
                    _viewModel.WholeMusicList.OrderBy = musicListView.OrderBy.Value;
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        /// <summary>
        /// The designer connects this handler to both musicListView and playListView, so edits from
        /// either list arrive here. Only title edits are handled; edits to other columns go through
        /// without being cancelled.
        /// </summary>
        private void musicListView_MusicItemEdited(object sender, MusicItemEditedEventArgs e)
        {
            try
            {
                if (e.EditColumn == MusicItemColumns.Title)
                {
                    if (!_viewModel.ChangeMusicItemTitle(e.MusicItem, e.NewValue))
                    {
                        // Cancel is set when the view model rejects the new title, so the view can
                        // undo the edit.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void menuNewPlayList_Click(object sender, EventArgs e)
        {
            try
            {
                _viewModel.PlayListsList.CreateNewPlayList();
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void menuEditTitle_Click(object sender, EventArgs e)
        {
            musicListView.BeginEditMusicTitle();
        }

        private void menuDeletePlayList_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.ShowWarningOKCancelDialog(Strings.MsgWarningPlaylistDeleting))
                {
                    _viewModel.PlayListsList.DeleteSelectedPlayList();
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void menuEditPlayListName_Click(object sender, EventArgs e)
        {
            playListsListView.BeginEditSelectedPlayListName();
        }

        private void playListsListView_PlayListNameChanged(object sender, PlayListNameChangedEventArgs e)
        {
            try
            {
                _viewModel.PlayListsList.ChangeSelectedPlayListName(e.NewName);
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void playListsListView_CreateNewPlayListRequested(object sender, EventArgs e)
        {
            try
            {
                _viewModel.PlayListsList.CreateNewPlayList();
                // Renaming starts straight after creation and acts on whichever playlist is
                // selected at that point.
                this.playListsListView.BeginEditSelectedPlayListName();
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one has no try/catch, so exceptions from the dialog
            // or the loaders reach the caller.
            var dlg = LanroviaUIResourceManager.GetAudioFileOpenDialog();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var omp = LanroviaTabOwnerManager.TabOwner as ILanroviaTabOwner;

                omp.LoadSongs(dlg.FileNames, null, false);
                Util.LoadOMPFiles(dlg.FileNames);

            }
        }

        private void menuEditArtist_Click(object sender, EventArgs e)
        {
            try
            {
                IMusicItem[] musicItems = musicListView.SelectedMusicItems;
                if (musicItems.Length > 0)
                {
                    // The dialog opens with the first selected item's artist filled in; a null
                    // result means the user cancelled, and a new name is applied to every selected
                    // item.
                    String newArtistName = Util.ShowTextEditDialog(this, Strings.MusicItemColumns_Artist, musicItems[0].GetText(MusicItemColumns.Artist));
                    if (newArtistName != null)
                    {
                        _viewModel.ChangeMusicItemsArtist(musicItems, newArtistName);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void menuEditAlbum_Click(object sender, EventArgs e)
        {
            try
            {
                IMusicItem[] musicItems = musicListView.SelectedMusicItems;
                if (musicItems.Length > 0)
                {
                    // Works like the artist edit: the first item's album is filled in and a
                    // confirmed value is applied to every selected item.
                    String newAlbumName = Util.ShowTextEditDialog(this, Strings.MusicItemColumns_Album, musicItems[0].GetText(MusicItemColumns.Album));
                    if (newAlbumName != null)
                    {
                        _viewModel.ChangeMusicItemsAlbum(musicItems, newAlbumName);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
        }

        private void musicListView_SelectedMusicItemsChanged(object sender, EventArgs e)
        {
            var count = musicListView.SelectedMusicItems.Length;
            btnAddToPlayList.Enabled = count != 0;
            btnDelete.Enabled = count != 0;

            menuAddToPlaylist.Enabled = count != 0;
            menuDelete.Enabled = count != 0;
            // Editing the title needs exactly one selected item, while the other actions need at
            // least one; with three items selected, everything except Edit Title is enabled.
            menuEditTitle.Enabled = count == 1;
            menuEditAlbum.Enabled = count != 0;
            menuEditArtist.Enabled = count != 0;
        }
    }
}
