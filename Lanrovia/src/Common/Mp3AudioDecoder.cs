/*
 * Built-in decoder for .mp3 files: decoding goes to AudioDecodeWithFFMpeg, tags come from ID3Tag,
 * and playback uses a copy of the song in one shared temp file that ReleaseResources deletes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CharaminDecoder;

namespace Lanrovia.Common
{
    /// <summary>
    /// The player's built-in mp3 handling: decodes in process (CharaminDecoder), so mp3 songs load
    /// with no plug-in installed.
    /// </summary>
    public class Mp3AudioDecoder : IAudioDecoder
    {
        /// <summary>
        /// One fixed temp path, so each new playable copy overwrites the previous one.
        /// </summary>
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
                // Deletion fails while the copy is still open; the error is ignored and the file
                // stays until a later call.
                if (File.Exists(tmpMp3FileName)) File.Delete(tmpMp3FileName);
            }
            catch
            {
                // 再生中なら次回に削除
            }
        }

        public string DecoderName
        {
            get { return "MP3 Audio Decoder"; }
        }

        public bool IsHaveSettingDialog
        {
            get { return false; }
        }

        public void SetApplicationVersion(string versionStr)
        {
        }

        public string[] GetSupportedExtensions()
        {
            return new string[] { ".mp3" };
        }

        public byte[] Decode(string fileName, int channel, int samplerate, int samplebits)
        {
            // The callee takes sample rate, sample size and channels in that order, unlike this
            // method's parameters.
            return new AudioDecodeWithFFMpeg(fileName).Decode(samplerate, samplebits, channel).ToArray();
        }

        public string GetPlayableAudioFileName(string fileName)
        {
            return GetPlayableMP3FileName(fileName);
        }

        public AudioFileInformation LoadInformation(string fileName)
        {
            AudioFileInformation afi = new AudioFileInformation();
            // The file name without extension is the title when the tag has none; artist and album
            // come from the tag as read.
            afi.Title = Path.GetFileNameWithoutExtension(fileName);
            try
            {
                ID3Tag tag = ID3Tag.FromMP3File(fileName);
                if (!string.IsNullOrEmpty(tag.Title)) afi.Title = tag.Title;
                afi.Artist = tag.Artist;
                afi.Album = tag.Album;
            }
            catch (Exception ex)
            {
                // A failed tag read is logged and the defaults are returned, so the song still
                // gets its file-name title.
                LanroviaErrorManager.WriteError("ID3 " + fileName, ex);
            }
            return afi;
        }

        public void ReleaseResources()
        {
            DeleteTmpMp3File();
        }

        public void ShowSettingDialog(IWin32Window parent)
        {
        }
    }
}
