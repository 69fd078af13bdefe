/*
 * Tracks beats along a per-frame peak vector. Starting from an initial beat frame and span, it
 * snaps each expected beat to the strongest nearby frame, then re-derives the span from the beats
 * it found and scores the result. Track or ReTrack fills Beats and ends by calling Evaluate, which
 * sets EvaluateAverage; ComputeReliableSpan, BeatLock and the span-error methods read that average
 * and the beat list, so they should run after tracking. Two separate routines pick which beat of
 * each four-beat group comes first, AdjustFirstBeat from peak-power differences and
 * EstimateFirstBeatBySpectrumPattern from repeated SpectrumsPatternNumber groups, and both rewrite
 * every beat's BeatIndex.
 */
using System;
using System.Collections.Generic;
using Lanrovia.Common.Analyze;

namespace Lanrovia.SongLoader
{
    /// <summary>
    /// Holds one beat-tracking hypothesis: a start frame, a span in frames and the beats found on
    /// peekVector with those settings.
    /// </summary>
    public class TrackData
    {
        public int BeatStart;
        /// <summary>
        /// Frames between beats; tracking replaces it with the measured average gap, so it can
        /// become fractional.
        /// </summary>
        public float BeatSpan = 1;
        /// <summary>
        /// Passed on to BeatData.ComputePeekPowerDifference in AdjustFirstBeat.
        /// </summary>
        public int TrackIndex;

        public double EvaluateValue;
        public List<BeatData> Beats = new List<BeatData>();
        /// <summary>
        /// Per-frame values that tracking searches for local maxima; its length bounds every frame
        /// position.
        /// </summary>
        public double[] peekVector; 
        public double peekVectorAverage;
        public double EvaluateAverage;
        public double ReliableSpan;
        public double EvaluateMaxValue;

        /// <summary>
        /// Averages only the positive entries of pv; if none is positive the sum and count are both
        /// zero and peekVectorAverage becomes NaN (0/0).
        /// </summary>
        public TrackData(int start, int span, double[] pv, int ti)
        {
            BeatStart = start;
            BeatSpan = span;
            this.peekVector = pv;
            this.TrackIndex = ti;

            int cnt = 0;
            for (int i = 0; i < peekVector.Length; i++)
            {
                if (peekVector[i] > 0)
                {
                    peekVectorAverage += peekVector[i];
                    cnt++;
                }
            }
            peekVectorAverage /= cnt;
        }

        /// <summary>
        /// Clears Beats, then tracks from the earliest frame in phase with BeatStart up to the last
        /// frame of peekVector.
        /// </summary>
        public virtual double Track()
        {
            Beats = new List<BeatData>();

            // Steps back by whole spans, e.g. BeatStart 100 and span 30 give 100, 70, 40, 10, so
            // tracking starts at frame 10.
            var s = BeatStart;
            while (s >= BeatSpan)
                s -= (int)BeatSpan;

            return Track(s, peekVector.Length - 1);
        }

        /// <summary>
        /// Appends to Beats without clearing it; Track() and ReTrack clear the list first.
        /// </summary>
        public virtual double Track(int start, int end)
        {
            double maxValue;
            float maxPos;

            float pos = start;
            while (pos <= end)
            {
                maxValue = 0;
                maxPos = pos;

                // Searches a window of about span/16 frames on either side; span 32 checks pos-2
                // through pos+2, five frames in all.
                for (var d = -(int)(BeatSpan / 16); d <= BeatSpan / 16; d++)
                {
                    var x = (int)Math.Round(pos + d);
                    if (x >= 0 && x < peekVector.Length)
                    {
                        // Only values above zero count, so in a flat or negative window maxPos
                        // stays at pos and the beat lands on the grid.
                        if (peekVector[x] > maxValue)
                        {
                            maxPos = x;
                            maxValue = peekVector[x];
                        }
                    }
                }
                Beats.Add(new BeatData((int)maxPos, Beats.Count));

                // The next expected beat is measured from the snapped peak, so the grid follows
                // the music rather than a fixed lattice.
                pos = maxPos;
                pos += BeatSpan;
            }

            // BeatSpan becomes the mean gap between neighbouring beats, e.g. frames 10, 40, 72
            // give (30+32)/2 = 31.
            float bs = 0;
            for (int i = 0; i < Beats.Count - 1; i++)
            {
                bs += Beats[i + 1].Frame - Beats[i].Frame;
            }
            if (Beats.Count >= 1)
            {
                // With exactly one beat this is 0/0, which gives NaN and is reset to 1 below; with
                // no beats BeatSpan is left unchanged.
                bs = bs / (Beats.Count - 1);
                this.BeatSpan = bs;
            }
            if (float.IsNaN(this.BeatSpan))
                this.BeatSpan = 1;

            return Evaluate(peekVector);
        }

