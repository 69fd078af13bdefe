using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common;
using Lanrovia.Common.Analyze;
using Lanrovia.Common.Model;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Song;
using CTUtilCLR;

namespace Lanrovia.Maker
{
    /// <summary>
    /// Builds a dance by asking MotionChainCreator for a chain over the accepted motions and
    /// expanding it into one motion per repetition.
    /// </summary>
    public class DanceMaker : IDanceMaker
    {
        /// <summary>
        /// Chains are chosen at random; past this many attempts that fail or yield no motion,
        /// MakeDance gives up.
        /// </summary>
        private const int MaxChainAttempts = 100;

        private List<IDanceMotion> motionList = new List<IDanceMotion>();

        /// <summary>
        /// Motions whose BeatCount is not 2, 4 or 8 are dropped here, so the chain creator never
        /// sees them.
        /// </summary>
        public DanceMaker(List<IDanceMotion> motions)
        {
            // Prohibit the musical notation of other than 2,4,8
            foreach (IDanceMotion motion in motions)
            {
                if (motion.BeatCount == 4 || motion.BeatCount == 8 || motion.BeatCount == 2)
                {
                    motionList.Add(motion);
                }
            }
        }

        public IDanceMotion MakeDance(SongInformation songle, IDanceModel model)
        {
            MotionChainCreator chainCreator = new MotionChainCreator(songle);
            var roopableMotions = new List<IDanceMotion>();

            // Retries until the chain yields at least one motion, at most MaxChainAttempts times;
            // the last attempt's exception is raised, and when no attempt yields a motion the
            // dance is empty.
            int attempts = 0;
            while (roopableMotions.Count == 0 && attempts < MaxChainAttempts)
            {
                attempts++;
                roopableMotions.Clear();

                try
                {
                    MotionChain chain = chainCreator.CreateChain(motionList, model);

                    // Initialize the motions assigned to the Battuta
                    foreach (var bt in songle.Battutas)
                    {
                        // Clears earlier assignments so Battutas not covered by this chain end up
                        // with no motion.
                        bt.AssignedDanceMotion = null;
                    }

                    // Expand repeated motions into a list in order
                    int loop;
                    foreach (var cell in chain.Elements)
                    {
                        for (loop = 0; loop < cell.RepeatCount; loop++)
                        {
                            // A cell with RepeatCount 3 adds its motion three times in a row; a
                            // count of zero or less adds nothing.
                            roopableMotions.Add(cell.Motion);
                        }

                        // Assign motion to Battuta
                        if (cell.AssignBattuta != null)
                        {
                            cell.AssignBattuta.MotionRepeatCount = cell.RepeatCount;
                            cell.AssignBattuta.AssignedDanceMotion = cell.Motion;
                        }
                    }

                }
                catch (Exception)
                {
                    // Try again
                    if (attempts == MaxChainAttempts) throw;
                }
            }

            // The sequence plays the expanded motions in chain order.
            return new DanceMotionAutoLerpSequence(roopableMotions.ToArray());
        }

        public void AnalyzeMotions(IDanceModel danceModel)
        {
            foreach (var motion in motionList)
            {
                motion.CreateDanceMotionInformation(danceModel, factory);
            }
        }

        /// <summary>
        /// Shared by all instances to build the motion information used by AnalyzeMotions.
        /// </summary>
        private static DanceMotionInformationFactory factory = new DanceMotionInformationFactory();

    }
}
