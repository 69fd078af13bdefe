using System.ComponentModel;
using Lanrovia.Common;

namespace MotionStudio
{
	/// <summary>
	/// MusicItemの編集イベントデータクラス
	/// </summary>
	public class MusicItemEditedEventArgs : CancelEventArgs
	{
		/// <summary>
		/// 編集対象アイテム
		/// </summary>
		public readonly IMusicItem MusicItem;
		/// <summary>
		/// 編集列
		/// </summary>
		public readonly MusicItemColumns EditColumn;
		/// <summary>
		/// 編集値
		/// </summary>
		public readonly string NewValue;

		/// <summary>
		/// 編集値ありのイベントデータクラス
		/// </summary>
		public MusicItemEditedEventArgs(IMusicItem item, MusicItemColumns column, string value)
		{
			// The value is passed as given; an empty or null value is handled by the receiver, and
			// setting Cancel lets a handler reject the edit.
			this.MusicItem = item;
			this.EditColumn = column;
			this.NewValue = value;
		}
	}
}
