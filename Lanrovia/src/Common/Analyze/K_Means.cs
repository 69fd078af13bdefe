using System;
using System.Collections.Generic;

namespace Lanrovia.Common.Analyze
{
    /// <summary>
    /// k-means の対象要素
    /// </summary>
    public interface IKMeansElemnet
    {
        double GetElement(int index);
        /// <summary>
        /// The cluster the element belongs to, written by K_Means.Step.
        /// </summary>
        int ElementID { get; set; }
        int ElementCount { get; }
    }

    /// <summary>
    /// k-means クラスタリング
    /// </summary>
    public class K_Means
    {
        private List<IKMeansElemnet> elements = new List<IKMeansElemnet>();
        private double[][] centers = new double[0][];

        /// <summary>
        /// Seeds k centers from elements spread evenly over the list.
        /// </summary>
        public void Initialize(List<IKMeansElemnet> elementList, int k)
        {
            elements = elementList;
            k = Math.Min(Math.Max(k, 0), elements.Count);
            centers = new double[k][];
            for (int j = 0; j < k; j++)
            {
                IKMeansElemnet e = elements[j * elements.Count / k];
                centers[j] = new double[e.ElementCount];
                for (int d = 0; d < e.ElementCount; d++)
                {
                    centers[j][d] = e.GetElement(d);
                }
            }
        }

        /// <summary>
        /// Assigns every element to its nearest center and moves the centers to their means.
        /// Returns how far the centers moved in all; 0 once the clustering is stable.
        /// </summary>
        public double Step()
        {
            if (centers.Length == 0) return 0.0;
            foreach (IKMeansElemnet e in elements)
            {
                double best = double.MaxValue;
                for (int j = 0; j < centers.Length; j++)
                {
                    double dist = 0;
                    for (int d = 0; d < centers[j].Length && d < e.ElementCount; d++)
                    {
                        double diff = e.GetElement(d) - centers[j][d];
                        dist += diff * diff;
                    }
                    if (dist < best)
                    {
                        best = dist;
                        e.ElementID = j;
                    }
                }
            }
            double moved = 0;
            for (int j = 0; j < centers.Length; j++)
            {
                double[] sum = new double[centers[j].Length];
                int count = 0;
                foreach (IKMeansElemnet e in elements)
                {
                    if (e.ElementID != j) continue;
                    for (int d = 0; d < sum.Length && d < e.ElementCount; d++)
                    {
                        sum[d] += e.GetElement(d);
                    }
                    count++;
                }
                if (count == 0) continue;
                double move = 0;
                for (int d = 0; d < sum.Length; d++)
                {
                    double m = sum[d] / count;
                    move += (m - centers[j][d]) * (m - centers[j][d]);
                    centers[j][d] = m;
                }
                moved += Math.Sqrt(move);
            }
            return moved;
        }
    }
}
