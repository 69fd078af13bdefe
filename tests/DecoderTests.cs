/*
 * Checks audio decoding and how the song loader picks and uses decoders. FFmpeg-based decoding is
 * run in process on a WAV and an MP3 click track at several rates, sample sizes and channel
 * counts, and the test measures the output length. Junk input and unsupported formats must be
 * refused. The shared decoder list is then changed temporarily so that an MP3 goes through the
 * built-in decoder, and the loaded song's tags and measure lengths are checked.
 */
using System.IO;
using System.Linq;
using CharaminDecoder;
using Lanrovia.Common;
using Lanrovia.Common.Song;
using Lanrovia.SongLoader;
using OMPPlugins;
using Xunit;

[Collection("decoders")]
public class DecoderTests
{
    [Theory]
    [InlineData(44100, 16, 2)]
    [InlineData(8000, 8, 1)]
    [InlineData(16000, 32, 1)]
    public void InProcessDecodeGivesTheAskedFormat(int rate, int bits, int channels)
    {
        foreach (string file in new[] { Songs.ClickWav, Songs.ClickMp3 })
        {
            MemoryStream ms = new AudioDecodeWithFFMpeg(file).Decode(rate, bits, channels);
            // Bytes per frame are bits / 8 × channels. For example, 44100 Hz 16-bit stereo is 2 ×
            // 2 = 4 bytes a frame.
            long frames = ms.Length / (bits / 8 * channels);
            // The click files decode to about 30 s: at most 10 frames short or a tenth of a second
            // long.
            Assert.InRange(frames, rate * 30 - 10, rate * 30 + rate / 10);
        }
        byte[] u8 = new AudioDecodeWithFFMpeg(Songs.ClickWav).Decode(8000, 8, 1).ToArray();
        // Unsigned 8-bit: silence between the clicks is 128.
        Assert.Equal(128, u8[8000 / 2]);
    }

    [Fact]
    public void UndecodableOrUnsupportedInputIsRefused()
    {
        string junk = Path.Combine(Songs.Folder, "junk.mp3");
        File.WriteAllText(junk, "not audio");
        Assert.Throws<InvalidDataException>(() => new AudioDecodeWithFFMpeg(junk).Decode(8000, 16, 1));
        // A 24-bit request is refused with an argument error, even for a file that decodes.
        Assert.Throws<System.ArgumentException>(() => new AudioDecodeWithFFMpeg(Songs.ClickWav).Decode(8000, 24, 1));
        // The song loader turns a failed decode into no song.
        Assert.Null(new SongLoaderOriginal().Load(junk));
        Assert.Null(new SongLoaderOriginal().Load(Path.Combine(Songs.Folder, "notes.txt")));
    }

    [Fact]
    public void Mp3SongLoadsThroughTheBuiltInDecoderWithoutThePlugin()
    {
        FFMpegAudioDecoder plugin = Songs.Decoder();
        // The decoder list is shared by every song test, so it is only changed under its own lock.
        lock (SongLoaderOriginal.AudioDecoders) SongLoaderOriginal.AudioDecoders.Remove(plugin);
        try
        {
            // Extension matching ignores case.
            Assert.IsType<Mp3AudioDecoder>(SongLoaderOriginal.GetAudioDecoder("a.MP3"));
            SongInformation si = new SongLoaderOriginal().Load(Songs.ClickMp3);
            Assert.Equal("Clicks", si.SongName);
            Assert.Equal("Tester", si.Artist);
            Assert.True(si.Battutas.Count >= 10);
            Assert.InRange(si.Battutas[3].Span, 2.35, 2.45);
        }
        finally
        {
            // The plugin goes back at index 0, ahead of the built-in decoders, so later tests
            // decode through it again.
            lock (SongLoaderOriginal.AudioDecoders) SongLoaderOriginal.AudioDecoders.Insert(0, plugin);
        }
    }
}
