/*
 * Logs errors to a file under the user's local application data and shows them in message boxes;
 * each shown error is also logged, then announced through ErrorShown after the user closes the
 * box.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Lanrovia.Common
{
    /// <summary>
    /// エラーの記録と表示
    /// </summary>
    public static class LanroviaErrorManager
    {
        private static string LogFileName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanrovia", "error.log");
            }
        }

        private static readonly object logLock = new object();

        public static void WriteError(string message, Exception ex)
        {
            try
            {
                // The lock keeps appends from concurrent threads from interleaving; any failure to
                // log is swallowed, so WriteError itself never throws.
                lock (logLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFileName));
                    // One line per error: time, message and the exception's text, which
                    // string.Format writes as empty when ex is null.
                    File.AppendAllText(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}{3}", DateTime.Now, message, ex, Environment.NewLine));
                }
            }
            catch
            {
                // 記録できなくても処理は続ける
            }
        }

        public static void ShowErrorDialog(string message)
        {
            ShowErrorDialog(null, message, MessageBoxIcon.Error, null);
        }

        public static void ShowErrorDialog(string message, Exception ex)
        {
            ShowErrorDialog(null, message, MessageBoxIcon.Error, ex);
        }

        /// <summary>
        /// Raised after an error is shown: its message, the stack where it was shown, its icon and
        /// its exception (the player sends it as feedback when the user allows).
        /// </summary>
        public static event Action<string, string, MessageBoxIcon, Exception> ErrorShown;

        public static void ShowErrorDialog(IWin32Window owner, string message, MessageBoxIcon icon, Exception ex)
        {
            WriteError(message, ex);
            string text = ex == null ? message : message + "\r\n" + ex.Message;
            MessageBox.Show(owner, text, "Error", MessageBoxButtons.OK, icon);
            // Copying the event to a local avoids a null call if the last handler unsubscribes
            // after the check; Environment.StackTrace records where the dialog was shown.
            Action<string, string, MessageBoxIcon, Exception> shown = ErrorShown;
            if (shown != null) shown(message, Environment.StackTrace, icon, ex);
        }
    }
}
