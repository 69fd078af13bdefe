/*
 * Reads and writes song analysis as tab-separated text lines, stored either as plain text or
 * GZip-compressed and then passed through a keyed byte cipher. Load(string) runs LoadMMAX twice on
 * one file: the first pass reads the header fields, and the second reads the beat spectra and
 * builds the bar structure. LoadMMAX checks the first bytes to pick plain text, the marked binary
 * layout or the unmarked older layout, then hands a TextReader to the static Load. Saving runs the
 * same path backwards, and both directions build a fresh CRYPT with one fixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanrovia.Common.Song;
using CTUtilCLR;
using System.IO;
using Lanrovia.Common;

namespace Lanrovia.SongLoader
{
    /// <summary>
    /// ファイルから楽曲情報を読み込む
    /// </summary>
    public class SongLoaderFromFile : ISongLoader
    {
        #region ISongLoader メンバ
        /// <summary>
        /// Stays at its default of 0 until a call to Load(string) finishes, then holds 1.0; it is
        /// never set to anything in between.
        /// </summary>
        private double progressRate;
        public double ProgressRate { get { return this.progressRate; } }




        /// <summary>
        /// Any extension other than .msong returns null, and the comparison ignores case through
        /// ToLower. progressRate is still set to 1.0 in that case.
        /// </summary>
        public SongInformation Load(string fileName)
        {
            SongInformation info = null;
            string extension = Path.GetExtension(fileName).ToLower();
            if (extension.Equals(".msong"))
            {
                // Load clears Beats on each pass, so the second pass rebuilds the beat list
                // instead of appending a second copy.
                info = new SongInformation();
                // Each pass reads the file from its start: a pass leaves its stream at the end
                // (or closed, for the text format).
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    LoadMMAX(info, fs, true);
                }
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    LoadMMAX(info, fs, false);
                }
				// The music path read from the file is replaced by the .msong path itself. CanPlay
				// is forced true even when the first pass cleared it because the stored music file
				// was missing.
				info.MusicFileName  = fileName;
				info.CanPlay = true;
            }
            this.progressRate = 1.0;
            return info;
        }




        /// <summary>
        /// The stream must be seekable, because the five-byte probe is undone by seeking back to 0.
        /// A stream starting with the text marker goes to the text branch. A four-byte binary
        /// marker selects the offset-4 payload. Anything else, including a file shorter than five
        /// bytes, is read as the unmarked older layout from byte 0.
        /// </summary>
        public static void LoadMMAX(SongInformation si, Stream stream, bool isHeaderOnly)
        {
            byte[] buf = new byte[5];
            int rsize = stream.Read(buf, 0, buf.Length);
            // Rewinds so that both the text reader and the unmarked layout see the data from its
            // first byte.
            stream.Seek(0, SeekOrigin.Begin);

            //　Ver1.0 テキスト版
            if (rsize == 5 && buf[0] == 'M' && buf[1] == 'o' && buf[2] == 'o' && buf[3] == 's' && buf[4] == 't')
            {
                // Disposing the StreamReader also closes the caller's stream. That is why
                // Load(string) opens a new FileStream for each pass.
                using (StreamReader sr = new StreamReader(stream))
                {
                    SongLoaderFromFile.Load(si, sr, isHeaderOnly);
                }
            }
            else
            {

                // Ver1.1 バイナリ版
                bool isVar11 = false;
                // Only four bytes are compared, but rsize must still be 5, so a four-byte file
                // containing just the marker is handled as the unmarked layout.
                if (rsize == 5 && buf[0] == 'M' && buf[1] == 'M' && buf[2] == 'A' && buf[3] == 'X')
                {
                    isVar11 = true;
                }

                // Ver1.0.9.1以前
                {
                    // The key is the UTF-8 bytes of the string Api.GetMD5String returns for the
                    // fixed header line. SaveMMAX builds the same key, so a fresh CRYPT here
                    // reproduces the writer's keystream from its first byte.
                    byte[] hashdata = System.Text.Encoding.UTF8.GetBytes(Api.GetMD5String("Lanrovia Song Information File Ver 1.0"));
                    SongLoaderFromFile.CRYPT crypt = new SongLoaderFromFile.CRYPT(hashdata);

                    byte[] buf2 = new byte[1024];
                    MemoryStream ms = new MemoryStream();
                    if (isVar11)
                    {
                        // Skips the four-byte marker so that only the enciphered payload goes
                        // through the cipher.
                        stream.Seek(4, SeekOrigin.Begin);
                    }
                    while (true)
                    {
                        int rs = stream.Read(buf2, 0, buf2.Length);
                        if (rs <= 0)
                        {
                            break;
                        }
                        ms.Write(buf2, 0, rs);
                    }
                    // MemoryStream.ToArray still returns the contents after Close, so closing
                    // before reading the bytes loses nothing.
                    ms.Close();

                    // Encrypt XORs each byte with a keystream that depends only on the key and the
                    // byte position. Applying it to the ciphertext therefore restores the GZip
                    // data that SaveMMAX wrote.
                    byte[] encrypted = crypt.Encrypt(ms.ToArray());
                    MemoryStream ms2 = new MemoryStream(encrypted);
                    System.IO.Compression.GZipStream gs = new System.IO.Compression.GZipStream(ms2, System.IO.Compression.CompressionMode.Decompress);

                    MemoryStream ms3 = new MemoryStream();
                    while (true)
                    {
                        int rs = gs.Read(buf2, 0, buf2.Length);
                        if (rs == 0)
                        {
                            break;
                        }
                        ms3.Write(buf2, 0, rs);
                    }

                    gs.Close();
                    ms2.Close();
                    ms3.Close();

                    // The decompressed bytes are wrapped in a new stream positioned at 0, because
                    // ms3 was left positioned at its end.
                    MemoryStream tempS = new MemoryStream(ms3.ToArray());
                    using (StreamReader sr = new StreamReader(tempS))
                    {
                        Load(si, sr, isHeaderOnly);
                    }
                    tempS.Dispose();
                }
            }
        }




        /// <summary>
        /// ファイルから情報を読み込む
        /// </summary>
        public static bool Load(SongInformation si, TextReader tr, bool isReadPlayingDataOnly)
        {
            // Returns false, leaving Beats and Battutas untouched, when the header line is missing
            // or differs. Otherwise it returns true even if individual lines failed and were only
            // logged.
            si.HasContent = false;
            // 作業用ディクショナリ
            Dictionary<int, BeatInfo> biDic = new Dictionary<int, BeatInfo>();

            // Header部分を読み込む
            string header = tr.ReadLine();
            if (string.IsNullOrEmpty(header)) { return false; }
            if (!header.Equals("Lanrovia Song Information File Ver 1.0")) { return false; }
            if (si != null)
            {
                // Old beats and bars are dropped so that each pass rebuilds them rather than
                // adding to what an earlier pass loaded.
                si.ReleaseResources();
                si.Beats.Clear();
                si.Battutas.Clear();
            }

            // At least one line after the header is attempted. The loop stops once Peek reports -1
            // at the end of the reader.
            do
            {
                // Each line has its own try block, so a malformed line is logged and skipped while
                // the other lines still load. A failing Beat line is never added, because both
                // adds come after all the parsing.
                try
                {
                    // 読み込み
                    string line = tr.ReadLine();
                    if (string.IsNullOrEmpty(line)) { continue; }
                    string[] parts = line.Split('\t');
                    if (parts.Length <= 0) { continue; }
                    // Header fields are read only on the first pass. The second pass, run with the
                    // flag false, keeps what the first pass set.
                    if (parts[0].Equals("MusicFileName") && parts.Length == 2 && isReadPlayingDataOnly)
                    {
                        si.MusicFileName = parts[1];
                        // CanPlay is only ever cleared here, never set. A stored path that no
                        // longer exists marks the song unplayable.
                        if (!System.IO.File.Exists(si.MusicFileName))
                        {
                            si.CanPlay = false;
                        }
                    }
                    else if (parts[0].Equals("MusicFileHash") && parts.Length == 2 && isReadPlayingDataOnly)
                    {
                        si.SetFileHash(parts[1]);
                    }
                    else if (parts[0].Equals("SongName") && parts.Length == 2 && isReadPlayingDataOnly)
                    {
                        si.SongName = parts[1];
                    }
                    else if (parts[0].Equals("Artist") && parts.Length == 2 && isReadPlayingDataOnly)
                    {
                        si.Artist = parts[1];
                    }
                    else if (parts[0].Equals("Album") && parts.Length == 2 && isReadPlayingDataOnly)
                    {
                        si.Album = parts[1];
                    }
                    else if (parts[0].Equals("Dulation") || parts[0].Equals("Duration"))
                    {
                        if (parts.Length == 2)
                        {
                            si.Duration = double.Parse(parts[1]);
                        }
                    }
                    else if (parts[0].Equals("Beat") && parts.Length >= 4)
                    {
                        BeatInfo bi = new BeatInfo();
                        bi.BeatNumber = int.Parse(parts[1]);
                        bi.BeatIndex = int.Parse(parts[2]);
                        bi.Time = float.Parse(parts[3]);
                        if (parts.Length >= 5) { bi.PeekPowerDifference = double.Parse(parts[4]); }
                        if (parts.Length >= 6) { bi.SumPeek = double.Parse(parts[5]); }
                        int index = 7;
                        if (parts.Length >= 7)
                        {
                            int size = int.Parse(parts[6]);
                            // The count must fit the fields that remain, so subSumPeeks never
                            // reads past the end of the line. Negative counts are rejected and
                            // cause the line to be logged and skipped.
                            if (size < 0 || size > parts.Length - 7)
                            {
                                throw new InvalidDataException("Beat value count does not match the line.");
                            }
                            bi.subSumPeeks = new double[size];
                            if (parts.Length >= 7 + size)
                            {
                                for (int j = 0; j < size; j++)
                                {
                                    index = 7 + j;
                                    bi.subSumPeeks[j] = double.Parse(parts[index]);
                                }
                            }
                        }
                        if (parts.Length > index + 1)
                        {
                            bi.IsLipCount = bool.Parse(parts[index + 1]);
                        }
                        // Dictionary.Add throws on a repeated BeatNumber, so a second beat with
                        // the same number is logged and dropped instead of replacing the first.
                        biDic.Add(bi.BeatNumber, bi);
                        si.Beats.Add(bi);
                    }
                    else if (parts[0].Equals("BeatSpec") && parts.Length >= 4 && !isReadPlayingDataOnly)
                    {
                        // The layout is number, rows, columns, then rows×columns values stored row
                        // by row. For example, a 2×4 pattern needs parts.Length of at least
                        // 4+8=12.
                        int biNumber = int.Parse(parts[1]);
                        int yy = int.Parse(parts[2]);
                        int xx = int.Parse(parts[3]);
                        // The product is computed as a long so that large dimensions cannot
                        // overflow int and slip past the size check.
                        if (yy < 0 || xx < 0 || (long)yy * xx > parts.Length - 4)
                        {
                            throw new InvalidDataException("BeatSpec size does not match the line.");
                        }
                        BeatInfo biInfo;
                        // A BeatSpec whose number had no earlier Beat line in this pass is
                        // ignored. Save writes every Beat line before any BeatSpec line, which
                        // keeps this lookup working.
                        if (biDic.TryGetValue(biNumber, out biInfo))
                        {
                            biInfo.SpectrumsPattern = new float[yy, xx];
                            int index = 0;
                            for (int i = 0; i < biInfo.SpectrumsPattern.GetLength(0); i++)
                            {
                                for (int j = 0; j < biInfo.SpectrumsPattern.GetLength(1); j++)
                                {
                                    if (parts.Length <= 4 + index) { break; }
                                    // A single value that fails to parse leaves that cell at 0
                                    // while the following cells are still filled.
                                    try
                                    {
                                        biInfo.SpectrumsPattern[i, j] = float.Parse(parts[4 + index]);
                                    }
                                    catch
                                    {

                                    }
                                    index++;
                                }
                            }
                        }
                    }
                    else if (parts[0].Equals("MP3Content") && parts.Length == 2)
                    {
                        // This is read on both passes and holds the base64 form of the music file
                        // written by SaveFileWithMusicData.
                        si.HasContent = true;
						si.MusicContent = Convert.FromBase64String(parts[1]);
                    }
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("", ex);
                }
            } while (tr.Peek() > -1);

            // Sorts ascending by Time using the sign of the float difference. List.Sort is not
            // stable, so beats with equal times may end up in either order.
            si.Beats.Sort(delegate(BeatInfo b0, BeatInfo b1) { return Math.Sign(b0.Time - b1.Time); });

            if (!isReadPlayingDataOnly)
            {
                // Bars, the 4-beat conversion, categorising and Initalize run only on the full
                // pass, and they work on the already sorted beat list.
                SongLoaderUtil.ConstractBattutaFromBeats(si);
                SongLoaderUtil.ConvertTo4BeatBattuta(si);
                SongLoaderOriginal.Categorize(si);
                si.Initalize(false);
            }

            return true;
        }








        /// <summary>
        /// Runs a full, non-header pass over SavedFileName to restore beats and spectra, and does
        /// nothing when that file does not exist. Header fields such as SongName are not re-read.
        /// </summary>
        public static void LoadResources(SongInformation songinfo)
        {
            if (File.Exists(songinfo.SavedFileName))
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(songinfo.SavedFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    SongLoaderFromFile.LoadMMAX(songinfo, fs, false);
                }
            }
        }




        public static void SaveMMAX(SongInformation songinfo)
        {
			// The reload has to happen before the FileStream below opens, because FileMode.Create
			// truncates the same SavedFileName that LoadResources reads. Only the first beat is
			// checked for a missing spectrum.
			if (songinfo.Beats.Count == 0) { LoadResources(songinfo); }
			else if (songinfo.Beats[0].SpectrumsPattern == null) { LoadResources(songinfo); }
			using (System.IO.FileStream fs = new System.IO.FileStream(
                songinfo.SavedFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                SaveMMAX(songinfo, fs);
            }
        }




        static void SaveMMAX(SongInformation songinfo, Stream stream)
        {
            SaveMMAX(songinfo, stream, false);
        }




        /// <summary>
        /// The pipeline is text lines, then GZip, then the cipher, then a four-byte marker followed
        /// by the payload. LoadMMAX undoes these steps in reverse order. A true isEx also appends
        /// the music file's bytes as a base64 line.
        /// </summary>
        static void SaveMMAX(SongInformation songinfo, Stream stream, bool isEx)
        {
            MemoryStream ms = new MemoryStream();
            // Disposing the writer flushes its buffered text into ms before ToArray reads it.
            using (StreamWriter sw = new StreamWriter(ms))
            {
                if (isEx)
                {
                    SaveFileWithMusicData(songinfo, sw);
                }
                else
                {
                    Save(songinfo, sw);
                }
            }

            byte[] data = ms.ToArray();

            byte[] hashdata = System.Text.Encoding.UTF8.GetBytes(Api.GetMD5String("Lanrovia Song Information File Ver 1.0"));
            MemoryStream ms2 = new MemoryStream();
            System.IO.Compression.GZipStream gs = new System.IO.Compression.GZipStream(ms2, System.IO.Compression.CompressionMode.Compress);
            gs.Write(data, 0, data.Length);
            // Closing the GZipStream writes the final compressed block. Reading ms2 before this
            // would yield truncated data that fails to decompress.
            gs.Close();
            ms2.Close();
            // A fresh instance starts the keystream at the keyed state, which matches the fresh
            // instance LoadMMAX builds.
            SongLoaderFromFile.CRYPT crypt = new SongLoaderFromFile.CRYPT(hashdata);
            data = crypt.Encrypt(ms2.ToArray());
            // The loader's marked branch seeks past exactly these four bytes before deciphering.
            byte[] header = new byte[] { 77, 77, 65, 88 };
            stream.Write(header, 0, header.Length);
            stream.Write(data, 0, data.Length);
        }




        /// <summary>
        /// テキストとして保存する
        /// </summary>
        static void Save(SongInformation songinfo, TextWriter sw)
        {
            // The order matters: Beat lines must come before BeatSpec lines so that Load finds
            // each beat in its dictionary when it meets that beat's spectrum.
            WriteHeader(songinfo, sw);
            WriteBeats(songinfo, sw);
            WriteBeatAnalyzeData(songinfo, sw);
        }




        /// <summary>
        /// Headerを書く
        /// </summary>
        static void WriteHeader(SongInformation songinfo, TextWriter sw)
        {
            // This line must match Load's header check exactly. Load has no branch for the
            // BeatCount or <EndHeader> lines, so they are passed over when reading.
            sw.WriteLine("Lanrovia Song Information File Ver 1.0");
            sw.WriteLine("MusicFileName\t{0}", songinfo.MusicFileName);
            sw.WriteLine("MusicFileHash\t{0}", songinfo.FileHash);
            sw.WriteLine("SongName\t{0}", songinfo.SongName);
            sw.WriteLine("Artist\t{0}", songinfo.Artist);
            sw.WriteLine("Album\t{0}", songinfo.Album);
            sw.WriteLine("Duration\t{0}", songinfo.Duration);
            sw.WriteLine("BeatCount\t{0}", songinfo.Beats.Count);
            sw.WriteLine("<EndHeader>");
        }




        /// <summary>
        /// Beatを書く
        /// </summary>
        static void WriteBeats(SongInformation songinfo, TextWriter tw)
        {
            foreach (BeatInfo bi in songinfo.Beats)
            {
                // Every beat must have a non-null subSumPeeks with at least five elements, or the
                // indexing throws. Only elements 0 to 4 are written after the length field.
                tw.WriteLine("Beat\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}",
                    bi.BeatNumber, bi.BeatIndex, bi.Time,
                    bi.PeekPowerDifference, bi.SumPeek, bi.subSumPeeks.Length, bi.subSumPeeks[0],
                    bi.subSumPeeks[1], bi.subSumPeeks[2], bi.subSumPeeks[3], bi.subSumPeeks[4],
                    bi.IsLipCount);
            }
        }




        /// <summary>
        /// BeatのSpecを書く
        /// </summary>
        static void WriteBeatAnalyzeData(SongInformation songinfo, TextWriter tw)
        {
            foreach (BeatInfo bi in songinfo.Beats)
            {
                // Beats without a spectrum get no BeatSpec line and come back from a load with
                // SpectrumsPattern untouched.
                if (bi.SpectrumsPattern != null)
                {
                    tw.Write("BeatSpec\t{0}\t{1}\t{2}",
                        bi.BeatNumber, bi.SpectrumsPattern.GetLength(0), bi.SpectrumsPattern.GetLength(1));
                    for (int i = 0; i < bi.SpectrumsPattern.GetLength(0); i++)
                    {
                        for (int j = 0; j < bi.SpectrumsPattern.GetLength(1); j++)
                        {
                            // Values are written row by row, the same order in which Load's nested
                            // loops fill SpectrumsPattern.
                            tw.Write("\t{0}", bi.SpectrumsPattern[i, j]);
                        }
                    }
                    tw.WriteLine("");
                }
            }
        }




        /// <summary>
        /// Reads the whole music file into memory, writes the normal text through Save, and then
        /// appends one MP3Content line. Base64 grows the data by a third, so a 3 MB file becomes a
        /// 4 MB line.
        /// </summary>
        static void SaveFileWithMusicData(SongInformation songinfo, TextWriter sw)
        {
            // ミュージックデータ読み込み
            {
                byte[] buf = new byte[1024];
                MemoryStream ms = new MemoryStream();
                using (FileStream fs = new FileStream(songinfo.MusicFileName, FileMode.Open, FileAccess.Read))
                {
                    fs.Seek(0, SeekOrigin.End);
                    fs.Seek(0, SeekOrigin.Begin);
                    while (true)
                    {
                        int rsize = fs.Read(buf, 0, buf.Length);
                        if (rsize == 0) { break; }
                        ms.Write(buf, 0, rsize);
                    }
                }
                ms.Close();
                Save(songinfo, sw);
                string musicData = Convert.ToBase64String(ms.ToArray());
                sw.WriteLine("MP3Content\t{0}", musicData);
            }
        }






        #endregion








        #region CRYPT
        // ファイル保存時の暗号化
        private class CRYPT
        {
            /// <summary>
            /// These positions carry over between Encrypt calls, so consecutive calls continue one
            /// keystream instead of restarting. SetKey resets both to 0.
            /// </summary>
            public UInt32 x, y;
            /// <summary>
            /// Holds a permutation of 0 to 255 after SetKey, and Encrypt swaps two of its entries
            /// for every byte.
            /// </summary>
            public UInt32[] state = new UInt32[256];

            public CRYPT(byte[] key)
            {
                this.SetKey(key);
            }

            /// <summary>
            /// Starts from the identity permutation, then for each i swaps state[i] with state[k2].
            /// k2 is a running sum modulo 256 of key bytes and state values, and the key bytes are
            /// reused cyclically, so a 3-byte key contributes bytes 0,1,2,0,1,… across the 256
            /// steps.
            /// </summary>
            public void SetKey(byte[] key)
            {
                UInt32 len = (UInt32)key.Length;
                UInt32 i, j, tmp, k1, k2;

                if (key == null) return;
                this.x = this.y = 0;
                for (i = 0; i < 256; i++)
                    this.state[i] = (byte)i;

                k1 = k2 = 0;
                for (i = 0; i < 256; i++)
                {
                    tmp = this.state[i];
                    k2 = (k2 + key[k1] + tmp) & 0xFF;
                    j = this.state[k2];
                    this.state[k2] = (byte)tmp;
                    this.state[i] = (byte)j;
                    if (++k1 >= len) k1 = 0;
                }
            }

            /// <summary>
            /// For each byte, a1 advances by one, two state entries are swapped, and the input is
            /// XORed with the entry at (c+d)&amp;0xFF. The keystream never depends on the input
            /// bytes. A null input is returned unchanged, and an empty one yields an empty array.
            /// </summary>
            public byte[] Encrypt(byte[] a)
            {
                if (a == null) return a;

                UInt32 a1, b1, c, d;
                byte[] ret = new byte[a.Length];

                a1 = this.x;
                b1 = this.y;
                for (int i = 0; i < a.Length; i++)
                {
                    a1 = (a1 + 1) & 0xFF;
                    c = state[a1];
                    b1 = (c + this.y) & 0xFF;
                    this.state[a1] = d = this.state[b1];
                    this.state[b1] = (byte)c;

                    ret[i] = (byte)(a[i] ^ this.state[(c + d) & 0xFF]);
                }

                // Stores the final positions so that a later call on this instance continues from
                // here.
                this.x = a1;
                this.y = b1;

                return ret;
            }
        }
        #endregion


    }
}
