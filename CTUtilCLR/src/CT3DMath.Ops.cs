/*
 * Solves the intersection of two 2D lines and applies 4x4 matrices to 3D points and normals. The
 * intersection uses 2D cross products and returns the parameters t and s, not the point. The
 * matrix helpers read a CtMatrix4x4's native 16 floats in row-major order, with the translation in
 * elements 12 to 14. Rotate builds its matrices for the same row-vector convention, v' = v * M.
 */
using System;

namespace CTUtilCLR
{
    public partial struct CtVector2D
    {
        /// <summary>
        /// 2直線の交点を求めます。交点 = p0 + t(p1 - p0) = q0 + s(q1 - q0)。平行なら false。
        /// </summary>
        public static bool IsIntersectionLine(CtVector2D p0, CtVector2D p1, CtVector2D q0, CtVector2D q1, out float t, out float s)
        {
            CtVector2D r = p1 - p0;
            CtVector2D d = q1 - q0;
            CtVector2D w = q0 - p0;
            // denom is the 2D cross product r × d. It is exactly zero only when the lines are
            // parallel or a segment has zero length; nearly parallel lines pass and give very
            // large t and s.
            float denom = r.x * d.y - r.y * d.x;
            if (denom == 0.0f)
            {
                t = s = 0.0f;
                return false;
            }
            // Cramer's rule gives t = (w × d) / denom and s = (w × r) / denom. Example: p0 (0,0),
            // p1 (2,0), q0 (1,-1), q1 (1,1) give r (2,0), d (0,2), w (1,-1) and denom 4, so t =
            // 0.5 and s = 0.5, meeting at (1,0).
            t = (w.x * d.y - w.y * d.x) / denom;
            s = (w.x * r.y - w.y * r.x) / denom;
            return true;
        }
    }

    unsafe public partial class CtMatrix4x4
    {
        public void CopyFrom(CtMatrix4x4 m)
        {
            CoffeeTimeLib.CT_M4x4_Copy(mat, m.mat);
        }

        /// <summary>
        /// 任意軸回転行列の作成 (右ねじ方向、v' = v * M)
        /// </summary>
        public static CtMatrix4x4 Rotate(CtVector3D ax, double radtheta)
        {
            CtVector3D a = CtVector3D.Normalize(ax);
            float c = (float)Math.Cos(radtheta), s = (float)Math.Sin(radtheta), t = 1.0f - c;
            float x = a.X, y = a.Y, z = a.Z;
            CtMatrix4x4 result = new CtMatrix4x4();
            // Rodrigues' rotation is written transposed so a row vector multiplies it. Example:
            // for axis z and pi/2, c = 0 and s = 1, so row 0 is (0,1,0) and (1,0,0) turns to
            // (0,1,0).
            result.CopyFrom(new float[16] {
                t * x * x + c,     t * x * y + s * z, t * x * z - s * y, 0.0f,
                t * x * y - s * z, t * y * y + c,     t * y * z + s * x, 0.0f,
                t * x * z + s * y, t * y * z - s * x, t * z * z + c,     0.0f,
                0.0f, 0.0f, 0.0f, 1.0f });
            return result;
        }

        /// <summary>
        /// 位置ベクトル (x, y, z, 1) * M
        /// </summary>
        public static CtVector3D Mulv3xM4(CtVector3D v, CtMatrix4x4 m)
        {
            float* p = (float*)m.mat;
            // Using w = 1 adds the translation row p[12..14].
            return new CtVector3D(
                v.X * p[0] + v.Y * p[4] + v.Z * p[8] + p[12],
                v.X * p[1] + v.Y * p[5] + v.Z * p[9] + p[13],
                v.X * p[2] + v.Y * p[6] + v.Z * p[10] + p[14]);
        }

        /// <summary>
        /// 法線ベクトル (x, y, z, 0) * M を正規化して返します
        /// </summary>
        public static CtVector3D Mulv3xM4N(CtVector3D v, CtMatrix4x4 m)
        {
            float* p = (float*)m.mat;
            // Using w = 0 skips the translation, and the result is normalized because scaling in M
            // would change its length.
            return CtVector3D.Normalize(new CtVector3D(
                v.X * p[0] + v.Y * p[4] + v.Z * p[8],
                v.X * p[1] + v.Y * p[5] + v.Z * p[9],
                v.X * p[2] + v.Y * p[6] + v.Z * p[10]));
        }
    }
}
