using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lanrovia.Common.CommonFormats;
using Lanrovia.SongLoader;

namespace Lanrovia.Common.UI
{
    /// <summary>
    /// The UI's texts in the current language (the Japanese text is the key), its images, and its
    /// audio file dialog.
    /// </summary>
    public static class LanroviaUIResourceManager
    {
        private static readonly Dictionary<string, string> english = new Dictionary<string, string>
        {
            { "保存", "Save" },
            { "音楽ファイル", "Audio files" },
            { "の設定保存に失敗しました。", ": failed to save the settings." },
            { "モーション制作：サンプル制作チーム", "Motions: Sample Production Team" },
            { "許斐まい モデリング：モデラーA", "Mai Konomi, modelling: Modeler A" },
            { "小峰シロ モデリング：モデラーB", "Shiro Komine, modelling: Modeler B" },
            { "百都かれん モデリング：モデラーC", "Karen Momoto, modelling: Modeler C" },
        };

        /// <summary>
        /// The setting's language name ("Japanese", or another for English); the player sets it at start.
        /// </summary>
        public static string CurrentLanguage = "Japanese";

        public static MchaLanguageID CurrentLanguageID
        {
            get { return CurrentLanguage == "Japanese" ? MchaLanguageID.Japanese : MchaLanguageID.English; }
        }

        public static string GetText(string japanese)
        {
            string text;
            if (CurrentLanguage != "Japanese" && english.TryGetValue(japanese, out text)) return text;
            return japanese;
        }

        /// <summary>
        /// Puts each control's text, and its children's, in the current language.
        /// </summary>
        public static void ReplaceControlText(Control control)
        {
            control.Text = GetText(control.Text);
            foreach (Control child in control.Controls)
            {
                ReplaceControlText(child);
            }
        }

        /// <summary>
        /// The image art is not shipped: a blank placeholder of the logo's size.
        /// </summary>
        public static Bitmap GetImageResource(string name)
        {
            return new Bitmap(200, 60);
        }

        /// <summary>
        /// Opens several audio files of the extensions the decoders take.
        /// </summary>
        public static OpenFileDialog GetAudioFileOpenDialog()
        {
            List<string> patterns;
            lock (SongLoaderOriginal.AudioDecoders)
            {
                patterns = SongLoaderOriginal.AudioDecoders.SelectMany(d => d.GetSupportedExtensions()).Select(e => "*" + e.ToLower()).Distinct().ToList();
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = GetText("音楽ファイル") + "|" + string.Join(";", patterns) + "|*.*|*.*";
            return dlg;
        }
    }
}
