/*
 * Holds one beat's frame position and the scores measured around it; SongLoaderOriginal.Load later
 * copies PeekPowerDifference and SpectrumsPattern into BeatInfo. EvaluateBeat convolves an onset
 * vector with filter weights centred on Frame and on the beat's half and quarter points, and keeps
 * the sum in Evaluate. AdjustBeat moves Frame forward to the strongest weighted onset.
 * ComputePeekPowerDifference compares band energy before and after the beat, and
 * ComputeSpectrumsPattern builds a coarse band-by-quarter pattern that GetSpectrumVector flattens.
 * Every method reads Frame, so anything computed after AdjustBeat uses the moved position, and the
 * IKMeansElemnet members expose featureVector as the element and SpectrumsPatternNumber as its ID.
 */
using System;
using System.Collections.Generic;
using Lanrovia.Common.Analyze;

namespace Lanrovia.SongLoader
{
    /// <summary>
    /// ビート情報
    /// </summary>
    public class BeatData : IKMeansElemnet
    {
        /// <summary>
        /// ビートが存在するフレーム位置
        /// </summary>
        public int Frame;
        /// <summary>
        /// このビートの正しさ評価
        /// </summary>
        public double Evaluate;
        /// <summary>
        /// このビートのビート内順位
        /// </summary>
        public int BeatIndex;
        /// <summary>
        /// 手動で指定されたビート位置であるフラグ
        /// </summary>
        public bool IsPositionLocked;
        /// <summary>
        /// ビートトラッキングのエラー
        /// </summary>
        public double Error;
        /// <summary>
        /// このビートとその次のビートとの間隔
        /// </summary>
        public double Span;
        /// <summary>
        /// ビート順番
        /// </summary>
        public int BeatNumber;
        /// <summary>
        /// このビート前Mビートと後Mビートのそれぞれのピークベクトル
        /// が持つベクトルの差分
        /// </summary>
        public double sumPeek;
        public double PeekPowerDifference;
        public double DispersionPeekPowerDifference;

        public double SignedPeekPowerDifference;

        /// <summary>
        /// このビート前Mビートと後Mビートの最も大きなピークの平均値の差分
        /// </summary>
        public bool PeekDiffPeat;
        public float[,] SpectrumsPattern;
        public int SpectrumsPatternNumber;

        /// <summary>
        /// Starts empty; GetElement and ElementCount read only this vector, so until something
        /// fills it the element reports zero dimensions.
        /// </summary>
        public MsVector featureVector = new MsVector();

        /// <summary>
        /// 指定したフレーム位置に存在するビートのインスタンスを取得する
        /// </summary>
        /// <param name="frame">ビートが存在すると思われるフレーム位置</param>
        public BeatData(int frame, int beatNumber)
        {
            // Only Frame, Evaluate, BeatIndex and BeatNumber are set here; the other scores keep
            // their default values until their Compute methods run.
            Frame = frame;
            Evaluate = 0;
            BeatIndex = 0;
            BeatNumber = beatNumber;
        }

        /// <summary>
        /// ピークベクトルとフィルタを入力ベクトルとの畳みこみを行い、ビートの確からしさを評価する。
        /// </summary>
        /// <param name="peekVector">ピークベクトル</param>
        /// <param name="filter">畳み込みを行うフィルタ</param>
        /// <returns>畳みこみの評価値</returns>
        public double EvaluateBeat(double[] peekVector, double[] filterWeight, double[] halfFilterWeight , float BeatSpan)
        {

            int filtLen = filterWeight.Length;
            int halfFiltLen = halfFilterWeight.Length;


            int beat = Frame;
            double value = 0;
            #region 各拍のフィルタと入力ベクトルの畳み込みを行う
            double maxForce = 0;
            // Main filter, centred on the beat: with filtLen 9 and Frame 100 it reads frames 96 to
            // 104; frames outside peekVector are skipped, which counts them as zero.
            for (int fi = 0; fi < filtLen; fi++)
            {
                int index = beat - (filtLen / 2) + fi;
                if (index >= 0 && index < peekVector.Length)
                {
                    value += peekVector[index] * filterWeight[fi];
                    if (peekVector[index] > maxForce)
                    {
                        maxForce = peekVector[index];
                    }
                }
            }
            #region ハーフ拍の計算
            // The half filter is centred on the half-beat point at half weight: with BeatSpan 60
            // its centre is Frame + 30.
            for (int fi = 0; fi < halfFiltLen; fi++)
            {
                int index = beat + (int)(BeatSpan * 0.5) - (halfFiltLen / 2) + fi;
                if (index >= 0 && index < peekVector.Length)
                {
                    value += peekVector[index] * halfFilterWeight[fi] * 0.5;
                }
            }

            // The same half filter again, centred on the quarter-beat point (Frame + 15 for
            // BeatSpan 60), at weight 0.4.
            for (int fi = 0; fi < halfFiltLen; fi++)
            {
                int index = beat + (int)(BeatSpan * 0.25) - (halfFiltLen / 2) + fi;
                if (index >= 0 && index < peekVector.Length)
                {
                    value += peekVector[index] * halfFilterWeight[fi] * 0.4;
                }
            }
            #endregion
            #endregion

            // The score is kept in Evaluate as well as returned.
            Evaluate = value;

            return value;
        }

