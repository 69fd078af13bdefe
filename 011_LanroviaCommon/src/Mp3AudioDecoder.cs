using System;
using System.IO;

namespace Lanrovia.Common
{
    /// <summary>
    /// The player's built-in mp3 handling.
    /// </summary>
    public partial class Mp3AudioDecoder
    {
        private static readonly string tmpMp3FileName = Path.Combine(Path.GetTempPath(), "charaminTmpMp3.mp3");

        /// <summary>
        /// A temporary copy of the mp3 for the player to open, so the original stays free.
        /// </summary>
        public static string GetPlayableMP3FileName(string fileName)
        {
            File.Copy(fileName, tmpMp3FileName, true);
            return tmpMp3FileName;
        }

        public static void DeleteTmpMp3File()
        {
            try
            {
                if (File.Exists(tmpMp3FileName)) File.Delete(tmpMp3FileName);
            }
            catch
            {
                // 再生中なら次回に削除
            }
        }
    }
}
