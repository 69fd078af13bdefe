/*
 * A Form that offers every mouse event to the window manager first. When the window manager
 * reports Dispatched, the form repaints with Refresh; otherwise the base handler raises the form's
 * own event. freeSpaceDown records that a press was not dispatched, so the moves and release that
 * follow skip the window manager. CreateGraphicsInterface builds the graphics interface and then
 * the window manager, and OnResize keeps both sized to the client area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CTUtilCLR
{
    // WindowManagerを使用する標準フォームクラス(マウス処理を横取りして、WindowManager処理が実施される）
    public class CtWmForm:Form
    {
        protected CtGraphicsInterface gi;
        protected CtWindowManager wm;
        /// <summary>
        /// Set when a press was not dispatched, and cleared when a release goes to the base
        /// handler.
        /// </summary>
        protected bool freeSpaceDown;

        protected override void OnLoad(EventArgs e)
        {
            // An interface made in the derived form's constructor is kept.
            base.OnLoad(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // If wm is null or does not dispatch the press, the press counts as free space.
            if (wm != null && wm.MouseDown(e) == CtWMEventResponse.Dispatched)
            {
                Refresh();
            }
            else
            {
                freeSpaceDown = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // For example, after a press on free space, moves bypass wm until the matching
            // release.
            if (freeSpaceDown == false && wm != null && wm.MouseMove(e) == CtWMEventResponse.Dispatched)
            {
                Refresh();
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The flag is cleared only in the else branch, which is also taken whenever
            // freeSpaceDown is true.
            if (freeSpaceDown == false && wm != null && wm.MouseUp(e) == CtWMEventResponse.Dispatched)
            {
                Refresh();
            }
            else
            {
                freeSpaceDown = false;
                base.OnMouseUp(e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The wheel is not gated by freeSpaceDown, so it reaches wm even during a free-space
            // drag.
            if (wm != null && wm.MouseWheel(e) == CtWMEventResponse.Dispatched)
            {
                Refresh();
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// The engine canvas and the window manager follow the client size once a graphics
        /// interface exists, and this runs before the base Resize event.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (gi != null)
            {
                gi.SetCanvasSize(this.ClientSize);
            }
            if (wm != null)
            {
                wm.SetWindowManagerSize(this.ClientSize);
            }
            base.OnResize(e);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Until CreateGraphicsInterface runs, the form shows a filled placeholder with a hint
            // string.
            if (gi == null)
            {
                Size size = this.ClientSize;
                e.Graphics.FillRectangle(Brushes.CornflowerBlue, 0, 0, size.Width, size.Height);

                PointF pos = new PointF(10, 10);
                e.Graphics.DrawString("Call CreateGraphicsInterface()", Font, Brushes.Blue, pos);
            }
            // base.OnPaint always runs, so Paint subscribers are still called.
            base.OnPaint(e);
        }

        public CtWmForm()
        {
            // If the body throws, flag stays false and finally disposes the base before the
            // exception propagates.
            bool flag = false; // あくまであり得ない例外用の初期化　
            try
            {

                this.freeSpaceDown = false;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        // GraphicsInterfaceの作成
        public CtGraphicsInterface CreateGraphicsInterface()
        {
            // The graphics interface must exist first, because the window manager is built from
            // it.
            this.gi = new CtGraphicsInterface(this);
            this.wm = new CtWindowManager(this.gi);

            // Runs the base control-creation step directly, before the sizes are applied.
            base.OnCreateControl();
            if (gi != null)
            {
                gi.SetCanvasSize(this.ClientSize);
            }
            if (wm != null)
            {
                wm.SetWindowManagerSize(this.ClientSize);
            }

            // With Opaque set, WinForms no longer paints the background, so the engine's output is
            // not overdrawn.
            this.SetStyle(ControlStyles.Opaque, true);
            return gi;
        }
        public CtGraphicsInterface GraphicsInterface
        {
            get { return gi; }
        }

        public CtWindowManager WindowManager
        {
            get { return wm; }
        }
    }
}
