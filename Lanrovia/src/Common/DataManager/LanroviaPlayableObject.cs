using System;
using System.IO;
using Lanrovia.Common.Song;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// A song in the library: its analysis, and the .mpo file that lists it.
    /// </summary>
    public class LanroviaPlayableObject
    {
        private const string header = "Lanrovia Playable Object Ver 1.0";

        public SongInformation SongInformation;
        public string SavedFileName = "";

        public LanroviaPlayableObject(SongInformation si)
        {
            SongInformation = si;
        }

        /// <summary>
        /// Writes the object as text: its analysis file and the song's names.
        /// </summary>
        public void SaveToFile(TextWriter tw)
        {
            tw.WriteLine(header);
            tw.WriteLine("SongInformation\t{0}", SongInformation.SavedFileName);
            tw.WriteLine("MusicFileName\t{0}", SongInformation.MusicFileName);
            tw.WriteLine("SongName\t{0}", SongInformation.SongName);
            tw.WriteLine("Artist\t{0}", SongInformation.Artist);
            tw.WriteLine("Album\t{0}", SongInformation.Album);
        }

        /// <summary>
        /// The analysis file an .mpo file names, or null when it is not a playable object file.
        /// </summary>
        public static string ReadSongInformationFileName(string mpoFileName)
        {
            using (StreamReader sr = new StreamReader(mpoFileName))
            {
                if (sr.ReadLine() != header) return null;
                while (sr.Peek() > -1)
                {
                    string[] parts = sr.ReadLine().Split('\t');
                    if (parts.Length == 2 && parts[0] == "SongInformation") return parts[1];
                }
            }
            return null;
        }

        /// <summary>
        /// The key the .mpo file name is hashed from: the song's music file.
        /// </summary>
        public override string ToString()
        {
            return SongInformation.MusicFileName;
        }
    }

    public class LanroviaPlayList
    {
        public string ListName;
        public readonly System.Collections.Generic.List<LanroviaPlayableObject> PlayList = new System.Collections.Generic.List<LanroviaPlayableObject>();

        private const string header = "Lanrovia PlayList Ver 1.0";

        public LanroviaPlayList(string name)
        {
            ListName = name;
        }

        /// <summary>
        /// Writes the playlist as text: its name, then each song's .mpo file in order.
        /// </summary>
        public void SaveToFile(TextWriter tw)
        {
            tw.WriteLine(header);
            tw.WriteLine("ListName\t{0}", ListName);
            lock (PlayList)
            {
                foreach (LanroviaPlayableObject mpo in PlayList) tw.WriteLine("PlayableObject\t{0}", mpo.SavedFileName);
            }
        }

        /// <summary>
        /// The playlist a file holds, with the songs of the library it names (others are skipped),
        /// or null when it is not a playlist file.
        /// </summary>
        public static LanroviaPlayList LoadFromFile(string fileName, System.Collections.Generic.List<LanroviaPlayableObject> library)
        {
            LanroviaPlayList playList = new LanroviaPlayList("");
            using (StreamReader sr = new StreamReader(fileName))
            {
                if (sr.ReadLine() != header) return null;
                while (sr.Peek() > -1)
                {
                    string[] parts = sr.ReadLine().Split('\t');
                    if (parts.Length != 2) continue;
                    if (parts[0] == "ListName") playList.ListName = parts[1];
                    LanroviaPlayableObject mpo = parts[0] == "PlayableObject" ? library.Find(p => p.SavedFileName == parts[1]) : null;
                    if (mpo != null) playList.PlayList.Add(mpo);
                }
            }
            return playList;
        }

        public override string ToString()
        {
            return ListName;
        }
    }

    public enum PlayHistoryCategory
    {
        Music,
        Model,
        Stage,
    }

    /// <summary>
    /// One play: what played and for how long (milliseconds).
    /// </summary>
    public class PlayHistory
    {
        public string ContentsName;
        public PlayHistoryCategory ContentsCategory;
        public int PlayDuration;

        public PlayHistory(string contentsName, PlayHistoryCategory category, int playDuration)
        {
            ContentsName = contentsName;
            ContentsCategory = category;
            PlayDuration = playDuration;
        }
    }
}
