using System;
using System.Collections.Generic;
using Lanrovia.Common;
using Lanrovia.Common.Song;


namespace Lanrovia.SongLoader
{
    /// <summary>
    /// Builds measures from beats and pads them out to four beats.
    /// </summary>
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
                // A new measure starts at each beat whose BeatIndex is 1.
                if (t == 1 || songInfo.Beats.Count == i - 1)
                {
                    float prevP = 0;
                    if (curBattuta != null)
                    {
                        curBattuta.EndTime = s;
                        songInfo.Battutas.Add(curBattuta);

                        // Measures meet at the midpoint between a downbeat and the beat before it;
                        // beats at 10.0 and 10.5 give 10.25.
                        prevP = songInfo.Beats[i - 1].Time;
                        curBattuta.BattutaEndTime = (s + prevP) / 2f;
                    }

                    curBattuta = new Battuta();
                    curBattuta.StartTime = s;
                    curBattuta.BattutaIndex = battutaIndex;

                    // The first measure, or one whose earlier beat is at time 0, has its boundary
                    // start at 0.
                    if (prevP > 0)
                    {
                        curBattuta.BattutaStartTime = (s + prevP) / 2f;
                    }
                    else
                    {
                        curBattuta.BattutaStartTime = 0;
                    }

                    battutaIndex++;

                    if (songInfo.Beats.Count == i - 1)
                    {
                        break;
                    }
                }

                // Beats before the first downbeat belong to no measure.
                if (curBattuta != null)
                {
                    curBattuta.Beats.Add(songInfo.Beats[i]);
                }
            }
            // The open last measure is added here, and it extends to Duration when the last beat
            // falls before the song ends.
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
            foreach (Battuta b in songInfo.Battutas)
            {
                // Measures with 4 beats are kept. Measures with 3 or 2 beats become first, two
                // beats at 1/3 and 2/3, and last. Any other count adds nothing.
                if (b.Beats.Count == 4)
                {
                    //変更なし
                    songInfo.Beats.AddRange(b.Beats);
                }
                else if (b.Beats.Count == 3)
                {
                    songInfo.Beats.Add(b.Beats[0]);
                    // A 3-beat measure drops its middle beat. Ends at 0 and 1.5 give virtual beats
                    // at 0.5 and 1.0.
                    songInfo.Beats.Add(new BeatInfo(2, ((2 * b.Beats[0].Time) + b.Beats[2].Time) / 3f));
                    songInfo.Beats.Add(new BeatInfo(3, ((1 * b.Beats[0].Time) + (2 * b.Beats[2].Time)) / 3f));
                    songInfo.Beats.Add(b.Beats[2]);
                }
                else if (b.Beats.Count == 2)
                {
                    songInfo.Beats.Add(b.Beats[0]);
                    songInfo.Beats.Add(new BeatInfo(2, ((2 * b.Beats[0].Time) + b.Beats[1].Time) / 3f));
                    songInfo.Beats.Add(new BeatInfo(3, ((1 * b.Beats[0].Time) + (2 * b.Beats[1].Time)) / 3f));
                    songInfo.Beats.Add(b.Beats[1]);
                }
            }

        }
    }

    public class SongLoadingEventArgs
    {
        public string message;
        public double Progress;
    }
}
