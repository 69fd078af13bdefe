/*
 * Provides value types for 2D, 3D and 4D vectors and quaternions, reference types for rays and
 * planes, and a 4x4 float matrix stored in a 64-byte native block from CoffeeTimeLib.malloc. The
 * vector structs copy their floats to and from the native CT_*_c structs through pointer
 * constructors and WriteToCT_Vector, so a managed value never points into native memory.
 * CtMatrix4x4 owns its block. Its constructors allocate or adopt the block, the in-place methods
 * change it and return this for chaining, and the static factories allocate a new instance on each
 * call. Dispose or the finalizer frees the block once and nulls the pointer.
 */
using System;
using System.Collections.Generic;

namespace CTUtilCLR
{
    // 2次元ベクトルの構造体
    [Serializable]
    public partial struct CtVector2D
    {
        // Dataメンバは定義しない(Data[2]をCTMath3DLibのCT_Vector2_c構造体とみなしてコードを記述する)

        // メンバ
        private float x;        // x
        private float y;        // y

        // Constructer
        public CtVector2D(System.Drawing.PointF p)
        {
            x = p.X;
            y = p.Y;
        }
        public CtVector2D(float _x, float _y) { x = _x; y = _y; }
        /// <summary>
        /// Copies the two floats out of the native struct, and the new value keeps no reference to
        /// v.
        /// </summary>
        unsafe internal CtVector2D(CT_Vector2_c* v)
        {
            x = v->x;
            y = v->y;
        }

        // propaty
        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        /// <summary>
        /// Converts to and from System.Drawing.PointF by copying both components, and setting it
        /// replaces x and y together.
        /// </summary>
        public System.Drawing.PointF PointF
        {
            get { return new System.Drawing.PointF(x, y); }
            set
            {
                x = value.X;
                y = value.Y;
            }
        }

        // 演算子オーバーロード
        public static CtVector2D operator +(CtVector2D a, CtVector2D b)
        {
            return new CtVector2D(a.x + b.x, a.y + b.y);
        }
        public static CtVector2D operator -(CtVector2D a, CtVector2D b)
        {
            return new CtVector2D(a.x - b.x, a.y - b.y);
        }
        public static CtVector2D operator -(CtVector2D a)
        {
            return new CtVector2D(-a.x, -a.y);
        }
        public static CtVector2D operator *(float f, CtVector2D b)
        {
            return new CtVector2D(f * b.x, f * b.y);
        }
        public static CtVector2D operator *(CtVector2D b, float f)
        {
            return new CtVector2D(f * b.x, f * b.y);
        }
        /// <summary>
        /// This is a dot product, not a component-wise product: (1,2)*(3,4) = 1*3 + 2*4 = 11.
        /// </summary>
        public static float operator *(CtVector2D a, CtVector2D b)
        {
            return a.x * b.x + a.y * b.y;
        }
        /// <summary>
        /// Each component is divided by f, and f = 0 gives infinities or NaN under float rules
        /// instead of throwing.
        /// </summary>
        public static CtVector2D operator /(CtVector2D b, float f)
        {
            return new CtVector2D(b.x / f, b.y / f);
        }


        /// <summary>
        /// 自分自身の長さの2乗を取得します。
        /// </summary>
        public float LengthSq
        {
            // The squared length skips the square root, so (3,4) gives 25. It is enough when only
            // comparing lengths.
            get { return x * x + y * y; }
        }

        /// <summary>
        /// 自分自身の長さを取得します。
        /// </summary>
        public float Length
        {
            // Takes the square root of LengthSq in double and narrows it back to float, so (3,4)
            // gives sqrt(25) = 5.
            get { return (float)Math.Sqrt((double)LengthSq); }
        }

        /// <summary>
        /// ベクトルの正規化を行います。
        /// </summary>
        /// <param name="v">正規化を行いたいベクトル</param>
        /// <returns>正規化を行ったベクトル</returns>
        public static CtVector2D Normalize(CtVector2D v)
        {
            // vn is a copy because CtVector2D is a struct, so normalizing it leaves the caller's v
            // unchanged.
            CtVector2D vn = v;
            vn.Normalize();
            return vn;
        }

        /// <summary>
        /// 自分自身の正規化を行います。
        /// </summary>
        public void Normalize()
        {
            float l = Length;
            // A zero vector is left as (0,0) rather than divided by zero, while (3,4) becomes
            // (0.6,0.8).
            if (l != 0.0)
            {
                x /= l;
                y /= l;
            }
        }

