/*
 * A WinForms user control that hosts a native canvas and forwards drawing to managed handlers.
 * While glInited is false, it paints a blue hint string over the default background. Once glInited
 * is true, OnPaint raises GIPaint with the shared CtGraphicsInterface and skips background
 * painting. WMCanvasInit passes the control's window handle to Init and returns that same
 * interface. Disposal from either Dispose path goes through del, which releases the native canvas
 * and then the interface exactly once.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace CTUtilCLR
{
    #region GIPaintイベント定義

    /// <summary>
    /// Handlers receive the canvas as sender and the graphics interface inside GIPaintEventArgs, so
    /// they draw through the engine rather than through System.Drawing.
    /// </summary>
    public delegate void GIPaintHandler(object sender, GIPaintEventArgs e);
    public class GIPaintEventArgs : EventArgs
    {
        private CtGraphicsInterface glg;

        public GIPaintEventArgs(CtGraphicsInterface g)
        {
            glg = g;
        }

        public CtGraphicsInterface GraphicsInterface
        {
            get { return glg; }
        }
    }

    #endregion
    [DefaultEvent("GIPaint")]
    public partial class CTWMCanvas : UserControl
    {
        /// <summary>
        /// Gates painting: while false, OnPaint shows the hint text and OnPaintBackground runs the
        /// default background.
        /// </summary>
        protected bool glInited=false;
        unsafe protected CT_UIWMCanvasCLR* canvasCLR;
        protected bool isDeleted;
        protected CtGraphicsInterface gi;
        /// <summary>
        /// The isDeleted flag makes every call after the first a no-op, so Dispose(true), the
        /// finalizer path and repeated disposal all free resources only once.
        /// </summary>
        unsafe protected void del()
        {
            if (isDeleted) return;
            isDeleted = true;

            // アンマネージドリソースの解放
            if (canvasCLR != null)
            {
                ct_uiwmcanvasclr_Dispose(canvasCLR, 1);
                // Nulling the pointer keeps later code from passing an already freed native
                // canvas.
                canvasCLR = null;
            }

            // The managed interface is disposed after the native canvas, and only when one was
            // assigned.
            if (gi != null)
            {
                // マネージドリソースの解放
                gi.Dispose();
            }

        }

        /// <summary>
        /// base.OnPaint is not called here, so drawing after initialization reaches subscribers
        /// only through GIPaint.
        /// </summary>
        override protected void OnPaint(PaintEventArgs pe)
        {
            if (glInited == false)
            {
                pe.Graphics.DrawString("CT WindowManager Canvas\r\nPlease call 'WMCanvasInit()'", Font, Brushes.Blue, 10, 10);
                return;
            }

            // 描画イベントを発生させる
            raise_GIPaint(this, new GIPaintEventArgs(gi));
        }

        /// <summary>
        /// Once initialized, the background is not painted, so nothing is drawn over the area the
        /// engine renders.
        /// </summary>
        override protected void OnPaintBackground(PaintEventArgs pe)
        {
            if (glInited==false)
            {
                base.OnPaintBackground(pe);
            }
        }

        override protected void WndProc(ref Message msg)
        {
            base.WndProc(ref msg);
        }

        override protected void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // UserPaint with AllPaintingInWmPaint routes all drawing through the WM_PAINT
            // handling, and double buffering is turned off so the window surface itself is drawn
            // on.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, false);

            updateParams();
        }
        #region IDisposable メンバ

        /// <summary>
        /// Both branches call del and then base.Dispose inside finally, so the base control is
        /// disposed even if del throws.
        /// </summary>
        unsafe protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                try
                {
                    Debug.WriteLine("デストラクタ");
                    del();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // 共通言語ランタイム (CLR) が、共通言語ランタイム (CLR) によってガベージコレクションの対象とマークされているオブジェクトの 
                // ファイナライザを実行できる前に、.NETランダムアクセスメモリ(RAM) から消費するメモリ量を減らすため、ファイナライザ メソッド 
                // を呼び出して解放されなかったネイティブ関数（つまり、アプリケーション層のrelease()様関数で解放されてない）を確実に解放します。
                try
                {
                    Debug.WriteLine("ファイナライザ");
                    del();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
        unsafe public CtGraphicsInterface WMCanvasInit()
        {
            // The control's window handle is converted to the native HWND pointer type that Init
            // expects.
            Init((HWND__*)(void*)this.Handle);
            // Resize handling runs right after initialization with empty arguments, without
            // waiting for a real size change.
            this.OnResize(EventArgs.Empty);
            return gi;
        }
        #region 描画
        public event GIPaintHandler GIPaint;
        protected void raise_GIPaint(Object sender, GIPaintEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            GIPaintHandler GIPaint_copy = GIPaint;
            if (GIPaint_copy != null)
            {
                GIPaint_copy(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Returns the same interface object that WMCanvasInit returns.
        /// </summary>
        public CtGraphicsInterface GraphicsInterface
        {
            get { return gi; }
        }
    }
}
