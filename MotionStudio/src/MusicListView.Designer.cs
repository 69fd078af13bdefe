namespace MotionStudio
{
  partial class MusicListView
  {
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MusicListView));
      this.listView1 = new System.Windows.Forms.ListView();
      this.columnTitle = new System.Windows.Forms.ColumnHeader();
      this.columnStatus = new System.Windows.Forms.ColumnHeader();
      this.columnArtist = new System.Windows.Forms.ColumnHeader();
      this.columnAlbum = new System.Windows.Forms.ColumnHeader();
      this.timer = new System.Windows.Forms.Timer(this.components);
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // listView1
      // 
      this.listView1.AllowDrop = true;
      this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnTitle,
            this.columnStatus,
            this.columnArtist,
            this.columnAlbum});
      resources.ApplyResources(this.listView1, "listView1");
      this.listView1.FullRowSelect = true;
      this.listView1.HideSelection = false;
      this.listView1.LabelEdit = true;
      this.listView1.Name = "listView1";
      this.listView1.ShowItemToolTips = true;
      this.listView1.SmallImageList = this.imageList1;
      this.listView1.UseCompatibleStateImageBehavior = false;
      this.listView1.View = System.Windows.Forms.View.Details;
      this.listView1.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
      this.listView1.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_BeforeLabelEdit);
      this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
      this.listView1.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView1_ColumnWidthChanged);
      this.listView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView1_ItemDrag);
      this.listView1.SizeChanged += new System.EventHandler(this.listView1_SizeChanged);
      this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
      this.listView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView1_DragEnter);
      this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
      // 
      // columnTitle
      // 
      resources.ApplyResources(this.columnTitle, "columnTitle");
      // 
      // columnStatus
      // 
      resources.ApplyResources(this.columnStatus, "columnStatus");
      // 
      // columnArtist
      // 
      resources.ApplyResources(this.columnArtist, "columnArtist");
      // 
      // columnAlbum
      // 
      resources.ApplyResources(this.columnAlbum, "columnAlbum");
      // 
      // timer
      // 
      this.timer.Enabled = true;
      this.timer.Interval = 500;
      this.timer.Tick += new System.EventHandler(this.timer_Tick);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      resources.ApplyResources(this.imageList1, "imageList1");
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // MusicListView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.listView1);
      this.Name = "MusicListView";
      this.ResumeLayout(false);
      ldr.t.load_resources(this);
    }

    private System.Windows.Forms.ListView listView1;
    private System.Windows.Forms.ColumnHeader columnTitle;
    private System.Windows.Forms.ColumnHeader columnArtist;
    private System.Windows.Forms.ColumnHeader columnAlbum;
    private System.Windows.Forms.ColumnHeader columnStatus;
    private System.Windows.Forms.Timer timer;
    private System.Windows.Forms.ImageList imageList1;

    #endregion
  }
}