        /// <summary>
        /// Like Track(), but after each beat it measures cumulative drift over the last ErrorSpan
        /// spans and nudges the next expected position by BeatSpan/errorRecover to pull the grid
        /// back.
        /// </summary>
        public virtual double ReTrack(int ErrorSpan, float errorRecover)
        {
            Beats = new List<BeatData>();

            var s = BeatStart;
            while (s >= BeatSpan)
                s -= (int)BeatSpan;

            int e = peekVector.Length - 1;

            double maxValue;
            float maxPos;

            float pos = s;
            while (pos <= e)
            {
                maxValue = 0.0;
                maxPos = pos;

                for (var d = -(int)(BeatSpan / 16); d <= BeatSpan / 16; d++)
                {
                    var x = (int)Math.Round(pos + d);
                    if (x >= 0 && x < peekVector.Length)
                    {
                        if (peekVector[x] > maxValue)
                        {
                            maxPos = x;
                            maxValue = peekVector[x];
                        }
                    }
                }

                BeatData bd = new BeatData((int)maxPos, Beats.Count);
                Beats.Add(bd);

                // Recomputes errors from a frame ErrorSpan spans behind pos; the last beat's Error
                // is then the summed difference between the measured gaps in that stretch and
                // BeatSpan.
                ComputeBeatSpanError((int)(pos - BeatSpan * ErrorSpan), BeatSpan);
                var error = Beats[Beats.Count - 1].Error;
                pos = maxPos;
                // Example with span 30 and errorRecover 4: the threshold is 7.5, so a drift of -9
                // (beats coming early) moves the next search to maxPos + 37.5, while a drift of +9
                // moves it to maxPos + 22.5.
                if (error < -BeatSpan / errorRecover)
                {
                    pos += BeatSpan / errorRecover;
                }
                else if (error > BeatSpan / errorRecover)
                {
                    pos -= BeatSpan / errorRecover;
                }
                pos += BeatSpan;
            }

            float bs = 0;
            for (int i = 0; i < Beats.Count - 1; i++)
            {
                bs += Beats[i + 1].Frame - Beats[i].Frame;
            }
            if (Beats.Count >= 1)
            {
                bs = bs / (Beats.Count - 1);
                this.BeatSpan = bs;
            }
            if (float.IsNaN(this.BeatSpan))
                this.BeatSpan = 1;

            return Evaluate(peekVector);
        }

        public double Evaluate()
        {
            return Evaluate(0, Beats.Count, peekVector);
        }

        public double Evaluate(double[] sv)
        {
            return Evaluate(0, Beats.Count, sv);
        }

        private double[] modeSumTable = new double[300];
        private int[] modeCountTable = new int[300];

        /// <summary>
        /// Scores the first evaluateSpan beats with BeatData.EvaluateBeat and two Gaussian kernels,
        /// then penalises beats that did not fit.
        /// </summary>
        public double Evaluate(int startBeat, int evaluateSpan, double[] sv)
        {
            // Kernel length is span/8 but never below 5; the second kernel is narrower, e.g. span
            // 64 gives length 8 with sigma about 1.41 and 1.0.
            var gaus = GetGaus((int)Math.Max(5, (int)(BeatSpan / 8)), Math.Sqrt(BeatSpan / 8) / 2);
            var gaus1 = GetGaus((int)Math.Max(5, (int)(BeatSpan / 8)), Math.Sqrt(BeatSpan / 16) / 2);

            double value = 0;

            this.EvaluateAverage = 0;

            int nonfitCount = 0;
            for (int i = 0; i < evaluateSpan && i < Beats.Count; i++)
            {
                var beatD = Beats[i];
                var bval = beatD.EvaluateBeat(peekVector, gaus, gaus1, BeatSpan);
                value += bval;
                // A beat whose score is zero or less counts as a miss for the penalty below.
                if (bval <= 0)
                    nonfitCount++;
            }

            this.EvaluateMaxValue = 0;
            // Max and average read each beat's Evaluate field over all beats, not just the
            // evaluateSpan range summed above.
            foreach (var bd in Beats)
            {
                var v = bd.Evaluate;
                if (this.EvaluateMaxValue < v)
                    EvaluateMaxValue = v;
            }
            for (int i = 0; i < Beats.Count; i++)
            {
                EvaluateAverage += Beats[i].Evaluate;
            }
            if (Beats.Count > 0)
            {
                EvaluateAverage /= Beats.Count;
                // Each miss costs half the average beat score, e.g. 3 misses with average 2
                // subtract 3.
                value -= nonfitCount * EvaluateAverage * 0.5;
            }

            // NaN from any step is turned into a score of 0 so callers can still compare results.
            if (double.IsNaN(value))
                value = 0;

            return value;
        }