        /// <summary>
        /// ビートの位置を入力ベクトルのピーク位置から調整する
        /// </summary>
        /// <param name="peekVector"></param>
        /// <param name="filter"></param>
        public void AdjustBeat(double[] peekVector, double[] filterWeight)
        {
            // The beat moves to the strongest weighted peak in the window after it.
            double bestPeek = 0;
            // bestPeek starts at 0, so Frame stays put when no weighted value in the window is
            // positive; the strict comparison keeps the earliest of equal peaks.
            int bestFrame = this.Frame;
            for (int fi = 0; fi < filterWeight.Length; fi++)
            {
                int index2 = Frame + fi;

                if ((index2 >= 0 && index2 < peekVector.Length) && (peekVector[index2] * filterWeight[fi] > bestPeek))
                {
                    bestFrame = index2;
                    bestPeek = peekVector[index2] * filterWeight[fi];
                }
            }
            Frame = bestFrame;
        }

        /// <summary>
        /// 拍前後のピークのベクトルの差分を計算する。
        /// </summary>
        /// <param name="peekVectors"></param>
        /// <param name="specs"></param>
        /// <param name="span"></param>
        /// <param name="readBeatNum"></param>
        public double ComputePeekPowerDifference(double[,] peekVectors, List<double>[] specs, double span, double readBeatNum, int TrackIndex)
        {
            PeekPowerDifference = 0f;
            double[] beforePeekVector = new double[specs.Length];
            double[] afterPeekVector = new double[specs.Length];

            int index = Frame;
            int width = 5;
            // Before window: from (int)(Frame - span*readBeatNum) up to Frame - 1, so with Frame
            // 300, span 50 and readBeatNum 2 it is frames 200 to 299; frames before 0 are skipped
            // and the scan stops at the end of the spectra.
            for (int i = (int)(index - (span * readBeatNum)); i < index; i++)
            {
                if (i < 0) continue;

                if (i >= specs[0].Count)
                {
                    break;
                }
                for (int j = 0; j < specs.Length; j++)
                {
                    // Each band j accumulates bands j-5 to j+5, which smooths the vector across
                    // frequency; a negative start is clamped to band 0 and bands past the top end
                    // the inner loop, so edge bands gather fewer neighbours.
                    for (int k = j - width; k <= j + width; k++)
                    {
                        if(k<0)k = 0;
                        if (k < specs.Length)
                        {
                            beforePeekVector[j] += specs[k][i];
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // The after window includes both ends: frames 300 to 400 in the same example, one
            // frame more than the before window.
            for (int i = index; i <= index + (span * readBeatNum); i++)
            {
                if (i < 0) continue;

                if (i >= specs[0].Count)
                {
                    break;
                }
                for (int j = 0; j < specs.Length; j++)
                {
                    for (int k = j - width; k <= j + width; k++)
                    {
                        if(k<0)k = 0;
                        if (k < specs.Length)
                        {
                            afterPeekVector[j] += specs[k][i];
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            PeekPowerDifference = 0;
            double[] difference = new double[afterPeekVector.Length];
            SignedPeekPowerDifference = 0;
            // PeekPowerDifference sums the absolute per-band changes, while
            // SignedPeekPowerDifference sums the signed changes, so it is positive when energy
            // rises after the beat and can be near zero even when PeekPowerDifference is large.
            for (int i = 0; i < difference.Length; i++)
            {
                difference[i] = Math.Abs(afterPeekVector[i] - beforePeekVector[i]);
                SignedPeekPowerDifference += afterPeekVector[i] - beforePeekVector[i];
                PeekPowerDifference += difference[i];
            }
            

            return PeekPowerDifference;
        }

        /// <summary>
        /// このビートが表すリズムのスペクトルパターンを計算する
        /// </summary>
        /// <param name="hdSpectrums">高解像度スペクトルログ</param>
        /// <param name="span">このビートが表すリズムの長さのフレーム数</param>
        public void ComputeSpectrumsPattern(List<double>[] hdSpectrums, double span)
        {
            int divNum = 4;
            SpectrumsPattern = new float[hdSpectrums.Length, divNum];

            // The span from Frame is cut into four equal slices; with span 40 and Frame 100 they
            // cover frames 100-109, 110-119, 120-129 and 130-139. Each cell is the mean of the
            // band over its slice, or 0 when no frame of the slice lies inside the spectra.
            int start = Frame;
            for (int i = 0; i < hdSpectrums.Length; i++)
            {
                for (int j = 0; j < divNum; j++)
                {
                    int count = 0;
                    // Rows are stored in reverse band order, so row 0 holds the last input band.
                    int specIndex = hdSpectrums.Length - i - 1;
                    for (int k = (int)(start + (span / divNum * j)); k < start + (span / divNum * (j + 1)); k++)
                    {
                        if (k < 0 || k >= hdSpectrums[i].Count)
                        {
                            continue;
                        }
                        SpectrumsPattern[specIndex, j] += (float)hdSpectrums[i][k];
                        count++;
                    }
                    if (count > 0)
                    {
                        SpectrumsPattern[specIndex, j] /= count;
                    }
                }
            }

            // Adjacent row pairs are then averaged, halving the rows, so 32 bands become 16 rows
            // of 4 slices; with an odd row count the integer division drops the last row.
            int spS = 2;

            float[,] workSpecs = SpectrumsPattern;
            SpectrumsPattern = new float[hdSpectrums.Length / spS, divNum];

            for (int j = 0; j < SpectrumsPattern.GetLength(1); j++)
            {
                for (int i = 0; i < SpectrumsPattern.GetLength(0); i++)
                {
                    for (int k = 0; k < spS; k++)
                    {
                        int ki = i * (spS) + k;
                        if (ki >= workSpecs.GetLength(0))
                        {
                            continue;
                        }
                        SpectrumsPattern[i, j] += workSpecs[ki, j];
                    }
                    SpectrumsPattern[i, j] /= spS;
                }
            }
        }

        /// <summary>
        /// スペクトル情報をベクトルとして取得する
        /// </summary>
        /// <returns></returns>
        public MsVector GetSpectrumVector()
        {
            // Flattened row by row: in a 16 by 4 pattern, element 5 is row 1, slice 1.
            // ComputeSpectrumsPattern must have run first, or SpectrumsPattern is null.
            MsVector ans = new MsVector(SpectrumsPattern.Length);
            for (int i = 0; i < ans.Count; i++)
            {
                ans[i] = SpectrumsPattern[i / SpectrumsPattern.GetLength(1), i % SpectrumsPattern.GetLength(1)];
            }

            return ans;
        }

        #region IKMeansElemntの実装
        public double GetElement(int index)
        {
            return featureVector[index];
        }

        /// <summary>
        /// The clustering ID is stored in SpectrumsPatternNumber, so assigning a cluster overwrites
        /// that field.
        /// </summary>
        public int ElementID
        {
            get
            {
                return SpectrumsPatternNumber;
            }
            set
            {
                SpectrumsPatternNumber = value;
            }
        }

        public int ElementCount
        {
            get
            {
                return featureVector.Count;
            }
        }
        #endregion
    }
}
