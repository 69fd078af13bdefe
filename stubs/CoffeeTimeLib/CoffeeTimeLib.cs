// Stand-in for CoffeeTimeLib, the native 3D engine that CTUtilCLR wraps (a renderer: not rebuilt).
// It holds the structs the wrappers read and write, one heap, real 4x4 matrix math (row vectors,
// v' = v * M, index r*4+c, translation in [12],[13],[14]), and engine objects that keep the state
// the wrappers read back. It draws nothing; the window manager dispatches no mouse event; the Wacom
// touch device and the native wizard dialog are not there.
global using static CTUtilCLR.NativeMethods;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CTUtilCLR
{
    public struct HWND__ { public int unused; }
    internal struct CT_Vector2_c { public float x, y; }
    internal struct CT_Vector3_c { public float x, y, z; }
    internal struct CT_Vector2 { public float x, y; }
    internal struct CT_Vector3 { public float x, y, z; }
    internal struct CT_Color_c { public float r, g, b, a; }
    internal unsafe struct CT_Matrix4x4_c { public fixed float m[16]; }
    internal struct CT_Ray_c { public CT_Vector3_c position, direction; }
    internal enum CT_CameraType { Perspective = 0, Ortho = 1 }
    internal enum CT_DialogResult { OK = 1, Cancel = 2 }
    internal enum _WacomMTError { WMTErrorSuccess = 0, WMTErrorDriverNotFound = 1 }

    internal struct CT_Camera
    {
        public CT_Vector3_c position, target, up;
        public float fieldOfView, aspect, zNear, zFar;
        public CT_CameraType cameraType;
        public CT_Matrix4x4_c view, projection;
    }
    internal struct CT_CameraController
    {
        public CT_Vector3_c position, target, up;
        public double fov;
        public float aspect, nearClip, farClip;
        public CT_CameraType cameraType;
    }
    internal unsafe struct CT_Material_c
    {
        public CT_Color_c diffuse, ambient, specular;
        public float specularPower;
        public int culling;
        public fixed char texFileName[260];
        public int textureIdNumber;
    }
    internal unsafe struct CT_VertexPNUv4_c
    {
        public CT_Vector3_c position, normal;
        public CT_Vector2_c uv;
        public fixed float weights[4];
        public fixed int matrixBlendIndices[4];
    }
    internal struct CT_BufferedFace_c { public int materialIndex, vertexIndex0, vertexIndex1, vertexIndex2; }
    internal unsafe struct CT_BasicBufferedMesh
    {
        public CT_VertexPNUv4_c* bufferedVertices;
        public uint bufferedVerticesCount;
        public CT_BufferedFace_c* bufferedFaces;
        public uint bufferedFacesCount;
    }
    internal unsafe struct CT_MeshContainer { public CT_BasicBufferedMesh* meshes; public uint meshCount; }
    internal unsafe struct CT_Bone_c
    {
        public fixed char name[64];
        public CT_Matrix4x4_c offsetMatrix, initMatrix, transformMatrix;
        public uint matrixIndex;
        public int attribute;
    }
    internal unsafe struct CT_Fft { public int rx; public float* re; public float* im; }
    internal struct CT_MouseEventArgs { public int leftButton, rightButton, middleButton; public float x, y, z; }
    internal struct CT_EventArgs { public int unused; }
    internal struct CT_CheckEventArgs { public int isChecked; }
    internal struct CT_GraphicsInterface
    {
        public CT_Matrix4x4_c world, view, projection;
        public float canvasWidth, canvasHeight;
        public int isDrawing, is3DRendering;
        public uint presentCount;
    }
    public unsafe struct CT_UIWMCanvasCLR { internal CT_GraphicsInterface* gi; internal HWND__* hwnd; }
    internal struct CT_Texture { public int width, height, hasBitmap; }
    internal struct CT_TextureManager { public uint nextId; }
    public struct CT_WindowManager { internal float width, height; internal int isReceveMouseEvent; }
    internal struct CT_WMWideget { public int unused; }
    internal struct CT_WMWindow { public int unused; }
    internal struct CT_WMCheckButton { public int isChecked; }
    internal struct CT_WMSliderBar { public int isShowLabel, isShowValue; }
    internal struct CT_WMMenu { public int unused; }
    internal struct CT_UIWindow { public int unused; }
    internal struct CT_UIWizardWindow { public int unused; }
    internal struct tWAVEFORMATEX
    {
        public ushort wFormatTag, nChannels;
        public uint nSamplesPerSec, nAvgBytesPerSec;
        public ushort nBlockAlign, wBitsPerSample, cbSize;
    }

    /// <summary>The engine's library functions: its heap and its matrix math.</summary>
    internal static unsafe class CoffeeTimeLib
    {
        public static void* malloc(uint size) { return GeneralFuncs.malloc((int)size); }
        public static void free(void* p) { GeneralFuncs.free(p); }
        public static void CT_InitCoffeeTimeLib(void* param) { }
        public static void CT_ExitCoffeeTimeLib() { }
        public static float sqrtf(float f) { return (float)Math.Sqrt(f); }
        public static int rx(CT_Fft* fft) { return fft->rx; }

        public static void CT_M4x4_Copy(CT_Matrix4x4_c* dst, CT_Matrix4x4_c* src) { *dst = *src; }
        public static void CT_M4x4_UnitMatrix(CT_Matrix4x4_c* m)
        {
            for (int i = 0; i < 16; i++) m->m[i] = (i % 5 == 0) ? 1.0f : 0.0f;
        }
        public static void CT_M4x4_Mul_M4xM4(CT_Matrix4x4_c* o, CT_Matrix4x4_c* a, CT_Matrix4x4_c* b)
        {
            CT_Matrix4x4_c r;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float s = 0.0f;
                    for (int k = 0; k < 4; k++) s += a->m[i * 4 + k] * b->m[k * 4 + j];
                    r.m[i * 4 + j] = s;
                }
            *o = r;
        }
        public static void CT_M4x4_MulTo(CT_Matrix4x4_c* a, CT_Matrix4x4_c* b) { CT_M4x4_Mul_M4xM4(a, a, b); }
        public static void CT_M4x4_MulFromLeft(CT_Matrix4x4_c* a, CT_Matrix4x4_c* b) { CT_M4x4_Mul_M4xM4(b, a, b); }
        public static void CT_M4x4_Transpose(CT_Matrix4x4_c* m)
        {
            for (int i = 0; i < 4; i++)
                for (int j = i + 1; j < 4; j++)
                {
                    float t = m->m[i * 4 + j];
                    m->m[i * 4 + j] = m->m[j * 4 + i];
                    m->m[j * 4 + i] = t;
                }
        }
        public static void CT_M4x4_Translate(CT_Matrix4x4_c* m, float x, float y, float z)
        {
            CT_M4x4_UnitMatrix(m);
            m->m[12] = x; m->m[13] = y; m->m[14] = z;
        }
        public static void CT_M4x4_Scale(CT_Matrix4x4_c* m, float x, float y, float z)
        {
            CT_M4x4_UnitMatrix(m);
            m->m[0] = x; m->m[5] = y; m->m[10] = z;
        }
        /// <summary>Inverts in place by Gauss-Jordan elimination; returns the determinant (0 leaves m as it was).</summary>
        public static float CT_M4x4_Inverse(CT_Matrix4x4_c* m)
        {
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) { a[i, j] = m->m[i * 4 + j]; a[i, j + 4] = (i == j) ? 1 : 0; }
            double det = 1.0;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-12) return 0.0f;
                if (p != c) { det = -det; for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; } }
                double d = a[c, c];
                det *= d;
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                }
            }
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) m->m[i * 4 + j] = (float)a[i, j + 4];
            return (float)det;
        }
        /// <summary>Left-handed perspective projection for row vectors; fovY in radians.</summary>
        public static void CT_M4x4_Perspective(CT_Matrix4x4_c* m, double fovY, float aspect, float zn, float zf)
        {
            for (int i = 0; i < 16; i++) m->m[i] = 0.0f;
            float yScale = (float)(1.0 / Math.Tan(fovY / 2.0));
            m->m[0] = yScale / aspect;
            m->m[5] = yScale;
            m->m[10] = zf / (zf - zn);
            m->m[11] = 1.0f;
            m->m[14] = -zn * zf / (zf - zn);
        }
    }

    /// <summary>The engine's general heap; CoffeeTimeLib and NativeMethods share it.</summary>
    internal static unsafe class GeneralFuncs
    {
        /// <summary>
        /// Every block comes back zero-filled here, which C's malloc does not do: its new memory
        /// holds undetermined values.
        /// </summary>
        public static void* malloc(int size)
        {
            void* p = (void*)Marshal.AllocHGlobal(size);
            byte* b = (byte*)p;
            for (int i = 0; i < size; i++) b[i] = 0;
            return p;
        }
        public static void free(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
    }

    internal static unsafe class CTUtilAPI
    {
        /// <summary>The native wizard dialog is not there: nothing is shown.</summary>
        public static CT_DialogResult WidgetManager_ShowDialog(CT_UIWindow* window, HWND__* owner) { return CT_DialogResult.Cancel; }
    }

    internal static unsafe class NativeMethods
    {
        public static void free(void* p) { GeneralFuncs.free(p); }

        public static CT_CameraType ct_camCtrl_cameraType(CT_CameraController* c) { return c->cameraType; }
        public static void ct_camCtrl_setCameraType(CT_CameraController* c, CT_CameraType t) { c->cameraType = t; }
        public static float ct_camCtrl_aspect(CT_CameraController* c) { return c->aspect; }
        public static void ct_camCtrl_setAspect(CT_CameraController* c, float a) { c->aspect = a; }
        public static double ct_camCtrl_fov(CT_CameraController* c) { return c->fov; }
        public static void ct_camCtrl_setFov(CT_CameraController* c, double f) { c->fov = f; }
        public static float ct_camCtrl_nearClip(CT_CameraController* c) { return c->nearClip; }
        public static float ct_camCtrl_farClip(CT_CameraController* c) { return c->farClip; }
        /// <summary>Moves the position z units toward the target, never closer than the near clip.</summary>
        public static void ct_camCtrl_zoom(CT_CameraController* c, float z)
        {
            float dx = c->target.x - c->position.x, dy = c->target.y - c->position.y, dz = c->target.z - c->position.z;
            float len = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (len == 0.0f) return;
            float newLen = Math.Max(len - z, c->nearClip);
            float f = 1.0f - newLen / len;
            c->position.x += dx * f; c->position.y += dy * f; c->position.z += dz * f;
        }
        /// <summary>Computes the camera's left-handed look-at view matrix and its projection.</summary>
        public static void ct_camera_setParam(CT_Camera* cam)
        {
            CT_Vector3_c z = sub(cam->target, cam->position); normalize(&z);
            CT_Vector3_c x = cross(cam->up, z); normalize(&x);
            CT_Vector3_c y = cross(z, x);
            CT_Matrix4x4_c* v = &cam->view;
            CoffeeTimeLib.CT_M4x4_UnitMatrix(v);
            v->m[0] = x.x; v->m[1] = y.x; v->m[2] = z.x;
            v->m[4] = x.y; v->m[5] = y.y; v->m[6] = z.y;
            v->m[8] = x.z; v->m[9] = y.z; v->m[10] = z.z;
            v->m[12] = -dot(x, cam->position); v->m[13] = -dot(y, cam->position); v->m[14] = -dot(z, cam->position);
            CoffeeTimeLib.CT_M4x4_Perspective(&cam->projection, cam->fieldOfView, cam->aspect, cam->zNear, cam->zFar);
        }
        static CT_Vector3_c sub(CT_Vector3_c a, CT_Vector3_c b) { return new CT_Vector3_c { x = a.x - b.x, y = a.y - b.y, z = a.z - b.z }; }
        static CT_Vector3_c cross(CT_Vector3_c a, CT_Vector3_c b) { return new CT_Vector3_c { x = a.y * b.z - a.z * b.y, y = a.z * b.x - a.x * b.z, z = a.x * b.y - a.y * b.x }; }
        static float dot(CT_Vector3_c a, CT_Vector3_c b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        static void normalize(CT_Vector3_c* v)
        {
            float l = (float)Math.Sqrt(dot(*v, *v));
            if (l != 0.0f) { v->x /= l; v->y /= l; v->z /= l; }
        }

        public static CT_GraphicsInterface* ct_graphicsinterface_create()
        {
            CT_GraphicsInterface* gi = (CT_GraphicsInterface*)GeneralFuncs.malloc(sizeof(CT_GraphicsInterface));
            CoffeeTimeLib.CT_M4x4_UnitMatrix(&gi->world);
            CoffeeTimeLib.CT_M4x4_UnitMatrix(&gi->view);
            CoffeeTimeLib.CT_M4x4_UnitMatrix(&gi->projection);
            return gi;
        }
        static CT_Matrix4x4_c* copyOf(CT_Matrix4x4_c* m)
        {
            CT_Matrix4x4_c* r = (CT_Matrix4x4_c*)GeneralFuncs.malloc(sizeof(CT_Matrix4x4_c));
            *r = *m;
            return r;
        }
        public static CT_Matrix4x4_c* gl_WorldGet(CT_GraphicsInterface* gi) { return copyOf(&gi->world); }
        public static CT_Matrix4x4_c* gl_ViewGet(CT_GraphicsInterface* gi) { return copyOf(&gi->view); }
        public static CT_Matrix4x4_c* gl_ProjectionGet(CT_GraphicsInterface* gi) { return copyOf(&gi->projection); }
        public static void gl_WorldSet(CT_GraphicsInterface* gi, CT_Matrix4x4_c* m) { gi->world = *m; }
        public static void gl_ViewSet(CT_GraphicsInterface* gi, CT_Matrix4x4_c* m) { gi->view = *m; }
        public static void gl_ProjectionSet(CT_GraphicsInterface* gi, CT_Matrix4x4_c* m) { gi->projection = *m; }

        static CT_TextureManager textureManager;
        static readonly Dictionary<long, uint> textureIds = new Dictionary<long, uint>();
        public static CT_TextureManager* ct_texturemgr_go_singleton()
        {
            fixed (CT_TextureManager* p = &textureManager) return p;
        }
        /// <summary>Gives each texture one id per graphics interface, from 1 up.</summary>
        public static uint ct_texturemgr_get_texid(CT_TextureManager* mgr, CT_GraphicsInterface* gi, CT_Texture* tex)
        {
            long key = ((long)gi * 31) ^ (long)tex;
            uint id;
            if (!textureIds.TryGetValue(key, out id)) textureIds[key] = id = ++mgr->nextId;
            return id;
        }
        public static void ct_texturemgr_release_texture(CT_TextureManager* mgr, uint index)
        {
            foreach (var kv in new List<KeyValuePair<long, uint>>(textureIds))
                if (kv.Value == index) textureIds.Remove(kv.Key);
        }
        public static void ct_texture_delete_bitmapresource(CT_Texture* tex) { tex->hasBitmap = 0; }

        public static CT_UIWMCanvasCLR* ct_uiwmcanvasclr_create(HWND__* hwnd)
        {
            CT_UIWMCanvasCLR* c = (CT_UIWMCanvasCLR*)GeneralFuncs.malloc(sizeof(CT_UIWMCanvasCLR));
            c->hwnd = hwnd;
            c->gi = ct_graphicsinterface_create();
            return c;
        }
        /// <summary>Frees the canvas; the graphics interface it made belongs to its wrapper.</summary>
        public static void ct_uiwmcanvasclr_Dispose(CT_UIWMCanvasCLR* c, int disposing) { GeneralFuncs.free(c); }

        public static bool CtWindowManager_IsReceveMouseEvent(CT_WindowManager* wm) { return wm->isReceveMouseEvent != 0; }
        public static void CtWindowManager_IsReceveMouseEvent(CT_WindowManager* wm, bool value) { wm->isReceveMouseEvent = value ? 1 : 0; }
        /// <summary>No widget is there to take a mouse event.</summary>
        public static int CtWindowManager_MouseEvent(CT_WindowManager* wm, int kind, CT_MouseEventArgs* args) { return -1; }
        public static bool CT_WMCheckButton_isChecked(CT_WMCheckButton* cb) { return cb->isChecked != 0; }
        public static void CT_WMCheckButton_isChecked(CT_WMCheckButton* cb, bool value) { cb->isChecked = value ? 1 : 0; }
        public static bool CT_WMSliderBar_isShowLabel(CT_WMSliderBar* s) { return s->isShowLabel != 0; }
        public static void CT_WMSliderBar_isShowLabel(CT_WMSliderBar* s, bool value) { s->isShowLabel = value ? 1 : 0; }
        public static bool CT_WMSliderBar_isShowValue(CT_WMSliderBar* s) { return s->isShowValue != 0; }
        public static void CT_WMSliderBar_isShowValue(CT_WMSliderBar* s, bool value) { s->isShowValue = value ? 1 : 0; }

        /// <summary>The Wacom touch device is not there.</summary>
        public static void WacomMTQuit() { }
    }
}