        public double ComputeReliableSpan()
        {
            return ComputeReliableSpan(Beats.Count);
        }
        /// <summary>
        /// Averages the gaps ending at beats among the last foreSpan beats where that beat and the
        /// two before it all score above EvaluateAverage, so Evaluate must have run; e.g. 10 beats
        /// and foreSpan 4 check beats 7 to 9.
        /// </summary>
        public double ComputeReliableSpan(int foreSpan)
        {
            ReliableSpan = 0;
            int cnt = 0;
            for (int i = 2; i < Beats.Count; i++)
            {
                if (i > Beats.Count - foreSpan)
                {
                    var b = Beats[i - 2].Evaluate;
                    var a = Beats[i - 1].Evaluate;
                    var c = Beats[i].Evaluate;
                    if (b > EvaluateAverage && a > EvaluateAverage && c > EvaluateAverage)
                    {
                        var d = Beats[i].Frame - Beats[i - 1].Frame;
                        ReliableSpan += d;
                        cnt++;
                    }
                }
            }
            // With no qualifying run of three, the current BeatSpan is used as the reliable span.
            if (cnt == 0)
                ReliableSpan = BeatSpan;
            else
                ReliableSpan /= cnt;
            return ReliableSpan;
        }

        /// <summary>
        /// Marks every beat scoring above EvaluateAverage as position-locked.
        /// </summary>
        public void BeatLock()
        {
            for (int i = 0; i < Beats.Count; i++)
            {
                if (Beats[i].Evaluate > EvaluateAverage)
                {
                    Beats[i].IsPositionLocked = true;
                }
            }
        }

        public void ComputeBeatSpanError()
        {
            ReliableSpan = ComputeReliableSpan();
            ComputeBeatSpanError(0, ReliableSpan);
        }

        /// <summary>
        /// Walks beats from startFrameIndex on, giving each beat the drift accumulated before it
        /// and its gap to the next beat; e.g. frames 0, 30, 62, 90 with base 30 give errors 0, 0, 2
        /// and a final 0.
        /// </summary>
        public void ComputeBeatSpanError(int startFrameIndex, double baseSpan)
        {
            double error = 0;
            for (int i = 0; i < Beats.Count - 1; i++)
            {
                if (Beats[i].Frame >= startFrameIndex)
                {
                    Beats[i].Error = error;
                    Beats[i].Span = Beats[i + 1].Frame - Beats[i].Frame;
                    error += Beats[i].Span - baseSpan;
                }
            }
            // The last beat has no following gap, so it only receives the total drift; an empty
            // list makes this index throw ArgumentOutOfRangeException.
            Beats[Beats.Count - 1].Error = error;
        }

