/*
 * Turns an audio file into a SongInformation. Load picks a decoder by extension, decodes the file
 * to 16-bit mono PCM at 16 kHz, computes per-frame onset peaks and log spectra, runs BeatTracker,
 * and converts the best track's beats into BeatInfo. The measure steps must then run in order:
 * ConstractBattutaFromBeats builds Battutas from beat indices, ConvertTo4BeatBattuta rebuilds
 * Beats from those measures, and Categorize labels the measures from their beats' SumPeek and the
 * song's segments. Progress is shared with the tracker's worker threads through a locked, capped
 * counter and reported to the Loading event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanrovia.Common;
using Lanrovia.Common.Analyze;
using Lanrovia.Common.Song;


namespace Lanrovia.SongLoader
{
    public static class SongLoaderUtil
    {

        /// <summary>
        /// ビートから小節基礎情報を構成する
        /// </summary>
        /// <param name="songInfo"></param>
        public static void ConstractBattutaFromBeats(SongInformation songInfo)
        {
            int battutaIndex = 0;
            Battuta curBattuta = null;

            float endTime = 0;
            for (int i = 0; i < songInfo.Beats.Count; i++)
            {
                int t = songInfo.Beats[i].BeatIndex;
                float s = songInfo.Beats[i].Time;
                endTime = s;
                // A new measure opens at every beat whose BeatIndex is 1; beats before the first
                // such beat go into no measure.
                if (t == 1 || songInfo.Beats.Count == i - 1)
                {
                    float prevP = 0;
                    if (curBattuta != null)
                    {
                        curBattuta.EndTime = s;
                        songInfo.Battutas.Add(curBattuta);

                        // Measures meet halfway between the downbeat and the beat before it: with
                        // beats at 10.0 and 10.5, the old measure ends and the new one starts at
                        // 10.25, while EndTime and StartTime stay on the downbeat itself.
                        prevP = songInfo.Beats[i - 1].Time;
                        curBattuta.BattutaEndTime = (s + prevP) / 2f;
                    }

                    curBattuta = new Battuta();
                    curBattuta.StartTime = s;
                    curBattuta.BattutaIndex = battutaIndex;

                    if (prevP > 0)
                    {
                        curBattuta.BattutaStartTime = (s + prevP) / 2f;
                    }
                    else
                    {
                        // While prevP stays 0, as for the first measure, the start reaches back to
                        // time 0.
                        curBattuta.BattutaStartTime = 0;
                    }

                    battutaIndex++;

                    if (songInfo.Beats.Count == i - 1)
                    {
                        break;
                    }
                }

                if (curBattuta != null)
                {
                    curBattuta.Beats.Add(songInfo.Beats[i]);
                }
            }
            // The last measure is still open after the loop; it ends at the last beat, and its
            // boundary is stretched to Duration when the beats stop earlier.
            if (!songInfo.Battutas.Contains(curBattuta))
            {
                if (endTime < songInfo.Duration)
                {
                    curBattuta.BattutaEndTime = (float)songInfo.Duration;
                }
                else
                {
                    curBattuta.BattutaEndTime = endTime;
                }

                curBattuta.EndTime = endTime;
                songInfo.Battutas.Add(curBattuta);
            }
        }

        /// <summary>
        /// それぞれのビートを４拍になるよう仮想ビートを作成する。
        /// </summary>
        /// <param name="songInfo">処理する曲情報</param>
        public static void ConvertTo4BeatBattuta(SongInformation songInfo)
        {
            // 仮想ビートを生成する
            songInfo.Beats.Clear();
            // Beats is rebuilt from the measures alone, so measures of one beat, or of five or
            // more, add no beats.
            foreach (Battuta b in songInfo.Battutas)
            {
                if (b.Beats.Count == 4)
                {
                    //変更なし
                    songInfo.Beats.AddRange(b.Beats);
                }
                else if (b.Beats.Count == 3)
                {
                    // With three beats, the first and last are kept and the middle one is replaced
                    // by two beats at one and two thirds of the way; 10.0 and 11.5 give 10.5 and
                    // 11.0. The new BeatInfo objects go only into songInfo.Beats, not into the
                    // measure's own Beats.
                    songInfo.Beats.Add(b.Beats[0]);
                    songInfo.Beats.Add(new BeatInfo(2, ((2 * b.Beats[0].Time) + b.Beats[2].Time) / 3f));
                    songInfo.Beats.Add(new BeatInfo(3, ((1 * b.Beats[0].Time) + (2 * b.Beats[2].Time)) / 3f));
                    // The last real beat becomes the measure's fourth.
                    b.Beats[2].BeatIndex = 4;
                    songInfo.Beats.Add(b.Beats[2]);
                }
                else if (b.Beats.Count == 2)
                {
                    // With two beats, the same thirds are placed between them, so 10.0 and 10.6
                    // give 10.2 and 10.4, and the second beat becomes beat 4.
                    songInfo.Beats.Add(b.Beats[0]);
                    songInfo.Beats.Add(new BeatInfo(2, ((2 * b.Beats[0].Time) + b.Beats[1].Time) / 3f));
                    songInfo.Beats.Add(new BeatInfo(3, ((1 * b.Beats[0].Time) + (2 * b.Beats[1].Time)) / 3f));
                    b.Beats[1].BeatIndex = 4;
                    songInfo.Beats.Add(b.Beats[1]);
                }
            }

        }
    }

    /// <summary>
    /// 音声ファイルから楽曲を解析する: decode, spectrum and onset peaks, beat tracking, measures
    /// and their categories.
    /// </summary>
    public class SongLoaderOriginal : ISongLoader
    {
        /// <summary>
        /// Analysis frames are 10 ms: 160 samples at 16 kHz, each read through a 512-point FFT.
        /// </summary>
        private const int sampleRate = 16000;
        private const int hopSize = 160;
        private const int fftLog2 = 9;
        /// <summary>
        /// Upper edges (Hz) of the five onset bands the beat tracker follows.
        /// </summary>
        private static readonly double[] peekBandEdges = { 200, 500, 1500, 4000, 8000 };
        private const int hdBandCount = 32;

        /// <summary>
        /// Decoders by extension: the built-in mp3 decoder, before which the player puts the plug-ins
        /// it loads; the first that takes an extension decodes it.
        /// </summary>
        public static readonly List<IAudioDecoder> AudioDecoders = new List<IAudioDecoder> { new Mp3AudioDecoder() };

        public event SongLoadingCallback Loading;

        /// <summary>
        /// BeatTracker worker threads add to this through AddProgress, and every read and write
        /// holds progressLock.
        /// </summary>
        private double progressRate;
        private readonly object progressLock = new object();

        public double ProgressRate
        {
            get { lock (progressLock) { return progressRate; } }
        }

        /// <summary>
        /// Adds to the progress, which goes no further than max (and never past 1).
        /// </summary>
        public void AddProgress(double addProg, double max)
        {
            lock (progressLock)
            {
                // Progress only grows: at 0.75, adding 0.1 with max 0.8 gives 0.8, and later adds
                // under the same max change nothing.
                double limit = Math.Min(max, 1.0);
                if (progressRate < limit)
                {
                    progressRate = Math.Min(progressRate + addProg, limit);
                }
            }
        }

        private void report(string message, double addProg, double max)
        {
            AddProgress(addProg, max);
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // leave a null delegate.
            SongLoadingCallback cb = Loading;
            if (cb != null)
            {
                SongLoadingEventArgs e = new SongLoadingEventArgs();
                e.message = message;
                e.Progress = ProgressRate;
                cb(e);
            }
        }

        public static IAudioDecoder GetAudioDecoder(string fileName)
        {
            // Path.GetExtension keeps the leading dot, so a decoder matches only if it lists
            // extensions such as ".mp3", with case ignored; the list is scanned under its own
            // lock, and null is returned when nothing matches.
            string ext = Path.GetExtension(fileName).ToLower();
            lock (AudioDecoders)
            {
                foreach (IAudioDecoder decoder in AudioDecoders)
                {
                    foreach (string e in decoder.GetSupportedExtensions())
                    {
                        if (e.ToLower().Equals(ext)) return decoder;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Analyses the audio file. Null when no decoder takes it or it cannot be decoded.
        /// </summary>
        public SongInformation Load(string fileName)
        {
            IAudioDecoder decoder = GetAudioDecoder(fileName);
            if (decoder == null)
            {
                LanroviaErrorManager.WriteError("No decoder for " + fileName, null);
                return null;
            }
            report("Decode", 0.0, 0.0);
            byte[] pcm = null;
            AudioFileInformation afi = null;
            try
            {
                // A decoder instance is shared by all loads, so decoding and reading the tags both
                // hold its lock.
                lock (decoder)
                {
                    pcm = decoder.Decode(fileName, 1, sampleRate, 16);
                    afi = decoder.LoadInformation(fileName);
                }
            }
            catch (Exception ex)
            {
                LanroviaErrorManager.WriteError("Fail to decode " + fileName, ex);
            }
            // Fewer bytes than one 512-sample window (1024 bytes) would leave no analysis frame.
            if (pcm == null || pcm.Length < 2 * (1 << fftLog2))
            {
                LanroviaErrorManager.WriteError("Fail to decode " + fileName, null);
                return null;
            }
            report("Decode", 0.3, 0.3);

            SongInformation info = new SongInformation(string.IsNullOrEmpty(afi.Title) ? Path.GetFileNameWithoutExtension(fileName) : afi.Title, fileName);
            info.Artist = afi.Artist ?? "";
            info.Album = afi.Album ?? "";
            // Two bytes per sample, so 3,200,000 bytes at 16 kHz is 100 s.
            info.Duration = pcm.Length / 2 / (double)sampleRate;
            info.SetFileHash(Api.GetMD5String(File.ReadAllBytes(fileName)));

            double[,] peeks;
            List<double>[] hdSpectrums;
            computeSpectrums(pcm, out peeks, out hdSpectrums);
            report("Spectrum", 0.4, 0.7);

            // The same peaks array serves as both the onset vectors and the spectrum peaks, and
            // the callback forwards to whatever Loading holds when each report arrives.
            BeatTracker tracker = new BeatTracker(peeks, peeks, hdSpectrums, this, cb => { SongLoadingCallback l = Loading; if (l != null) l(cb); });
            TrackData best = tracker.BeatTrack()[0];
            int frameCount = peeks.GetLength(1);
            foreach (BeatData bd in best.Beats)
            {
                // BeatData.BeatIndex is shifted by one, so index 0 is passed to BeatInfo as 1.
                BeatInfo bi = new BeatInfo(bd.BeatIndex + 1, (float)frameTime(bd.Frame));
                bi.PeekPowerDifference = double.IsNaN(bd.PeekPowerDifference) ? 0 : bd.PeekPowerDifference;
                bi.SpectrumsPattern = bd.SpectrumsPattern;
                for (int b = 0; b < bi.subSumPeeks.Length; b++)
                {
                    // The strongest onset of the band within two frames of the beat.
                    for (int f = Math.Max(0, bd.Frame - 2); f <= bd.Frame + 2 && f < frameCount; f++)
                    {
                        bi.subSumPeeks[b] = Math.Max(bi.subSumPeeks[b], peeks[b, f]);
                    }
                    // SumPeek totals the per-band maxima, and Categorize averages it per measure.
                    bi.SumPeek += bi.subSumPeeks[b];
                }
                info.Beats.Add(bi);
            }

            SongLoaderUtil.ConstractBattutaFromBeats(info);
            SongLoaderUtil.ConvertTo4BeatBattuta(info);
            Categorize(info);
            info.Initalize(false);
            report("Finish", 1.0, 1.0);
            return info;
        }

        /// <summary>
        /// An onset is heard about three quarters of a window after the frame starts.
        /// </summary>
        private static double frameTime(int frame)
        {
            // Frame 100 maps to (16000 + 384) / 16000 = 1.024 s.
            return (frame * hopSize + 0.75 * (1 << fftLog2)) / sampleRate;
        }

        /// <summary>
        /// Band energies of each 10 ms frame: the onset peaks of five bands (positive rises of log
        /// energy, kept where they are local maxima above the band's mean) and a log spectrum of
        /// 32 log-spaced bands.
        /// </summary>
        private void computeSpectrums(byte[] pcm, out double[,] peeks, out List<double>[] hdSpectrums)
        {
            int n = 1 << fftLog2;
            int sampleCount = pcm.Length / 2;
            // One frame per 160-sample hop while a full 512-sample window still fits, so 16,512
            // samples give 100 frames.
            int frames = (sampleCount - n) / hopSize + 1;
            int bins = n / 2;
            float[] window = new float[n];
            // Hann window.
            for (int i = 0; i < n; i++) window[i] = (float)(0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n));

            int[] peekEdges = new int[peekBandEdges.Length + 1];
            // A frequency in Hz maps to FFT bin Hz × 512 / 16000 (31.25 Hz per bin), so the onset
            // bands end at bins 6, 16, 48, 128 and 256; the summing loop below skips DC bin 0.
            for (int b = 0; b < peekBandEdges.Length; b++) peekEdges[b + 1] = Math.Min(bins, (int)(peekBandEdges[b] * n / sampleRate));
            int[] hdEdges = new int[hdBandCount + 1];
            hdEdges[0] = 1;
            for (int b = 1; b <= hdBandCount; b++)
            {
                // Edges grow geometrically up to bin 256 but by at least one bin per band, so the
                // lowest bands are single bins (edges 1, 2, 3, ...) until the geometric curve
                // overtakes that floor.
                hdEdges[b] = Math.Max(hdEdges[b - 1] + 1, (int)Math.Round(Math.Pow(bins, (double)b / hdBandCount)));
                hdEdges[b] = Math.Min(hdEdges[b], bins);
            }

            double[,] energy = new double[peekBandEdges.Length, frames];
            hdSpectrums = new List<double>[hdBandCount];
            for (int b = 0; b < hdBandCount; b++) hdSpectrums[b] = new List<double>(frames);

            float[] re = new float[n];
            float[] im = new float[n];
            float[] outRe = null, outIm = null;
            double[] power = new double[bins];
            for (int f = 0; f < frames; f++)
            {
                int start = f * hopSize;
                for (int i = 0; i < n; i++)
                {
                    // Each sample is a little-endian signed 16-bit value, scaled to -1..1 before
                    // windowing.
                    re[i] = (short)(pcm[2 * (start + i)] | (pcm[2 * (start + i) + 1] << 8)) / 32768f * window[i];
                    im[i] = 0;
                }
                WaveAnalyzer.FFT(re, im, ref outRe, ref outIm, fftLog2);
                for (int k = 0; k < bins; k++) power[k] = outRe[k] * outRe[k] + outIm[k] * outIm[k];
                for (int b = 0; b < peekBandEdges.Length; b++)
                {
                    double e = 0;
                    for (int k = Math.Max(1, peekEdges[b]); k < peekEdges[b + 1]; k++) e += power[k];
                    // 1e-10 keeps a silent band from taking the log of 0; the HD spectra use log(1
                    // + e) instead, which stays at or above 0.
                    energy[b, f] = Math.Log(1e-10 + e);
                }
                for (int b = 0; b < hdBandCount; b++)
                {
                    double e = 0;
                    for (int k = hdEdges[b]; k < Math.Max(hdEdges[b] + 1, hdEdges[b + 1]); k++) e += power[k];
                    hdSpectrums[b].Add(Math.Log(1.0 + e));
                }
                // Reports come every 500 frames, each adding 0.4 × 500 / frames, so the pass adds
                // about 0.4 in total, capped at 0.7.
                if (f % 500 == 0) report("Spectrum", 0.4 * 500 / frames, 0.7);
            }

            peeks = new double[peekBandEdges.Length, frames];
            for (int b = 0; b < peekBandEdges.Length; b++)
            {
                double[] flux = new double[frames];
                double mean = 0;
                for (int f = 1; f < frames; f++)
                {
                    // Only rises in log energy count; frame 0 has no predecessor and stays 0, yet
                    // the mean is taken over all frames including it.
                    flux[f] = Math.Max(0, energy[b, f] - energy[b, f - 1]);
                    mean += flux[f] / frames;
                }
                for (int f = 1; f < frames; f++)
                {
                    // A frame is a peak when its rise is above the band mean and no frame within
                    // three on either side is higher; an equal value earlier wins, so equal rises
                    // of 0.5 at frames 10 and 11 keep only frame 10.
                    bool isPeak = flux[f] > mean;
                    for (int d = -3; d <= 3 && isPeak; d++)
                    {
                        int g = f + d;
                        if (d != 0 && g >= 0 && g < frames && (flux[g] > flux[f] || (flux[g] == flux[f] && d < 0))) isPeak = false;
                    }
                    peeks[b, f] = isPeak ? flux[f] : 0;
                }
            }
        }

        /// <summary>
        /// 小節の分類: the first measure is the opening pose and the last the closing pose; quiet
        /// measures after the opening walk in, and the one before the close walks out; measures in
        /// the most repeated segment (or, with no segments, clearly louder than the song) are the
        /// chorus; the rest are normal phrases. It reads only the song's own data, so calling it
        /// again gives the same result.
        /// </summary>
        public static void Categorize(SongInformation songInfo)
        {
            int n = songInfo.Battutas.Count;
            if (n == 0) return;

            double[] power = new double[n];
            double average = 0;
            // A measure's power is the mean SumPeek of its beats, or 0 for a measure with no
            // beats; average is the mean over all measures.
            for (int i = 0; i < n; i++)
            {
                Battuta b = songInfo.Battutas[i];
                foreach (BeatInfo bi in b.Beats) power[i] += bi.SumPeek;
                if (b.Beats.Count > 0) power[i] /= b.Beats.Count;
                average += power[i] / n;
            }

            // The chorus is the segment that covers the most time over all its repeats.
            Dictionary<int, double> segmentLength = new Dictionary<int, double>();
            foreach (SegmentInfo seg in songInfo.SegmentInfo)
            {
                double len;
                segmentLength.TryGetValue(seg.Index, out len);
                segmentLength[seg.Index] = len + seg.EndTime - seg.StartTime;
            }
            int chorus = -1;
            double chorusLength = 0;
            // Ties go to the lower segment index; a song with no segments, or only segments of
            // zero total length, has no chorus (-1).
            foreach (KeyValuePair<int, double> kv in segmentLength)
            {
                if (kv.Value > chorusLength || (kv.Value == chorusLength && kv.Key < chorus))
                {
                    chorus = kv.Key;
                    chorusLength = kv.Value;
                }
            }

            // With fewer than four measures walkInEnd stays 1, so no measure walks in; with 40
            // measures the limit is 5, so at most measures 1 to 4 walk in.
            int walkInEnd = 1;
            if (n >= 4)
            {
                // At least one walking measure, more while the intro stays quiet, at most an eighth.
                walkInEnd = 2;
                while (walkInEnd < Math.Max(2, n / 8) && power[walkInEnd] < average * 0.5) walkInEnd++;
            }

            for (int i = 0; i < n; i++)
            {
                Battuta b = songInfo.Battutas[i];
                b.SegmentCategory = -1;
                // SegmentCategory is the first segment whose time range holds the measure's start,
                // or -1 if none does.
                foreach (SegmentInfo seg in songInfo.SegmentInfo)
                {
                    if (seg.StartTime <= b.StartTime && b.StartTime < seg.EndTime)
                    {
                        b.SegmentCategory = seg.Index;
                        break;
                    }
                }

                // Checked in order (pose, then walk, then chorus), so a chorus measure in a pose
                // or walk position keeps that role; with six or more measures, the one before the
                // last walks out.
                if (i == 0 || (i == n - 1 && n > 1))
                    b.Category = BattutaCategory.SignaturePose;
                else if (i < walkInEnd || (i == n - 2 && n >= 6))
                    b.Category = BattutaCategory.Walk;
                else if (chorus >= 0 ? b.SegmentCategory == chorus : (average > 0 && power[i] > average * 1.25))
                    b.Category = BattutaCategory.Sabi;
                else
                    b.Category = BattutaCategory.NormalPhrase;
            }
        }
    }

    public class SongLoadingEventArgs
    {
        public string message;
        public double Progress;
    }
}
