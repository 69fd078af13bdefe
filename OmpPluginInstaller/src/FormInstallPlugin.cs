/*
 * Downloads and installs a queue of plugins one at a time while showing each name and the download
 * progress. Load fills the list view and starts plugins[0]. InstallPlugin saves the plugin's URL
 * into the cache folder with a WebClient. The WebClient's completion event runs
 * wc_DownloadFileCompleted, which installs the file and hands off to doneInstall. doneInstall
 * drops the finished entry, then either starts the next plugins[0] or closes the form.
 * downloadClient, currentDownloadFileName and currentInstallPlugin together describe the single
 * download in flight.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lanrovia.Common;

namespace OmpPluginInstaller
{
    /// <summary>
    /// Lets doneInstall pass the next plugin through Control.Invoke to InstallPlugin.
    /// </summary>
    public delegate void InstallPluginHandler(PluginInformation pi);

    public partial class FormInstallPlugin : Form
    {
        /// <summary>プラグイン情報のリスト</summary>
        List<PluginInformation> plugins = new List<PluginInformation>();

        /// <summary>スタートアップ終了時に再起動確認をするか</summary>
        public static bool IsCheckReboot = true;

        /// <summary>ダウンロードに使用するクライアント</summary>
        private WebClient downloadClient;

        /// <summary>現在ダウンロードしているファイル名</summary>
        private string currentDownloadFileName = "";

        /// <summary>
        /// Latest download percentage, written by the WebClient events and copied into pbProgress
        /// by updateProgress; its range of 0 to 100 matches the bar's default range.
        /// </summary>
        private int currentProgress;

        private PluginInformation currentInstallPlugin;

        public FormInstallPlugin(List<PluginInformation> pls)
        {
            InitializeComponent();
            // AddRange fills this form's own list, so doneInstall removing entries leaves the
            // caller's list as it was.
            plugins.AddRange(pls);
        }

        private void FormInstallPlugin_Load(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.pluginInstallerIcon;
            UpdateListView(this, EventArgs.Empty);
            // With an empty queue the form closes at once, without the reboot message that
            // CloseEvent shows.
            if (plugins.Count > 0)
            {
                InstallPlugin(plugins[0]);
            }
            else
            {
                Close();
            }
        }

        public void UpdateListView(object sender, EventArgs e)
        {
            lock (plugins)
            {
                lvPlugin.Items.Clear();
                lvPlugin.BeginUpdate();
                foreach (PluginInformation pi in plugins)
                {
                    ListViewItem lvItem = new ListViewItem(new string[] { pi.Name, pi.Publisher, pi.Description });
                    lvPlugin.Items.Add(lvItem);
                    if (pi.AutoInstall)
                    {
                        lvItem.Checked = true;
                    }
                }
                lvPlugin.EndUpdate();
            }
        }

        /// <summary>
        /// プラグインのインストール
        /// </summary>
        /// <param name="pi"></param>
        private void InstallPlugin(PluginInformation pi)
        {
            // Only one download runs at a time: while downloadClient is set, a further call is
            // ignored, so every path that ends a download must reset it before the next entry can
            // start.
            if (downloadClient != null)
            {
                return;
            }
            // 設定読み込み
            MotionStudio.LanroviaApplicationUtil.LoadApplicationSetting();
            // UrlEncode turns the whole URL into one file name, with ':' and '/' becoming %3a and
            // %2f, so each URL gets its own cache file.
            string prefix = HttpUtility.UrlEncode(pi.URL);
            currentDownloadFileName =
                Path.Combine(MotionStudio.LanroviaApplicationUtil.PluginCacheSaveFolder, prefix);
            currentInstallPlugin = pi;

            if (!Directory.Exists(MotionStudio.LanroviaApplicationUtil.PluginCacheSaveFolder))
            {
                Directory.CreateDirectory(MotionStudio.LanroviaApplicationUtil.PluginCacheSaveFolder);
            }
            this.lbMessage.Text = string.Format("Installing {0}...", pi.Name);
            try
            {
                downloadClient = new WebClient();
                downloadClient.DownloadProgressChanged +=
                    new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                downloadClient.DownloadFileCompleted +=
                    new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                downloadClient.DownloadFileAsync(new Uri(pi.URL), currentDownloadFileName);
            }
            catch (Exception ex)
            {
                // Reset so that the guard at the top lets doneInstall start the next entry.
                downloadClient = null;
                LanroviaErrorManager.ShowErrorDialog(
                    this, "Failed to donwload the Plugin.",
                    MessageBoxIcon.Error,
                    ex);
                // The rest of the list is still installed.
                doneInstall(pi);
            }
        }

        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // Cancelled is only set after CancelAsync in FormClosed; leaving downloadClient set
            // and skipping doneInstall is what keeps the queue from moving on.
            if (e.Cancelled)
            {
                // The form was closed: nothing more is installed.
                File.Delete(currentDownloadFileName);
                return;
            }
            currentProgress = 100;
            this.Invoke(new EventHandler(updateProgress));
            if (e.Error == null && !e.Cancelled)
            {
                // The cached file is deleted only when PluginManager reports success; after a
                // failed install it stays in the cache folder.
                if (PluginManager.InstallPlugin(
                    currentDownloadFileName, MotionStudio.LanroviaApplicationUtil.PluginFolder))
                {
                    if (File.Exists(currentDownloadFileName))
                    {
                        File.Delete(currentDownloadFileName);
                    }
                }
            }
            else
            {
                this.Invoke(new Action(() => LanroviaErrorManager.ShowErrorDialog(
                    this, "Failed to donwload the Plugin.",
                    MessageBoxIcon.Error,
                    e.Error)));
                if (File.Exists(currentDownloadFileName))
                {
                    File.Delete(currentDownloadFileName);
                }
            }
            // Cleared before doneInstall because doneInstall may call InstallPlugin right away,
            // and the guard there would drop that call while this is still set.
            downloadClient = null;
            PluginInformation done = currentInstallPlugin;
            currentInstallPlugin = null;
            doneInstall(done);
        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            currentProgress = e.ProgressPercentage;
            this.Invoke(new EventHandler(updateProgress));
        }

        private void FormInstallPlugin_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (downloadClient != null)
            {
                // CancelAsync ends the download through wc_DownloadFileCompleted with Cancelled
                // set, which deletes the partial file.
                downloadClient.CancelAsync();
            }
        }

        private void updateProgress(object sender, EventArgs e)
        {
            pbProgress.Value = currentProgress;
        }

        private void doneInstall(PluginInformation pi)
        {
            lock (plugins)
            {
                // Removal is by reference, and InstallPlugin is only started with plugins[0], so
                // the queue shrinks from the front. Example: with A, B, C queued, finishing A
                // leaves B, C, and B starts next.
                plugins.Remove(pi);
            }

            this.Invoke(new EventHandler(this.UpdateListView));
            if (plugins.Count > 0)
            {
                this.Invoke(new InstallPluginHandler(InstallPlugin), plugins[0]);
            }
            else
            {
                this.Invoke(new EventHandler(this.CloseEvent));
            }
        }

        private void CloseEvent(object sender, EventArgs e)
        {
            // OmpPluginInstallerMain sets this to false on its /autoinstall path, so the message
            // appears only for installs started from the plugin list window.
            if (IsCheckReboot)
            {
                MessageBox.Show(
                    this,
                    "更新したプラグインを有効にするには、キャラミんOMPを再起動して下さい。",
                    "OMP Plugin Installer",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }

            this.Close();
        }
    }
}