        /// <summary>
        /// Returns the beat nearest to frame t among those no more than foreSpan frames before or
        /// afterSpan frames after it, or null if none is in range; on a tie the earlier beat is
        /// kept.
        /// </summary>
        public BeatData GetNearestForeBeatData(double t, int foreSpan, int afterSpan)
        {
            double minDistance = peekVector.Length;
            BeatData nearest = null;
            foreach (var bd in Beats)
            {
                var d = bd.Frame - t;
                if (d < -foreSpan || d > afterSpan)
                    continue;
                d = Math.Abs(d);
                if (d < minDistance)
                {
                    minDistance = d;
                    nearest = bd;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Sums beat scores from foreSpan beats before to AfterSpan beats after bd, using
        /// bd.BeatNumber as an index into Beats and skipping indices outside the list.
        /// </summary>
        public double EvaluateShortSpan(BeatData bd, int foreSpan, int AfterSpan)
        {
            int n = bd.BeatNumber;
            double sum = 0;
            for (int i = n - foreSpan; i <= n + AfterSpan && i < Beats.Count; i++)
            {
                if (i >= 0)
                    sum += Beats[i].Evaluate;
            }
            return sum;
        }

        /// <summary>
        /// Builds a Gaussian of the given length centred on index size/2, whose value there is
        /// exp(0) = 1; e.g. size 5 covers offsets -2 to 2.
        /// </summary>
        public static double[] GetGaus(int size, double sigma)
        {
            double[] data = new double[size];
            double sigma2 = sigma * sigma;
            double max = 0;
            for (int i = 0; i < size; i++)
            {
                int x = i - size / 2;
                data[i] = Math.Exp(-0.5 * (x * x) / sigma2);
                if (max < data[i])
                    max = data[i];
            }
            for (int i = 0; i < size; i++)
            {
                data[i] /= max;
            }
            return data;
        }

        /// <summary>
        /// Reads the result of AdjustFirstBeat, so it must run first; true when every other phase
        /// scores under 0.825 of the winner, whose normalised score is 1.
        /// </summary>
        public bool IsReliableFirstBeat()
        {
            double max = 0;
            for (int i = 0; i < EvaluateValueByPowerDifference.Length; i++)
            {
                if (i != SelectedFirstBeatIndex && max < EvaluateValueByPowerDifference[i])
                    max = EvaluateValueByPowerDifference[i];
            }
            return max < 0.825;
        }

        public int SelectedFirstBeatIndex;
        public double[] EvaluateValueByPowerDifference;

         int lastSearchSpan;

        /// <summary>
        /// Chooses which beat of every four is the first by finding beats where peak power changes
        /// sharply and voting for their position modulo 4.
        /// </summary>
        public virtual int AdjustFirstBeat(double[][] peekVectors, double[,] peeks, List<Double>[] specs, int sarchspan, BeatTracker ownerTracker)
        {
            this.lastSearchSpan = sarchspan;

            double[] indexEvaluateDatas = new double[4];

            // The last sarchspan beats are skipped, since their comparison window would run past
            // the end of the list.
            for (int i = 0; i < this.Beats.Count - sarchspan; i++)
            {
                var be = this.Beats[i];
                be.ComputePeekPowerDifference(peeks, specs, this.BeatSpan, sarchspan, this.TrackIndex);

                if (ownerTracker != null)
                { 
                    // Reports progress to the owning tracker once per beat when an owner is given.
                    ownerTracker.LoadingCallBack("AdjustFirstBeat", 0.06 * (1.0 / Beats.Count), 0.99);
                }
            }

            for (int i = 0; i < Beats.Count; i++)
            {
                Beats[i].DispersionPeekPowerDifference = Beats[i].PeekPowerDifference;
            }

            double maxDispersion = 0;
            // The maximum is taken only over the beats computed above, and then every beat is
            // divided by it, so those beats end up at most 1.
            for (int i = 0; i < Beats.Count - sarchspan; i++)
            {
                var d = Beats[i].DispersionPeekPowerDifference;
                if (d > maxDispersion)
                    maxDispersion = d;
            }
            foreach (var b in Beats)
            {
                b.PeekPowerDifference = b.DispersionPeekPowerDifference / maxDispersion;
            }

            List<BeatData> cande = new List<BeatData>();

            // A beat is a candidate when it is a local maximum, unless the sign turns from
            // negative to positive after it and the next beat keeps at least 70% of its size; a
            // non-maximum also qualifies when the sign turns positive at it and it exceeds 70% of
            // the previous beat.
            for (int i = 1; i < Beats.Count - 1; i++)
            {
                if (Beats[i - 1].PeekPowerDifference < Beats[i].PeekPowerDifference &&
                    Beats[i + 1].PeekPowerDifference < Beats[i].PeekPowerDifference)
                {
                    if (Beats[i].SignedPeekPowerDifference < 0 && Beats[i + 1].SignedPeekPowerDifference > 0)
                    {
                        if (!(Beats[i].PeekPowerDifference * 0.7 < Beats[i + 1].PeekPowerDifference))
                        { 
                            cande.Add(Beats[i]);
                        }
                    }
                    else
                    { 
                        cande.Add(Beats[i]);
                    }
                }
                else if (Beats[i - 1].SignedPeekPowerDifference < 0 && Beats[i].SignedPeekPowerDifference > 0)
                {
                    if (Beats[i - 1].PeekPowerDifference * 0.7 < Beats[i].PeekPowerDifference)
                    { 
                        cande.Add(Beats[i]);
                    }
                }
            }

            // The last two candidates are dropped whenever more than two exist.
            if (cande.Count > 2)
                cande.RemoveRange(cande.Count - 2, 2);

            // Each candidate adds its absolute value to the vote of its BeatNumber modulo 4 and is
            // flagged with PeekDiffPeat.
            foreach (var b in cande)
            {
                var bi = b.BeatNumber % 4;
                b.PeekDiffPeat = true;
                indexEvaluateDatas[bi] += Math.Abs(b.PeekPowerDifference);
            }

            double max = 0;
            int besti = 0;
            for (int i = 0; i < indexEvaluateDatas.Length; i++)
            {
                if (max < indexEvaluateDatas[i])
                {
                    max = indexEvaluateDatas[i];
                    besti = i;
                }
            }
            // Scores are scaled so the winning phase is 1, which is the scale IsReliableFirstBeat
            // compares against.
            for (int i = 0; i < indexEvaluateDatas.Length; i++)
            {
                indexEvaluateDatas[i] /= max;
            }

            // Beat i gets (4 - besti + i) % 4, so beats at positions equal to besti modulo 4 get
            // index 0; e.g. besti 1 gives 3, 0, 1, 2, 3, …
            var first = 4 - besti;
            for (int i = 0; i < Beats.Count; i++)
            {
                this.Beats[i].BeatIndex = (first % 4);
                first++;
            }

            this.EvaluateValueByPowerDifference = indexEvaluateDatas;
            this.SelectedFirstBeatIndex = besti;
            return 0;
        }



        /// <summary>
        /// Has each beat compute its spectrum pattern from hdSpectrums with the current BeatSpan.
        /// </summary>
        public void ComputeSpectrumsPattern(List<Double>[] hdSpectrums, BeatTracker ownerTracker)
        {
            foreach (var b in Beats)
            {
                b.ComputeSpectrumsPattern(hdSpectrums, this.BeatSpan);

            }
        }
        /// <summary>
        /// With a vector list, each beat's feature vector holds its spectrum vector multiplied by
        /// each of the first 60% of the list entries, e.g. 10 entries give 6 elements; without one,
        /// the spectrum vector itself is used.
        /// </summary>
        public void ComputeSpectrumPatternVector(List<MsVector> vectorList)
        {
            if (vectorList != null)
            {
                var vectorPatternNumberMax = (int)(vectorList.Count * 0.6);
                foreach (var b in Beats)
                {
                    b.featureVector = new MsVector(vectorPatternNumberMax);
                    var v = b.GetSpectrumVector();
                    for (int i = 0; i < vectorPatternNumberMax; i++)
                    {
                        b.featureVector[i] = v * vectorList[i];
                    }
                }
            }
            else
            {
                foreach (var b in Beats)
                {
                    b.featureVector = b.GetSpectrumVector();
                }
            }
        }

        /// <summary>
        /// Groups beats with k-means into min(Count/4, 32) clusters, e.g. 40 beats give 10 and 200
        /// give 32, and steps until Step returns zero or less.
        /// </summary>
        public void CluseringBeats()
        {
            K_Means k_mean = new K_Means();
            k_mean.Initialize(Beats.ConvertAll<IKMeansElemnet>(bd => bd), Math.Min(Beats.Count / 4, 32));
            while ((k_mean.Step() > 0.0)) ;
        }



        /// <summary>
        /// Chooses the first beat of each four by looking for four-beat groups whose pattern
        /// numbers repeat and stand out from their neighbours.
        /// </summary>
        public void EstimateFirstBeatBySpectrumPattern()
        {
            List<SpectrumPatternSector>[] lists = new List<SpectrumPatternSector>[4];

            for (int i = 0; i < lists.Length; i++)
            {
                lists[i] = new List<SpectrumPatternSector>();
                // Builds one list per phase of four-beat groups, the final full group included.
                // Each group also holds its neighbour beats, with null at either end.
                for (int j = i; j + 3 < Beats.Count; j += 4)
                {
                    lists[i].Add(new SpectrumPatternSector(j - 1 >= 0 ? this.Beats[j - 1] : null, this.Beats[j], this.Beats[j + 1], this.Beats[j + 2], this.Beats[j + 3], j + 4 < Beats.Count ? this.Beats[j + 4] : null));
                }
            }

            // Numbers the distinct four-beat patterns within each phase: the first unnumbered
            // sector opens a number and claims every identical unnumbered sector, counting each
            // match on itself.
            foreach (var l in lists)
            {
                var pn = 0;
                // The outer loop stops before the last sector, so that sector keeps -1 unless it
                // matched an earlier one.
                for (int i = 0; i < l.Count - 1; i++)
                {
                    var s0 = l[i];
                    if (s0.PatternNumber < 0)
                    {
                        s0.PatternNumber = pn;
                        for (int j = 0; j < l.Count; j++)
                        {
                            if (l[j].PatternNumber < 0)
                            { 
                                if (s0.IsSamePattern(l[j]))
                                {
                                    l[j].PatternNumber = s0.PatternNumber;
                                    s0.SamePatternCount++;
                                }
                            }
                        }
                        pn++;
                    }
                }
            }


            double[] ps = new double[4];
            double max = 0;
            int maxi=0;
            for (int i = 0; i < lists.Length; i++)
            {
                ps[i] = 0;
                foreach (var l in lists[i])
                {
                    var c=l.GetPatternScore();
                    ps[i] += c;
                    // The sector's score overwrites the first beat's PeekPowerDifference,
                    // replacing the value AdjustFirstBeat stored.
                    l.Beats[0].PeekPowerDifference = c;
                }
                // Ties keep the lower phase; the beat index is then assigned as in
                // AdjustFirstBeat.
                if (max < ps[i])
                {
                    max = ps[i];
                    maxi = i;
                }
            }

            var first = 4 - maxi;
            for (int i = 0; i < Beats.Count; i++)
            {
                this.Beats[i].BeatIndex = (first % 4);
                first++;
            }
        }


    }

    /// <summary>
    /// One group of four beats together with the beat before and after it, used to compare
    /// repeating spectrum patterns.
    /// </summary>
    class SpectrumPatternSector
    {
        public BeatData[] Beats = new BeatData[4];
        public int SamePatternCount = 0;
        public int PatternNumber = -1;

        BeatData bBeat;
        BeatData aBeat;
        public SpectrumPatternSector(BeatData beforeBeat, BeatData b0, BeatData b1, BeatData b2, BeatData b3, BeatData afterBeat)
        {
            this.Beats[0] = b0;
            this.Beats[1] = b1;
            this.Beats[2] = b2;
            this.Beats[3] = b3;
            this.bBeat = beforeBeat;
            this.aBeat = afterBeat;
        }

        /// <summary>
        /// Scores 16 when all four beats share a pattern number and both neighbours differ from the
        /// ends, 3 when only the first three or the last three match under the same neighbour rule,
        /// and adds 4 per repeat of the group; e.g. 2,2,2,2 between 1 and 3 with two repeats gives
        /// 24.
        /// </summary>
        public float GetPatternScore()
        {
            float score = 0;
            int[] patternNumber = new int[6];
            // A missing neighbour is represented as -1 for the comparison.
            if (bBeat != null)
                patternNumber[0] = bBeat.SpectrumsPatternNumber;
            else
                patternNumber[0] = -1;

            if (aBeat != null)
                patternNumber[5] = aBeat.SpectrumsPatternNumber;
            else
                patternNumber[5] = -1;

            patternNumber[1] = Beats[0].SpectrumsPatternNumber;
            patternNumber[2] = Beats[1].SpectrumsPatternNumber;
            patternNumber[3] = Beats[2].SpectrumsPatternNumber;
            patternNumber[4] = Beats[3].SpectrumsPatternNumber;

            if (patternNumber[1] == patternNumber[4] && patternNumber[1] == patternNumber[2] && patternNumber[1] == patternNumber[3])
            {
                if (patternNumber[0] != patternNumber[1] && patternNumber[5] != patternNumber[4])
                {
                    score += 16;
                }
            }
            else if (patternNumber[1] == patternNumber[2] && patternNumber[2] == patternNumber[3] ||
                patternNumber[2] == patternNumber[3] && patternNumber[3] == patternNumber[4])
            { 
                if (patternNumber[0] != patternNumber[1] && patternNumber[5] != patternNumber[4])
                {
                    score += 3;
                }
            }
            return score + SamePatternCount * 4;
        }

        /// <summary>
        /// Compares only the four core beats; the neighbour beats do not affect whether two groups
        /// match.
        /// </summary>
        public bool IsSamePattern(SpectrumPatternSector sector)
        {
            return Beats[0].SpectrumsPatternNumber == sector.Beats[0].SpectrumsPatternNumber &&
                Beats[1].SpectrumsPatternNumber == sector.Beats[1].SpectrumsPatternNumber &&
                Beats[2].SpectrumsPatternNumber == sector.Beats[2].SpectrumsPatternNumber &&
                Beats[3].SpectrumsPatternNumber == sector.Beats[3].SpectrumsPatternNumber;
        }
    }
}
