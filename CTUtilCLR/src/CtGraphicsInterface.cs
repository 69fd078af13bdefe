/*
 * These are managed wrappers around native graphics objects. CtGraphicsInterface holds a native
 * interface pointer and malloc'd scratch buffers for line points and vertex positions, normals and
 * UVs. Its World, View and Projection properties are exposed as CtMatrix4x4 values through native
 * getters and setters. CtTexture wraps a native texture with an optional Bitmap. The static
 * CtTextureManager methods look up the native singleton texture manager on every call. Both
 * disposable wrappers funnel Dispose() and their finalizers into release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CTUtilCLR
{
    public partial class CtGraphicsInterface : IDisposable
    {
        /// <summary>
        /// This is the native interface pointer that every gl_ call and texture manager lookup
        /// receives; it is set once in the constructor.
        /// </summary>
        unsafe private CT_GraphicsInterface* gi;
        private CtMaterial currentMaterial;
        unsafe private CT_UIWMCanvasCLR* canvas;

        /// <summary>
        /// Holds the capacity, in elements, of linesRenderAarray; it only ever grows.
        /// </summary>
        private int linesRenderAarraySize;
        unsafe private CT_Vector2* linesRenderAarray;

        /// <summary>
        /// One element count shared by the three parallel vertex arrays below.
        /// </summary>
        private uint vertexBufferSize;
        unsafe private CT_Vector3* pVertexPos;
        unsafe private CT_Vector3* pVertexNormals;
        unsafe private CT_Vector2* pVertexUV0s;

        unsafe private void Canvas(CT_UIWMCanvasCLR* val)
        {
            canvas = val;
        }

        /// <summary>
        /// Leaves the line buffer empty, with size 0 and a null pointer, until first requested. It
        /// allocates three parallel vertex buffers of 1024*3 = 3072 elements each.
        /// </summary>
        unsafe private void init()
        {
            linesRenderAarraySize = 0;
            linesRenderAarray = null;

            vertexBufferSize = 1024*3;
            pVertexPos = (CT_Vector3*)GeneralFuncs.malloc( (int)vertexBufferSize * sizeof(CT_Vector3) );
            pVertexNormals = (CT_Vector3*)GeneralFuncs.malloc((int)vertexBufferSize * sizeof(CT_Vector3));
            pVertexUV0s = (CT_Vector2*)GeneralFuncs.malloc((int)vertexBufferSize * sizeof(CT_Vector2));
        }

        /// <summary>
        /// Grows but never shrinks, and old contents are not kept. For example, with a capacity of
        /// 100, a request for 50 does nothing, while a request for 200 frees the old block and
        /// allocates 200 elements. A request of 0 on a fresh object leaves the pointer null.
        /// </summary>
        unsafe private void updateLinesRenderArray( int size )
        {
            if ( linesRenderAarraySize < size )
            {
                linesRenderAarraySize = size;
                if ( linesRenderAarray != null )
                {
                    GeneralFuncs.free(linesRenderAarray);
                    linesRenderAarray=null;
                }
                linesRenderAarray = (CT_Vector2*)GeneralFuncs.malloc(linesRenderAarraySize * sizeof(CT_Vector2));
            }
        }

        /// <summary>
        /// init runs first so that the buffer fields are set before the native pointer is stored.
        /// </summary>
        unsafe internal CtGraphicsInterface(CT_GraphicsInterface* gInterface, Control ctrl)
        {
            init();
            gi = gInterface;
            canvas = null;
        }

        unsafe internal CT_GraphicsInterface* ct_GraphicsInterface
        {
            get { return gi; }
        }

        unsafe internal CT_UIWMCanvasCLR* ct_Canvas
        {
            get { return canvas; }
        }

        /// <summary>
        /// Copies each UTF-16 code unit into a malloc'd block one char longer than the string and
        /// adds a terminating '\0'; for example, "ab" takes 3 chars. The caller owns the returned
        /// memory, and a null string throws on str.Length.
        /// </summary>
        unsafe internal static char* GetWStrFromSysStr(string str)
        {
            char* pStr;
            int len = str.Length;
            pStr = (char*)GeneralFuncs.malloc((len + 1) * sizeof(char));
            for (int i = 0; i < len; i++)
            {
                pStr[i] = str[i];
            }
            pStr[len] = '\0';
            return pStr;
        }
        /// <summary>
        /// Exposes the raw native pointer as an IntPtr for interop code outside this assembly.
        /// </summary>
        unsafe public IntPtr NativeGraphicsInterface
        {
            get { return (IntPtr)gi; }
        }

        #region メソッド スタブ

        unsafe private void release()
        {
            del();
        }
        #endregion

        /// <summary>
        /// Both branches call release, so the same cleanup runs from Dispose() and from the
        /// finalizer.
        /// </summary>
        unsafe protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                release();
            }
            else
            {
                // 共通言語ランタイム (CLR) が、共通言語ランタイム (CLR) によってガベージコレクションの対象とマークされているオブジェクトの 
                // ファイナライザを実行できる前に、.NETランダムアクセスメモリ(RAM) から消費するメモリ量を減らすため、ファイナライザ メソッド 
                // を呼び出して解放されなかったネイティブ関数（つまり、アプリケーション層のrelease()様関数で解放されてない）を確実に解放します。
                release();
            }
        }
        ~CtGraphicsInterface() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            // release has already run at this point, so the finalizer is suppressed to avoid a
            // second release.
            GC.SuppressFinalize(this);
        }

        unsafe public void Clear(Color color, bool target, bool depth)
        {
            // Forwards with false as the fourth argument of the longer overload.
            Clear(color, target, depth, false);
        }

        public void DrawLine(CtVector2D v0, CtVector2D v1, Color color, float width)
        {
            DrawLine(v0.X, v0.Y, v1.X, v1.Y, color, width);
        }

        /// <summary>
        /// World, View and Projection share one pattern: the getter wraps what gl_*Get returns for
        /// gi, and the setter passes value.Matrix to gl_*Set.
        /// </summary>
        unsafe public CtMatrix4x4 World
        {
            get { return new CtMatrix4x4( gl_WorldGet(gi)); }
            set 
            {
                gl_WorldSet(gi, value.Matrix);
            }
        }

        unsafe public CtMatrix4x4 View
        {
            get { return new CtMatrix4x4(gl_ViewGet(gi)); }
            set
            {
                gl_ViewSet(gi, value.Matrix);
            }
        }

        unsafe public CtMatrix4x4 Projection
        {
            get { return new CtMatrix4x4(gl_ProjectionGet(gi)); }
            set
            {
                gl_ProjectionSet(gi, value.Matrix);
            }
        }

        public CtTexture CreateRenderTarget(Size size)
        {
            // Defaults the second argument of the two-argument overload to true.
            return CreateRenderTarget(size, true);
        }

        /// <summary>
        /// A null container is ignored. Every mesh is rendered with the whole materials list, which
        /// is converted to a new array on each iteration.
        /// </summary>
        public void RenderMeshContainer(CtMeshContainer mc)
        {
            if (mc == null)
                return;

            for (int cnt = 0; cnt < mc.Meshes.Count; cnt++)
            {
                RenderMesh(mc.Meshes[cnt], mc.Materials.ToArray());
            }
        }


    }

    public partial class CtTexture : IDisposable
    {
        /// <summary>
        /// bitmap stays null when the wrapper is built from a native texture alone.
        /// </summary>
        unsafe private CT_Texture* texture;
        private System.Drawing.Bitmap bitmap;

        unsafe private void init()
        {
            texture = null;
            bitmap = null;
        }

        unsafe internal CtTexture(CT_Texture* tex, Bitmap bmp)
        {
            init();
            bitmap = bmp;
            texture = tex;
        }

        unsafe internal CtTexture(CT_Texture* tex)
        {
            init();
            texture = tex;
        }

        unsafe internal CT_Texture* ct_Texture
        {
            get { return texture; }
        }

        unsafe private void release()
        {
            deleteResource();
        }

        #region IDisposable メンバ
        unsafe protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                release();
            }
            else
            {
                // 共通言語ランタイム (CLR) が、共通言語ランタイム (CLR) によってガベージコレクションの対象とマークされているオブジェクトの 
                // ファイナライザを実行できる前に、.NETランダムアクセスメモリ(RAM) から消費するメモリ量を減らすため、ファイナライザ メソッド 
                // を呼び出して解放されなかったネイティブ関数（つまり、アプリケーション層のrelease()様関数で解放されてない）を確実に解放します。
                release();
            }
        }
        ~CtTexture() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Bitmap Bitmap
        {
            get { return bitmap; }
        }

        /// <summary>
        /// Clears the managed Bitmap reference and, when a native texture exists, asks native code
        /// to drop its bitmap resource; the texture pointer itself is kept.
        /// </summary>
        unsafe public void DeleteBitmapResource()
        {
            if (bitmap != null)
            {
                bitmap = null;
            }
            if (texture != null)
            {
                ct_texture_delete_bitmapresource(texture);
            }
        }
        #endregion
    }

    // テクスチャを管理するクラス
    public partial class CtTextureManager
    {
        // テクスチャのインデックスを取得する
        static unsafe public int GetTextureID(CtGraphicsInterface gi, CtTexture texture)
        {
            // The singleton is fetched on each call, and the native texture id is cast to int.
            CT_TextureManager* mgr = ct_texturemgr_go_singleton();
            return (int)ct_texturemgr_get_texid(mgr, gi.ct_GraphicsInterface, texture.ct_Texture);
        }

        // テクスチャを開放する
        static unsafe public void ReleaseTexture(uint index)
        {
            // index is the native texture-manager index, as returned from GetTextureID.
            CT_TextureManager* mgr =  ct_texturemgr_go_singleton();
            ct_texturemgr_release_texture(mgr, index);
        }

        // CT_TextureManager構造体のネイティブポインタ
        static unsafe public IntPtr NativeTextureManager
        {
            // Each read returns the current singleton pointer from native code.
            get { return (IntPtr)ct_texturemgr_go_singleton(); }
        }
    }
}
