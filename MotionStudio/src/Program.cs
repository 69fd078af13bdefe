/*
 * Sets up the player and runs its main window, then saves and reports once that window closes.
 * Main works in a fixed order: the UI error hook, then the application settings (the language is
 * read from them), then the shop and content-library helpers, then the audio decoders from
 * plugins, the motion packs and the library. Only after that does it show the new-feature dialog
 * and the main form. LoadPlugins and LoadMotions fill shared lists
 * (SongLoaderOriginal.AudioDecoders and the data manager's MotionPacks) that the rest of the
 * program reads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using Lanrovia.SongLoader;

namespace MotionStudio
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread to be a single-threaded apartment, for the clipboard,
        /// drag and drop and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            // Catches exceptions left unhandled on the UI thread and shows them. The sender is
            // null, so the error dialog has no owner window.
            Application.ThreadException += (s, e) => Util.GlobalExceptionHandler(null, e.Exception);

            // The settings are loaded first because the lines below read them.
            LanroviaApplicationUtil.LoadApplicationSetting();
            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            LanroviaUIResourceManager.CurrentLanguage = setting.CurrentLanguage;
            LanroviaErrorManager.ErrorShown += LanroviaApplicationUtil.SendError;
            // The shop and the content library read the player's folders and account through these.
            Charamin.Store.StoreUtil.UtilInfo = new OmpStoreUtilInfo();
            TorsaviaApplicationUtilBase.Current = new TorsaviaUtil();
            LanroviaApplicationUtil.SendSystemInfo();
            CoffeeTimeUtil.Initialize();
            LoadPlugins();
            LoadMotions();
            LanroviaApplicationUtil.LoadLibrary();

            // Any difference shows the dialog, whether the version went up or down.
            if (setting.LastBootVersion != Application.ProductVersion)
            {
                // The new-feature art is not shipped: a blank placeholder.
                using (FormNewFeature f = new FormNewFeature(new Bitmap(480, 320))) f.ShowDialog();
            }

            FormMain form = new FormMain();
            // This is set before Run so that Util.LoadOMPFiles can find the form through TabOwner.
            LanroviaTabOwnerManager.TabOwner = form;
            Application.Run(form);

            // Run returns only when the main form closes. Everything from here on is the save and
            // send step on exit.
            LanroviaApplicationUtil.SavePlayLists();
            LanroviaApplicationUtil.SaveApplicationSetting();
            LanroviaApplicationUtil.SaveDataPaths();
            LanroviaApplicationUtil.SendMusics();
            LanroviaApplicationUtil.CheckAndSendPlayHistory();
            CoffeeTimeUtil.Exit();
        }

        /// <summary>
        /// Puts each audio decoder found in the plugins folder before the built-in one.
        /// </summary>
        public static void LoadPlugins()
        {
            // If the folder is missing, nothing is loaded and the built-in decoders stay alone.
            if (!Directory.Exists(LanroviaApplicationUtil.PluginFolder)) return;
            foreach (string dll in Directory.GetFiles(LanroviaApplicationUtil.PluginFolder, "*.dll"))
            {
                try
                {
                    // If a DLL fails to load or one of its types fails to construct, the error is
                    // logged and the rest of that DLL is skipped. Decoders already inserted from
                    // it stay in the list, and the next DLL is still tried.
                    foreach (Type t in Assembly.LoadFrom(dll).GetExportedTypes())
                    {
                        // IsAbstract is also true for interfaces, so IAudioDecoder itself is never
                        // instantiated. Only concrete implementations pass.
                        if (!t.IsAbstract && typeof(IAudioDecoder).IsAssignableFrom(t))
                        {
                            IAudioDecoder decoder = (IAudioDecoder)Activator.CreateInstance(t);
                            decoder.SetApplicationVersion(Application.ProductVersion);
                            // Each insert goes to the front, so later DLLs come first. If A.dll
                            // loads before B.dll, the order is B's decoder, A's, then the built-in
                            // ones.
                            lock (SongLoaderOriginal.AudioDecoders) SongLoaderOriginal.AudioDecoders.Insert(0, decoder);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("Plugin " + dll, ex);
                }
            }
        }

        /// <summary>
        /// The shipped motions, then each downloaded motion pack.
        /// </summary>
        public static void LoadMotions()
        {
            // The shipped pack is added first under the name "default", ahead of every downloaded
            // pack.
            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            manager.MotionPacks.Add(new MotionPack("default", LanroviaApplicationUtil.DefaultDanceMotionDirectory));
            foreach (string folder in Directory.GetDirectories(LanroviaApplicationUtil.MotionPackContentsDataFolder))
            {
                // GetFileName on a folder path gives its last segment, so ".../HipHop" becomes the
                // pack name "HipHop".
                manager.MotionPacks.Add(new MotionPack(Path.GetFileName(folder), folder));
            }
        }
    }
}
