/*
 * Reads title, artist and album from MP3 bytes: an ID3v2 tag at the start is walked frame by
 * frame, otherwise an ID3v1 block in the last 128 bytes is read; with neither, all three stay
 * empty.
 */
using System;
using System.IO;
using System.Text;

namespace Lanrovia.Common
{
    /// <summary>
    /// MP3 のタグ (ID3v2.2-2.4, or ID3v1 at the file's end).
    /// </summary>
    public class ID3Tag
    {
        public string Title = "";
        public string Artist = "";
        public string Album = "";

        public static ID3Tag FromMP3File(string fileName)
        {
            ID3Tag tag = new ID3Tag();
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length >= 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
            {
                tag.readV2(data);
            }
            else if (data.Length >= 128 && data[data.Length - 128] == 'T' && data[data.Length - 127] == 'A' && data[data.Length - 126] == 'G')
            {
                Encoding latin1 = Encoding.GetEncoding(28591);
                // ID3v1 fields are fixed 30-byte Latin-1 text after "TAG", so p is the block start
                // plus 3, and zero or space padding is trimmed.
                int p = data.Length - 125;
                tag.Title = latin1.GetString(data, p, 30).TrimEnd('\0', ' ');
                tag.Artist = latin1.GetString(data, p + 30, 30).TrimEnd('\0', ' ');
                tag.Album = latin1.GetString(data, p + 60, 30).TrimEnd('\0', ' ');
            }
            return tag;
        }

        private static int synchsafe(byte[] d, int p)
        {
            // Synchsafe means 7 bits per byte, so bytes 00 00 02 01 give (2 << 7) | 1 = 257.
            return (d[p] << 21) | (d[p + 1] << 14) | (d[p + 2] << 7) | d[p + 3];
        }

        private void readV2(byte[] d)
        {
            int version = d[3];
            // The header's size excludes its own 10 bytes; clipping to the file length keeps
            // frames within the data.
            int end = Math.Min(d.Length, 10 + synchsafe(d, 6));
            // Version 2 frames have 3-character IDs and 6-byte headers; later versions have
            // 4-character IDs and 10-byte headers.
            int idLen = version == 2 ? 3 : 4;
            int headLen = version == 2 ? 6 : 10;
            int p = 10;
            while (p + headLen <= end && d[p] != 0)
            {
                string id = Encoding.ASCII.GetString(d, p, idLen);
                // Version 4 frame sizes are synchsafe, version 3 sizes plain big-endian, version 2
                // sizes three bytes.
                int size;
                if (version == 2) size = (d[p + 3] << 16) | (d[p + 4] << 8) | d[p + 5];
                else if (version == 4) size = synchsafe(d, p + 4);
                else size = (d[p + 4] << 24) | (d[p + 5] << 16) | (d[p + 6] << 8) | d[p + 7];
                p += headLen;
                // An empty or overlong frame ends the walk, keeping the fields already found.
                if (size <= 0 || p + size > end) break;
                string text = null;
                if (id == "TIT2" || id == "TT2" || id == "TPE1" || id == "TP1" || id == "TALB" || id == "TAL")
                {
                    text = readText(d, p, size);
                }
                if (id == "TIT2" || id == "TT2") Title = text;
                else if (id == "TPE1" || id == "TP1") Artist = text;
                else if (id == "TALB" || id == "TAL") Album = text;
                p += size;
            }
        }

        private static string readText(byte[] d, int p, int size)
        {
            Encoding enc;
            // The first byte names the encoding; values other than 1 to 3 read as Latin-1.
            switch (d[p])
            {
                case 1: enc = Encoding.Unicode; break;
                case 2: enc = Encoding.BigEndianUnicode; break;
                case 3: enc = Encoding.UTF8; break;
                default: enc = Encoding.GetEncoding(28591); break;
            }
            int start = p + 1, len = size - 1;
            // Encoding 1 carries a byte-order mark: FE FF means big-endian, otherwise
            // little-endian stays, and the mark is skipped.
            if (d[p] == 1 && len >= 2)
            {
                if (d[start] == 0xFE && d[start + 1] == 0xFF) enc = Encoding.BigEndianUnicode;
                start += 2;
                len -= 2;
            }
            return enc.GetString(d, start, len).TrimEnd('\0');
        }
    }
}
