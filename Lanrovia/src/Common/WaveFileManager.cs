/*
 * Parses a RIFF WAVE file from a BinaryReader and returns the raw bytes of its data chunk, passing
 * the format back through an out parameter. After the two header tags are checked, the method
 * walks the chunks one 8-byte header at a time. It fills a WaveFileFormat when it meets "fmt ",
 * skips every other chunk, and stops at the first "data" chunk. The format stays null when no "fmt
 * " chunk comes before the data chunk. The reader must be positioned at the file's start, and its
 * stream must be seekable because Position and Length are used.
 */
using System;
using System.IO;
using System.Text;

namespace Lanrovia.Common
{
    /// <summary>
    /// Fields follow the order of the fmt chunk; the 16-bit values are widened into int when read.
    /// </summary>
    public class WaveFileFormat
    {
        public int FormatTag;
        public int Channels;
        public int SamplesPerSec;
        public int AvgBytesPerSec;
        public int BlockAlign;
        public int BitsPerSample;
    }

    public static class WaveFileManager
    {
        /// <summary>
        /// Reads a RIFF WAVE file: its format chunk and the samples of its data chunk.
        /// </summary>
        public static byte[] ReadWaveFile(BinaryReader br, out WaveFileFormat wff)
        {
            wff = null;
            if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "RIFF")
                throw new InvalidDataException("Not a RIFF file.");
            // The RIFF size is read only to move past it; the loop below is bounded by the
            // stream's length instead.
            br.ReadInt32();
            if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "WAVE")
                throw new InvalidDataException("Not a WAVE file.");

            Stream s = br.BaseStream;
            // A chunk header needs 8 bytes (id and size), so fewer trailing bytes end the walk.
            while (s.Position + 8 <= s.Length)
            {
                string id = Encoding.ASCII.GetString(br.ReadBytes(4));
                // Read as unsigned into a long, so a size above int.MaxValue stays positive in the
                // seek arithmetic.
                long size = br.ReadUInt32();
                if (id == "fmt ")
                {
                    // The end is taken before the fields are read, so an extended fmt chunk (size
                    // 18 or 40) has its extra bytes skipped rather than misread as the next
                    // header.
                    long end = s.Position + size;
                    wff = new WaveFileFormat();
                    wff.FormatTag = br.ReadInt16();
                    wff.Channels = br.ReadInt16();
                    wff.SamplesPerSec = br.ReadInt32();
                    wff.AvgBytesPerSec = br.ReadInt32();
                    wff.BlockAlign = br.ReadInt16();
                    wff.BitsPerSample = br.ReadInt16();
                    // RIFF chunks are word-aligned: an odd size is followed by a pad byte, so size
                    // 17 moves 18 bytes past the data start.
                    s.Position = end + (size & 1);
                }
                else if (id == "data")
                {
                    // A streamed file may leave the size unset: the data then runs to the end.
                    long left = s.Length - s.Position;
                    // With size 1000 and 600 bytes left, 600 bytes are returned.
                    return br.ReadBytes((int)Math.Min(size, left));
                }
                else
                {
                    // Unknown chunks are skipped with the same pad-byte rule as the fmt chunk.
                    s.Position += size + (size & 1);
                }
            }
            // Reached when the headers run out before any data chunk.
            throw new InvalidDataException("No data chunk.");
        }
    }
}
