/*
 * Shows one playlist view model in a music list and lets the user rename it and remove, reorder,
 * play or retitle its entries. Setting SourcePlayList binds the name box and the list and enables
 * the control, while null clears both and disables it. Each selection change sets which buttons
 * and menu items are enabled, and the move handlers then select the moved item again. Dragged
 * music items are added only if they are not already in the list, while dropped files are handed
 * to the tab owner to load into the bound playlist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MotionStudio.ViewModels;
using ldr;

namespace MotionStudio {
	internal partial class PlayListView : UserControl {
		private PlayListViewModel _sourcePlayList;

		public PlayListView() {
			InitializeComponent();
			// Run once here so the buttons and menu items start disabled, because the designer
			// leaves the selection empty (count 0).
			musicListView_SelectedMusicItemsChanged(this, EventArgs.Empty);
			musicListView.MusicItemsDragEnterHandler = items => {
				if (_sourcePlayList == null) {
					return false;
				}
				var playListItems = new HashSet<IMusicItem>(musicListView.Items);
				// The drag is accepted if any dragged item is new, so dragging two items where one
				// is already listed still returns true.
				return items.Any(item => !playListItems.Contains(item));
			};
			musicListView.MusicItemsDragDropHandler = items => {
				if (_sourcePlayList == null) {
					return;
				}
				var playListItems = new HashSet<IMusicItem>(musicListView.Items);
				// Items already in the list are skipped, so a drop never adds duplicates, and the
				// remaining items are added in drag order.
				foreach (var item in items.Where(item => !playListItems.Contains(item))) {
					_sourcePlayList.AddMusicItem(item);
				}
			};
			musicListView.FilesDragEnterHandler = filenames => {
				return true;
			};
			musicListView.FilesDragDropHandler = filenames => {
				// With no bound view model, null is passed as the target playlist.
				var objPlayList = _sourcePlayList != null ? _sourcePlayList.SourcePlayList : null;
				Lanrovia.Common.UI.ILanroviaTabOwner tabOwner = Lanrovia.Common.UI.LanroviaTabOwnerManager.TabOwner;
				tabOwner.LoadSongs(filenames, objPlayList, false);
			};
		}

		public PlayListViewModel SourcePlayList {
			get { return _sourcePlayList; }
			set {
				_sourcePlayList = value;
				// Null disables the whole control, so its buttons and menu can't be used until a
				// playlist is bound.
				Enabled = value != null;
				if (_sourcePlayList != null) {
					tbPlaylistName.Text = _sourcePlayList.Name;
					musicListView.ItemsSource = _sourcePlayList;
				} else {
					tbPlaylistName.Text = string.Empty;
					musicListView.ItemsSource = null;
				}
			}
		}

		public event EventHandler<MusicItemEditedEventArgs> MusicItemEdited {
			add { musicListView.MusicItemEdited += value; }
			remove { musicListView.MusicItemEdited -= value; }
		}

		private void tbPlaylistName_Leave(object sender, EventArgs e) {
			if (_sourcePlayList == null) {
				return;
			}
			// An empty name is rejected and focus goes back to the box, so the rename is never
			// sent.
			if (string.IsNullOrEmpty(tbPlaylistName.Text)) {
				MessageBox.Show(this, Strings.MsgInputPlaylistName);
				tbPlaylistName.Focus();
				return;
			}

			// The rename goes through the owner, and the box is then reloaded from Name so it
			// shows the name that was actually stored.
			_sourcePlayList.Owner.ChangeSelectedPlayListName(tbPlaylistName.Text);
			tbPlaylistName.Text = _sourcePlayList.Name;
		}

		private void musicListView_SelectedMusicItemsChanged(object sender, EventArgs e) {
			// Move, play and edit-title need exactly one selected item, while remove accepts any
			// count above zero.
			int count = musicListView.SelectedMusicItems.Length;
			btnMoveUp.Enabled = (count == 1);
			btnMoveDown.Enabled = (count == 1);
			btnRemove.Enabled = (count != 0);

			menuMoveUpward.Enabled = (count == 1);
			menuMoveDownward.Enabled = (count == 1);
			menuRemove.Enabled = (count != 0);
			menuPlay.Enabled = (count == 1);
			menuEditTitle.Enabled = (count == 1);
		}

		private void btnRemove_Click(object sender, EventArgs e) {
			_sourcePlayList.RemoveMusicItems(musicListView.SelectedMusicItems);
		}

		private void btnMoveUp_Click(object sender, EventArgs e) {
			try {
				// The button is enabled only when exactly one item is selected, so index 0 is that
				// item.
				IMusicItem item = musicListView.SelectedMusicItems[0];
				_sourcePlayList.MoveMusicItemUpward(item);
				// Selecting the moved item again lets repeated clicks keep moving the same entry.
				musicListView.SelectedMusicItems = new IMusicItem[] { item };
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

		private void btnMoveDown_Click(object sender, EventArgs e) {
			try {
				IMusicItem item = musicListView.SelectedMusicItems[0];
				_sourcePlayList.MoveMusicItemDownward(item);
				musicListView.SelectedMusicItems = new IMusicItem[] { item };
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

		private void menuRemove_Click(object sender, EventArgs e) {
			try {
				_sourcePlayList.RemoveMusicItems(musicListView.SelectedMusicItems);
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

		private void menuMoveUpward_Click(object sender, EventArgs e) {
			try {
				var item = musicListView.SelectedMusicItems[0];
				_sourcePlayList.MoveMusicItemUpward(item);
				musicListView.SelectedMusicItems = new IMusicItem[] { item };
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

		private void menuMoveDownward_Click(object sender, EventArgs e) {
			try {
				IMusicItem item = musicListView.SelectedMusicItems[0];
				_sourcePlayList.MoveMusicItemDownward(item);
				musicListView.SelectedMusicItems = new IMusicItem[] { item };
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

		private void musicListView_DoubleClick(object sender, EventArgs e) {
			PlaySelectedMusic();
		}

		private void menuEditTitle_Click(object sender, EventArgs e) {
			musicListView.BeginEditMusicTitle();
		}

		private void menuPlay_Click(object sender, EventArgs e) {
			PlaySelectedMusic();
		}

		/// <summary>
		/// Shared by double-click and the Play menu item; it plays only a single selected playable
		/// item whose status is not Error.
		/// </summary>
		private void PlaySelectedMusic() {
			try {
				if (musicListView.SelectedMusicItems.Length == 1 &&
					musicListView.SelectedMusicItems[0] is IPlayableMusicItem) {
					var item = (IPlayableMusicItem)musicListView.SelectedMusicItems[0];
					if (item.Status != MusicItemStatus.Error) {
						Lanrovia.Common.UI.ILanroviaTabOwner tabOwner = Lanrovia.Common.UI.LanroviaTabOwnerManager.TabOwner;
						// The playing object is set before Play is called, so playback starts on
						// this item.
						tabOwner.CurrentPlayingObject = item.PlayableObj;
						tabOwner.Play();
					}
				}
			} catch (Exception ex) {
				Util.GlobalExceptionHandler(this, ex);
			}
		}

	}
}
