/*
 * Converts audio files to PCM by running ffmpeg.exe as a hidden child process and reading the wave
 * file it writes, and collects title, album and artist for the last decoded file. Decode stores
 * those tags in a field, and the next LoadInformation call hands them out once and clears the
 * field. GetPlayableAudioFileName passes mp3 files to Mp3AudioDecoder, returns wav files
 * unchanged, and converts other formats into one temporary play file that ReleaseResources
 * deletes. The extension list comes from a text file in the plugins folder when it exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lanrovia.Common.Song;
using System.Diagnostics;
using System.IO;
using Lanrovia.Common.Analyze;
using Lanrovia.Common;
using System.Windows.Forms;

namespace OMPPlugins
{
    public class FFMpegAudioDecoder : IAudioDecoder
    {
        #region IAudioDecoder メンバ
        /// <summary>
        /// Default extensions, used only when the plugins folder has no OMPPlugins_extensions.txt.
        /// </summary>
        private string[] supportedExtensions = { ".mp3", ".wav", ".aac", ".mp4", ".m4a", ".3gp" };
        /// <summary>
        /// The converter is expected in the plugins folder under the application's startup
        /// directory.
        /// </summary>
        private string ffmpegPath = Path.Combine(System.Windows.Forms.Application.StartupPath, @"plugins\ffmpeg.exe");
        /// <summary>
        /// Random per instance until SetApplicationVersion replaces it with a fixed name.
        /// </summary>
        private string tmpPlayFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
        /// <summary>
        /// Set by Decode and consumed by the next LoadInformation, so it links two separate calls.
        /// </summary>
        private AudioFileInformation audioTagInfo = null;
        public void SetApplicationVersion(string versionStr)
        {
            // Dots are stripped from the version, so "2.0.1" gives charaminTmpWave201.wav in the
            // temp folder; instances given the same version share this play file.
            tmpPlayFileName = Path.Combine(Path.GetTempPath(), "charaminTmpWave" + versionStr.Replace(".", "") + ".wav");
        }
        public string[] GetSupportedExtensions()
        {
            return supportedExtensions;
        }
        public FFMpegAudioDecoder()
        {
            // Each non-empty line is added exactly as written, with no dot added and no case
            // change.
            string confFileName = Path.Combine(Application.StartupPath, @"plugins\OMPPlugins_extensions.txt");
            if (File.Exists(confFileName))
            {
                List<string> extensions = new List<string>();
                using (StreamReader sr = new StreamReader(confFileName))
                {
                    while (sr.Peek() > -1)
                    {
                        try
                        {
                            string line = sr.ReadLine();
                            if (string.IsNullOrEmpty(line)) continue;
                            extensions.Add(line);
                        }
                        catch { }
                    }
                }
                // Replaces the defaults entirely, so an existing but empty file leaves no
                // supported extensions.
                supportedExtensions = extensions.ToArray();
            }
        }
        public byte[] Decode(string fileName, int channel, int smaplerate, int samplebits)
        {
            // A fresh name per call keeps decodes apart; -y overwrites without prompting and -vn
            // drops any video stream, so mp4 or 3gp input yields audio only.
            string sWaveFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");

            // Only 16 selects signed 16-bit PCM; any other bit depth yields unsigned 8-bit.
            string arg = string.Format("-y -i \"{0}\" -vn -acodec {1} -ac {2} -ar {3} -f wav \"{4}\"", fileName, samplebits == 16 ? "pcm_s16le" : "pcm_u8", channel, smaplerate, sWaveFileName);
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = ffmpegPath;
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.Arguments = arg;
            psi.RedirectStandardOutput = true;
            // Blocks until the converter ends; the exit code is not checked here, and a missing
            // output file just leaves the result null.
            Process p = Process.Start(psi);
            p.WaitForExit();
            p.StandardOutput.ReadToEnd();

            byte[] result = null;
            WaveFileFormat wff;

            //デコード済Waveファイル読み込み
            if (File.Exists(sWaveFileName))
            {
                //音声データ読み込み
                try
                {
                    using (FileStream fs = new FileStream(sWaveFileName, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            // Only the sample bytes are returned; the parsed format in wff is not
                            // used further.
                            result = WaveFileManager.ReadWaveFile(br, out wff);
                        }
                    }
                }
                catch
                {
                    // A wave the converter left malformed is not kept.
                    File.Delete(sWaveFileName);
                    // The process is released here because the normal cleanup below is skipped by
                    // the rethrow.
                    p.Dispose();
                    throw;
                }

                //タグ情報読み込み
                string ext = Path.GetExtension(fileName).ToLower();
                // Rebuilt on every decode, so tags from an earlier file never carry over; the
                // default title is the bare file name, e.g. C:\music\song.m4a gives "song".
                audioTagInfo = new AudioFileInformation();
                audioTagInfo.Title = Path.GetFileNameWithoutExtension(fileName);
                // mp3 tags come from the source file's ID3 tag, while other formats are read from
                // the LIST chunk of the converted wave.
                if (ext.Equals(".mp3"))
                {
                    try
                    {
                        ID3Tag id3Tag = ID3Tag.FromMP3File(fileName);
                        // An empty ID3 title keeps the file-name title, but album and artist are
                        // copied even when empty.
                        if (!string.IsNullOrEmpty(id3Tag.Title)) audioTagInfo.Title = id3Tag.Title;
                        audioTagInfo.Album = id3Tag.Album;
                        audioTagInfo.Artist = id3Tag.Artist;
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        AudioFileInformation af = readTagInfoFromWaveFile(sWaveFileName);
                        if (af != null)
                        {
                            // A LIST chunk without a title (only the encoder's tag) keeps the file name.
                            if (string.IsNullOrEmpty(af.Title)) af.Title = audioTagInfo.Title;
                            audioTagInfo = af;
                        }
                    }
                    catch { }
                }

                //データ情報（一時ファイル削除）
                File.Delete(sWaveFileName);
            }

            p.Close();
            p.Dispose();
            return result;
        }


        public string DecoderName
        {
            get { return "FFMpeg Audio Decoder"; }
        }
        /// <summary>
        /// mp3 and wav go through without this class running the converter; anything else is
        /// converted to 16-bit stereo 44100 Hz.
        /// </summary>
        public string GetPlayableAudioFileName(string fileName)
        {
            string playFileName = fileName;

            string ext = Path.GetExtension(fileName).ToLower();
            if (ext.Equals(".mp3"))
            {
                playFileName = Mp3AudioDecoder.GetPlayableMP3FileName(fileName);
            }
            else if (ext.Equals(".wav"))
            {
                playFileName = fileName;
            }
            else
            {
                // Every conversion targets the same play file and -y overwrites it, so each call
                // replaces the previous song's audio.
                string arg = string.Format("-y -i \"{0}\" -vn -acodec pcm_s16le -ac 2 -ar 44100 -f wav \"{1}\"", fileName, tmpPlayFileName);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = ffmpegPath;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.Arguments = arg;
                psi.RedirectStandardOutput = true;
                Process p = Process.Start(psi);
                p.WaitForExit();
                p.StandardOutput.ReadToEnd();
                // A failed conversion would leave the previous song in the shared play file.
                bool converted = p.ExitCode == 0;
                p.Close();
                p.Dispose();
                if (!converted) throw new InvalidDataException("Cannot convert " + fileName);

                // The returned path stays in use until the next conversion or ReleaseResources.
                playFileName = tmpPlayFileName;
            }

            return playFileName;
        }
        /// <summary>
        /// Ignores fileName when tags from a decode are pending, so it returns whatever the last
        /// Decode stored.
        /// </summary>
        public AudioFileInformation LoadInformation(string fileName)
        {
            AudioFileInformation afi = null;
            if (audioTagInfo != null)
            {
                afi = audioTagInfo;
                // Cleared so a second call gets only a title built from the file name.
                audioTagInfo = null;
            }
            else
            {
                afi = new AudioFileInformation();
                afi.Title = Path.GetFileNameWithoutExtension(fileName);
            }
            return afi;
        }

        /// <summary>
        /// Deletes both temporary play files; a failure such as a file still in use is ignored.
        /// </summary>
        public void ReleaseResources()
        {
            //MP3デコード用TempFile削除
            Mp3AudioDecoder.DeleteTmpMp3File();

            try
            {
                if (File.Exists(tmpPlayFileName)) File.Delete(tmpPlayFileName);
            }
            catch { }

        }

        public void ShowSettingDialog(IWin32Window parent)
        {
            //特になし
        }

        public bool IsHaveSettingDialog
        {
            get { return false; }
        }


        #endregion

        /// <summary>
        /// Turns the LIST chunk of a wave file into tag fields, returning null when no LIST chunk
        /// exists or it is shorter than four bytes.
        /// </summary>
        private AudioFileInformation readTagInfoFromWaveFile(string waveFileName)
        {
            AudioFileInformation afi = new AudioFileInformation();
            byte[] bytLISTData = readListFromWaveFile(waveFileName);

            if(bytLISTData == null) return null;

            if (bytLISTData.Length >= 4)
            {
                using (BinaryReader brList = new BinaryReader(new MemoryStream(bytLISTData)))
                {
                    // Skips the four-byte list type that precedes the sub-chunks.
                    brList.ReadBytes(4);
                    while (brList.PeekChar() > -1)
                    {
                        // Each sub-chunk is a four-byte id, a little-endian size and the text;
                        // size minus one bytes are read to drop the trailing terminator, so size 6
                        // for "Hello" plus a zero reads "Hello".
                        string strTagName = Encoding.ASCII.GetString(brList.ReadBytes(4));
                        int intTagDataSize = brList.ReadInt32();
                        byte[] bytTextData = brList.ReadBytes(intTagDataSize - 1);

                        string strTagText = Encoding.UTF8.GetString(bytTextData);
                        // Zero padding after the text is skipped so the next read starts at the
                        // next id.
                        while (brList.PeekChar() == 0)
                        {
                            brList.BaseStream.Seek(1, SeekOrigin.Current);
                        }

                        // Only IART, INAM and IPRD are mapped to artist, title and album; other
                        // ids are read and ignored.
                        if (strTagName.Equals("IART"))
                        {
                            afi.Artist = strTagText;
                        }
                        else if (strTagName.Equals("INAM"))
                        {
                            afi.Title = strTagText;
                        }
                        else if (strTagName.Equals("IPRD"))
                        {
                            afi.Album = strTagText;
                        }
                    }
                }
            }
            else
            {
                return null; //no tag
            }

            return afi;
        }

        /// <summary>
        /// Walks the top-level chunks after the 12-byte RIFF/WAVE header and returns the body of
        /// the LIST chunk, or null when none is found.
        /// </summary>
        public static byte[] readListFromWaveFile(string waveFileName)
        {
            byte[] bytResult = null;

            using (FileStream fs = new FileStream(waveFileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    //"RIFF"
                    br.ReadBytes(4);

                    //全体Size
                    br.ReadInt32();

                    //"WAVE"
                    br.ReadBytes(4);

                    while (br.PeekChar() > -1)
                    {
                        string strTagName = Encoding.ASCII.GetString(br.ReadBytes(4));
                        int intTagDataSize = br.ReadInt32();

                        if (strTagName.Equals("LIST"))
                        {
                            // If the file holds several LIST chunks, the last one read wins.
                            bytResult = br.ReadBytes(intTagDataSize);
                        }
                        else
                        {
                            // Other chunks, such as fmt and data, are skipped by their declared
                            // size.
                            br.BaseStream.Seek(intTagDataSize, SeekOrigin.Current);
                        }
                    }

                }
            }

            return bytResult;
        }
    }
}
