/*
 * Loads a named set of dance motions from one folder when constructed: each *.motion file becomes
 * a DanceMotion in Motions, and a file that fails to load is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.DataManager
{
    /// <summary>
    /// The motions of one folder (*.motion files).
    /// </summary>
    public class MotionPack
    {
        public string Name { get; private set; }
        public string Folder { get; private set; }
        public List<IDanceMotionLeaf> Motions { get; private set; }

        public MotionPack(string name, string folder)
        {
            Name = name;
            Folder = folder;
            Motions = new List<IDanceMotionLeaf>();
            // A missing folder leaves an empty pack rather than throwing.
            if (!Directory.Exists(folder)) return;
            string[] files = Directory.GetFiles(folder, "*.motion");
            // Ordinal sorting gives a fixed motion order whatever order the file system lists the
            // files in.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                try
                {
                    Motions.Add(new Lanrovia.Common.DanceMotion.DanceMotion(file));
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("Motion " + file, ex);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
