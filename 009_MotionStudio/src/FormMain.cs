using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using Lanrovia.SongLoader;
using OMP;

namespace MotionStudio
{
    /// <summary>
    /// The player window: a tab bar over the library tab, the player view and the editors, one
    /// shared 3D view, and the menus.
    /// </summary>
    public class FormMain : Form, ILanroviaTabOwner
    {
        private readonly MenuStrip menu = new MenuStrip();
        private readonly ToolStrip tabBar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private readonly Panel tabArea = new Panel { Dock = DockStyle.Fill };
        private readonly List<ILanroviaTabContainer> tabs = new List<ILanroviaTabContainer>();
        private ILanroviaTabContainer activeTab;
        private readonly HashSet<SongLoadTask> playWhenLoaded = new HashSet<SongLoadTask>();

        public CtWmControl WmControl { get; private set; }
        public OMPRenderer Renderer { get; private set; }
        public SydeNo LibraryTab { get; private set; }
        public OMPTab PlayerTab { get; private set; }

        public FormMain()
        {
            Text = "MotionStudio " + LanroviaApplicationUtil.VersionString;
            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            StartPosition = FormStartPosition.Manual;
            Location = setting.WindowLocation;
            Size = setting.WindowSize;
            Icon = Properties.Resources.icon;

            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            ToolStripMenuItem help = new ToolStripMenuItem("Help");
            help.DropDownItems.Add("Version...", null, (s, e) => { using (FormVersion f = new FormVersion()) f.ShowDialog(this); });
            menu.Items.Add(file);
            menu.Items.Add(help);

            Controls.Add(tabArea);
            Controls.Add(tabBar);
            Controls.Add(menu);
            MainMenuStrip = menu;

            Renderer = new OMPRenderer();
            WmControl = new CtWmControl();
            WmControl.CreateGraphicsInterface();
            WmControl.Paint += (s, e) => renderActiveTab();

            LibraryTab = new SydeNo();
            PlayerTab = new OMPTab(WmControl);
            AddTab(LibraryTab);
            AddTab(PlayerTab);
            ActivateTab(LibraryTab);

            tabArea.Resize += (s, e) => { if (activeTab != null) activeTab.OnTabContainerResized(tabArea.ClientSize); };
            LanroviaDataManager.GetManager().LoadTaskFinished += loadTaskFinished;
        }

        public void AddTab(ILanroviaTabContainer tab)
        {
            tabs.Add(tab);
            ToolStripButton button = new ToolStripButton(tab.TabTitle) { Tag = tab };
            button.Click += (s, e) => ActivateTab(tab);
            button.MouseEnter += (s, e) => tab.IsTabHovered = true;
            button.MouseLeave += (s, e) => tab.IsTabHovered = false;
            tabBar.Items.Add(button);
            tab.TabRegion = button.Bounds;
            tab.CurrentTabState = TabState.Normal;
            tab.TabUserControl.Visible = false;
            tabArea.Controls.Add(tab.TabUserControl);
        }

        public void ActivateTab(ILanroviaTabContainer tab)
        {
            if (activeTab == tab) return;
            if (activeTab != null)
            {
                activeTab.TabDisactivate(tabArea.ClientSize);
                activeTab.CurrentTabState = TabState.Normal;
                activeTab.TabUserControl.Visible = false;
            }
            activeTab = tab;
            tab.CurrentTabState = TabState.Active;
            tab.TabUserControl.Location = Point.Empty;
            tab.TabUserControl.Visible = true;
            tab.TabActivate(tabArea.ClientSize);
            foreach (ToolStripButton b in tabBar.Items.OfType<ToolStripButton>())
            {
                b.Checked = b.Tag == tab;
            }
        }

        public ILanroviaTabContainer ActiveTab
        {
            get { return activeTab; }
        }

        private void renderActiveTab()
        {
            // Creating the view's control clears an interface made before it (CtWmControl.OnCreateControl).
            if (WmControl.GraphicsInterface == null) WmControl.CreateGraphicsInterface();
            if (activeTab == PlayerTab) PlayerTab.WmRender(WmControl.GraphicsInterface, Renderer);
        }

        #region ILanroviaTabOwner

        /// <summary>
        /// Queues the audio files the decoders take; with autoPlay the first of them plays once loaded.
        /// </summary>
        public void LoadSongs(string[] files, LanroviaPlayList playList, bool autoPlay)
        {
            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            foreach (string file in files)
            {
                if (SongLoaderOriginal.GetAudioDecoder(file) == null) continue;
                SongLoadTask task = manager.PostLoadTask(file, playList, true, autoPlay);
                if (autoPlay)
                {
                    lock (playWhenLoaded) playWhenLoaded.Add(task);
                    autoPlay = false;
                }
            }
        }

        private void loadTaskFinished(object sender, SongLoadedEventArgs e)
        {
            lock (playWhenLoaded)
            {
                if (!playWhenLoaded.Remove(e.Task)) return;
            }
            if (e.Task.State == SongLoadTaskState.OK && IsHandleCreated)
            {
                BeginInvoke(new Action(() => { CurrentPlayingObject = e.Task.PlayableObject; Play(); }));
            }
        }

        public LanroviaPlayableObject CurrentPlayingObject { get; set; }

        public bool IsPlaying
        {
            get { return PlayerTab.IsPlaying; }
        }

        public void Play()
        {
            if (CurrentPlayingObject == null) return;
            ActivateTab(PlayerTab);
            PlayerTab.Play(CurrentPlayingObject);
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            PlayerTab.Stop();
            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            setting.WindowState = WindowState;
            if (WindowState == FormWindowState.Normal)
            {
                setting.WindowLocation = Location;
                setting.WindowSize = Size;
            }
            LanroviaDataManager.GetManager().LoadTaskFinished -= loadTaskFinished;
            base.OnFormClosing(e);
        }
    }
}
