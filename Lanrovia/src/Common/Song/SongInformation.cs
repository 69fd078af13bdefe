using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Song
{
    /// <summary>
    /// 楽曲情報: an analysed song with its beats and measures.
    /// </summary>
    public class SongInformation
    {
        public List<BeatInfo> Beats = new List<BeatInfo>();
        public List<Battuta> Battutas = new List<Battuta>();
        public List<VoiceInfo> VoiceList = new List<VoiceInfo>();
        public List<SegmentInfo> SegmentInfo = new List<SegmentInfo>();

        public string SongName = "";
        public string Artist = "";
        public string Album = "";
        public string MusicFileName = "";
        /// <summary>
        /// The analysis file (.mmax) this song is saved to.
        /// </summary>
        public string SavedFileName = "";
        /// <summary>
        /// Length of the song in seconds.
        /// </summary>
        public double Duration;
        public bool CanPlay = true;
        public bool HasContent;
        public byte[] MusicContent;

        private string fileHash = "";

        public SongInformation()
        {
        }

        public SongInformation(string songName, string musicFileName)
        {
            SongName = songName;
            MusicFileName = musicFileName;
        }

        public string FileHash
        {
            get { return fileHash; }
        }

        public void SetFileHash(string hash)
        {
            fileHash = hash;
        }

        /// <summary>
        /// Drops what can be read again from the saved file: the beats' spectra and the embedded music.
        /// </summary>
        public void ReleaseResources()
        {
            foreach (BeatInfo bi in Beats)
            {
                bi.SpectrumsPattern = null;
            }
            MusicContent = null;
        }

        /// <summary>
        /// 拍に通し番号を振り、小節の長さと最終拍の時刻を求める (after the measures are built).
        /// The padding beats of a short measure get numbers too, so a saved song keeps them all.
        /// </summary>
        public void Initalize(bool isUseInitialData)
        {
            for (int i = 0; i < Beats.Count; i++)
            {
                Beats[i].BeatNumber = i;
            }
            for (int i = 0; i < Battutas.Count; i++)
            {
                Battuta b = Battutas[i];
                b.BattutaIndex = i;
                if (b.Beats.Count == 0)
                {
                    b.LastBeatTime = b.StartTime;
                    b.Span = b.EndTime - b.StartTime;
                    continue;
                }
                b.LastBeatTime = b.Beats[b.Beats.Count - 1].Time;
                if (b.EndTime > b.LastBeatTime || b.Beats.Count == 1)
                {
                    b.Span = b.EndTime - b.StartTime;
                }
                else
                {
                    // The last measure ends on its own last beat: one more beat gives its length.
                    b.Span = (b.LastBeatTime - b.StartTime) * b.Beats.Count / (b.Beats.Count - 1);
                }
            }
        }

        public override string ToString()
        {
            return SongName;
        }
    }
}
