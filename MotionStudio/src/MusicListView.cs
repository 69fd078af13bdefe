#define _PLAYLIST_DRAGAREA
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MotionStudio
{
  /// <summary>
  /// プレイリストウィンドウのレイアウト修正と状態表示用のimageリストを設定
  /// </summary>
  public partial class MusicListView : UserControl
  {
    #region fields

    private IMusicListViewItemsSource _itemsSource;
    private bool _callingUpdateColumnWidth;
    private MusicItemColumns? _orderBy;
    private Font _emphasisFont;

    #endregion

    public MusicListView()
    {
      InitializeComponent();

      //Initializer

      this.columnTitle.Tag = MusicItemColumns.Title;
      this.columnArtist.Tag = MusicItemColumns.Artist;
      this.columnAlbum.Tag = MusicItemColumns.Album;

      this.OddItemColor = Color.FromArgb(0xee, 0xee, 0xf9);
      this.EvenItemColor = Color.FromArgb(0xdd, 0xdd, 0xe9);

      this.listView1.SelectedIndexChanged += (sender, e) =>
      {
        if (this.SelectedMusicItemsChanged != null)
        {
          this.SelectedMusicItemsChanged(this, EventArgs.Empty);
        }
      };

      this.imageList1.Images.AddRange(new Bitmap[] {
        Properties.Resources.statusActive,
        Properties.Resources.statusAnalyzing,
        Properties.Resources.statusError,
        Properties.Resources.statusOK,
        Properties.Resources.statusPlaying,
        Properties.Resources.statusWaiting,
      });

      this.imageList1.Images.SetKeyName(0, "当前");
      this.imageList1.Images.SetKeyName(1, "Analyzing");
      this.imageList1.Images.SetKeyName(2, "Error");
      this.imageList1.Images.SetKeyName(3, "OK");
      this.imageList1.Images.SetKeyName(4, "Playing");
      this.imageList1.Images.SetKeyName(5, "Waiting");
    }

    public IMusicListViewItemsSource ItemsSource
    {
      get
      {
        return this._itemsSource;
      }

      set
      {
        if (this._itemsSource != value)
        {
          if (this._itemsSource != null)
          {
            this._itemsSource.ItemsChanged -= this.ItemsChanged;
          }
          this._itemsSource = value;
          if (this._itemsSource != null)
          {
            this._itemsSource.ItemsChanged += this.ItemsChanged;
          }

          this.ItemsChanged(this, EventArgs.Empty);
        }
      }
    }

    public Color OddItemColor { get; set; }

    public Color EvenItemColor { get; set; }

    public bool EmphasizeCurrentPlayListItem { get; set; }

    public IEnumerable<IMusicItem> Items
    {
      get
      {
        return this.listView1.Items.Cast<ListViewItem>().Select(item => item.Tag).OfType<IMusicItem>();
      }
    }

    public IMusicItem[] SelectedMusicItems
    {
      get
      {
        return this.listView1.SelectedItems.OfType<ListViewItem>().Select(item => item.Tag).OfType<IMusicItem>().ToArray();
      }

      set
      {
        this.listView1.SelectedIndices.Clear();
        IMusicItem[] items = this.listView1.Items.Cast<ListViewItem>().Select(item => item.Tag).Cast<IMusicItem>().ToArray();
        foreach (IMusicItem musicItem in value)
        {
          this.listView1.SelectedIndices.Add(Array.IndexOf<IMusicItem>(items, musicItem));
        }
      }
    }

    public void ClearMusicItemSelection()
    {
      this.listView1.SelectedItems.Clear();
    }

    public void BeginEditMusicTitle()
    {
      if (this.listView1.SelectedItems.Count == 1)
      {
        this.listView1.SelectedItems[0].BeginEdit();
      }
    }

    public event EventHandler SelectedMusicItemsChanged;

    private void ItemsChanged(object sender, EventArgs e)
    {
      bool resultOfAnalyzingItem = false;

      try
      {
        this.listView1.BeginUpdate();

        this.listView1.Items.Clear();

        if (this._itemsSource != null)
        {
          Func<IMusicItem, bool> getIsEmphasizedItemPredicate = this.GetItemEmphasisPredicate();

          foreach (var item in this._itemsSource.Items)
          {
            ListViewItem listViewItem = ConvertMusicItemToListViewItem(item);

            listViewItem.ImageIndex = this.imageList1.Images.IndexOfKey(item.Status.ToString());
            listViewItem.BackColor = this.listView1.Items.Count % 2 == 0 ? this.OddItemColor : this.EvenItemColor;
            if (getIsEmphasizedItemPredicate(item))
            {
              listViewItem.Font = _emphasisFont ?? (_emphasisFont = new Font(listViewItem.Font, FontStyle.Bold));
            }
            this.listView1.Items.Add(listViewItem);

            if (item.Status == MusicItemStatus.Analyzing)
            {
              resultOfAnalyzingItem = true;
            }
          }
        }

      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
      finally
      {
        this.listView1.EndUpdate();

        if (resultOfAnalyzingItem)
        {
          this.listView1.EnsureVisible(this.listView1.Items.Count - 1);
        }
      }

    }

    private Func<IMusicItem, bool> GetItemEmphasisPredicate()
    {
      if (!this.EmphasizeCurrentPlayListItem)
      {
        return _ => false;
      }

      var playList = Lanrovia.Common.DataManager.LanroviaDataManager.GetManager().CurrentPlayList;

      if (playList == null)
      {
        return _ => false;
      }

      var hashSet = new HashSet<Lanrovia.Common.DataManager.LanroviaPlayableObject>(playList.PlayList);
      return item => (item is IPlayableMusicItem) && hashSet.Contains(((IPlayableMusicItem)item).PlayableObj);
    }

    private static ListViewItem ConvertMusicItemToListViewItem(IMusicItem item)
    {
      var listViewItem = new ListViewItem(new string[] 
      {
        item.GetText(MusicItemColumns.Title),
        Util.GetMusicItemStatusString(item.Status),
        item.GetText(MusicItemColumns.Artist),
        item.GetText(MusicItemColumns.Album),
      });

      listViewItem.Tag = item;
      listViewItem.ForeColor = item.Status == MusicItemStatus.Error ? Color.OrangeRed : (item is ILoadingMusicItem ? Color.Gray : Color.Black);
      listViewItem.ToolTipText = item.Status == MusicItemStatus.Error ? Strings.MsgErrorMP3FileDoesNotExist : item.GetText(MusicItemColumns.Title);
      return listViewItem;
    }

    private void listView1_SizeChanged(object sender, EventArgs e)
    {
      this.UpdateColumnWidth();
    }

    private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
      this.UpdateColumnWidth();
    }

    private void UpdateColumnWidth()
    {
      if (this._callingUpdateColumnWidth)
      {
        return;
      }

      try
      {
        this._callingUpdateColumnWidth = true;
        this.listView1.BeginUpdate();

        ColumnHeader[] columnHeaders = this.listView1.Columns.Cast<ColumnHeader>().Where(col => col != this.columnStatus).ToArray();

        int sumOfColumnWidth = columnHeaders.Sum(item => item.Width);
        int areaWidth = this.listView1.ClientSize.Width - this.columnStatus.Width;
        foreach (ColumnHeader columnHeader in columnHeaders)
        {
          columnHeader.Width = Math.Max(10, (int)Math.Floor(areaWidth * ((double)columnHeader.Width / sumOfColumnWidth)));
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
      finally
      {
        this.listView1.EndUpdate();
        this._callingUpdateColumnWidth = false;
      }
    }

    public bool SortEnabled
    {
      get
      {
        return this.listView1.HeaderStyle == ColumnHeaderStyle.Clickable;
      }

      set
      {
        this.listView1.HeaderStyle = value ? ColumnHeaderStyle.Clickable : ColumnHeaderStyle.Nonclickable;
      }
    }

    public MusicItemColumns? OrderBy
    {
      get
      {
        return this._orderBy;
      }

      private set
      {
        if (this._orderBy != value)
        {
          this._orderBy = value;
          foreach (ColumnHeader columnHeader in this.listView1.Columns.Cast<ColumnHeader>().Where(a => a.Tag is MusicItemColumns))
          {
            MusicItemColumns orderBy = (MusicItemColumns)columnHeader.Tag;
            columnHeader.Text = this._orderBy == orderBy ? "*" + orderBy.ToString() : orderBy.ToString();
          }
          if (this.OrderByChanged != null)
          {
            this.OrderByChanged(this, EventArgs.Empty);
          }
        }
      }
    }

    public event EventHandler OrderByChanged;

    public event EventHandler<MusicItemEditedEventArgs> MusicItemEdited;

    public Func<IMusicItem[], bool> MusicItemsDragEnterHandler { get; set; }
    public Func<string[], bool> FilesDragEnterHandler { get; set; }
    public Action<IMusicItem[]> MusicItemsDragDropHandler { get; set; }
    public Action<string[]> FilesDragDropHandler { get; set; }

    private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        try
      {
        if (this.listView1.Columns[e.Column].Tag is MusicItemColumns)
        {
          this.OrderBy = (MusicItemColumns)this.listView1.Columns[e.Column].Tag;
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
    }

    private void listView1_DoubleClick(object sender, EventArgs e)
    {
      this.OnDoubleClick(e);
    }

#if _PLAYLIST_DRAGAREA
    /// <summary>
    /// [Drag&amp;Drop]
    /// リストアイテムのMouseDrag＆DropイベントをWindowに伝える(現状はInternalだがDropイベントを検出可能)
    /// </summary>
    private void listView1_ItemDrag(object sender,
       ItemDragEventArgs e)
    {
      this.DoDragDrop(SelectedMusicItems, DragDropEffects.All);
    }
#endif

    private void listView1_DragEnter(object sender, DragEventArgs e)
    {
      try
      {
        if (this.MusicItemsDragEnterHandler != null && e.Data.GetDataPresent(typeof(IMusicItem[])))
        {
          IMusicItem[] items = e.Data.GetData(typeof(IMusicItem[])) as IMusicItem[];
          e.Effect = this.MusicItemsDragEnterHandler(items) ? DragDropEffects.Copy : DragDropEffects.None;
        }
        else if (this.FilesDragEnterHandler != null && e.Data.GetDataPresent(DataFormats.FileDrop))
        {
          string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
          e.Effect = this.FilesDragEnterHandler(files) ? DragDropEffects.All : DragDropEffects.None;
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
    }

    private void listView1_DragDrop(object sender, DragEventArgs e)
    {
      try
      {
        if (this.MusicItemsDragDropHandler != null && e.Data.GetDataPresent(typeof(IMusicItem[])))
        {
          IMusicItem[] items = e.Data.GetData(typeof(IMusicItem[])) as IMusicItem[];
          this.MusicItemsDragDropHandler(items);
        }
        else if (this.FilesDragDropHandler != null && e.Data.GetDataPresent(DataFormats.FileDrop))
        {
          string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
          this.FilesDragDropHandler(files);
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
    }

    private void timer_Tick(object sender, EventArgs e)
    {
      try
      {
        var tabOwner = Lanrovia.Common.UI.LanroviaTabOwnerManager.TabOwner;
        if (tabOwner == null)
        {
          return;
        }

        foreach (ListViewItem listViewItem in listView1.Items)
        {
          IPlayableMusicItem item = listViewItem.Tag as IPlayableMusicItem;
          if (item != null)
          {
            int imageIndex =
              item.PlayableObj != tabOwner.CurrentPlayingObject ? this.imageList1.Images.IndexOfKey(item.Status.ToString()) : (
                tabOwner.IsPlaying ? imageList1.Images.IndexOfKey("Playing") : imageList1.Images.IndexOfKey("当前"));

            if (imageIndex != listViewItem.ImageIndex)
            {
              listViewItem.ImageIndex = imageIndex;
            }

            string str = item.PlayableObj != tabOwner.CurrentPlayingObject ? Util.GetMusicItemStatusString(item.Status) : (
              tabOwner.IsPlaying ? Strings.MusicItemStatus_Playing : Strings.MusicItemStatus_Current);

            ListViewItem.ListViewSubItem subItem = listViewItem.SubItems[this.columnStatus.Index];
            if (subItem.Text != str)
            {
              subItem.Text = str;
            }
          }

          ILoadingMusicItem loadingItem = listViewItem.Tag as ILoadingMusicItem;
          if (loadingItem != null && loadingItem.Status == MusicItemStatus.Analyzing)
          {
            string str = string.Format("{0}%", (int)Math.Round(100 * loadingItem.Task.SongLoader.ProgressRate));

            ListViewItem.ListViewSubItem subItem = listViewItem.SubItems[this.columnStatus.Index];
            subItem.Text = str;
          }
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
    }

    private void listView1_BeforeLabelEdit(object sender, LabelEditEventArgs e)
    {
      IPlayableMusicItem item = this.listView1.Items[e.Item].Tag as IPlayableMusicItem;
      e.CancelEdit = (item == null || item.Status != MusicItemStatus.OK);
    }

    private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
      try
      {
        if (this.MusicItemEdited != null)
        {
          var args = new MusicItemEditedEventArgs((IMusicItem)this.listView1.Items[e.Item].Tag, MusicItemColumns.Title, e.Label);
          this.MusicItemEdited(this, args);
          e.CancelEdit = args.Cancel;
        }
        else
        {
          e.CancelEdit = true;
        }
      }
      catch (Exception ex)
      {
        Util.GlobalExceptionHandler(this, ex);
      }
    }
  }
}
