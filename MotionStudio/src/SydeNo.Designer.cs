namespace MotionStudio
{
    partial class SydeNo
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gbListEidt;
        private System.Windows.Forms.GroupBox gbAllList;
        private System.Windows.Forms.Button btnAddToPlayList;
        private MusicListView musicListView;
        private PlayListsListView playListsListView;
        private PlayListView playListView;
        private System.Windows.Forms.ContextMenuStrip musicListContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuDelete;
        private System.Windows.Forms.ToolStripMenuItem menuEditTitle;
        private System.Windows.Forms.ContextMenuStrip playListsListContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuNewPlayList;
        private System.Windows.Forms.ToolStripMenuItem menuDeletePlayList;
        private readonly MotionStudio.ViewModels.MainViewModel _viewModel;
        private System.Windows.Forms.ToolStripMenuItem menuEditPlayListName;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.ToolStripMenuItem menuAddToPlaylist;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem menuEditArtist;
        private System.Windows.Forms.ToolStripMenuItem menuEditAlbum;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SydeNo));
            this.gbListEidt = new System.Windows.Forms.GroupBox();
            this.playListView = new MotionStudio.PlayListView();
            this.gbAllList = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.musicListView = new MotionStudio.MusicListView();
            this.musicListContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuAddToPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditTitle = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditArtist = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditAlbum = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAddToPlayList = new System.Windows.Forms.Button();
            this.playListsListContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuNewPlayList = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeletePlayList = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditPlayListName = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.playListsListView = new MotionStudio.PlayListsListView();
            this.gbListEidt.SuspendLayout();
            this.gbAllList.SuspendLayout();
            this.musicListContextMenu.SuspendLayout();
            this.playListsListContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbListEidt
            // 
            resources.ApplyResources(this.gbListEidt, "gbListEidt");
            this.gbListEidt.Controls.Add(this.playListView);
            this.gbListEidt.Name = "gbListEidt";
            this.gbListEidt.TabStop = false;
            // 
            // playListView
            // 
            resources.ApplyResources(this.playListView, "playListView");
            this.playListView.BackgroundImage = global::MotionStudio.Properties.Resources.bg_patern;
            this.playListView.Name = "playListView";
            this.playListView.SourcePlayList = null;
            this.playListView.MusicItemEdited += new System.EventHandler<MotionStudio.MusicItemEditedEventArgs>(this.musicListView_MusicItemEdited);
            // 
            // gbAllList
            // 
            resources.ApplyResources(this.gbAllList, "gbAllList");
            this.gbAllList.BackgroundImage = global::MotionStudio.Properties.Resources.bg_patern;
            this.gbAllList.Controls.Add(this.btnDelete);
            this.gbAllList.Controls.Add(this.btnOpen);
            this.gbAllList.Controls.Add(this.musicListView);
            this.gbAllList.Controls.Add(this.btnAddToPlayList);
            this.gbAllList.Name = "gbAllList";
            this.gbAllList.TabStop = false;
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Image = global::MotionStudio.Properties.Resources.delete16;
            this.btnDelete.Name = "btnDelete";
            this.toolTip.SetToolTip(this.btnDelete, resources.GetString("btnDelete.ToolTip"));
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // btnOpen
            // 
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Name = "btnOpen";
            this.toolTip.SetToolTip(this.btnOpen, resources.GetString("btnOpen.ToolTip"));
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // musicListView
            // 
            this.musicListView.AllowDrop = true;
            resources.ApplyResources(this.musicListView, "musicListView");
            this.musicListView.ContextMenuStrip = this.musicListContextMenu;
            this.musicListView.EmphasizeCurrentPlayListItem = true;
            this.musicListView.EvenItemColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(221)))), ((int)(((byte)(233)))));
            this.musicListView.FilesDragDropHandler = null;
            this.musicListView.FilesDragEnterHandler = null;
            this.musicListView.ItemsSource = null;
            this.musicListView.MusicItemsDragDropHandler = null;
            this.musicListView.MusicItemsDragEnterHandler = null;
            this.musicListView.Name = "musicListView";
            this.musicListView.OddItemColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
            this.musicListView.SelectedMusicItems = new MotionStudio.IMusicItem[0];
            this.musicListView.SortEnabled = true;
            this.musicListView.SelectedMusicItemsChanged += new System.EventHandler(this.musicListView_SelectedMusicItemsChanged);
            this.musicListView.OrderByChanged += new System.EventHandler(this.musicListView_OrderByChanged);
            this.musicListView.MusicItemEdited += new System.EventHandler<MotionStudio.MusicItemEditedEventArgs>(this.musicListView_MusicItemEdited);
            // 
            // musicListContextMenu
            // 
            this.musicListContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAddToPlaylist,
            this.menuDelete,
            this.menuEditTitle,
            this.menuEditArtist,
            this.menuEditAlbum});
            this.musicListContextMenu.Name = "musicListContextMenu";
            resources.ApplyResources(this.musicListContextMenu, "musicListContextMenu");
            // 
            // menuAddToPlaylist
            // 
            this.menuAddToPlaylist.Image = global::MotionStudio.Properties.Resources.LeftArrow16;
            this.menuAddToPlaylist.Name = "menuAddToPlaylist";
            resources.ApplyResources(this.menuAddToPlaylist, "menuAddToPlaylist");
            this.menuAddToPlaylist.Click += new System.EventHandler(this.menuAddToPlayList_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Image = global::MotionStudio.Properties.Resources.delete16;
            this.menuDelete.Name = "menuDelete";
            resources.ApplyResources(this.menuDelete, "menuDelete");
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuEditTitle
            // 
            this.menuEditTitle.Image = global::MotionStudio.Properties.Resources.Edit16;
            this.menuEditTitle.Name = "menuEditTitle";
            resources.ApplyResources(this.menuEditTitle, "menuEditTitle");
            this.menuEditTitle.Click += new System.EventHandler(this.menuEditTitle_Click);
            // 
            // menuEditArtist
            // 
            this.menuEditArtist.Name = "menuEditArtist";
            resources.ApplyResources(this.menuEditArtist, "menuEditArtist");
            this.menuEditArtist.Click += new System.EventHandler(this.menuEditArtist_Click);
            // 
            // menuEditAlbum
            // 
            this.menuEditAlbum.Name = "menuEditAlbum";
            resources.ApplyResources(this.menuEditAlbum, "menuEditAlbum");
            this.menuEditAlbum.Click += new System.EventHandler(this.menuEditAlbum_Click);
            // 
            // btnAddToPlayList
            // 
            resources.ApplyResources(this.btnAddToPlayList, "btnAddToPlayList");
            this.btnAddToPlayList.Image = global::MotionStudio.Properties.Resources.LeftArrow16;
            this.btnAddToPlayList.Name = "btnAddToPlayList";
            this.btnAddToPlayList.UseVisualStyleBackColor = true;
            this.btnAddToPlayList.Click += new System.EventHandler(this.menuAddToPlayList_Click);
            // 
            // playListsListContextMenu
            // 
            this.playListsListContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuNewPlayList,
            this.menuDeletePlayList,
            this.menuEditPlayListName});
            this.playListsListContextMenu.Name = "contextMenu";
            resources.ApplyResources(this.playListsListContextMenu, "playListsListContextMenu");
            // 
            // menuNewPlayList
            // 
            this.menuNewPlayList.Image = global::MotionStudio.Properties.Resources.New16;
            this.menuNewPlayList.Name = "menuNewPlayList";
            resources.ApplyResources(this.menuNewPlayList, "menuNewPlayList");
            this.menuNewPlayList.Click += new System.EventHandler(this.menuNewPlayList_Click);
            // 
            // menuDeletePlayList
            // 
            this.menuDeletePlayList.Image = global::MotionStudio.Properties.Resources.delete16;
            this.menuDeletePlayList.Name = "menuDeletePlayList";
            resources.ApplyResources(this.menuDeletePlayList, "menuDeletePlayList");
            this.menuDeletePlayList.Click += new System.EventHandler(this.menuDeletePlayList_Click);
            // 
            // menuEditPlayListName
            // 
            this.menuEditPlayListName.Image = global::MotionStudio.Properties.Resources.Edit16;
            this.menuEditPlayListName.Name = "menuEditPlayListName";
            resources.ApplyResources(this.menuEditPlayListName, "menuEditPlayListName");
            this.menuEditPlayListName.Click += new System.EventHandler(this.menuEditPlayListName_Click);
            // 
            // playListsListView
            // 
            resources.ApplyResources(this.playListsListView, "playListsListView");
            this.playListsListView.BackgroundImage = global::MotionStudio.Properties.Resources.bg_patern;
            this.playListsListView.ContextMenuStrip = this.playListsListContextMenu;
            this.playListsListView.EvenItemColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(221)))), ((int)(((byte)(233)))));
            this.playListsListView.ItemsSource = null;
            this.playListsListView.Name = "playListsListView";
            this.playListsListView.OddItemColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
            this.playListsListView.PlayListNameChanged += new System.EventHandler<MotionStudio.PlayListNameChangedEventArgs>(this.playListsListView_PlayListNameChanged);
            this.playListsListView.SelectedPlayListChanged += new System.EventHandler(this.playListsListView_SelectedPlayListChanged);
            this.playListsListView.CreateNewPlayListRequested += new System.EventHandler(this.playListsListView_CreateNewPlayListRequested);
            // 
            // SydeNo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MotionStudio.Properties.Resources.bg_patern;
            this.Controls.Add(this.playListsListView);
            this.Controls.Add(this.gbAllList);
            this.Controls.Add(this.gbListEidt);
            this.Name = "SydeNo";
            this.Load += new System.EventHandler(this.SydeNo_Load);
            this.gbListEidt.ResumeLayout(false);
            this.gbAllList.ResumeLayout(false);
            this.musicListContextMenu.ResumeLayout(false);
            this.playListsListContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
