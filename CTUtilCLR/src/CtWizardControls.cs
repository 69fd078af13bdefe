/*
 * Serializable vertex and face records: a vertex holds position, normal, UV, weight and
 * matrix-index arrays and an ID, while a face refers to three vertices by index and carries its
 * normal, material index and per-corner UVs.
 */
using System;

namespace CTUtilCLR
{
    [Serializable]
    public struct CtVertex
    {
        public CtVector3D Position;
        public CtVector3D Normal;
        public CtVector2D UV;
        public float[] Weight;
        public int[] MatrixIndex;
        public int VertexID;
    };
    [Serializable]
    public struct CtBufferedFace
    {
        public int VertexIndex0;
        public int VertexIndex1;
        public int VertexIndex2;
        public CtVector3D FaceNormal;
        public int MaterialIndex;
        public CtVector2D faceUV0;
        public CtVector2D faceUV1;
        public CtVector2D faceUV2;
    };
}
