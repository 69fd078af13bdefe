/*
 * Keeps graphics state in a native struct gi. The draw calls here only set flags on it, count
 * presents or copy line and vertex data into native buffers that this object owns. del frees those
 * buffers and gi, then nulls each pointer. The file also holds the native-release helpers of
 * CtTexture, CtFFT and CtModelFileLoader. It includes CTWMCanvas as well, which creates its native
 * canvas and graphics interface in Init and pushes its client size to that interface on every
 * resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CTUtilCLR
{
    public partial class CtGraphicsInterface
    {
        /// <summary>
        /// Creates a new native interface and hands it, with the control, to the private
        /// constructor.
        /// </summary>
        unsafe public CtGraphicsInterface(Control ctrl, int dxVersion)
            : this(NativeMethods.ct_graphicsinterface_create(), ctrl)
        {
        }

        public CtGraphicsInterface(Control ctrl)
            : this(ctrl, 10)
        {
        }

        /// <summary>
        /// Reuses the canvas's existing interface c-&gt;gi instead of creating one, then records
        /// the canvas.
        /// </summary>
        unsafe internal CtGraphicsInterface(CT_UIWMCanvasCLR* c, Control ctrl)
            : this(c->gi, ctrl)
        {
            Canvas(c);
        }

        unsafe private void del()
        {
            GeneralFuncs.free(linesRenderAarray);
            linesRenderAarray = null;
            // The size is reset together with the pointer, so the next DrawLine's growth check
            // sees an empty array.
            linesRenderAarraySize = 0;
            GeneralFuncs.free(pVertexPos);
            GeneralFuncs.free(pVertexNormals);
            GeneralFuncs.free(pVertexUV0s);
            pVertexPos = null;
            pVertexNormals = null;
            pVertexUV0s = null;
            // gi is freed last. After del, any method that dereferences gi (SetCanvasSize,
            // BeginDraw and the others) must not be called.
            GeneralFuncs.free(gi);
            gi = null;
        }

        unsafe public void SetCanvasSize(SizeF size)
        {
            gi->canvasWidth = size.Width;
            gi->canvasHeight = size.Height;
        }

        unsafe public void BeginDraw() { gi->isDrawing = 1; }
        unsafe public void EndDraw() { gi->isDrawing = 0; }
        /// <summary>
        /// Present only counts calls; it shows no frame.
        /// </summary>
        unsafe public void Present() { gi->presentCount++; }
        unsafe public void Begin3DRender() { gi->is3DRendering = 1; }
        unsafe public void End3DRender() { gi->is3DRendering = 0; }

        /// <summary>
        /// The stand-in engine draws nothing, so clearing has nothing to clear.
        /// </summary>
        public void Clear(Color color, bool target, bool depth, bool stencil)
        {
        }

        unsafe public void DrawLine(float x0, float y0, float x1, float y1, Color color, float width)
        {
            // Ensures room for two entries. Only the coordinates are stored; color and width are
            // not kept.
            updateLinesRenderArray(2);
            linesRenderAarray[0].x = x0;
            linesRenderAarray[0].y = y0;
            linesRenderAarray[1].x = x1;
            linesRenderAarray[1].y = y1;
        }

        /// <summary>
        /// XZ平面のグリッド (描画するエンジンが無いので何も描かれません)
        /// </summary>
        public void RenderGridXZ(float width, float height, int count, Color lineColor, Color xAxisColor, Color zAxisColor)
        {
        }

        unsafe public void SetCameraMatrix(CtCamera camera)
        {
            CT_Camera cam;
            // The camera writes its view and projection into the stack struct cam, whose addresses
            // are valid only during this call.
            camera.createInCamera(&cam);
            gl_ViewSet(gi, &cam.view);
            gl_ProjectionSet(gi, &cam.projection);
        }

        unsafe public CtTexture CreateRenderTarget(Size size, bool depth)
        {
            // Only the width and height are set and the depth flag is not used. The returned
            // CtTexture owns the memory, and its deleteResource frees it.
            CT_Texture* tex = (CT_Texture*)GeneralFuncs.malloc(sizeof(CT_Texture));
            tex->width = size.Width;
            tex->height = size.Height;
            return new CtTexture(tex);
        }

        public void RenderMesh(CtMeshBase mesh, CtMaterial[] materials)
        {
            // The mesh draws itself by calling back into this interface.
            mesh.RenderMesh(this, materials);
        }

        public void SetRenderMaterial(CtMaterial material)
        {
            currentMaterial = material;
        }

        /// <summary>
        /// Copies count vertices into the per-vertex buffers that go to the engine, growing them when needed.
        /// </summary>
        unsafe public void RenderTriangles(CtVector3D[] positions, CtVector3D[] normals, CtVector2D[] uvs, int count)
        {
            // The buffers only grow. Example: a call with 300 vertices then one with 200 keeps the
            // 300-entry buffers. The old contents are not copied because the loop rewrites all
            // count entries.
            if (count > vertexBufferSize)
            {
                GeneralFuncs.free(pVertexPos);
                GeneralFuncs.free(pVertexNormals);
                GeneralFuncs.free(pVertexUV0s);
                vertexBufferSize = (uint)count;
                pVertexPos = (CT_Vector3*)GeneralFuncs.malloc(count * sizeof(CT_Vector3));
                pVertexNormals = (CT_Vector3*)GeneralFuncs.malloc(count * sizeof(CT_Vector3));
                pVertexUV0s = (CT_Vector2*)GeneralFuncs.malloc(count * sizeof(CT_Vector2));
            }
            // positions, normals and uvs must each hold at least count entries, or indexing
            // throws.
            for (int i = 0; i < count; i++)
            {
                positions[i].WriteToCT_Vector((CT_Vector3_c*)&pVertexPos[i]);
                normals[i].WriteToCT_Vector((CT_Vector3_c*)&pVertexNormals[i]);
                pVertexUV0s[i].x = uvs[i].X;
                pVertexUV0s[i].y = uvs[i].Y;
            }
        }
    }

    public partial class CtTexture
    {
        unsafe private void deleteResource()
        {
            GeneralFuncs.free(texture);
            texture = null;
        }
    }

    public partial class CtFFT
    {
        unsafe private void deleteResource()
        {
            // fft is released through a different free routine than outRe and outIm.
            if (fft != null)
            {
                CoffeeTimeLib.free(fft);
                fft = null;
            }
            GeneralFuncs.free(outRe);
            GeneralFuncs.free(outIm);
            outRe = null;
            outIm = null;
        }
    }

    public partial class CtModelFileLoader
    {
        unsafe void deleteLoader()
        {
            GeneralFuncs.free(vertcies);
            GeneralFuncs.free(faces);
            GeneralFuncs.free(meshContainer);
            vertcies = null;
            faces = null;
            meshContainer = null;
        }
    }

    public partial class CTWMCanvas
    {
        unsafe protected void Init(HWND__* hwnd)
        {
            // The native canvas is created for the window handle, and the interface then shares
            // that canvas's gi.
            canvasCLR = ct_uiwmcanvasclr_create(hwnd);
            gi = new CtGraphicsInterface(canvasCLR, this);
            glInited = true;
        }

        protected void updateParams()
        {
            // gi is null before Init, so a resize that comes earlier is ignored.
            if (gi != null)
                gi.SetCanvasSize(ClientSize);
        }

        protected override void OnResize(EventArgs e)
        {
            // The size is pushed before base.OnResize raises Resize, so Resize handlers see the
            // new canvas size.
            updateParams();
            base.OnResize(e);
        }
    }
}
