/*
 * Holds a fixed-length vector of doubles with an indexer, a dot product and division by a scalar.
 */
namespace Lanrovia.Common.Analyze
{
    /// <summary>
    /// 任意次元のベクトル
    /// </summary>
    public class MsVector
    {
        private double[] values;

        /// <summary>
        /// The default vector has length 0.
        /// </summary>
        public MsVector()
            : this(0)
        {
        }

        public MsVector(int size)
        {
            values = new double[size];
        }

        public int Count
        {
            get { return values.Length; }
        }

        public double this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        /// <summary>
        /// 内積 (over the shorter of the two)
        /// </summary>
        public static double operator *(MsVector a, MsVector b)
        {
            double sum = 0;
            // The loop stops at the shorter length, so extra elements are ignored. Example:
            // (1,2,3)·(4,5) = 4 + 10 = 14.
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                sum += a[i] * b[i];
            }
            return sum;
        }

        public static MsVector operator /(MsVector a, double d)
        {
            // Returns a new vector and leaves a unchanged. Dividing by 0 gives infinities or NaN
            // under IEEE rules.
            MsVector ret = new MsVector(a.Count);
            for (int i = 0; i < a.Count; i++)
            {
                ret[i] = a[i] / d;
            }
            return ret;
        }
    }
}
