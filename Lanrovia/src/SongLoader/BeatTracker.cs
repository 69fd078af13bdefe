/*
 * Finds a song's beat grid from per-band onset vectors, whose frames are 10 ms when
 * SongLoaderOriginal builds them. BeatTrack seeds TrackData candidates at the 16 strongest onsets
 * of each band and then runs three stages over them: Track searches beat spans, Retrack refines
 * the beats under six error settings, and EstimateFirstBeat places the start. Weak candidates are
 * pruned between stages, and only the best one reaches the last stage. Each stage splits the
 * candidates into TrackTask chunks with getTaskList, runs each chunk on its own Thread and joins
 * them all before going on, while the tasks report progress through LoadingCallBack.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common;
using System.Threading;

namespace Lanrovia.SongLoader
{
    public class BeatTracker
    {
        public int TrackIndex;

        public double[][] peekVectors;
        public double[,] spectrumPeeks;
        public double[] scoreVector;
        public List<double>[] hdSpectrums;

        private SongLoaderOriginal ownerLoader;
        private SongLoadingCallback callBack;

        public BeatTracker(SongLoaderOriginal owner, SongLoadingCallback cb)
        {
            ownerLoader = owner;
            callBack = cb;
        }
        /// <summary>
        /// Copies the rows of spectrumPeekVector into jagged arrays, one per band, and sums each
        /// frame over all bands into scoreVector; peeks is kept as it is in spectrumPeeks.
        /// </summary>
        public BeatTracker(double[,] spectrumPeekVector, double[,] peeks, List<double>[] hdSpec, SongLoaderOriginal owner, SongLoadingCallback cb)
            : this(owner, cb)
        {
            peekVectors = new double[spectrumPeekVector.GetLength(0)][];
            scoreVector = new double[spectrumPeekVector.GetLength(1)];
            hdSpectrums = hdSpec;

            for (int i = 0; i < spectrumPeekVector.GetLength(0); i++)
            {
                peekVectors[i] = new double[spectrumPeekVector.GetLength(1)];
            }

            for (int j = 0; j < spectrumPeekVector.GetLength(1); j++)
            {
                for (int i = 0; i < spectrumPeekVector.GetLength(0); i++)
                {
                    peekVectors[i][j] = spectrumPeekVector[i, j];
                    scoreVector[j] += spectrumPeekVector[i, j];
                }
            }

            spectrumPeeks = peeks;
        }

        /// <summary>
        /// Spans are in frames, and the search covers startBeatSpan up to endBeatSpan - 1; at 10 ms
        /// frames, 49 to 94 frames is about 122 to 64 beats per minute.
        /// </summary>
        private int startBeatSpan = 49;
        private int endBeatSpan = 95;

        /// <summary>
        /// Called from worker threads, and the loader's AddProgress holds a lock; with no owner
        /// nothing is added or reported, not even to the callback.
        /// </summary>
        public void LoadingCallBack(string mes, double addProg, double max)
        {
            if (ownerLoader == null) return;
            ownerLoader.AddProgress(addProg, max);
            if (callBack != null)
            {
                SongLoadingEventArgs e = new SongLoadingEventArgs();
                e.message = mes;
                e.Progress = ownerLoader.ProgressRate;
                callBack(e);
            }
        }

        private struct VectorTimePair
        {
            public double Vector;
            public int Time;
            public VectorTimePair(double v, int t)
            {
                Vector = v;
                Time = t;
            }
        }

        /// <summary>
        /// Candidate tracks; BeatTrack clears and rebuilds this list on each call, and when it
        /// returns only the best track is left.
        /// </summary>
        public List<TrackData> trakers = new List<TrackData>();

        /// <summary>
        /// Reads the first candidate, so it means something only after BeatTrack has sorted the
        /// list, and it throws while the list is empty.
        /// </summary>
        public double EvaluateValue
        {
            get
            {
                return trakers[0].EvaluateValue;
            }
        }


        public virtual List<TrackData> BeatTrack()
        {

            // firstTrack
            trakers.Clear();

            #region タンポポ向けの速度制限

            // タンポポ向けの速度制限
            try
            {
                // Sums each band's onsets over the whole song. When band 0 totals less than 95% of
                // band 2, the span range moves to 58 to 149 frames (about 103 to 40 beats per
                // minute) before any seed is made. With fewer than three bands this throws, the
                // exception is logged, and the default range is kept.
                double[] peekSums = new double[peekVectors.Length];
                for (int i = 0; i < peekVectors.Length; i++)
                {
                    for (int j = 0; j < peekVectors[i].Length; j++)
                    {
                        peekSums[i] += peekVectors[i][j];
                    }
                }

                if (peekSums[0] < peekSums[2] * 0.95)
                {
                    startBeatSpan = 58;
                    endBeatSpan = 150;
                }

            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError("double[] peekSums = new double[peekVectors.Length];", e);
            }
            #endregion
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            try
            {
                // Each band contributes up to 16 seeds, its strongest positive onsets, and each
                // seed starts a TrackData at the onset frame with the shortest span; five bands
                // give at most 80 candidates.
                for (int i = 0; i < peekVectors.Length; i++)
                {
                    List<VectorTimePair> ordVector = new List<VectorTimePair>();
                    for (int j = 0; j < peekVectors[i].Length; j++)
                    {
                        if (peekVectors[i][j] > 0)
                        {
                            ordVector.Add(new VectorTimePair(peekVectors[i][j], j));
                        }
                    }

                    // The sort is descending by Vector, so the first entries taken are the strongest
                    // peaks.
                    ordVector.Sort(delegate(VectorTimePair v0, VectorTimePair v1)
                    {
                        return Math.Sign(v1.Vector - v0.Vector);
                    });

                    for (int j = 0; j < 16 && j < ordVector.Count; j++)
                    {
                        trakers.Add(new TrackData(ordVector[j].Time, startBeatSpan, peekVectors[i], i));
                    }
                }
            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError(" for (int k = 0; k < peekVectors.Length; k++)", e);
            }

            sw.Start();
            List<Thread> workThreadList = new List<Thread>();
            List<TrackTask> taskList = getTaskList(trakers);

            try
            {
                foreach (TrackTask task in taskList)
                {
                    // One thread per task; every thread is joined before pruning, so all
                    // candidates have finished Track.
                    Thread th = new Thread(new ThreadStart(task.Track));
                    th.Start();
                    workThreadList.Add(th);
                }
                foreach (Thread th in workThreadList)
                {
                    th.Join();
                }
            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError("Parallel Beat Track", e);
            }
            sw.Stop();
            Api.PerformanceWrite("First Track:" + sw.ElapsedMilliseconds);

            #region 悪評価トラックの消去
            try
            {
                // Tracks with no beats are dropped, the rest are sorted best first, and the lower
                // half is removed: with 80 candidates RemoveRange(40, 40) keeps 40, and with 5
                // RemoveRange(2, 2) keeps 3.
                trakers.RemoveAll((td) => { return td.Beats.Count == 0; });

                trakers.Sort(delegate(TrackData td1, TrackData td2)
                {
                    return Math.Sign(td2.EvaluateValue - td1.EvaluateValue);
                });

                trakers.RemoveRange(trakers.Count / 2, trakers.Count / 2);
            }
            catch(Exception e)
            {
                LanroviaErrorManager.WriteError("Clean Tracks",e);
            }
            #endregion

            #region ハーフ拍の精査
            sw.Reset();
            sw.Start();
            sw.Stop();
            Api.PerformanceWrite("HalfDiff Track:" + sw.ElapsedMilliseconds);
            #endregion
           
            // targeting向けコード
            float lastSpan = trakers[0].BeatSpan;

            // ReTrake

            sw.Reset();
            sw.Start();

            try
            {
                workThreadList.Clear();
                taskList = getTaskList(trakers);
                foreach (TrackTask task in taskList)
                {
                    Thread th = new Thread(new ThreadStart(task.Retrack));
                    th.Start();
                    workThreadList.Add(th);
                }
                foreach (Thread th in workThreadList)
                {
                    th.Join();
                }
            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError("Parallel Beat ReTrack", e);
            }

            #region 悪評価トラックの消去
            try
            {
                // After Retrack, empty tracks are dropped again and the rest are re-sorted by
                // their new EvaluateValue, this time without halving.
                trakers.RemoveAll((td) => { return td.Beats.Count == 0; });

                trakers.Sort(delegate(TrackData td1, TrackData td2)
                {
                    return Math.Sign(td2.EvaluateValue - td1.EvaluateValue);
                });
            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError("Clean Tracks 2", e);
            }
            #endregion
            sw.Stop();
            Api.PerformanceWrite("ReTrack:" + sw.ElapsedMilliseconds);


            sw.Reset();
            sw.Start();

            // Only the top-scoring track goes on to first-beat estimation and spectrum patterns.
            trakers.RemoveRange(1, trakers.Count - 1);

            try
            {
                workThreadList.Clear();
                taskList = getTaskList(trakers);
                foreach (TrackTask task in taskList)
                {
                    Thread th = new Thread(new ThreadStart(task.EstimateFirstBeat));
                    th.Start();
                    workThreadList.Add(th);
                }
                foreach (Thread th in workThreadList)
                {
                    th.Join();
                }

            }
            catch (Exception e)
            {
                LanroviaErrorManager.WriteError("Predict Head", e);
            }
            sw.Stop();
            Api.PerformanceWrite("AdjustFirstBeat:" + sw.ElapsedMilliseconds);

            sw.Reset(); sw.Start();
            {
                try
                {
                    for (int i = 0; i < trakers[0].EvaluateValueByPowerDifference.Length; i++)
                    {
                    }

                    trakers[0].ComputeSpectrumsPattern(hdSpectrums, this);
                }
                catch (Exception e)
                {
                    LanroviaErrorManager.WriteError("ComputeSpectrumsPattern", e);
                }

                sw.Stop();
                return trakers;

            }
        }

        /// <summary>
        /// Splits the candidates into consecutive chunks of Count / procCount + 1, where procCount
        /// is one less than the processor count, at least 1 and at most the candidate count. With
        /// 80 candidates and 8 processors, procCount is 7 and the chunks hold 12, giving six tasks
        /// of 12 and one of 8; 8 candidates give four tasks of 2. An empty list gives no tasks.
        /// </summary>
        private List<TrackTask> getTaskList(List<TrackData> tds)
        {
            List<TrackTask> tasks = new List<TrackTask>();

            int procCount = Environment.ProcessorCount - 1;
            procCount = Math.Max(1, procCount);
            procCount = Math.Min(procCount, tds.Count);

            int i = 0;
            while (i < tds.Count)
            {
                List<TrackData> work = new List<TrackData>();
                for (int j = 0; j < (tds.Count / procCount) + 1; j++)
                {
                    if (i == tds.Count) break;

                    work.Add(tds[i]);
                    i++;
                }
                TrackTask task = new TrackTask(work, startBeatSpan, endBeatSpan, peekVectors, spectrumPeeks, hdSpectrums);
                tasks.Add(task);
                task.OwnerTracker = this;
                // TaskCount is procCount, not the number of tasks made, and it scales each task's
                // progress steps.
                task.TaskCount = procCount;
            }

            return tasks;
        }



        /// <summary>
        /// Runs one stage over its own chunk of candidates; the chunks do not overlap, but every
        /// task shares the same arrays.
        /// </summary>
        private class TrackTask
        {
            private BeatTracker ownerTracker;
            public BeatTracker OwnerTracker
            {
                get { return ownerTracker; }
                set { ownerTracker = value; }
            }

            private List<TrackData> trakers;
            public void Progress(string message, double addProg, double max)
            {
                if (ownerTracker == null) return;
                ownerTracker.LoadingCallBack(message, addProg, max);
                
            }
            private int startBeatSpan;
            private int endBeatSpan;
            public double[][] peekVectors;
            public double[,] spectrumPeeks;
            public List<double>[] hdSpectrums;

            public int TaskCount = 1;

            public TrackTask(List<TrackData> trakers,
                int startBeatSpan, int endBeatSpan,
                double[][] peekVectors, double[,] spectrumPeeks,
                List<double>[] hdSpectrums)
            {
                this.trakers = trakers;
                this.startBeatSpan = startBeatSpan;
                this.endBeatSpan = endBeatSpan;
                this.peekVectors = peekVectors;
                this.spectrumPeeks = spectrumPeeks;
                this.hdSpectrums = hdSpectrums;
            }

            /// <summary>
            /// For each candidate, tries every span in the range: it tracks, replaces the span with
            /// ComputeReliableSpan, tracks again, and keeps the result only if it beats the best
            /// score so far; otherwise Beats is set back to the list held before that span. The
            /// default range gives 46 spans, or 92 Track calls per candidate.
            /// </summary>
            public void Track()
            {
                foreach (TrackData td in trakers)
                {
                    double max = double.MinValue;
                    float maxSpan = td.BeatSpan;
                    for (int span = startBeatSpan; span < endBeatSpan; span++)
                    {
                        td.BeatSpan = span;
                        List<BeatData> lastBeats = td.Beats;
                        double ret = td.Track();
                        td.BeatSpan = (float)td.ComputeReliableSpan();
                        ret = td.Track();
                        if (ret > max)
                        {
                            max = ret;
                            maxSpan = td.BeatSpan;
                        }
                        else
                        {
                            td.Beats = lastBeats;
                        }
                    }
                    // The kept Beats are those of the best span, so its span goes with them.
                    td.BeatSpan = maxSpan;
                    td.EvaluateValue = td.Evaluate();
                    td.BeatSpan = (float)td.ComputeReliableSpan();

                    // 始点を決定する。
                    if (td.Beats.Count > 0)
                    {
                        td.BeatStart = td.Beats[0].Frame;
                    }
                    // Each finished candidate adds 0.1 / (chunk size × TaskCount) to the progress,
                    // which is capped at 0.8 here.
                    Progress("Track", 1.0 / (trakers.Count * this.TaskCount) * 0.1, 0.8);
                }
            }

            /// <summary>
            /// Paired by position, so the six Retrack passes use the settings (8,16), (8,32),
            /// (16,16), (16,32), (32,16) and (32,32).
            /// </summary>
            private static int[] errorSpans = new int[]{ 8, 8 , 16, 16, 32 , 32 };
            private static int[] errorRecovers = new int[] { 16,32,16, 32 , 16 , 32};

            public void Retrack()
            {
                int retryCount = 50;

                #region 狂った評価値になるのを防止するフィルターを通す
                foreach (TrackData td in trakers)
                {
                    // Every pass restarts from the span the candidate had on entry, not from the
                    // previous pass's span.
                    float startSpan = td.BeatSpan;
                    double lastSpan = td.BeatSpan;
                    int i = 0;

                    // Because the score is zeroed first, the first pass is kept unless it scores
                    // below 0.
                    td.EvaluateValue = 0;

                    for (int loop = 0; loop < errorSpans.Length; loop++)
                    {
                        List<BeatData> beats = td.Beats;

                        double evalue = td.EvaluateValue;

                        float span = td.BeatSpan;

                        td.BeatSpan = startSpan;

                        lastSpan = td.BeatSpan;

                        i = 0;

                        // ReTrack repeats until the span moves by less than 0.001 frames, at most
                        // 50 times; a candidate that never settles loses its beats and scores 0
                        // for that pass.
                        for (i = 0; i < retryCount; i++)
                        {

                            td.ReTrack(errorSpans[loop], errorRecovers[loop]);
                            if (Math.Abs(lastSpan - td.BeatSpan) < 0.001) break;
                            lastSpan = td.BeatSpan;
                        }

                        if (i == retryCount)
                        {
                            td.Beats.Clear();
                            td.EvaluateValue = 0;
                        }
                        else
                        {
                            td.EvaluateValue = td.Evaluate();
                        }
                        
                        // A pass that scores lower than the one before it is undone: the earlier
                        // beats and span come back and the score is recomputed.
                        if (td.EvaluateValue < evalue)
                        {
                            td.Beats = beats;
                            td.BeatSpan = span;
                            td.EvaluateValue = td.Evaluate();
                        }
                        Progress("ReTrack", 1.0 / (trakers.Count * errorSpans.Length * this.TaskCount) * 0.1, 0.9);
                    }

                    td.ReliableSpan = td.ComputeReliableSpan();
                    td.BeatLock();
                }
                #endregion
            }

            public void EstimateFirstBeat()
            {
                foreach (TrackData td in trakers)
                {
                    // A first estimate uses argument 4, and if IsReliableFirstBeat rejects it, a
                    // second estimate is made with 1.
                    td.AdjustFirstBeat(peekVectors, spectrumPeeks, hdSpectrums, 4, ownerTracker);

                    if (!td.IsReliableFirstBeat())
                    {
                        td.AdjustFirstBeat(peekVectors, spectrumPeeks, hdSpectrums, 1, ownerTracker);
                    }
                }
            }
        }
    }
}