        /// <summary>
        /// ゼロベクトルのインスタンスを返します
        /// </summary>
        public static CtVector2D Zero
        {
            // Returns a new value on each call, and being a struct it cannot be changed through
            // another variable.
            get { return new CtVector2D(0.0f, 0.0f); }
        }

        /// <summary>
        /// 2つのベクトル間の距離を返します
        /// </summary>
        /// <param name="a">ベクトルa</param>
        /// <param name="b">ベクトルb</param>
        /// <returns>ベクトル間の距離</returns>
        public static float GetDistance(CtVector2D a, CtVector2D b)
        {
            // GetDistance((0,0),(3,4)) = sqrt(9 + 16) = 5.
            float x = a.x - b.x;
            float y = a.y - b.y;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// 2つの線分が交差しているかを確認します
        /// </summary>
        unsafe public static bool IsIntersect(
            List<CtVector2D> list0,
            List<CtVector2D> list1,
            out int outIndex0,
            out int outIndex1,
            out CtVector2D point)
        {
            // Each list is read as a polyline in which segment i runs from list[i] to list[i+1],
            // so n points give n-1 segments. With fewer than two points in either list, the loops
            // never test a pair, and the method returns false with indices -1, -1 and point (0,0).
            bool isInter = false;
            outIndex0 = outIndex1 = -1;
            point = new CtVector2D(0.0f, 0.0f);
            for (int i = 0; i < list0.Count - 1; i++)
            {
                int i2 = i + 1;
                if (i2 >= list0.Count)
                    i2 = 0;

                for (int i3 = 0; i3 < list1.Count - 1; i3++)
                {
                    int i4 = i3 + 1;
                    if (i4 >= list1.Count)
                        i4 = 0;

                    float t, s;
                    // A pair counts only when IsIntersectionLine returns true and both t and s lie
                    // in the closed range 0 to 1, so the boundary values 0 and 1 are accepted.
                    if (IsIntersectionLine(list0[i], list0[i2], list1[i3], list1[i4], out t, out s) &&
                        0.0f <= t && t <= 1.0f &&
                        0.0f <= s && s <= 1.0f)
                    {
                        // 交差した
                        outIndex0 = i;
                        outIndex1 = i3;
                        // The point is rebuilt from list0's segment and t: with list0[i] = (0,0),
                        // list0[i2] = (4,0) and t = 0.25 it is (1,0).
                        point = Lerp(list0[i], list0[i2], t);

                        isInter = true;
                        // break leaves only the inner loop and the outer loop keeps going. If a
                        // later list0 segment also crosses, it overwrites the outputs, so the
                        // result holds the last such i and, for it, the first matching i3.
                        break;
                    }

                }
            }

            return isInter;
        }

        /// <summary>
        /// 2つのベクトルを指定した値で線形補間します
        /// </summary>
        /// <param name="v0">ベクトル0</param>
        /// <param name="v1">ベクトル1</param>
        /// <param name="t">補間値</param>
        /// <returns>補間されたベクトル</returns>
        public static CtVector2D Lerp(CtVector2D v0, CtVector2D v1, float t)
        {
            // t = 0 returns v0, t = 1 returns v1, and t outside 0 to 1 extrapolates. For example,
            // Lerp((0,0),(10,20),0.25) = (2.5,5).
            return (1.0f - t) * v0 + t * v1;
        }
    }
    // 3次元ベクトルの構造体
    [Serializable]
    public struct CtVector3D
    {
        // Dataメンバは定義しない(Data[2]をCTMath3DLibのCT_Vector3_c構造体とみなしてコードを記述する)

        // メンバ
        private float x;        // x
        private float y;        // y
        private float z;        // z

