namespace MotionStudio {
	partial class PlayListView {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlayListView));
			this.tbPlaylistName = new System.Windows.Forms.TextBox();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuPlay = new System.Windows.Forms.ToolStripMenuItem();
			this.menuRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.menuMoveUpward = new System.Windows.Forms.ToolStripMenuItem();
			this.menuMoveDownward = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEditTitle = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.musicListView = new MotionStudio.MusicListView();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbPlaylistName
			// 
			resources.ApplyResources(this.tbPlaylistName, "tbPlaylistName");
			this.tbPlaylistName.Name = "tbPlaylistName";
			this.toolTip.SetToolTip(this.tbPlaylistName, resources.GetString("tbPlaylistName.ToolTip"));
			this.tbPlaylistName.Leave += new System.EventHandler(this.tbPlaylistName_Leave);
			// 
			// contextMenu
			// 
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuPlay,
			this.menuRemove,
			this.menuMoveUpward,
			this.menuMoveDownward,
			this.menuEditTitle});
			this.contextMenu.Name = "contextMenu";
			this.toolTip.SetToolTip(this.contextMenu, resources.GetString("contextMenu.ToolTip"));
			// 
			// menuPlay
			// 
			resources.ApplyResources(this.menuPlay, "menuPlay");
			this.menuPlay.Image = global::MotionStudio.Properties.Resources.PlayHS;
			this.menuPlay.Name = "menuPlay";
			this.menuPlay.Click += new System.EventHandler(this.menuPlay_Click);
			// 
			// menuRemove
			// 
			resources.ApplyResources(this.menuRemove, "menuRemove");
			this.menuRemove.Image = global::MotionStudio.Properties.Resources.delete16;
			this.menuRemove.Name = "menuRemove";
			this.menuRemove.Click += new System.EventHandler(this.menuRemove_Click);
			// 
			// menuMoveUpward
			// 
			resources.ApplyResources(this.menuMoveUpward, "menuMoveUpward");
			this.menuMoveUpward.Image = global::MotionStudio.Properties.Resources.ArrowUp16;
			this.menuMoveUpward.Name = "menuMoveUpward";
			this.menuMoveUpward.Click += new System.EventHandler(this.menuMoveUpward_Click);
			// 
			// menuMoveDownward
			// 
			resources.ApplyResources(this.menuMoveDownward, "menuMoveDownward");
			this.menuMoveDownward.Name = "menuMoveDownward";
			this.menuMoveDownward.Click += new System.EventHandler(this.menuMoveDownward_Click);
			// 
			// menuEditTitle
			// 
			resources.ApplyResources(this.menuEditTitle, "menuEditTitle");
			this.menuEditTitle.Image = global::MotionStudio.Properties.Resources.Edit16;
			this.menuEditTitle.Name = "menuEditTitle";
			this.menuEditTitle.Click += new System.EventHandler(this.menuEditTitle_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Image = global::MotionStudio.Properties.Resources.delete16;
			this.btnRemove.Name = "btnRemove";
			this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnMoveDown
			// 
			resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
			this.btnMoveDown.Image = global::MotionStudio.Properties.Resources.ArrowDown16;
			this.btnMoveDown.Name = "btnMoveDown";
			this.toolTip.SetToolTip(this.btnMoveDown, resources.GetString("btnMoveDown.ToolTip"));
			this.btnMoveDown.UseVisualStyleBackColor = true;
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
			this.btnMoveUp.Image = global::MotionStudio.Properties.Resources.ArrowUp16;
			this.btnMoveUp.Name = "btnMoveUp";
			this.toolTip.SetToolTip(this.btnMoveUp, resources.GetString("btnMoveUp.ToolTip"));
			this.btnMoveUp.UseVisualStyleBackColor = true;
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// musicListView
			// 
			resources.ApplyResources(this.musicListView, "musicListView");
			this.musicListView.ContextMenuStrip = this.contextMenu;
			this.musicListView.EmphasizeCurrentPlayListItem = false;
			this.musicListView.EvenItemColor = System.Drawing.Color.FromArgb(221, 221, 233);
			this.musicListView.FilesDragDropHandler = null;
			this.musicListView.FilesDragEnterHandler = null;
			this.musicListView.ItemsSource = null;
			this.musicListView.MusicItemsDragDropHandler = null;
			this.musicListView.MusicItemsDragEnterHandler = null;
			this.musicListView.Name = "musicListView";
			this.musicListView.OddItemColor = System.Drawing.Color.FromArgb(238, 238, 249);
			this.musicListView.SelectedMusicItems = new MotionStudio.IMusicItem[0];
			this.musicListView.SortEnabled = false;
			this.toolTip.SetToolTip(this.musicListView, resources.GetString("musicListView.ToolTip"));
			this.musicListView.SelectedMusicItemsChanged += new System.EventHandler(this.musicListView_SelectedMusicItemsChanged);
			this.musicListView.DoubleClick += new System.EventHandler(this.musicListView_DoubleClick);
			// 
			// PlayListView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnMoveDown);
			this.Controls.Add(this.btnMoveUp);
			this.Controls.Add(this.tbPlaylistName);
			this.Controls.Add(this.musicListView);
			this.Name = "PlayListView";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
			ldr.t.load_resources(this);
		}

		private MusicListView musicListView;
		private System.Windows.Forms.TextBox tbPlaylistName;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuRemove;
		private System.Windows.Forms.ToolStripMenuItem menuMoveUpward;
		private System.Windows.Forms.ToolStripMenuItem menuMoveDownward;
		private System.Windows.Forms.ToolStripMenuItem menuEditTitle;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ToolStripMenuItem menuPlay;
	}
}
