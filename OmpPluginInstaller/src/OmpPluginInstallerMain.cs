/*
 * Reads the language setting, picks the message texts, then runs one of three command-line modes
 * or the interactive installer. A tab-separated setting.ini under the local application data
 * folder may set CurrentLanguage; any value but Japanese gives English text. /plgpkg packs a
 * folder into a .plgpkg file. /plginstall installs a package and deletes it on success.
 * /autoinstall asks the user, then installs only the entries marked AutoInstall. Anything else
 * opens FormPluginInstaller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Lanrovia.Common;

namespace OmpPluginInstaller
{
    static class OmpPluginInstallerMain
    {
        /// <summary>
        /// Used when the setting file is missing or has no usable CurrentLanguage line.
        /// </summary>
        static string currentLanguage = "Japanese";

        /// <summary>
        /// Filled once in Main with the two texts the command-line paths show, keyed auto_install
        /// and error_failtoinstall.
        /// </summary>
        static Dictionary<string, string> messageStrings = new Dictionary<string, string>();

        static string SettingPath
        {
            get
            {
                return Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CharaminOMP"),
                    "setting.ini");
            }
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            #region 設定ファイルの読み込み
            if (File.Exists(SettingPath))
            {
                using (StreamReader sr = new StreamReader(SettingPath))
                {
                    // Peek returns -1 at the end of the stream, so every line is read.
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Example: the line CurrentLanguage, tab, English splits into two
                            // fields and sets the language to English. Lines with any other field
                            // count are skipped, and the last matching line wins.
                            string[] values = line.Split('\t');
                            if (values.Length == 2)
                            {
                                if (values[0].Equals("CurrentLanguage"))
                                {
                                    currentLanguage = values[1];
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // The comparison is case-sensitive: a stored value of japanese selects the English
            // texts.
            if (currentLanguage.Equals("Japanese"))
            {
                messageStrings.Add("auto_install",
                    "推奨プラグインの自動インストールを行いますか？プラグインをインストールすることで、OMPの機能を拡張することができます。\r\nインストールにはインターネット接続が必要です。");
                messageStrings.Add("error_failtoinstall", "プラグインのインストールに失敗しました。");
            }
            else
            {
                messageStrings.Add("auto_install",
                    "Do you install the recommended Plug-in automatically?" +
                    "\r\n(Installation requires an Internet connectivity. )");
                messageStrings.Add("error_failtoinstall", "Failed to install !");
            }

            #region 引数から動作を分岐
            if (args.Length >= 1)
            {
                // The switch name matches case-insensitively, but /plgpkg needs exactly one more
                // argument. With a different count no branch matches and the interactive window
                // opens.
                if (args[0].ToLower().Equals("/plgpkg") && args.Length == 2)
                {
                    // プラグインパッケージ作成
                    string packageDirectory = args[1].Replace("\"", "");
                    // Quotes are stripped and .plgpkg appended, so a folder argument of
                    // "C:\pkg\Tool" writes C:\pkg\Tool.plgpkg; FileMode.Create overwrites an
                    // existing package.
                    using (FileStream fs = new FileStream(packageDirectory + ".plgpkg",
                        FileMode.Create, FileAccess.Write))
                    {
                        using (BinaryWriter bw = new BinaryWriter(fs))
                        {
                            PluginManager.CreatePluginPackage(packageDirectory, bw);
                        }
                    }
                    return;
                }
                else if (args[0].ToLower().Equals("/plginstall") && args.Length >= 2)
                {
                    // プラグインインストール
                    string path = args[1].Replace("\"", "");
                    // The package file is deleted only after a successful install, and this path
                    // shows no message either way.
                    bool success = PluginManager.InstallPlugin(path,
                        MotionStudio.LanroviaApplicationUtil.PluginFolder);
                    if (success && File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    return;
                }
                else if (args[0].ToLower().Equals("/autoinstall"))
                {
                    // Answering No exits without installing anything.
                    if (MessageBox.Show(messageStrings["auto_install"],
                        "OMP Plugin Installer", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == System.Windows.Forms.DialogResult.Yes)
                    {
                        // プラグイン情報を取得してインストールする
                        try
                        {
                            // Turns off the reboot message that FormInstallPlugin shows after the
                            // last plugin.
                            FormInstallPlugin.IsCheckReboot = false;
                            List<PluginInformation> plugins = new List<PluginInformation>();
                            // Loads the list on this thread and waits, passing no finished
                            // callback.
                            PluginInformation.LoadPluginInfo(ref plugins, null);
                            // Keeps only entries marked AutoInstall; with none left, the install
                            // form closes as soon as it loads.
                            plugins.RemoveAll(pi => !pi.AutoInstall);
                            FormInstallPlugin fip = new FormInstallPlugin(plugins);
                            fip.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            // Any exception while loading the list or running the install form
                            // ends here.
                            LanroviaErrorManager.ShowErrorDialog(
                                messageStrings["error_failtoinstall"], ex);
                        }
                    }
                    return;
                }
            }
            #endregion

            // Runs when there are no arguments or none of the switches above matched.
            Application.Run(new FormPluginInstaller());
        }
    }
}