        // Constructer
        public CtVector3D(System.Drawing.Color color)
        {
            // Each 0-255 channel maps to the range 0 to 1, so R = 51 gives 0.2. Alpha is not kept,
            // and ToColor maps the values back.
            x = color.R / 255.0f;
            y = color.G / 255.0f;
            z = color.B / 255.0f;
        }
        public CtVector3D(float[] v3)
        {
            // v3 needs at least three elements or the indexing throws. Elements past index 2 are
            // ignored.
            x = v3[0];
            y = v3[1];
            z = v3[2];
        }
        public CtVector3D(float _x, float _y, float _z)
        {
            x = _x; y = _y; z = _z;
        }
        unsafe internal CtVector3D(CT_Vector3_c* v)
        {
            x = v->x;
            y = v->y;
            z = v->z;
        }
        /// <summary>
        /// Writes the three components into a caller-supplied native struct, the reverse of the
        /// pointer constructor, so ctV must point to writable memory.
        /// </summary>
        unsafe internal void WriteToCT_Vector(CT_Vector3_c* ctV)
        {
            ctV->x = x;
            ctV->y = y;
            ctV->z = z;
        }


        // propaty
        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        public float Z
        {
            get { return z; }
            set { z = value; }
        }
        /// <summary>
        /// Indices 0, 1 and 2 map to x, y and z. Any other index reads 0 and ignores writes instead
        /// of throwing.
        /// </summary>
        public float this[int i]
        {
            get
            {
                switch(i)
                {
                    case 0:
                        return x;
                    case 1:
                        return y;
                    case 2:
                        return z;
                    default:
                        return 0.0f;
                }
            }
            set
            {
                switch (i)
                {
                    case 0:
                        x = value;
                        break;
                    case 1:
                        y = value;
                        break;
                    case 2:
                        z = value;
                        break;
                    default:
                        break;
                }
            }
        }
        public float[] ToArray()
        {
            // Returns a new array on each call, so changing the array does not affect the vector.
            return new float[3] { x, y, z };
        }

        // 演算子オーバーロード
        public static CtVector3D operator +(CtVector3D a, CtVector3D b)
        {
            return new CtVector3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }
        public static CtVector3D operator -(CtVector3D a)
        {
            return new CtVector3D(-a.x, -a.y, -a.z);
        }
        public static CtVector3D operator -(CtVector3D a, CtVector3D b)
        {
            return new CtVector3D(a.x - b.x, a.y - b.y, a.z - b.z);
        }
        public static CtVector3D operator *(float f, CtVector3D b)
        {
            return new CtVector3D(f * b.x, f * b.y, f * b.z);
        }
        public static CtVector3D operator *(CtVector3D b, float f)
        {
            return new CtVector3D(f * b.x, f * b.y, f * b.z);
        }
        public static CtVector3D operator /(CtVector3D b, float f)
        {
            // As in the 2D form, dividing by zero follows float rules and gives infinities or NaN.
            return new CtVector3D(b.x / f, b.y / f, b.z / f);
        }


        /// <summary>
        /// 自分自身の長さの2乗を取得します。
        /// </summary>
        public float LengthSq
        {
            get { return x * x + y * y + z * z; }
        }

        /// <summary>
        /// 自分自身の長さを取得します。
        /// </summary>
        public float Length
        {
            get { return (float)Math.Sqrt(LengthSq); }
        }

        /// <summary>
        /// ベクトルの正規化を行います。
        /// </summary>
        /// <param name="v">正規化を行いたいベクトル</param>
        /// <returns>正規化を行ったベクトル</returns>
        public static CtVector3D Normalize(CtVector3D v)
        {
            // The struct copy means the argument stays unnormalized.
            CtVector3D vn = v;
            vn.Normalize();
            return vn;
        }

        /// <summary>
        /// 自分自身の正規化を行います。
        /// </summary>
        public void Normalize()
        {
            float l = Length;
            // A zero vector is left unchanged to avoid dividing by zero.
            if (l != 0.0)
            {
                x /= l;
                y /= l;
                z /= l;
            }
        }

        /// <summary>
        /// 文字列を返します
        /// </summary>
        public override string ToString()
        {
            // Formats the vector as "x, y, z", for example "1, 0.5, 0", using the default
            // float-to-string conversion.
            return ((x) + ", " + (y) + ", " + (z));
        }

        /// <summary>
        /// ゼロベクトルのインスタンスを返します
        /// </summary>
        public static CtVector3D Zero
        {
            get { return new CtVector3D(0.0f, 0.0f, 0.0f); }
        }

        /// <summary>
        /// 2つのベクトル間の距離を返します
        /// </summary>
        /// <param name="a">ベクトルa</param>
        /// <param name="b">ベクトルb</param>
        /// <returns>ベクトル間の距離</returns>
        public static float GetDistance(CtVector3D a, CtVector3D b)
        {
            float x = a.x - b.x;
            float y = a.y - b.y;
            float z = a.z - b.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);

        }

