/*
 * Builds a dance MotionChain for a song by matching motions to the song's battutas (measures). The
 * public list-based CreateChain first sorts the battutas by Category into four runs: a leading run
 * of signature poses, a walk run, a middle run cut into normal phrases, and a trailing run of walk
 * or signature-pose measures. The leading and trailing runs repeat one fixed motion through the
 * single-motion CreateChain. Every other phrase is filled by calling the candidate-building
 * CreateChain up to 1500 times, and the attempt that ends nearest the origin is kept. chainRandom
 * is shared by every random choice, and the retry loop re-randomizes nearPoseBorder and
 * nearIntensityBorder before each attempt, which the private pose and intensity checks then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;
using CTUtilCLR;
using Lanrovia.SongLoader;
using Lanrovia.Common;

namespace Lanrovia.Maker {
    /// <summary>
    /// Keeps one SongInformation per instance, so every CreateChain(motionList, danceModel) call
    /// re-categorizes and re-splits that same song.
    /// </summary>
    public class MotionChainCreator {

        private SongInformation songInfo;

        /// <summary>
        /// Largest pose-vector distance at which a same-direction motion still counts as flowing
        /// from the previous one. The retry loop overwrites it before each attempt, so 700 holds
        /// only until that loop first runs.
        /// </summary>
        private double nearPoseBorder = 700d;
        /// <summary>
        /// Largest intensity gap between consecutive motions that the intensity filter keeps. The
        /// retry loop resets it to a random value from 5 to 39 before each attempt.
        /// </summary>
        private double nearIntensityBorder = 10d;
        /// <summary>
        /// Single generator for the start and end picks, the border values and the per-step picks.
        /// </summary>
        private Random chainRandom = new Random();

        /// <summary>
        /// True when the motion's displacement is longer than 2 units. Short phrases use it to drop
        /// motions that travel.
        /// </summary>
        static bool canMoveForward(IDanceMotion motion, IDanceModel danceModel) {
            var info = motion.GetDanceMotionInformation(danceModel);
            return info.Displacement.Length > 2f;
        }

        /// <summary>
        /// Returns true for a different direction, or for a same-direction motion whose start pose
        /// is further than nearPoseBorder from the previous motion's last pose. Removing the true
        /// cases keeps only same-direction motions that start close to where the previous one
        /// ended.
        /// </summary>
        bool canNextGoToSamePose(IDanceMotion motion, IDanceMotion preMotion, IDanceModel danceModel) {
            var information = motion.GetDanceMotionInformation(danceModel);
            var preInformation = preMotion.GetDanceMotionInformation(danceModel);
            if (!DanceMotionInformation.IsSameDirection(preInformation, information))
                return true;
            var dis = DanceMotionInformation.DistancePoseVectors(information.InitialPoseVectors, preInformation.LastPoseVectors);
            return dis > nearPoseBorder;
        }

        /// <summary>
        /// True only when the two motions face different directions. The caller removes these,
        /// which leaves same-direction motions whatever their pose distance.
        /// </summary>
        bool isCheckDanceDirection(IDanceMotion motion, IDanceMotion preMotion, IDanceModel danceModel) {
            var information = motion.GetDanceMotionInformation(danceModel);
            var preInformation = preMotion.GetDanceMotionInformation(danceModel);
            if (!DanceMotionInformation.IsSameDirection(preInformation, information))
                return true;
            return false;
        }

        /// <summary>
        /// True when the intensities differ by more than nearIntensityBorder. Example: with a
        /// border of 10, intensities 30 and 45 give true and 30 and 38 give false.
        /// </summary>
        bool chechIntensity(IDanceMotion motion, IDanceMotion preMotion, IDanceModel danceModel) {
            var information = motion.GetDanceMotionInformation(danceModel);
            var preInformation = preMotion.GetDanceMotionInformation(danceModel);
            return (Math.Abs(preInformation.Intensity - information.Intensity) > nearIntensityBorder);
        }

        /// <summary>
        /// Tags are lowercased but not trimmed, and each must equal filterTag as a whole string, so
        /// filterTag has to be lowercase. Motions that are not IDanceMotionLeaf have no tags and
        /// are always kept, whether isContain is true or false.
        /// </summary>
        public static List<IDanceMotion> FilterContainTagMotion(List<IDanceMotion> motions, String filterTag, bool isContain) {
            var ret = new List<IDanceMotion>();
            foreach(var m in motions) {
                var leaf = m as IDanceMotionLeaf;
                if(leaf != null) {
                    var lowerTag = new List<String>();
                    foreach(var t in leaf.Tags) {
                        lowerTag.Add(t.ToLower());
                    }
                    if(isContain) {
                        if(lowerTag.Contains(filterTag)) {
                            ret.Add(m);
                        }
                        continue;
                    } else {
                        if(!lowerTag.Contains(filterTag)) {
                            ret.Add(m);
                        }
                        continue;
                    }
                }
                ret.Add(m);
            }
            return ret;
        }

        /// <summary>
        /// Unlike FilterContainTagMotion, this check trims each tag and returns false for non-leaf
        /// motions. The FindAll filters that call it therefore drop non-leaf motions.
        /// </summary>
        bool isContainTag(IDanceMotion motion, String tag) {
            var motionLeaf = motion as IDanceMotionLeaf;
            if(motionLeaf != null) {
                foreach(var t in motionLeaf.Tags) {
                    var trimedTag = t.Trim().ToLower();
                    if(trimedTag.Equals(tag)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public MotionChainCreator(SongInformation si) {
            songInfo = si;
        }

        /// <summary>
        /// Returns the whole song's chain. Phrases are built in song order, each starting at the
        /// position where the previous one ended, and are then appended to one MotionChain.
        /// </summary>
        public MotionChain CreateChain(List<IDanceMotion> motionList, IDanceModel danceModel) {

            // Runs before the split below, which reads each battuta's Category.
            SongLoaderOriginal.Categorize(songInfo);

            double average = 0;
            foreach(var battuta in songInfo.Battutas) {
                average += (battuta.Span);
            }
            average /= songInfo.Battutas.Count;

            var signaturePhrase = new BattutaGroup();
            var stop_inPhrase = new BattutaGroup();
            var walkPhrase = new BattutaGroup();
            var normalPhrase = new List<Battuta>();
            // Split state machine: 0 collects leading SignaturePose, 1 collects the following
            // Walk, 2 collects the middle, 3 collects the tail. Example: categories Sig, Sig,
            // Walk, X, Y, Walk, Sig give signature=[0,1], walk=[2], normal=[3,4], stop_in=[5,6].
            int state = 0;
            for(int i = 0; i < songInfo.Battutas.Count; i++) {
                var battuta = songInfo.Battutas[i];

                switch(state) {
                    case 0:
                        if(battuta.Category == BattutaCategory.SignaturePose) {
                            signaturePhrase.Leaves.Add(battuta);
                            continue;
                        } else {
                            state++;
                            // Moving to the next state with i-- makes the same battuta be looked
                            // at again by that state, so the battuta that ended a run is not lost.
                            i--;
                            continue;
                        }

                    case 1:
                        if(battuta.Category == BattutaCategory.Walk) {
                            walkPhrase.Leaves.Add(battuta);
                            continue;
                        } else {
                            state++;
                            i--;
                            continue;
                        }

                    case 2:
                        // Scans from i to the end. If only Walk or SignaturePose measures remain,
                        // the tail starts here. Otherwise this battuta joins the normal run.
                        bool isFind = true;
                        for(int j = i; j < songInfo.Battutas.Count; j++) {
                            var battuta2 = songInfo.Battutas[j];
                            if(battuta2.Category != BattutaCategory.Walk && battuta2.Category != BattutaCategory.SignaturePose) {
                                isFind = false;
                                break;
                            }
                        }
                        if(isFind) {
                            i--;
                            state++;
                            continue;
                        } else {
                            normalPhrase.Add(battuta);
                            continue;
                        }

                    case 3:
                        // Once the tail has started, every remaining battuta belongs to it.
                        stop_inPhrase.Leaves.Add(battuta);
                        continue;


                    default:
                        continue;
                }
            }

            {
                MotionChain chain = new MotionChain();
                var currentPos = new CtVector3D(0, 0, 0);
                Random rnd = chainRandom;

                // These categories choose the branch taken in the phrase loop below.
                signaturePhrase.Category = BattutaCategory.SignaturePose;
                walkPhrase.Category = BattutaCategory.Walk;
                stop_inPhrase.Category = BattutaCategory.In;
                /*方針3に従ってあまりに不安定な歌詞がないかチェック*/
                List<BattutaGroup> allPhrase = new List<BattutaGroup>();
                // Empty runs are left out, so allPhrase holds only groups with at least one
                // battuta.
                if(signaturePhrase.AllLeaves.Count > 0)
                    allPhrase.Add(signaturePhrase);
                if(walkPhrase.AllLeaves.Count > 0)
                    allPhrase.Add(walkPhrase);

                // Cuts the normal run into groups. A group closes once it has 8 leaves, or at 4 or
                // more leaves when the next battuta's first beat has PeekPowerDifference above
                // 0.5. Example: 10 quiet battutas give groups of 8 and 2.
                var currentFrase = new BattutaGroup();
                currentFrase.Category = BattutaCategory.NormalPhrase;
                for(int i = 0; i < normalPhrase.Count; i++) {
                    var battuta = normalPhrase[i];
                    // あまりに激しい歌詞があるとき
                    if(currentFrase.Leaves.Count >= 8 || (battuta.Beats[0].PeekPowerDifference > 0.5 && currentFrase.Leaves.Count >= 4)) {
                        //新しく歌詞グループを作成
                        if(currentFrase.Leaves.Count > 0)
                            allPhrase.Add(currentFrase);
                        currentFrase = new BattutaGroup();
                        currentFrase.Category = BattutaCategory.NormalPhrase;
                    }
                    currentFrase.Leaves.Add(battuta);

                }
                if(currentFrase.Leaves.Count > 0)
                    allPhrase.Add(currentFrase);

                // The tail is appended last, so it is always the final phrase.
                if(stop_inPhrase.AllLeaves.Count > 0)
                    allPhrase.Add(stop_inPhrase);

                /*Motionを最初から最後まで見ていく*/
                var currentPhraseMcDic = new Dictionary<BattutaGroup, MotionChain>();

                /*MotionからTagでソートして候補を絞っておく*/
                List<IDanceMotion> stopMotions = FilterContainTagMotion(motionList, "stop", true);
                // Two-beat motions from leaves tagged "stop", plus every non-leaf motion, which
                // the filter always keeps.
                stopMotions = stopMotions.FindAll(m => m.BeatCount == 2);

                List<IDanceMotion> poseMotions = FilterContainTagMotion(motionList, "pose", true);
                poseMotions = poseMotions.FindAll(m => (m.BeatCount == 2) || (m.BeatCount == 4));

                // Excludes stop and pose leaves, then drops two-beat motions that are not
                // repeatable.
                List<IDanceMotion> normalMotions = FilterContainTagMotion(motionList, "stop", false);
                normalMotions = FilterContainTagMotion(normalMotions, "pose", false);
                normalMotions.RemoveAll(m => m.BeatCount == 2 && !m.IsRepeatable); //a倍の拍子なのに, a拍子の曲で二回連続存在するはよくないよね。

                // Tags "slow" and "signaturepose" are filtered on their own, so a motion carrying
                // both appears twice.
                List<IDanceMotion> walkMotions = FilterContainTagMotion(motionList, "slow", true);
                walkMotions.AddRange(FilterContainTagMotion(motionList, "signaturepose", true));

                // Fallback pool of every two- or four-beat motion, used when no stop or pose
                // motion exists.
                List<IDanceMotion> defaultMotions = motionList.FindAll(m => (m.BeatCount == 2) || (m.BeatCount == 4));
                IDanceMotion startMotion = null;
                // The opening phrase repeats startMotion for every measure, and the tail repeats
                // endMotion.
                if(stopMotions.Count > 0) {
                    startMotion = stopMotions[rnd.Next(0, stopMotions.Count)];
                } else {
                    startMotion = defaultMotions[rnd.Next(0, defaultMotions.Count)];
                }
                IDanceMotion endMotion = null;
                if(poseMotions.Count > 0) {
                    endMotion = poseMotions[rnd.Next(0, poseMotions.Count)];
                } else {
                    endMotion = defaultMotions[rnd.Next(0, defaultMotions.Count)];
                }

                // allPhrase is in song order, and currentPos carries each phrase's end position
                // into the next phrase.
                for(int i = 0; i < allPhrase.Count; i++) {
                    var phrase = allPhrase[i];
                    // Position at the phrase start. Each retry attempt starts again from it, and
                    // the final position is recomputed from it.
                    var returnPos = currentPos;
                    MotionChain line = null; // 小節候補
                    var useMotions = new List<IDanceMotion>();

                    switch(phrase.Category) {
                        case BattutaCategory.SignaturePose:
                            line = this.CreateChain(startMotion, phrase, ref currentPos, danceModel);
                            break;
                        case BattutaCategory.Walk:
                            // A list of fewer than 40 motions is used whole, with no tag pools.
                            // The third CreateChain applies its tag filters only when it receives
                            // 40 or more motions.
                            if(motionList.Count < 40) {
                                useMotions.AddRange(motionList);
                            } else {
                                useMotions.AddRange(walkMotions);
                            }
                            break;
                        case BattutaCategory.NormalPhrase:
                        default:
                            if(motionList.Count < 40) {
                                useMotions.AddRange(motionList);
                            } else {
                                useMotions.AddRange(normalMotions);
                            }
                            break;
                        case BattutaCategory.In:
                            line = this.CreateChain(endMotion, phrase, ref currentPos, danceModel);
                            break;
                    }
                    // Only Walk and normal phrases reach this point with line still null. They are
                    // built by random retries.
                    if(line == null) {
                        //すぐ前のチェーンの最後の動作
                        {//同じ動作を繰り返さないようにする為の処理
                            HashSet<IDanceMotion> lastMotions = new HashSet<IDanceMotion>(); //最後の小節の動作全部(たまに4小節使った動作をするので注意)


                            // preMotion becomes the last motion of the previous phrase's chain,
                            // and lastMotions holds every motion in that chain.
                            IDanceMotion preMotion = null;
                            if(i > 0) {
                                BattutaGroup preBs = allPhrase[i - 1];
                                if(currentPhraseMcDic.ContainsKey(preBs)) {
                                    MotionChain preChain = currentPhraseMcDic[preBs];
                                    foreach(var ele in preChain.Elements) {
                                        if(!lastMotions.Contains(ele.Motion)) {
                                            lastMotions.Add(ele.Motion);
                                        }
                                        preMotion = ele.Motion;
                                    }
                                }
                            }
                            // With more than 40 motions, the previous phrase's motions are removed
                            // so that two phrases in a row do not reuse them.
                            if(motionList.Count > 40) {
                                useMotions.RemoveAll(delegate(IDanceMotion m) {
                                    if(lastMotions.Contains(m)) {
                                        return true;
                                    }
                                    return false;
                                });
                            }


                            // Retry loop that keeps the candidate ending closest to the origin. It
                            // stops once a candidate ends within 3 units, or after 1500 attempts.
                            var cnt = 0;
                            var nearestDis = float.MaxValue;
                            CtVector3D retDis;
                            do {
                                // The pose border widens as attempts fail. At cnt=0 it is drawn
                                // from 5 to 11. At cnt=1499, (int)(1499/1500*15)=14, so it is
                                // drawn from 5 to 25.
                                nearPoseBorder = rnd.Next(5, 12 + (int)(cnt / 1500d * 15));
                                nearIntensityBorder = rnd.Next(5, 40);
                                var ms = new List<IDanceMotion>();
                                ms.AddRange(useMotions);
                                // The attempt below moves currentPos by ref, so it is reset each
                                // time to keep failed attempts from adding up.
                                currentPos = returnPos;
                                var candidateChain = CreateChain(ms, phrase, ref currentPos, danceModel, preMotion);
                                if(candidateChain == null) {
                                    cnt++;
                                    // A failed attempt gets a distance of about 1732, which is
                                    // above 3, so the loop goes on unless the 1500-attempt cap is
                                    // reached.
                                    retDis = new CtVector3D(1000, 1000, 1000);
                                    continue;
                                } else {
                                    // End position of this candidate, whose length is its distance
                                    // from the origin.
                                    retDis = returnPos + candidateChain.GetDisplacement(danceModel);
                                    cnt++;
                                    if(nearestDis > retDis.Length) {
                                        nearestDis = retDis.Length;
                                        line = candidateChain;
                                    }
                                }
                            } while(retDis.Length > 3 && cnt < 1500);

                            // When all attempts returned null, the phrase repeats endMotion for
                            // every measure.
                            if(line == null) {
                                line = CreateChain(endMotion, phrase, ref currentPos, danceModel);
                            }

                        }
                    }

                    try {
                        currentPhraseMcDic.Add(phrase, line);
                        // The position is recomputed from the phrase start, which replaces any
                        // change the by-ref calls made to currentPos.
                        currentPos = returnPos + line.GetDisplacement(danceModel);
                    } catch(Exception e) {
                        LanroviaErrorManager.WriteError("", e);
                    }
                }
                // Phrases that never received a chain are skipped, and the rest are appended in
                // song order.
                foreach(var battutaGroup in allPhrase) {
                    if(currentPhraseMcDic.ContainsKey(battutaGroup)) {
                        chain.AddChain(currentPhraseMcDic[battutaGroup]);
                    }
                }

                chain.LastPosition = currentPos;
                return chain;
            }
        }

        /// <summary>
        ///各身体情報を更新しながらシーケンスにBattutaを追加。
        /// </summary>
        public MotionChain CreateChain(IDanceMotion motion, BattutaGroup bg, ref CtVector3D dancerPosition, IDanceModel danceModel) {
            // Fills every measure with the one given motion. A two-beat motion gets a count of 2
            // and a four-beat one a count of 1, and the index moves one battuta at a time.
            var chain = new MotionChain();
            var battutas = bg.AllLeaves;
            for(int i = 0; i < battutas.Count; ) {
                Battuta b = battutas[i];
                MotionChainElement chainElement = null;
                if(motion.BeatCount == 2) {
                    chainElement = new MotionChainElement(motion, b.StartTime, b.EndTime, b.LastBeatTime, 2, b);
                    i++;
                } else if(motion.BeatCount == 4) {
                    chainElement = new MotionChainElement(motion, b.StartTime, b.EndTime, b.LastBeatTime, 1, b);
                    i++;
                }

                if(chainElement != null) {
                    chain.AddElement(chainElement);
                    var information = chainElement.Motion.GetDanceMotionInformation(danceModel);
                    // Position moves by the displacement times the element's RepeatCount, so a
                    // repeated motion moves the dancer that many times.
                    dancerPosition = dancerPosition + information.Displacement * chainElement.RepeatCount;
                }
            }
            return chain;
        }

        /// <summary>
        /// Chooses one motion per step for the group's measures, starting after lastMotion.
        /// dancerPosition moves by each chosen displacement, once per repetition. Returns null when no motion fits a
        /// step.
        /// </summary>
        public MotionChain CreateChain(List<IDanceMotion> motionList, BattutaGroup bg, ref CtVector3D dancerPosition, IDanceModel danceModel, IDanceMotion lastMotion) {
            // Each step picks one motion, and it may span several battutas. The pool is narrowed
            // by tags, by reuse, by length, by position and by pose continuity. A narrowing that
            // leaves nothing is undone, or the next fallback is used.
            var chain = new MotionChain();
            var battutas = bg.AllLeaves;

            bool isBattutaContainSabi = bg.IsContainSabi;

            // One generator for all attempts: a new one per attempt is seeded from the clock, and
            // attempts within one tick would repeat the same chain.
            Random rnd = chainRandom;

            // preMotion is the motion picked in the previous step. Its first value is the last
            // motion of the previous phrase, which may be null.
            IDanceMotion preMotion = lastMotion;

            float maxIntensity = 0;
            foreach(var m in motionList) {
                var information = m.GetDanceMotionInformation(danceModel);
                if(maxIntensity < information.Intensity) {
                    maxIntensity = information.Intensity;
                }
            }
            // Sticky flags: once a Z or X correction starts, it stays active on later steps until
            // that coordinate's absolute value drops below 4.
            bool preIsRightSide = false;
            bool preIsFrontSide = false;
            var candidateMotions = new List<IDanceMotion>();
            // Every motion already picked in this chain, starting with lastMotion, used to avoid
            // repeats.
            var usedMotionList = new List<IDanceMotion>();
            usedMotionList.Add(preMotion);
            // num flips after each two- or four-beat motion. When it is 1, motions longer than
            // four beats are not allowed for the next pick.
            for(int i = 0, num = 0; i < battutas.Count; ) {

                candidateMotions.Clear();
                candidateMotions.AddRange(motionList);

                Battuta b = battutas[i];
                IDanceMotion motion = null; //小節候補
                if(preMotion != null) {
                    usedMotionList.Add(preMotion);
                }
                // Tag filters, applied only to lists of 40 or more motions and chosen by this
                // battuta's category.
                if(motionList.Count >= 40) {
                    switch(b.Category) {
                        case BattutaCategory.Walk:
                            // Walk measures keep calm moves: no "heady", only signaturepose, slow,
                            // in or walk.
                            candidateMotions.RemoveAll(m => isContainTag(m, "heady"));
                            candidateMotions = candidateMotions.FindAll(m => { return isContainTag(m, "signaturepose") || isContainTag(m, "slow") || isContainTag(m, "in") || isContainTag(m, "walk"); });
                            break;
                        case BattutaCategory.NormalPhrase:
                            candidateMotions.RemoveAll(m => isContainTag(m, "heady"));
                            candidateMotions.RemoveAll(m => { return isContainTag(m, "signaturepose") || isContainTag(m, "slow"); });
                            // Normal measures keep only "step" leaves, with no heady,
                            // signaturepose or slow ones.
                            candidateMotions = candidateMotions.FindAll(m => isContainTag(m, "step"));
                            break;
                        case BattutaCategory.Sabi:
                            // Sabi measures keep only motions tagged "heady".
                            candidateMotions = candidateMotions.FindAll(m => isContainTag(m, "heady"));
                            break;
                        default:
                            candidateMotions.RemoveAll(m => isContainTag(m, "heady") || isContainTag(m, "back"));
                            candidateMotions = candidateMotions.FindAll(m => isContainTag(m, "signaturepose") || isContainTag(m, "simple") || isContainTag(m, "slow") || isContainTag(m, "walk") || isContainTag(m, "back") || isContainTag(m, "in") || isContainTag(m, "out"));
                            break;
                    }
                }

                //仕方ないので、被ってても許しちゃおう。
                if(usedMotionList.Count < candidateMotions.Count) {
                    // Repeats are removed only while the used list is shorter than the pool.
                    // Example: 3 used and 10 candidates removes them, 12 used and 10 candidates
                    // keeps all 10.
                    candidateMotions.RemoveAll(m => usedMotionList.Contains(m));
                }
                if(num == 1) { candidateMotions.RemoveAll(m => m.BeatCount > 4); }
                // Drops motions that would run past the group. An 8-beat motion needs i+1 < Count,
                // so with 8 battutas it fits at i=6 and not at i=7. A two-beat motion gives i-1
                // and always fits.
                candidateMotions.RemoveAll(m => (i + m.BeatCount / 4 - 1) >= battutas.Count);
                // If the filters left nothing, the pool becomes the full list again with only the
                // length rule applied.
                if(candidateMotions.Count == 0) {
                    candidateMotions.AddRange(motionList);
                    candidateMotions.RemoveAll(m => (i + m.BeatCount / 4 - 1) >= battutas.Count);
                }

                var nextMotions = new List<IDanceMotion>();
                nextMotions.AddRange(candidateMotions);
                // A group of one or two battutas keeps only motions that move at most 2 units, so
                // the dancer stays nearly in place.
                if(battutas.Count <= 2) {
                    nextMotions.RemoveAll(m => canMoveForward(m, danceModel));
                } else if(dancerPosition.Length > 2f) {
                    var currentPos = dancerPosition;
                    nextMotions.RemoveAll(delegate(IDanceMotion m) {
                        var information = m.GetDanceMotionInformation(danceModel);
                        var displ = information.Displacement;
                        var target = currentPos + displ;
                        return currentPos.LengthSq < target.LengthSq;
                    });
                } else if(i > battutas.Count / 2) {
                    var currentPos = dancerPosition;
                    nextMotions.RemoveAll(delegate(IDanceMotion m) {
                        var information = m.GetDanceMotionInformation(danceModel);
                        var displ = information.Displacement;
                        return (currentPos + displ).Length > 2;
                    });
                }

                // If position filtering removed everything, the pool it started from is used
                // again.
                if(nextMotions.Count <= 0) {
                    nextMotions.Clear();
                    nextMotions.AddRange(candidateMotions);
                }

                if(preMotion != null) {
                    var mBeforeSabi = new List<IDanceMotion>();
                    mBeforeSabi.AddRange(nextMotions);
                    // Keeps only motions facing the same direction whose first pose lies within
                    // nearPoseBorder of preMotion's last pose.
                    nextMotions.RemoveAll(m => canNextGoToSamePose(m, preMotion, danceModel));
                    if(nextMotions.Count == 0) {
                        nextMotions.AddRange(mBeforeSabi);
                        // Falls back to same-direction motions at any pose distance.
                        nextMotions.RemoveAll(m => isCheckDanceDirection(m, preMotion, danceModel));
                    }
                    // Last resort: take the motion closest in angle to preMotion, leaving
                    // preMotion itself out. nextMotions is cleared, so if no such motion exists
                    // the step returns null below.
                    if(nextMotions.Count == 0) {
                        nextMotions.AddRange(candidateMotions);
                        nextMotions.RemoveAll(m => (i + m.BeatCount / 4 - 1) >= battutas.Count);

                        double minAngleDiff = double.MaxValue;
                        IDanceMotion nearMotion = null;

                        var info = preMotion.GetDanceMotionInformation(danceModel);

                        foreach(var mot in nextMotions) {
                            if(mot == preMotion) continue;
                            var information = mot.GetDanceMotionInformation(danceModel);
                            var diff = DanceMotionInformation.GetAngleDiff(info, information);
                            if(diff < minAngleDiff) {
                                minAngleDiff = diff;
                                nearMotion = mot;
                            }
                        }
                        nextMotions.Clear();
                        if(nearMotion != null) motion = nearMotion;
                    }
                }

                if(motion == null) {
                    // Z correction. It starts when |Z| > 8, or when |Z| > 2 in the first half of
                    // the group, or while the front flag is set.
                    if(Math.Abs(dancerPosition.Z) < 4) {
                        preIsFrontSide = false;
                    }
                    if(Math.Abs(dancerPosition.Z) > 8 || ((Math.Abs(dancerPosition.Z) > 2) && (i < battutas.Count / 2) || preIsFrontSide)) {

                        float nearDir = Math.Abs(dancerPosition.Z);
                        foreach(var nextMotion in nextMotions) {
                            var information = nextMotion.GetDanceMotionInformation(danceModel);
                            var displ = information.Displacement;
                            // Scales by 8/BeatCount in integer division: 2 beats give 4, 4 give 2,
                            // 8 give 1, and more than 8 give 0, which the 1.5 cutoff below then
                            // skips. The scaling is used only for ranking. The actual move uses
                            // Displacement times RepeatCount.
                            displ *= (8 / nextMotion.BeatCount);
                            if(Math.Abs(displ.Z) < 1.5) continue;
                            CtVector3D target = dancerPosition + displ;
                            var tmpnearDir = Math.Abs(target.Z);
                            // The motion with the smallest resulting |Z| not above the current one
                            // wins. With >=, a tie goes to the later motion.
                            if(nearDir >= tmpnearDir) {
                                nearDir = tmpnearDir;
                                motion = nextMotion;
                            }
                        }
                        preIsFrontSide = true;
                    }
                    if(Math.Abs(dancerPosition.X) < 4) {
                        preIsRightSide = false;
                    }
                    // The X correction uses a threshold of 12. Any qualifying X candidate replaces
                    // the motion the Z pass picked.
                    if(Math.Abs(dancerPosition.X) > 12 || ((Math.Abs(dancerPosition.X) > 2) && (i < battutas.Count / 2) || preIsRightSide)) {
                        float nearDir = Math.Abs(dancerPosition.X);
                        foreach(var nextMotion in nextMotions) {
                            var information = nextMotion.GetDanceMotionInformation(danceModel);
                            var displ = information.Displacement;
                            displ *= (8 / nextMotion.BeatCount);
                            if(Math.Abs(displ.X) < 1.5) continue;
                            var tmpnearDir = Math.Abs((dancerPosition + displ).X);
                            if(nearDir >= tmpnearDir) {
                                nearDir = tmpnearDir;
                                motion = nextMotion;
                            }
                        }
                        preIsRightSide = true;
                    }
                }
                if(motion == null) {
                    // With more than three options after preMotion, motions whose intensity jump
                    // exceeds nearIntensityBorder are dropped. If that leaves one or none, all of
                    // them come back.
                    if(preMotion != null && nextMotions.Count > 3) {
                        var temp = new List<IDanceMotion>();
                        temp.AddRange(nextMotions);
                        nextMotions.RemoveAll(m => chechIntensity(m, preMotion, danceModel));
                        if(nextMotions.Count <= 1) {
                            nextMotions.Clear();
                            nextMotions.AddRange(temp);
                        }
                    }
                    if(nextMotions.Count == 0) {
                        return null;
                    }
                    try {
                        // The pick is uniform among what is left.
                        motion = nextMotions[rnd.Next(nextMotions.Count)];
                    } catch(Exception e) {
                        LanroviaErrorManager.WriteError("CandiateMotions " + nextMotions.Count, e);
                    }
                }

                MotionChainElement chainElement = null;
                // A two-beat motion covers one battuta with a count of 2, and a four-beat motion
                // covers one battuta.
                if(motion.BeatCount == 2) {
                    chainElement = new MotionChainElement(motion, b.StartTime, b.EndTime, b.LastBeatTime, 2, b);
                    i++;
                    if(num == 0) {
                        num = 1;
                    } else {
                        num = 0;
                    }
                } else if(motion.BeatCount == 4) {
                    chainElement = new MotionChainElement(motion, b.StartTime, b.EndTime, b.LastBeatTime, b);
                    i += motion.BeatCount / 4;
                    if(num == 0) {
                        num = 1;
                    } else {
                        num = 0;
                    }
                } else {
                    // A longer motion spans BeatCount/4 battutas and ends at the last one.
                    // Example: 8 beats at i=3 covers battutas 3 and 4, and the next step starts at
                    // i=5.
                    if(i + motion.BeatCount / 4 - 1 >= battutas.Count) {
                        return null;
                    }
                    Battuta lastB = battutas[i + motion.BeatCount / 4 - 1];
                    chainElement = new MotionChainElement(motion, b.StartTime, lastB.EndTime, lastB.LastBeatTime, b);
                    i += motion.BeatCount / 4;
                }
                // The chosen motion becomes the reference for pose, direction, angle and intensity
                // on the next step.
                preMotion = motion;
                if(chainElement != null) {
                    chain.AddElement(chainElement);
                    var information = chainElement.Motion.GetDanceMotionInformation(danceModel);
                    // dancerPosition moves by ref, so the caller sees the end position. The
                    // position filters and side corrections of the next step read it.
                    dancerPosition = dancerPosition + information.Displacement * chainElement.RepeatCount;
                }
            }
            chain.LastPosition = dancerPosition;
            return chain;
        }
    }
}
