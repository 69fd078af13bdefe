/*
 * Gives managed access to a native window manager. The constructor allocates its struct,
 * SetWindowManagerSize and the mouse methods write into it, and release frees it. Each mouse
 * method passes a fixed event kind (0 down, 1 up, 2 move, 3 wheel) to dispatch, which copies the
 * WinForms buttons, position and delta into a native args struct. The other partial classes add
 * widget constructors that pass the owning manager to their base, and release helpers that free a
 * native pointer and null it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CTUtilCLR
{
    public partial class CtWindowManager
    {
        unsafe public CtWindowManager(CtGraphicsInterface gi)
        {
            wm = (CT_WindowManager*)GeneralFuncs.malloc(sizeof(CT_WindowManager));
            // The manager starts out accepting mouse events.
            wm->isReceveMouseEvent = 1;
            windowList = new List<CtWMWindow>();
            stereoUIMode = CtStereoUIMode.None;
        }

        unsafe public void SetWindowManagerSize(SizeF size)
        {
            wm->width = size.Width;
            wm->height = size.Height;
        }

        public CtWMEventResponse MouseDown(MouseEventArgs e) { return dispatch(0, e); }
        public CtWMEventResponse MouseUp(MouseEventArgs e) { return dispatch(1, e); }
        public CtWMEventResponse MouseMove(MouseEventArgs e) { return dispatch(2, e); }
        public CtWMEventResponse MouseWheel(MouseEventArgs e) { return dispatch(3, e); }

        /// <summary>
        /// Hands the event to the native manager's widgets; NotDispatched when none takes it.
        /// </summary>
        unsafe private CtWMEventResponse dispatch(int kind, MouseEventArgs e)
        {
            // After release, wm is null, so events return NotDispatched without reaching the
            // native call.
            if (wm == null || !IsReceveMouseEvent)
                return CtWMEventResponse.NotDispatched;
            CT_MouseEventArgs args;
            // Each button flag becomes 0 or 1, and several can be 1 when buttons are held
            // together.
            args.leftButton = (e.Button & MouseButtons.Left) != 0 ? 1 : 0;
            args.rightButton = (e.Button & MouseButtons.Right) != 0 ? 1 : 0;
            args.middleButton = (e.Button & MouseButtons.Middle) != 0 ? 1 : 0;
            args.x = e.X;
            args.y = e.Y;
            // The wheel delta travels in z.
            args.z = e.Delta;
            // The native int result is cast straight to the enum, so their numeric values must
            // match.
            return (CtWMEventResponse)CtWindowManager_MouseEvent(wm, kind, &args);
        }

        unsafe private void release()
        {
            GeneralFuncs.free(wm);
            wm = null;
        }
    }

    public partial class CtWMWideget
    {
        unsafe private void release()
        {
            GeneralFuncs.free(widget);
            widget = null;
        }
    }

    public partial class CtWMWindow
    {
        internal CtWMWindow(CtWindowManager ownerManager) : base(ownerManager) { }
    }

    public partial class CtWMButton
    {
        internal CtWMButton(CtWindowManager ownerManager) : base(ownerManager) { }
    }

    public partial class CtWMCheckButton
    {
        internal CtWMCheckButton(CtWindowManager ownerManager) : base(ownerManager) { }
    }

    public partial class CtWMSliderBar
    {
        internal CtWMSliderBar(CtWindowManager ownerManager) : base(ownerManager) { }
    }

    public partial class CtWMMenu
    {
        unsafe private void release()
        {
            GeneralFuncs.free(wmMenu);
            wmMenu = null;
        }
    }

    public partial class CtTouchManagerWacomFeel
    {
        public CtTouchManagerWacomFeel()
        {
            // instanceCounter rises once per construction.
            instanceCounter++;
        }

        private void releaseManaged()
        {
            release();
        }
    }

    public partial class CtWizard
    {
        unsafe private void Release()
        {
            GeneralFuncs.free(wizard);
            wizard = null;
        }
    }
}
