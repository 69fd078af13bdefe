/*
 * Hosts a window manager, drawn through a graphics interface, inside a WinForms control. Until
 * CreateGraphicsInterface runs, both fields are null, mouse input goes straight to the base
 * handlers and painting shows a placeholder. Afterwards most mouse events are offered to the
 * window manager first; a Dispatched reply triggers Refresh, and anything else falls through to
 * the base control. Resizes keep the canvas and the window manager matched to the client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CTUtilCLR
{
    public class CtWmControl : Control
    {
        protected CtGraphicsInterface gi;
        protected CtWindowManager wm;
        /// <summary>
        /// Set when a press is not dispatched, either because there is no window manager or because
        /// it declined the press. The moves and the release that follow then bypass the window
        /// manager; the flag is cleared on any release that reaches the base handler.
        /// </summary>
        protected bool freeSpaceDown;
        protected override void OnCreateControl()
        {
            // An interface made before the control was created is kept.
            base.OnCreateControl();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Without a window manager, every press counts as free space.
            if (wm == null)
            {
                freeSpaceDown = true;
                base.OnMouseDown(e);
            }
            else if (wm.MouseDown(e) == CtWMEventResponse.Dispatched)
                Refresh();
            else
            {
                freeSpaceDown = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // During a free-space drag, the move goes to the base control even when a window
            // manager exists.
            if (!freeSpaceDown && wm != null)
            {
                if (wm.MouseMove(e) == CtWMEventResponse.Dispatched)
                    Refresh();
                else
                    base.OnMouseMove(e);
            }
            else
                base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release that falls through to the base handler ends a free-space drag and clears
            // the flag; a release the window manager dispatches leaves the flag as it is.
            if (!freeSpaceDown && wm != null)
            {
                if (wm.MouseUp(e) == CtWMEventResponse.Dispatched)
                    Refresh();
                else
                {
                    freeSpaceDown = false;
                    base.OnMouseUp(e);
                }
            }
            else
            {
                freeSpaceDown = false;
                base.OnMouseUp(e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (wm == null)
                base.OnMouseWheel(e);
            else
                if (wm.MouseWheel(e) == CtWMEventResponse.Dispatched)
                    Refresh();
                else
                    base.OnMouseWheel(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (wm == null)
                base.OnMouseDoubleClick(e);
            else
                if (wm.MouseMove(e) == CtWMEventResponse.Dispatched)
                    Refresh();
                else
                    base.OnMouseDoubleClick(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Handle resizing the canvas and WindowManager
            if (gi != null)
            {
                gi.SetCanvasSize(ClientSize);
            }
            if (wm != null)
            {
                wm.SetWindowManagerSize(ClientSize);
            }
 	        base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The placeholder fill and hint text are drawn only until a graphics interface exists;
            // after that nothing is painted here.
            if (gi == null)
            {
                e.Graphics.FillRectangle(Brushes.CornflowerBlue, 0, 0, ClientSize.Width, ClientSize.Height);
                PointF pt = new PointF(10, 10);
                e.Graphics.DrawString("Call CreateGraphicsInterface()", Font, Brushes.Blue, pt);
            }
            base.OnPaint(e);
        }

        public CtGraphicsInterface CreateGraphicsInterface()
        {
            // Passes 10 as dxVersion.
            return CreateGraphicsInterface(10);
        }
        public CtGraphicsInterface CreateGraphicsInterface(int dxVersion)
        {
            gi = new CtGraphicsInterface(this, dxVersion);
            // Each call replaces any earlier pair, building the new window manager on the
            // interface just made.
            wm = new CtWindowManager(gi);

            // fire the CreateControl event just to be safe
            base.OnCreateControl();

            // Resize the canvas
            if (gi != null)
            {
                // The control may already have its final size, so no OnResize would follow to size
                // the new canvas and window manager.
                gi.SetCanvasSize(ClientSize);
            }
            if (wm != null)
            {
                wm.SetWindowManagerSize(ClientSize);
            }

            // With Opaque set, WinForms skips painting the background, so the graphics interface
            // owns the whole client area.
            SetStyle(ControlStyles.Opaque, true);

            return gi;
        }
        public CtWmControl()
        {
            bool success = false;
            try
            {
                freeSpaceDown = false;

                success = true;
            }
            finally
            {
                if (success != true)
                    Dispose(true);
            }
        }

        public CtGraphicsInterface GraphicsInterface
        {
            get
            {
                return gi;
            }
        }
        public CtWindowManager WindowManager
        {
            get
            {
                return wm;
            }
        }
        public CtStereoUIMode StereoUiMode
        {
            get
            {
                // Reads return None and writes are ignored until a window manager exists.
                if (wm == null)
                    return CtStereoUIMode.None;
                return wm.StereoUiMode;
            }
            set
            {
                if (wm == null)
                    return;
                wm.StereoUiMode = value;
            }
        }


    }
}
