using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace OmpPluginInstaller
{
    public delegate void LoadPluginInfoFinishedHandler(List<PluginInformation> plugins);
    public delegate void LoadPluginInfoHander(ref List<PluginInformation> plugins, LoadPluginInfoFinishedHandler finished);

    /// <summary>
    /// One entry of the plugin list.
    /// </summary>
    public class PluginInformation
    {
        public string Name = "";
        public string Publisher = "";
        public string Description = "";
        public string URL = "";
        /// <summary>
        /// Installed by /autoinstall, and checked in the installer's list.
        /// </summary>
        public bool AutoInstall;

        /// <summary>
        /// Reads the plugin list (the setting PluginInfoURL) into the given list, under its lock,
        /// then calls finished when given. The list is text, one plugin a line:
        /// Name, Publisher, Description, URL and AutoInstall (true/false) separated by tabs; blank
        /// lines and lines starting with '#' are skipped.
        /// </summary>
        public static void LoadPluginInfo(ref List<PluginInformation> plugins, LoadPluginInfoFinishedHandler finished)
        {
            string text;
            using (WebClient client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                text = client.DownloadString(Properties.Settings.Default.PluginInfoURL);
            }
            lock (plugins)
            {
                plugins.Clear();
                foreach (string line in text.Split('\n'))
                {
                    string l = line.TrimEnd('\r');
                    if (l.Trim().Length == 0 || l.StartsWith("#")) continue;
                    string[] f = l.Split('\t');
                    if (f.Length < 5) continue;
                    plugins.Add(new PluginInformation { Name = f[0], Publisher = f[1], Description = f[2], URL = f[3], AutoInstall = bool.Parse(f[4]) });
                }
            }
            if (finished != null) finished(plugins);
        }
    }
}
