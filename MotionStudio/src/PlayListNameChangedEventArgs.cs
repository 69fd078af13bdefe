/*
 * Carries a playlist view model and its proposed new name; being a CancelEventArgs, a handler can
 * set Cancel to reject the rename.
 */
using System.ComponentModel;
using Lanrovia.Common;
using MotionStudio.ViewModels;

namespace MotionStudio
{
	/// <summary>
	/// プレイリストの名称変更時のイベントデータクラス
	/// </summary>
	class PlayListNameChangedEventArgs : CancelEventArgs
	{
		public readonly PlayListViewModel PlayList;
		public readonly string NewName;

		public PlayListNameChangedEventArgs(PlayListViewModel playList, string newName)
		{
			this.PlayList = playList;
			this.NewName = newName;
		}
	}
}
