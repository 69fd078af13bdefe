using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Lanrovia.Common;

namespace MotionStudio
{
    internal static class Util
    {
        /// <summary>
        /// Shows (and logs) an error the UI caught.
        /// </summary>
        public static void GlobalExceptionHandler(object sender, Exception ex)
        {
            LanroviaErrorManager.ShowErrorDialog(sender as IWin32Window, ex.Message, MessageBoxIcon.Error, ex);
        }

        public static void Fire(EventHandler handler, object sender)
        {
            if (handler != null) handler(sender, EventArgs.Empty);
        }

        public static string GetMusicItemStatusString(MusicItemStatus status)
        {
            switch (status)
            {
                case MusicItemStatus.Waiting: return Strings.MusicItemStatus_Waiting;
                case MusicItemStatus.Analyzing: return Strings.MusicItemStatus_Analyzing;
                case MusicItemStatus.Error: return Strings.MusicItemStatus_Error;
                default: return Strings.MusicItemStatus_OK;
            }
        }

        /// <summary>
        /// True when the user answers OK.
        /// </summary>
        public static bool ShowWarningOKCancelDialog(string message)
        {
            return MessageBox.Show(message, "MotionStudio", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
        }

        /// <summary>
        /// Asks for a text, starting from the given one: the new text, or null when cancelled.
        /// </summary>
        public static string ShowTextEditDialog(IWin32Window owner, string caption, string text)
        {
            using (Form form = new Form())
            {
                TextBox box = new TextBox { Text = text, Left = 10, Top = 10, Width = 300 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 154, Top = 40 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 235, Top = 40 };
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(320, 72);
                form.Controls.AddRange(new Control[] { box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(owner) == DialogResult.OK ? box.Text : null;
            }
        }

        /// <summary>
        /// Opens the player's own files among the given ones: a dance model becomes the current
        /// model, a stage the current stage, and each opens in its editor. Other files are left alone.
        /// </summary>
        public static void LoadOMPFiles(string[] files)
        {
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file).ToLower();
                if (ext == ".mcha")
                {
                    LanroviaApplicationUtil.ApplicationSetting.PlayerSetting.CurrentModelFileName = file;
                    OMP.OMPTab.PlayerSetting.CurrentModelFileName = file;
                }
                else if (ext == ".mstg")
                {
                    LanroviaApplicationUtil.ApplicationSetting.PlayerSetting.CurrentStageName = file;
                    OMP.OMPTab.PlayerSetting.CurrentStageName = file;
                }
                FormMain window = Lanrovia.Common.UI.LanroviaTabOwnerManager.TabOwner as FormMain;
                if (window != null) window.OpenEditor(file);
            }
        }
    }
}
