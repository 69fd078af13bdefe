/*
 * Loads a dance motion from a tab-separated text file into key poses sorted by beat, and answers
 * pose queries by blending the two keys around a beat. The constructor builds all of the motion's
 * state, and GetPose only reads it. Figures measured per model are cached in a dictionary under a
 * lock. GetDanceMotionInformation fills an entry on first request, and
 * CreateDanceMotionInformation replaces an entry with figures from the given factory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.DanceMotion
{
    /// <summary>
    /// A motion read from a text file of tab-separated lines:
    /// <code>
    /// Name        Side Step
    /// BeatCount   4
    /// Tags        step,walk
    /// Repeatable  true
    /// Pose        beat    rootX,rootY,rootZ    Bone=rx,ry,rz    Bone=rx,ry,rz ...
    /// </code>
    /// One Pose line per key beat, from 0 to BeatCount; bones a line leaves out are at rest.
    /// </summary>
    public class DanceMotion : IDanceMotionLeaf
    {
        /// <summary>
        /// Sorted ascending by beat, which GetPose's scan relies on; a second Pose line with the
        /// same beat replaces the first.
        /// </summary>
        private SortedList<double, DancePose> keyPoses = new SortedList<double, DancePose>();
        /// <summary>
        /// Cache of measured figures, one per model; every access locks this dictionary itself.
        /// </summary>
        private Dictionary<IDanceModel, DanceMotionInformation> informations = new Dictionary<IDanceModel, DanceMotionInformation>();

        public string Name { get; private set; }
        public int BeatCount { get; private set; }
        public bool IsRepeatable { get; private set; }
        public List<string> Tags { get; private set; }
        public string FileName { get; private set; }

        public DanceMotion(string fileName)
        {
            FileName = fileName;
            // Used when the file has no Name line, e.g. "steps/side.txt" gives "side".
            Name = Path.GetFileNameWithoutExtension(fileName);
            Tags = new List<string>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] parts = line.Split('\t');
                // Lines with any other first field are ignored; a known key with no value after
                // its tab throws.
                switch (parts[0])
                {
                    case "Name": Name = parts[1]; break;
                    case "BeatCount": BeatCount = int.Parse(parts[1]); break;
                    case "Repeatable": IsRepeatable = bool.Parse(parts[1]); break;
                    case "Tags":
                        foreach (string t in parts[1].Split(','))
                            if (t.Trim().Length > 0) Tags.Add(t.Trim());
                        break;
                    case "Pose":
                        // Starting from every bone at zero rotation is what leaves the bones a
                        // line omits at rest.
                        DancePose pose = new DancePose(BoneNames.Values);
                        pose.RootPosition = parseVector(parts[2]);
                        for (int i = 3; i < parts.Length; i++)
                        {
                            string[] bone = parts[i].Split('=');
                            // A bone name that is not in BoneNames is added as an extra entry.
                            pose.Rotations[bone[0]] = parseVector(bone[1]);
                        }
                        keyPoses[double.Parse(parts[1], CultureInfo.InvariantCulture)] = pose;
                        break;
                }
            }
            // GetPose reads the first key without checking, so a motion needs at least one.
            if (keyPoses.Count == 0)
                throw new InvalidDataException("No pose in " + fileName);
        }

        private static CtVector3D parseVector(string text)
        {
            string[] v = text.Split(',');
            return new CtVector3D(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Interpolates between the key poses around the beat; before the first or after the last
        /// key the nearest one holds.
        /// </summary>
        public DancePose GetPose(double beat)
        {
            IList<double> beats = keyPoses.Keys;
            // Returns the stored key pose itself, not a copy.
            if (beat <= beats[0]) return keyPoses.Values[0];
            for (int i = 1; i < beats.Count; i++)
            {
                if (beat <= beats[i])
                {
                    // Example: keys at beats 0 and 4 and a beat of 1 give t = (1 - 0) / (4 - 0) =
                    // 0.25. The keys are distinct, so the divisor is never zero.
                    double t = (beat - beats[i - 1]) / (beats[i] - beats[i - 1]);
                    return DancePose.Lerp(keyPoses.Values[i - 1], keyPoses.Values[i], t);
                }
            }
            return keyPoses.Values[beats.Count - 1];
        }

        public DanceMotionInformation GetDanceMotionInformation(IDanceModel model)
        {
            lock (informations)
            {
                DanceMotionInformation info;
                if (!informations.TryGetValue(model, out info))
                {
                    // Created while the lock is held, so two threads asking for the same model
                    // measure it once.
                    informations[model] = info = new DanceMotionInformationFactory().Create(this, model);
                }
                return info;
            }
        }

        public void CreateDanceMotionInformation(IDanceModel model, DanceMotionInformationFactory factory)
        {
            // Measured outside the lock; the result overwrites any cached entry for the model.
            DanceMotionInformation info = factory.Create(this, model);
            lock (informations)
            {
                informations[model] = info;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
