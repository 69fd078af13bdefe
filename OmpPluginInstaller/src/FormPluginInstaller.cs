/*
 * Shows the plugin list for the user to pick from and hands the checked entries to
 * FormInstallPlugin. Load starts LoadPluginInfo in the background. When loading finishes, or fails
 * at EndInvoke, UpdateListView is posted to the UI thread; it fills the rows and hides the marquee
 * bar. Rows are added in list order, so a row index is also an index into plugins.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lanrovia.Common;

namespace OmpPluginInstaller
{
    public partial class FormPluginInstaller : Form
    {
        /// <summary>プラグイン情報のリスト</summary>
        List<PluginInformation> plugins = new List<PluginInformation>();
        public FormPluginInstaller()
        {
            InitializeComponent();
        }

        private void FormPluginInstaller_Load(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.pluginInstallerIcon;
            // Clears the placeholder text set in the designer until a row is selected.
            lDesc.Text = "";
            LoadPluginInfoHander handler =
                new LoadPluginInfoHander(PluginInformation.LoadPluginInfo);
            // BeginInvoke runs LoadPluginInfo on a thread-pool thread. The lambda is the
            // AsyncCallback; its EndInvoke writes the ref result back into plugins and rethrows
            // any exception from the load.
            handler.BeginInvoke(
                ref plugins,
                new LoadPluginInfoFinishedHandler(ProcessGetResponseCallback),
                ar =>
                {
                    try
                    {
                        handler.EndInvoke(ref plugins, ar);
                    }
                    catch (Exception ex)
                    {
                        // The list stays empty; the progress bar goes and the user is told.
                        this.BeginInvoke(new Action(() =>
                        {
                            UpdateListView(this, EventArgs.Empty);
                            LanroviaErrorManager.ShowErrorDialog(this, "Failed to load the Plugin list.", MessageBoxIcon.Error, ex);
                        }));
                    }
                },
                null);
        }

        /// <summary>
        /// 非同期でデータを取得した後に呼ばれる
        /// </summary>
        /// <param name="plugins"></param>
        private void ProcessGetResponseCallback(List<PluginInformation> plugins)
        {
            // BeginInvoke posts the refresh to the UI thread without waiting for it.
            this.BeginInvoke(new EventHandler(this.UpdateListView));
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
            // The marquee bar goes after the first refresh, whether the list loaded or the load
            // failed.
            pbDownloadList.Visible = false;
        }

        private void lvPlugin_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvPlugin.SelectedIndices.Count > 0)
            {
                PluginInformation pi = plugins[lvPlugin.SelectedIndices[0]];
                StringWriter sw = new StringWriter();
                sw.WriteLine("名前 : {0}", pi.Name);
                sw.WriteLine("発行元 : {0}", pi.Publisher);
                sw.WriteLine(pi.Description);
                sw.WriteLine("URL : {0}", pi.URL);
                lDesc.Text = sw.ToString();
            }
            else
            {
                lDesc.Text = "";
            }
        }

        private void lvPlugin_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Install stays enabled only while at least one row is checked.
            if (lvPlugin.CheckedIndices.Count > 0)
            {
                bInstall.Enabled = true;
            }
            else
            {
                bInstall.Enabled = false;
            }
        }

        private void bInstall_Click(object sender, EventArgs e)
        {
            lock (plugins)
            {
                List<PluginInformation> installPlugins = new List<PluginInformation>();
                // Checked rows are gathered in index order. FormInstallPlugin copies this list,
                // and ShowDialog blocks until that form closes, with the lock held the whole time.
                foreach (int idx in lvPlugin.CheckedIndices)
                {
                    installPlugins.Add(plugins[idx]);
                }

                FormInstallPlugin installPlugin = new FormInstallPlugin(installPlugins);
                installPlugin.ShowDialog(this);
            }
        }
    }
}
