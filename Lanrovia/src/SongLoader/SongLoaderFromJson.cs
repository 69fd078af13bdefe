/*
 * Builds a SongInformation from a JSON song-analysis result, parsed with
 * DataContractJsonSerializer into the nested contract classes defined here. One flag picks which
 * data the result is built from: the initial beat and segment arrays, or the first list of
 * analysed beats and the main repetitive segments. After the beats are added and grouped into
 * 4-beat bars, the first voice track is expanded into one VoiceInfo per frame, and the repetitive
 * segments are turned into timed SegmentInfo entries before Initalize runs. A JSON parse failure
 * is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lanrovia.Common.Song;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using Lanrovia.Common;


namespace Lanrovia.SongLoader
{
    /// <summary>
    /// Stateless static helpers, so the class keeps nothing between loads.
    /// </summary>
    public static class SongLoaderFromJSON
    {
        /// <summary>
        /// JSON形式の楽曲解析ファイルから楽曲情報を作る
        /// </summary>
        public static SongInformation Load(string songleJsonPath, bool isUseInitialData)
        {
            // The music file is expected beside the JSON with the same base name and an .mp3
            // extension, so dir/song.json maps to dir/song.mp3.
            string songName = Path.GetFileNameWithoutExtension(songleJsonPath);
			string directoryName = Path.GetDirectoryName(songleJsonPath);
            string json = "";
            using (StreamReader sr = new StreamReader(songleJsonPath))
            {
                json = sr.ReadToEnd();
            }
            string musicFileName = Path.Combine(directoryName, songName + ".mp3");
            return Load(songName, musicFileName, json, isUseInitialData);
        }




        public static SongInformation Load(string songName, string musicFileName, string json, bool isUseInitialData)
        {
            SongInformation info = new SongInformation(songName, musicFileName);

			// If parsing fails, the parse error is raised.
			SonfAnalyzeInfo songInfo = loadFromJsonString(json);

			info.Battutas.Clear();
			if (isUseInitialData)
			{
				// Each initial_beats row holds the time at [0] and the beat number at [2].
				for (int i = 0; i < songInfo.analysis.initial_beats.Length; i++)
				{
					int bn = (int)songInfo.analysis.initial_beats[i][2];
                    float time = songInfo.analysis.initial_beats[i][0];
					BeatInfo beat = new BeatInfo(bn, time);
					info.Beats.Add(beat);
				}
			}
			else
			{
				// Check Beats-Data
				int oldRawSize = 0;
				foreach (List<object[]> list in songInfo.analysis.beats)
				{
					int size = 0;
					for (int i = 0; i < list.Count; i++)
					{
						object label = list[i][4];
						if (label == null)
						{
							size++;
						}
					}
					oldRawSize++;
				}



				// Rows from the first analysed beat list hold the time at [0], read through
				// ToString, and the number at [3].
				List<object[]> beatsList = songInfo.analysis.beats[0];
				if (isUseInitialData) { beatsList = songInfo.analysis.beats[1]; }
				info.Beats.Clear();
				for (int i = 0; i < beatsList.Count; i++)
				{
					int n = (int)beatsList[i][3];	// PairID
					float time = float.Parse(beatsList[i][0].ToString());	// Time
					BeatInfo beat = new BeatInfo(n, time);
					info.Beats.Add(beat);
				}
			}
			// Bars are built and regrouped to 4 beats in both modes, before voice and segment data
			// are added.
			SongLoaderUtil.ConstractBattutaFromBeats(info);
			SongLoaderUtil.ConvertTo4BeatBattuta(info);

			// Make VoiceList
			info.VoiceList = new List<VoiceInfo>();
			// Only the first voice track is used. Each entry is [[f0, initial_f0], count], a run
			// of count frames sharing the same pitch pair.
			object[] voice = songInfo.analysis.voice[0];
			{
				int frameCount = 0;
				foreach (object[] ar0 in voice)
				{
					object[] ar = (object[])ar0[0];
					int count = int.Parse(ar0[1].ToString());
					float f0 = float.Parse(ar[0].ToString());
					float initial_f0 = float.Parse(ar[1].ToString());
					for (int count2 = 0; count2 < count; count2++)
					{
						VoiceInfo vi = new VoiceInfo();
						vi.F0 = f0;
						vi.initial_F0 = initial_f0;
						// Frames are taken at 100 per second, so runs ([220,218],3) then ([0,0],2)
						// give five entries at 0.00, 0.01, 0.02, 0.03 and 0.04 seconds.
						vi.Time = frameCount / 100f;
						info.VoiceList.Add(vi);
						frameCount++;
					}
				}
				info.SegmentInfo.Clear();
				int segmentCount = 0;
				Segment_Info[] segments = null;
				// The same flag that chose the beat source also chooses the segment set.
				if (isUseInitialData)
				{
					segments = songInfo.analysis.initial_repetitive_segment;
				}
				else
				{
					segments = songInfo.analysis.repetitive_segment;
				}
				foreach (Segment_Info segmentInfo in segments)
				{
					// Frame counts are divided by 100 to give seconds. A segment_length of 1200
					// with start_frames [500, 3000] yields 5–17 s and 30–42 s.
					float length = segmentInfo.segment_length / 100;
					for (int i = 0; i < segmentInfo.start_frames.Length; i++)
					{
						float time = segmentInfo.start_frames[i];
						float startTime = time / 100;
						float endTime = startTime + length;
						SegmentInfo segment = new SegmentInfo();
						// Every occurrence of one segment group shares the same Index, which is
						// the group's position in the array.
						segment.Index = segmentCount;
						segment.StartTime = startTime;
						segment.EndTime = endTime;
						info.SegmentInfo.Add(segment);
					}
					segmentCount++;
				}
				// Initalize receives the same flag that chose the data source.
				info.Initalize(isUseInitialData);
			}

			return info;
        }







        // JSONをパースしてアプリケーションで扱いやすいオブジェクト型に変換する
        private static SonfAnalyzeInfo loadFromJsonString(string json)
        {
            SonfAnalyzeInfo songInfo;
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SonfAnalyzeInfo));
            // The JSON is passed to the serializer as UTF-16 bytes, an encoding the serializer's
            // reader detects by itself.
            byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(json);

            // バイト型配列をメモリストリームに格納
            MemoryStream stream = new MemoryStream(byteArray);

            // json形式の文字列オブジェクトを、.NET上のオブジェクトに変換して、songInfoオブジェクトに格納する
            try
            {
                songInfo = (SonfAnalyzeInfo)serializer.ReadObject(stream);
            }
            catch (Exception ex)
            {
                Lanrovia.Common.LanroviaErrorManager.WriteError("", ex);
                // Logs the error and rethrows it, so Load receives no partial result.
                throw;
            }
            return songInfo;
        }






        #region 解析結果使用クラス

        /// <summary>
        /// 楽曲データ解析結果用クラス.
        /// </summary>
        [DataContract]
        public class SonfAnalyzeInfo
        {
            // 楽曲解析結果
            [DataMember]
            public Analysis_Info analysis { get; set; }

            // 楽曲再生情報
            [DataMember]
            public Info_Info info { get; set; }
        }

        /// <summary>
        /// 楽曲データ解析結果用クラス.
        /// </summary>
        [DataContract]
        public class Analysis_Info
        {
            // 初期情報
            [DataMember]
            public float[][] initial_beats { get; set; }

            // 似た場所情報
            [DataMember]
            public Segment_Info[] repetitive_segment { get; set; }
            /// <summary>
            /// Used in place of repetitive_segment when Load is called with isUseInitialData.
            /// </summary>
            [DataMember]
            public Segment_Info[] initial_repetitive_segment { get; set; }

            // 解析結果(拍)
            [DataMember]
            public List<List<object[]>> beats { get; set; }

            // 解析結果(和音)
            [DataMember]
            public List<List<object>> initial_chords { get; set; }

            // 解析結果(動的計画法)
            [DataMember]
            public List<object[]> chords { get; set; }

            // 解析結果(拍更新点)
            [DataMember]
            public List<object> snap_points { get; set; }

            // 解析結果(声情報)
            [DataMember]
            public List<object[]> voice { get; set; }


        }

        /// <summary>
        /// Info情報取得クラス.
        /// </summary>
        [DataContract]
        public class Info_Info
        {
            // RecognitionId[メモリ]情報
            [DataMember]
            public int recognitionId { get; set; }

            // URL
            [DataMember]
            public string url { get; set; }
        }

        /// <summary>
        /// All positions and lengths here are frame counts, which Load converts at 100 frames per
        /// second.
        /// </summary>
        [DataContract]
        public class Segment_Info
        {
            /// <summary>
            /// Load ignores this value and numbers segment groups by their position in the array.
            /// </summary>
            [DataMember]
            public int index;

            /// <summary>
            /// 循環節開始位置(フレーム)
            /// </summary>
            [DataMember]
            public float[] start_frames;

            /// <summary>
            /// 循環節の長さ(フレーム)
            /// </summary>
            [DataMember]
            public float segment_length;

            /// <summary>
            /// 循環節の区間がいわゆるサビだと思われる場合にtrue
            /// </summary>
            [DataMember]
            public bool chorus;
        }

        #endregion


    }
}