        /// <summary>
        /// 外積 a × b
        /// </summary>
        internal static CtVector3D Cross(CtVector3D a, CtVector3D b)
        {
            // Computes a × b by components. (1,0,0) × (0,1,0) gives (0,0,1), and swapping the
            // arguments negates the result.
            return new CtVector3D(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>
        /// ベクトルを色へ変換します
        /// </summary>
        /// <returns>変換された色</returns>
        public System.Drawing.Color ToColor()
        {
            // Each component is scaled by 255 and clamped: 0.5 gives 127 after truncation, 1.2
            // gives 255, and 0 or -0.1 gives 0. The three-argument FromArgb makes the color fully
            // opaque.
            return System.Drawing.Color.FromArgb(
                0 < x * 255 ? (255 < x * 255 ? 255 : (int)(x * 255)) : 0,
                0 < y * 255 ? (255 < y * 255 ? 255 : (int)(y * 255)) : 0,
                0 < z * 255 ? (255 < z * 255 ? 255 : (int)(z * 255)) : 0);

        }
    }
    // 4次元ベクトルの構造体
    [Serializable]
    public struct CtVector4D
    {
        // Dataメンバは定義しない(Data[2]をCTMath3DLibのCT_Vector4_c構造体とみなしてコードを記述する)

        // メンバ
        private float x;        // x
        private float y;        // y
        private float z;        // z
        private float w;        // w

        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        public float Z
        {
            get { return z; }
            set { z = value; }
        }
        public float W
        {
            get { return w; }
            set { w = value; }
        }

        // Constructer
        public CtVector4D(float _x, float _y, float _z, float _w)
        {
            // Only holds data: CtVector4D defines no arithmetic operators.
            x = _x; y = _y; z = _z; w = _w;
        }

    }
    // クォータニオン構造体
    unsafe public struct CtQuaternion
    {
        // Dataメンバは定義しない(Data[2]をCTMath3DLibのCT_Quaternion_c構造体とみなしてコードを記述する)

        private float x, y, z, w;

        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        public float Z
        {
            get { return z; }
            set { z = value; }
        }
        public float W
        {
            get { return w; }
            set { w = value; }
        }

        // Constructer
        public CtQuaternion(float _x, float _y, float _z, float _w)
        {
            x = _x; y = _y; z = _z; w = _w;
        }

        /// <summary>
        /// 自分自身の長さを取得します。
        /// </summary>
        public float Length
        {
            // Takes the four-component norm through CoffeeTimeLib.sqrtf, so (0,0,0,2) gives 2.
            get { return CoffeeTimeLib.sqrtf(x * x + y * y + z * z + w * w); }
        }

        /// <summary>
        /// 自分自身の正規化を行います。
        /// </summary>
        public void Normalize()
        {
            float l = Length;
            // A zero quaternion is left unchanged, while (0,0,0,2) becomes (0,0,0,1).
            if (l > 0.0)
            {
                x /= l;
                y /= l;
                z /= l;
                w /= l;
            }
        }

    }
    // レイ構造体
    [Serializable]
    public class CtRay
    {
        /// <summary>
        /// CtRay is a class, so every reference to one instance shares these fields, unlike the
        /// vector structs they hold.
        /// </summary>
        private CtVector3D pos;        // 位置
        private CtVector3D dir;        // 方向

        // propaty
        public CtVector3D Position
        {
            get { return pos; }
            set { pos = value; }
        }
        public CtVector3D Direction
        {
            get { return dir; }
            set { dir = value; }
        }

        // Constructer
        unsafe internal CtRay(CT_Ray_c* ray)
        {
            // Copies from the position and direction fields inside the native ray through their
            // addresses, and the new object keeps no pointer to ray.
            Position = new CtVector3D(&ray->position);
            Direction = new CtVector3D(&ray->direction);
        }
        public CtRay(CtVector3D pos, CtVector3D dir) { Position = pos; Direction = dir; }
        /// <summary>
        /// The parameterless form leaves both vectors at (0,0,0).
        /// </summary>
        public CtRay() { }

        /// <summary>
        /// 現在のレイから指定したスカラ値離れた位置のベクトルを取得します。
        /// </summary>
        public CtVector3D GetPoint(float t)
        {
            // Direction is not normalized here, so t counts in multiples of its length: pos
            // (1,0,0), dir (0,2,0) and t = 3 give (1,6,0).
            return Position + t * Direction;
        }
    }
    // 平面構造体
    [Serializable]
    public class CtPlane
    {
        private CtVector3D pos;             // 位置
        private CtVector3D norm;            // 法線

        // propaty
        public CtVector3D Position
        {
            get { return pos; }
            set { pos = value; }
        }
        public CtVector3D Normal
        {
            get { return norm; }
            set { norm = value; }
        }

        //Constructer
        public CtPlane(CtVector3D pos, CtVector3D norm) { Position = pos; Normal = norm; }
        /// <summary>
        /// Leaves Position and Normal at (0,0,0), and this class never normalizes Normal.
        /// </summary>
        public CtPlane() { }
    }
    /// <summary>
    /// 4x4float 行列クラス
    /// 
    /// OpenGLの座標変換に準拠する
    /// 例)
    /// p1 = (a11 a12 a13 a14) (p.x)
    ///  x= (a21 a22 a23 a24) (p.y)
    ///  x= (a31 a32 a33 a34) (p.z)
    ///  x= (a41 a42 a43 a44) (1.0)
    /// 
    /// </summary>
    [Serializable]
    unsafe public partial class CtMatrix4x4 : IDisposable   // マネージ、アンマネージ リソースを解放するため
    {
        // Dataメンバは定義しない(Data[16]をCTMath3DLibのCT_Matrix4x4_c構造体とみなしてコードを記述する)
        internal CT_Matrix4x4_c* mat;
        /// <summary>
        /// 4x4行列のポインタ表現を返します
        /// </summary>
        internal CT_Matrix4x4_c* Matrix
        {
            // Hands out the raw pointer without copying. It becomes null after Dispose, so callers
            // must not keep it past the matrix's lifetime.
            get { return mat; }
        }

        public CtMatrix4x4(CtMatrix4x4 baseMat)
        {
            // The 64 bytes hold 16 floats of 4 bytes each. The copy gets its own block, so later
            // changes to either matrix leave the other alone.
            mat = (CT_Matrix4x4_c*)CoffeeTimeLib.malloc(64u);
            CoffeeTimeLib.CT_M4x4_Copy(mat, baseMat.mat);
        }
        public CtMatrix4x4()
        {
            // The block is allocated but not filled here. UnitMatrix, Translate, Scale and
            // Perspective fill it right after construction, and other callers need CopyFrom or a
            // CoffeeTimeLib setter before reading it.
            mat = (CT_Matrix4x4_c*)CoffeeTimeLib.malloc(64u);
        }
        // Constructer
        internal CtMatrix4x4(CT_Matrix4x4_c* m)
        {
            // Adopts m without copying. This instance frees m on Dispose or finalization, so m
            // must be a block CoffeeTimeLib.free accepts, and no other owner may free it.
            mat = m;
        }
        ~CtMatrix4x4()
        {
            // This is the cleanup path for matrices that are never disposed, such as the
            // temporaries made by the FromLeft and FromRight methods.
            Dispose(false);
        }
        public void CopyFrom(float[] floatArray)
        {
            // 16要素でなかったらエラー。
            if (floatArray.Length != 16)
            {
                // An array of the wrong length is ignored silently and the matrix keeps its
                // previous contents. A null array throws when Length is read.
                return;
            }
            // After Dispose, mat is null and nothing is written.
            if (mat != null)
            {
                // Floats are stored in array order, so floatArray[i] lands at offset i and
                // GetArray returns the same 16 values.
                for (int i = 0; i < 16; i++)
                {
                    *((float*)mat + i) = floatArray[i];
                }
            }
        }
        // デストラクタ (必要に応じてアンマネージ リソースを解放します)
        private void DisposeUnmanaged()
        {
            // The null check and the nulling of the pointer make a second call do nothing.
            if (mat != null)
            {
                // アンマネージ リソースの解放
                CoffeeTimeLib.free(mat);
                mat = null;
            }
        }
        private void DisposeManaged()
        {
            if (mat != null)
            {
                // アンマネージ リソースの解放
                CoffeeTimeLib.free(mat);
                mat = null;
            }
        }

        /// <summary>
        /// (x, y, z) * f のみ計算する
        /// </summary>
        public void Mul4x3(float f)
        {
            *((float*)mat + 0) *= f;
            *((float*)mat + 1) *= f;
            *((float*)mat + 2) *= f;
            *((float*)mat + 4) *= f;
            *((float*)mat + 5) *= f;
            *((float*)mat + 6) *= f;
            *((float*)mat + 8) *= f;
            *((float*)mat + 9) *= f;
            *((float*)mat + 10) *= f;
            *((float*)mat + 12) *= f;
            *((float*)mat + 13) *= f;
            *((float*)mat + 14) *= f;

        }
        /// <summary>
        /// (x, y, z) * f のみ計算し、mulに加算する
        /// </summary>
        /// <param name="mul"></param>
        /// <param name="f"></param>
        public void AddMul4x3(CtMatrix4x4 mul, float f)
        {
            *((float*)mat + 0) += *((float*)mul.mat + 0) * f;
            *((float*)mat + 1) += *((float*)mul.mat + 1) * f;
            *((float*)mat + 2) += *((float*)mul.mat + 2) * f;
            *((float*)mat + 4) += *((float*)mul.mat + 4) * f;
            *((float*)mat + 5) += *((float*)mul.mat + 5) * f;
            *((float*)mat + 6) += *((float*)mul.mat + 6) * f;
            *((float*)mat + 8) += *((float*)mul.mat + 8) * f;
            *((float*)mat + 9) += *((float*)mul.mat + 9) * f;
            *((float*)mat + 10) += *((float*)mul.mat + 10) * f;
            *((float*)mat + 12) += *((float*)mul.mat + 12) * f;
            *((float*)mat + 13) += *((float*)mul.mat + 13) * f;
            *((float*)mat + 14) += *((float*)mul.mat + 14) * f;

        }

        public float[] GetArray()
        {
            float[] tmp = new float[16];
            for (int i = 0; i < 16; i++)
            {
                // Reads the 16 floats in storage order into a new managed array, so mat must still
                // be allocated.
                tmp[i] = *((float*)mat + i);
            }
            return tmp;
        }

        /// <summary>
        /// 行列を転置します
        /// </summary>
        unsafe public void Transpose()
        {
            // Transposes the native block in place.
            CoffeeTimeLib.CT_M4x4_Transpose(mat);
        }

        #region 演算子オーバーロードによる演算
        public static CtMatrix4x4 operator *(CtMatrix4x4 m1, CtMatrix4x4 m2)
        {
            // Allocates a new result matrix through MulM4xM4 and leaves both operands unchanged.
            return MulM4xM4(m1, m2);
        }
        public static CtVector3D operator *(CtVector3D v, CtMatrix4x4 m)
        {
            return Mulv3xM4(v, m);
        }
        public CtMatrix4x4 MulTo(CtMatrix4x4 m1)
        {
            // Updates this matrix in place and returns the same object, unlike operator *, which
            // allocates a result.
            CoffeeTimeLib.CT_M4x4_MulTo(mat, m1.mat);
            return this;
        }
        #endregion

        #region インスタンスメソッドによる行列演算
        public CtMatrix4x4 TranslateFromLeft(CtVector3D v)
        {
            // m is a newly allocated temporary that is not disposed here, so its block is freed
            // when its finalizer runs. The same holds in the other FromLeft and FromRight methods.
            CtMatrix4x4 m = Translate(v);
            // The Left and Right variants differ only in which CoffeeTimeLib multiply they call
            // and in the argument order. this is returned so that calls can be chained.
            CoffeeTimeLib.CT_M4x4_MulFromLeft(m.mat, this.mat);
            return this;
        }
        public CtMatrix4x4 TranslateFromRight(CtVector3D v)
        {
            CtMatrix4x4 m = Translate(v);
            CoffeeTimeLib.CT_M4x4_MulTo(mat, m.mat);
            return this;
        }
        public CtMatrix4x4 ScaleFromLeft(float x, float y, float z)
        {
            CtMatrix4x4 m = Scale(x, y, z);
            CoffeeTimeLib.CT_M4x4_MulFromLeft(m.mat, this.mat);
            return this;
        }
        public CtMatrix4x4 ScaleFromRight(float x, float y, float z)
        {
            CtMatrix4x4 m = Scale(x, y, z);
            CoffeeTimeLib.CT_M4x4_MulTo(mat, m.mat);
            return this;
        }
        /// <summary>
        /// ベクトルなどを現在の座標系の行列から回転させる(backgroundMatrix * Rotate)
        /// </summary>
        public CtMatrix4x4 RotateFromLeft(CtVector3D ax, double radtheta)
        {
            CtMatrix4x4 m = Rotate(ax, radtheta);
            CoffeeTimeLib.CT_M4x4_MulFromLeft(m.mat, this.mat);
            return this;
        }
        /// <summary>
        /// ベクトルなどを座標系行列ごと回転させる(Rotate * backgroundMatrix)
        /// </summary>
        /// <param name="ax"></param>
        /// <param name="radtheta"></param>
        /// <returns></returns>
        public CtMatrix4x4 RotateFromRight(CtVector3D ax, double radtheta)
        {
            CtMatrix4x4 m = Rotate(ax, radtheta);
            CoffeeTimeLib.CT_M4x4_MulTo(mat, m.mat);
            return this;
        }
        #endregion

        #region インスタンス生成を伴う静的メソッドによる行列演算(newが入る静的メソッドのみ。)
        /// <summary>
        /// 行列同士の乗算を行います (Mul4xM4)。戻り値を使います。
        /// </summary>
        public static CtMatrix4x4 MulM4xM4(CtMatrix4x4 m1, CtMatrix4x4 m2)
        {

            // The returned CtMatrix4x4 adopts the new block and from then on owns and frees it.
            var m3 = (CT_Matrix4x4_c*)CoffeeTimeLib.malloc(64u);
            CoffeeTimeLib.CT_M4x4_Mul_M4xM4(m3, m1.Matrix, m2.Matrix);
            return new CtMatrix4x4(m3);
        }
        /// <summary>
        /// 現在の行列の逆行列を求める。行列の状態によって求められない場合が有る。
        /// </summary>
        public static float Inverse(CtMatrix4x4 m)
        {
            // Passes m's own block to CT_M4x4_Inverse and returns its float result. Unlike the
            // other static methods in this region, it allocates no matrix.
            return CoffeeTimeLib.CT_M4x4_Inverse(m.Matrix);
        }
        /// <summary>
        /// 単位行列の作成
        /// </summary>
        unsafe public static CtMatrix4x4 UnitMatrix()
        {
            CtMatrix4x4 result = new CtMatrix4x4();
            // Each factory allocates a new 64-byte matrix and lets CoffeeTimeLib fill it, so every
            // call gives an independent object that the caller should dispose.
            CoffeeTimeLib.CT_M4x4_UnitMatrix(result.Matrix);
            return result;
        }
        /// <summary>
        /// 平行移動行列の作成
        /// </summary>
        unsafe public static CtMatrix4x4 Translate(CtVector3D v)
        {
            CtMatrix4x4 result = new CtMatrix4x4();
            CoffeeTimeLib.CT_M4x4_Translate(result.Matrix, v.X, v.Y, v.Z);
            return result;
        }
        unsafe public static CtMatrix4x4 Translate(float x, float y, float z)
        {
            CtMatrix4x4 result = new CtMatrix4x4();
            CoffeeTimeLib.CT_M4x4_Translate(result.Matrix, x, y, z);
            return result;
        }
        /// <summary>
        /// スケーリング行列の作成
        /// </summary>
        unsafe public static CtMatrix4x4 Scale(float x, float y, float z)
        {
            CtMatrix4x4 result = new CtMatrix4x4();
            CoffeeTimeLib.CT_M4x4_Scale(result.Matrix, x, y, z);
            return result;
        }
        /// <summary>
        /// 視体積からスクリーン座標行列の作成
        /// </summary>
        unsafe public static CtMatrix4x4 Perspective(double field, float aspect, float znear, float zfar)
        {

            CtMatrix4x4 result = new CtMatrix4x4();
            // field is passed as a double and the other three as floats, exactly as received.
            CoffeeTimeLib.CT_M4x4_Perspective(result.Matrix, field, aspect, znear, zfar);
            return result;
        }
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Either branch ends in CoffeeTimeLib.free and nulls mat, so the block is released
            // only once, whichever path runs first.
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                DisposeUnmanaged();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Suppressing the finalizer after an explicit Dispose keeps it from running later for
            // this object.
            GC.SuppressFinalize(this);
        }
    }

}
