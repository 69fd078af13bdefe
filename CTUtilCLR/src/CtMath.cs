/*
 * Static helpers for clamping, color scaling and angle conversion, each a pure function of its
 * arguments.
 */
namespace CTUtilCLR
{
    // 数学ユーティリティクラス
    public class CtMath
    {
        public static double Clamp(double n, double Min, double Max)
        {
            // Takes the smaller of n and Max, then the larger of that and Min, so Clamp(15,0,10) =
            // 10 and Clamp(-3,0,10) = 0. If Min exceeds Max, Min is returned.
            return ((n < Max) ? n : Max) > Min ? ((n < Max) ? n : Max) : Min;
        }
        public static float Clamp(float n, float Min, float Max)
        {
            return ((n < Max) ? n : Max) > Min ? ((n < Max) ? n : Max) : Min;
        }
        public static int Clamp(int n, int Min, int Max)
        {
            return ((n < Max) ? n : Max) > Min ? ((n < Max) ? n : Max) : Min;
        }

        /// <summary>
        /// 指定した色をスケーリングします
        /// </summary>
        /// <param name="color">スケーリングする色</param>
        /// <param name="scale">スケール率</param>
        /// <returns>スケーリング後の色</returns>
        public static System.Drawing.Color ColorScale(System.Drawing.Color color, float scale)
        {
            // Scales each channel, truncates it and clamps it to 0 to 255: R = 200 at scale 1.5
            // gives 255, and 100 at 0.5 gives 50. Alpha becomes 255.
            return System.Drawing.Color.FromArgb(
                0 < color.R * scale ? (255 < color.R * scale ? 255 : (int)(color.R * scale)) : 0,
                0 < color.G * scale ? (255 < color.G * scale ? 255 : (int)(color.G * scale)) : 0,
                0 < color.B * scale ? (255 < color.B * scale ? 255 : (int)(color.B * scale)) : 0);
        }

        /// <summary>
        /// ラジアンを度数へ変換します
        /// </summary>
        /// <param name="r">ラジアン値</param>
        /// <returns>度数</returns>
        public static double RadToDeg(double r)
        {
            // Uses the constant 3.14159, so RadToDeg(Math.PI) is about 180.00015 rather than
            // exactly 180.
            return r * 180 / 3.14159;
        }

        /// <summary>
        /// 度数をラジアンへ変換します
        /// </summary>
        /// <param name="r">度数</param>
        /// <returns>ラジアン値</returns>
        public static double DegToRad(double r)
        {
            return r * 3.14159 / 180;
        }
    }
}
