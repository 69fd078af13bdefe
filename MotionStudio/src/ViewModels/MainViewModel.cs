/*
 * Holds the whole-music-list and playlist-list view models, building both with the same UI-thread
 * dispatcher and disposing both together. Title, artist and album edits all go through
 * ChangeSongInformation, which edits and saves each eligible item's song information, then raises
 * change notifications on the whole list and the selected playlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Lanrovia.Common.Song;
using Lanrovia.Common.DataManager;
using Lanrovia.SongLoader;

namespace MotionStudio.ViewModels
{
	/// <summary>
	/// Main画面のViewModel
	/// </summary>
	class MainViewModel : IDisposable
	{
		public readonly WholeMusicListViewModel WholeMusicList;
		public readonly PlayListsListViewModel PlayListsList;

		public MainViewModel(Action<Action> beginInvokeByUIThread)
		{
			this.WholeMusicList = new WholeMusicListViewModel(beginInvokeByUIThread);
			this.PlayListsList = new PlayListsListViewModel(beginInvokeByUIThread);
		}

		public void Dispose()
		{
			this.WholeMusicList.Dispose();
			this.PlayListsList.Dispose();
		}

		/// <summary>
		/// 楽曲名変更
		/// </summary>
		public bool ChangeMusicItemTitle(IMusicItem item, string title)
		{
			//空文字チェック
			if (string.IsNullOrEmpty(title))
			{
				return false;
			}

			//変更なしチェック
			if (title == item.GetText(MusicItemColumns.Title))
			{
				// Same title means nothing to save, so it reports false instead of rewriting the
				// file.
				return false;
			}
			
			//OK以外チェック
			if (item.Status != MusicItemStatus.OK)
			{
				return false;
			}

			//再生可能チェック
			if (!(item is IPlayableMusicItem))
			{
				// Only playable items expose the song information that gets edited and saved.
				return false;
			}

			//変更実行
			this.ChangeSongInformation(new[] { item }, si =>
			{
				si.SongName = title;
			});
			return true;
		}

		/// <summary>
		/// アーティスト変更
		/// </summary>
		public void ChangeMusicItemsArtist(IMusicItem[] items, string artist)
		{
			//nullは変更なしとして処理
			if (artist == null)
			{
				// Only null skips the edit; an empty string passes and clears the artist, unlike
				// the title check.
				return;
			}

			//変更実行
			this.ChangeSongInformation(items, si =>
			{
				si.Artist = artist;
			});
		}

		/// <summary>
		/// アルバム変更
		/// </summary>
		public void ChangeMusicItemsAlbum(IMusicItem[] items, string album)
		{
			//nullは変更なしとして処理
			if (album == null)
			{
				return;
			}

			//変更実行
			this.ChangeSongInformation(items, si =>
			{
				si.Album = album;
			});
		}

		/// <summary>
		/// 曲情報の変更処理
		/// </summary>
		private void ChangeSongInformation(IEnumerable<IMusicItem> items, Action<SongInformation> changeAction)
		{
			// Non-playable and non-OK items are dropped silently, so three items with one not OK
			// saves only two.
			this.ChangeSongInformation(
				items.OfType<IPlayableMusicItem>().Where(item => item.Status == MusicItemStatus.OK).Select(item => item.PlayableObj),
				changeAction);
		}
		private void ChangeSongInformation(IEnumerable<LanroviaPlayableObject> playableObjects, Action<SongInformation> changeAction)
		{
			foreach (var playableObj in playableObjects)
			{
				changeAction(playableObj.SongInformation);

				//ファイル保存処理
				SongLoaderFromFile.SaveMMAX(playableObj.SongInformation);
				// A StreamWriter opened on a path overwrites the existing file rather than
				// appending.
				using (var tw = new StreamWriter(playableObj.SavedFileName))
				{
					playableObj.SaveToFile(tw);
				}
			}

			//すべて変更設定
			this.WholeMusicList.RaiseItemsChanged();

			//選択中のプレイリストの変更設定
			if (this.PlayListsList.SelectedPlayList != null)
			{
				// Only the selected playlist is notified; other playlists get no change
				// notification here.
				this.PlayListsList.SelectedPlayList.RaiseItemsChanged();
			}
		}
	}
}
