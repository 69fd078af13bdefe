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

        public LanroviaPlayList(string name)
        {
            ListName = name;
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
