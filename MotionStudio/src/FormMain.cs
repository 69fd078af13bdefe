/*
 * The application's main window, which owns a menu, a tab bar and the area where tabs are shown.
 * It creates one 3D view and one renderer that every tab shares, then adds the library and player
 * tabs; editor tabs are added and removed as files are opened and closed. ActivateTab is the only
 * path that switches tabs: it deactivates and hides the old tab, then shows and activates the new
 * one. Paint and mouse events of the 3D view go to the player tab or the active editor. Songs
 * queued with autoPlay are remembered until the data manager reports them loaded, then played on
 * the UI thread. On close, playback stops and the window's placement is written back to the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using CharaminStudio;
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
    public class FormMain : Form, ILanroviaTabOwner, ICharaminTabOwner
    {
        private readonly MenuStrip menu = new MenuStrip();
        private readonly ToolStrip tabBar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private readonly Panel tabArea = new Panel { Dock = DockStyle.Fill };
        private readonly List<ILanroviaTabContainer> tabs = new List<ILanroviaTabContainer>();
        private ILanroviaTabContainer activeTab;
        /// <summary>
        /// Load tasks waiting to start playback; filled by LoadSongs and emptied by
        /// loadTaskFinished, which can run off the UI thread, hence the locks.
        /// </summary>
        private readonly HashSet<SongLoadTask> playWhenLoaded = new HashSet<SongLoadTask>();

        /// <summary>
        /// Created once and passed between tabs by reparenting, so at any time only one tab holds
        /// it.
        /// </summary>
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
            file.DropDownItems.Add("Open...", null, (s, e) => openFile());
            // Save and Save As share SaveActiveEditor; only the flag differs.
            ToolStripItem save = file.DropDownItems.Add("Save", null, (s, e) => SaveActiveEditor(false));
            ToolStripItem saveAs = file.DropDownItems.Add("Save As...", null, (s, e) => SaveActiveEditor(true));
            ToolStripMenuItem export = new ToolStripMenuItem("Export");
            file.DropDownItems.Add(export);
            ToolStripItem close = file.DropDownItems.Add("Close Tab", null, (s, e) => CloseActiveEditor());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            // Menu states are worked out each time the menu opens, from whichever editor is active
            // at that moment.
            file.DropDownOpening += (s, e) =>
            {
                ICharaminTab tab = ActiveEditor;
                save.Enabled = saveAs.Enabled = tab != null && tab.IsSaveEnable;
                close.Enabled = tab != null;
                export.DropDownItems.Clear();
                // The export submenu is rebuilt from the editor's own items on every opening.
                if (tab != null && tab.ExportMenuItems != null) export.DropDownItems.AddRange(tab.ExportMenuItems);
                export.Enabled = export.DropDownItems.Count > 0;
            };
            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            // The order of these items must match the order of the enabled array in the Edit
            // menu's opening handler.
            edit.DropDownItems.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("Undo", null, (s, e) => ActiveEditor.Undo()),
                new ToolStripMenuItem("Redo", null, (s, e) => ActiveEditor.Redo()),
                new ToolStripMenuItem("Cut", null, (s, e) => ActiveEditor.CutObject()),
                new ToolStripMenuItem("Copy", null, (s, e) => ActiveEditor.CopyObject()),
                new ToolStripMenuItem("Paste", null, (s, e) => ActiveEditor.PasteObject()),
                new ToolStripMenuItem("Delete", null, (s, e) => ActiveEditor.DeleteObject()),
                new ToolStripMenuItem("Select All", null, (s, e) => ActiveEditor.AllSelectObject()),
            });
            edit.DropDownOpening += (s, e) =>
            {
                ICharaminTab tab = ActiveEditor;
                // With no editor, the array of seven false values disables all items. Cut is
                // enabled only when the tab can both copy and delete.
                bool[] enabled = tab == null ? new bool[7] : new[] { tab.IsUndoEnable, tab.IsRedoEnable, tab.IsCopyable && tab.IsDeletable, tab.IsCopyable, tab.IsPastable, tab.IsDeletable, tab.IsSelectable };
                for (int i = 0; i < enabled.Length; i++) edit.DropDownItems[i].Enabled = enabled[i];
            };
            ToolStripMenuItem help = new ToolStripMenuItem("Help");
            help.DropDownItems.Add("Version...", null, (s, e) => { using (FormVersion f = new FormVersion()) f.ShowDialog(this); });
            menu.Items.Add(file);
            menu.Items.Add(edit);
            menu.Items.Add(help);

            // Docked controls added later are laid out first, so the menu takes the top, the tab
            // bar sits below it, and the tab area fills what is left.
            Controls.Add(tabArea);
            Controls.Add(tabBar);
            Controls.Add(menu);
            MainMenuStrip = menu;

            Renderer = new OMPRenderer();
            WmControl = new CtWmControl();
            // The graphics interface must exist before the tabs are built, because the player tab
            // and renderActiveTab use it.
            WmControl.CreateGraphicsInterface();
            WmControl.Paint += (s, e) => renderActiveTab();
            // Mouse input on the 3D view goes to editors only; the player tab receives none.
            WmControl.MouseDown += (s, e) => { if (ActiveEditor != null) ActiveEditor.OnWmMouseDown(e); };
            WmControl.MouseMove += (s, e) => { if (ActiveEditor != null) ActiveEditor.OnWmMouseMove(e); };
            WmControl.MouseUp += (s, e) => { if (ActiveEditor != null) ActiveEditor.OnWmMouseUp(e); };
            WmControl.MouseWheel += (s, e) => { if (ActiveEditor != null) ActiveEditor.OnWmMouseWheel(e); };

            LibraryTab = new SydeNo();
            PlayerTab = new OMPTab(WmControl);
            AddTab(LibraryTab);
            AddTab(PlayerTab);
            // The library tab is shown first; adding a tab does not show it.
            ActivateTab(LibraryTab);

            // Only the active tab hears resizes; the others get the current size in TabActivate
            // when they are shown.
            tabArea.Resize += (s, e) => { if (activeTab != null) activeTab.OnTabContainerResized(tabArea.ClientSize); };
            // Unsubscribed in OnFormClosing, so the manager no longer calls into a closed window.
            LanroviaDataManager.GetManager().LoadTaskFinished += loadTaskFinished;
        }

        /// <summary>
        /// Registers a tab hidden and in the Normal state, with a tab-bar button that activates it.
        /// TabRegion is the button's bounds at the time it is added.
        /// </summary>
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
            // Activating the tab already shown does nothing, so it is not deactivated and
            // reactivated.
            if (activeTab == tab) return;
            if (activeTab != null)
            {
                // The old tab is deactivated before it is hidden and before the new tab takes the
                // shared 3D view.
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
                // Buttons are matched to tabs through their Tag, set in AddTab.
                b.Checked = b.Tag == tab;
            }
        }

        public ILanroviaTabContainer ActiveTab
        {
            get { return activeTab; }
        }

        private void renderActiveTab()
        {
            // The library tab draws nothing into the 3D view.
            if (activeTab == PlayerTab) PlayerTab.WmRender(GraphicsInterface, Renderer);
            else if (ActiveEditor != null) ActiveEditor.WmRender(GraphicsInterface, Renderer);
        }

        #region ICharaminTabOwner

        public Control Control
        {
            get { return this; }
        }

        public CtGraphicsInterface GraphicsInterface
        {
            get { return WmControl.GraphicsInterface; }
        }

        /// <summary>
        /// The editor tab shown, or null.
        /// </summary>
        public ICharaminTab ActiveEditor
        {
            // Non-null only when the shown tab is an editor container, so menu and mouse handlers
            // guard against null.
            get { return activeTab is EditorTabContainer ? ((EditorTabContainer)activeTab).Tab : null; }
        }

        /// <summary>
        /// Opens a dance model (.mcha) in the character editor or a stage (.mstg) in the stage
        /// editor; other files are left alone.
        /// </summary>
        public ICharaminTab OpenEditor(string file)
        {
            // The comparison ignores case: "Dance.MCHA" yields ".mcha".
            string ext = Path.GetExtension(file).ToLower();
            ICharaminTab tab;
            if (ext == ".mcha") tab = new Torsavia.StageEditor.CsTabCharacterEditor(this, file);
            else if (ext == ".mstg") tab = new Torsavia.StageEditor.CsTabStageEditor(this, file);
            else return null;
            EditorTabContainer container = new EditorTabContainer(this, tab);
            AddTab(container);
            ActivateTab(container);
            return tab;
        }

        private void openFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Model, stage|*.mcha;*.mstg|*.*|*.*";
                dlg.Multiselect = true;
                // All the chosen files go to Util.LoadOMPFiles together.
                if (dlg.ShowDialog(this) == DialogResult.OK) Util.LoadOMPFiles(dlg.FileNames);
            }
        }

        /// <summary>
        /// Saves the editor tab's file, asking where when it has none or when asked to.
        /// </summary>
        public void SaveActiveEditor(bool saveAs)
        {
            ICharaminTab tab = ActiveEditor;
            if (tab == null || !tab.IsSaveEnable) return;
            // Save As drops the known file name, so the dialog below is forced.
            string file = saveAs ? null : tab.SaveFileName;
            if (string.IsNullOrEmpty(file))
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Filter = tab.SaveFileFilter;
                    dlg.InitialDirectory = tab.SuggestedSaveFileFolder;
                    dlg.FileName = tab.SuggestedSaveFileName;
                    // Cancelling the dialog leaves the editor unsaved.
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;
                    file = dlg.FileName;
                }
            }
            tab.SaveFile(file);
        }

        /// <summary>
        /// Closes the editor tab unless it keeps itself open.
        /// </summary>
        public void CloseActiveEditor()
        {
            EditorTabContainer container = activeTab as EditorTabContainer;
            // TabClosing returning true keeps the tab open.
            if (container == null || container.Tab.TabClosing()) return;
            // Switching to the library tab first deactivates and hides the editor while it is
            // still in the tab lists.
            ActivateTab(LibraryTab);
            tabs.Remove(container);
            tabArea.Controls.Remove(container.TabUserControl);
            // First finds the button because every container added through AddTab has one.
            tabBar.Items.Remove(tabBar.Items.OfType<ToolStripButton>().First(b => b.Tag == container));
            // The editor is told it is closed only after it has left the tab list, the tab area
            // and the tab bar.
            container.Tab.TabClosed();
        }

        #endregion

        #region ILanroviaTabOwner

        /// <summary>
        /// Queues the audio files the decoders take; with autoPlay the first of them plays once loaded.
        /// </summary>
        public void LoadSongs(string[] files, LanroviaPlayList playList, bool autoPlay)
        {
            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            foreach (string file in files)
            {
                // Files that no audio decoder takes are skipped without a load task.
                if (SongLoaderOriginal.GetAudioDecoder(file) == null) continue;
                SongLoadTask task = manager.PostLoadTask(file, playList, true, autoPlay);
                if (autoPlay)
                {
                    lock (playWhenLoaded) playWhenLoaded.Add(task);
                    // Clearing the flag limits auto-play to the first file that gets a task: of
                    // the files a.mp3, b.txt and c.mp3, only a.mp3 is played.
                    autoPlay = false;
                }
            }
        }

        private void loadTaskFinished(object sender, SongLoadedEventArgs e)
        {
            lock (playWhenLoaded)
            {
                // Tasks not queued for auto-play are ignored; Remove also makes each queued task
                // start playback at most once.
                if (!playWhenLoaded.Remove(e.Task)) return;
            }
            // BeginInvoke needs a window handle. A failed load, or a window whose handle is not
            // yet created, drops the request.
            if (e.Task.State == SongLoadTaskState.OK && IsHandleCreated)
            {
                // The play runs on the UI thread because Play switches tabs and touches controls.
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
            // With nothing selected, Play neither switches tabs nor plays.
            if (CurrentPlayingObject == null) return;
            ActivateTab(PlayerTab);
            PlayerTab.Play(CurrentPlayingObject);
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stopping first records the current play in the history before the window closes.
            PlayerTab.Stop();
            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            setting.WindowState = WindowState;
            // Location and size are saved only in the Normal state, so a maximized or minimized
            // close keeps the last saved bounds.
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
