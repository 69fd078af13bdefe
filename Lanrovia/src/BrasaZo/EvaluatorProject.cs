/*
 * Builds a dance from the motions already assigned to a song's measures, and saves or loads an
 * evaluation project as a comma-separated text file. The file stores the song and JSON paths
 * relative to the project file, plus one line per evaluated measure with its category, motion
 * name, repeat count and score. Loading looks motions up by name in MotionList, so motions must be
 * added before LoadProjectFromFile is called. When song information is present, loading then links
 * the parsed entries to the song's own measures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common;
using Lanrovia.Common.Song;
using Lanrovia.Common.DanceMotion;
using Lanrovia.SongLoader;
using Lanrovia.Maker;
using System.IO;

namespace BrasaZo
{
    public class EvaluatorProject : IDanceMaker
    {
        public IDanceMotion MakeDance(SongInformation songle, Lanrovia.Common.Model.IDanceModel model)
        {
            // Combine motions for each Battuta.
            List<IDanceMotion> motions = new List<IDanceMotion>();

            foreach (var battuta in songle.Battutas)
            {
                if (battuta.AssignedDanceMotion != null)
                {
                    // A motion with MotionRepeatCount n appears n times in a row, and a count of 0
                    // or less adds nothing; measures with no motion are skipped.
                    for (int index = 0; index < battuta.MotionRepeatCount; index++)
                    {
                        motions.Add(battuta.AssignedDanceMotion);
                    }
                }
            }

            return new DanceMotionAutoLerpSequence(motions.ToArray());
        }

        public void AnalyzeMotions(Lanrovia.Common.Model.IDanceModel danceModel)
        {
            foreach (var motion in motionList)
            {
                motion.CreateDanceMotionInformation(danceModel, factory);
            }
        }

        private List<IDanceMotion> motionList = new List<IDanceMotion>();

        /// <summary>
        /// MotionList
        /// </summary>
        public List<IDanceMotion> MotionList
        {
            get
            {
                return this.motionList;
            }
        }

        private SongInformation currentSongInfo;

        /// <summary>
        /// Current song information
        /// </summary>
        public SongInformation CurrentSongInfo
        {
            get
            {
                return this.currentSongInfo;
            }
            set
            {
                this.currentSongInfo = value;
            }
        }

        private List<EvaluatableBattuta> evBattutas = new List<EvaluatableBattuta>();

        public List<EvaluatableBattuta> EvaluatableBattutas
        {
            get
            {
                return this.evBattutas;
            }
        }

        private static DanceMotionInformationFactory factory = new DanceMotionInformationFactory();

        public EvaluatorProject()
        { }

        /// <summary>
        /// The lists are copied into the project's own lists, but the motions and measure entries
        /// inside them are the same objects.
        /// </summary>
        public EvaluatorProject(List<IDanceMotion> mList,
                                SongInformation si,
                                List<EvaluatableBattuta> eb)
        {
            this.motionList.AddRange(mList);
            this.currentSongInfo = si;
            this.evBattutas.AddRange(eb);
        }

        /// <summary>
        /// LoadProjectFromFile sets this to the JSON path when it reads a JsonFile line and clears
        /// it otherwise; songFileName keeps the last SongFile path read.
        /// </summary>
        public string openedJsonFileName = "";
        public string songFileName = "";

        public void WriteProjectFile(string savePath, string jsonFileName)
        {
            using (System.IO.StreamWriter sw = new StreamWriter(savePath))
            {
                // The trailing backslash makes the Uri a directory, so MakeRelativeUri builds
                // paths from inside this folder rather than from its parent.
                Uri basePath = new Uri(System.IO.Path.GetDirectoryName(savePath) + @"\");
                
                sw.WriteLine("Version,1.0");
                sw.WriteLine("SongName," + this.currentSongInfo.SongName);

                // Make the file path relative in the save destination
                // MusicFileName must be an absolute path, as the Uri constructor rejects relative
                // ones.
                Uri fileUri = new Uri(this.currentSongInfo.MusicFileName);
                // For example, saving to C:\p\proj.csv with the song at C:\p\songs\a b.mp3 gives
                // "songs/a%20b.mp3", which is written as songs\a b.mp3.
                string savePathToFile = basePath.MakeRelativeUri(fileUri).ToString();
                // MakeRelativeUri returns an escaped, slash-separated string; unescaping restores
                // spaces and other escaped characters (and keeps '+') before converting to Windows
                // separators.
                savePathToFile = Uri.UnescapeDataString(savePathToFile).Replace('/', '\\');
                sw.WriteLine("SongFile," + savePathToFile);

                // If the Json file exists, write it.
                string extension = System.IO.Path.GetExtension(jsonFileName ?? "").ToLower();
                // The name is written only when it is non-empty and ends in .json in any letter
                // case; otherwise the file has no JsonFile line.
                if (!string.IsNullOrEmpty(jsonFileName) && extension.Equals(".json"))
                {
                    fileUri = new Uri(jsonFileName);
                    savePathToFile = basePath.MakeRelativeUri(fileUri).ToString();
                    savePathToFile = Uri.UnescapeDataString(savePathToFile).Replace('/', '\\');
                    sw.WriteLine("JsonFile," + savePathToFile);
                }

                // Evaluation
                sw.WriteLine("BattutaCount," + this.evBattutas.Count);
               
                int btcount = 0;
                foreach (var ev in this.evBattutas)
                {
                    // The first field is the position in the list, and the loader stores it as
                    // BattutaIndex. A null motion becomes an empty field, which the loader leaves
                    // unassigned.
                    sw.WriteLine("Battuta,{0},{1},{2},{3},{4},{5}", btcount, ev.Battuta.Category,
                                 ev.Battuta.SegmentCategory, ev.Battuta.AssignedDanceMotion,
                                 ev.Battuta.MotionRepeatCount, ev.Evaluation);
                    btcount++;
                }
            }
        }

        public void LoadProjectFromFile(string loadPath)
        {
            using (StreamReader sr = new StreamReader(loadPath))
            {
                Uri basePath = new Uri(System.IO.Path.GetDirectoryName(loadPath) + @"\");
                // Only the JSON name is reset here. evBattutas, songFileName and currentSongInfo
                // keep their earlier values, and parsed measures are appended to evBattutas.
                this.openedJsonFileName = "";
         
                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();
                    line = line.Trim();
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Lines whose field count or key does not match, such as Version, SongName
                        // and BattutaCount, are ignored. A path containing a comma splits into too
                        // many fields and its line is ignored as well.
                        string[] list = line.Split(',');
                        if (list.Length == 2 && list[0].Equals("JsonFile"))
                        {
                            // A relative path resolves against the project file's directory, and
                            // LocalPath turns the result back into a file path.
                            Uri fileUri = new Uri(basePath, list[1]);
                            string extension = System.IO.Path.GetExtension(fileUri.LocalPath).ToLower();
                            if (extension.Equals(".json"))
                            {
                                // A JsonFile line replaces any song information held before.
                                this.currentSongInfo = SongLoaderFromJSON.Load(fileUri.LocalPath, false);

                                this.openedJsonFileName = fileUri.LocalPath;
                            }
                        }
                        else if (list.Length == 2 && list[0].Equals("SongFile"))
                        {
                            Uri fileUri = new Uri(basePath, list[1]);
                            this.songFileName = fileUri.LocalPath;
                        }
                        else if (list.Length == 7 && list[0].Equals("Battuta"))
                        {
                            EvaluatableBattuta eb = new EvaluatableBattuta();
                            
                            // int.Parse and Enum.Parse throw on a malformed field, which ends the
                            // load; the using block still closes the reader.
                            eb.Evaluation = int.Parse(list[6]);

                            eb.Battuta = new Battuta();
                            eb.Battuta.BattutaIndex = int.Parse(list[1]);
                            eb.Battuta.Category = (BattutaCategory)Enum.Parse(typeof(BattutaCategory), list[2]);
                            eb.Battuta.SegmentCategory = int.Parse(list[3]);
                            
                            if (!string.IsNullOrEmpty(list[4]))
                            {
                                foreach (var motion in this.motionList)
                                {
                                    // The first motion whose Name equals the field is used; if
                                    // none matches, the measure stays without a motion.
                                    if (list[4].Equals(motion.Name))
                                    {
                                        eb.Battuta.AssignedDanceMotion = motion;
                                        break;
                                    }
                                }
                            }
                            
                            eb.Battuta.MotionRepeatCount = int.Parse(list[5]);
                            this.evBattutas.Add(eb);
                        }
                    }
                }
            }

            // The stored assignments go to the song's own measures, which MakeDance reads.
            if (this.currentSongInfo != null)
            {
                foreach (var eb in this.evBattutas)
                {
                    // The entry's index selects a song measure, which receives the stored motion
                    // and repeat count and then replaces the parsed measure, so the category and
                    // segment read from the file are dropped. Entries whose index is past the
                    // song's end keep their parsed measure.
                    if (eb.Battuta.BattutaIndex < this.currentSongInfo.Battutas.Count)
                    {
                        Battuta b = this.currentSongInfo.Battutas[eb.Battuta.BattutaIndex];
                        b.AssignedDanceMotion = eb.Battuta.AssignedDanceMotion;
                        b.MotionRepeatCount = eb.Battuta.MotionRepeatCount;
                        eb.Battuta = b;
                    }
                }
            }

            // If no song information was loaded, load the song file.
            if ((this.currentSongInfo == null) && !string.IsNullOrEmpty(this.songFileName))
            {
                string extension = System.IO.Path.GetExtension(this.songFileName).ToLower();
                // Only an .mp3 file is loaded this way, through a loading dialog whose songInfo is
                // read after ShowDialog returns.
                if (extension.Equals(".mp3"))
                {
                    using (FormLoadingSong songLoadingForm = new FormLoadingSong(this.songFileName))
                    {
                        songLoadingForm.ShowDialog();

                        this.currentSongInfo = songLoadingForm.songInfo;
                    }
                }
            }
        }
    }
}
