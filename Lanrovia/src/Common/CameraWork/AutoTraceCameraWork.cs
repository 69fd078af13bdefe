using System.Drawing;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common.Model;

namespace Lanrovia.Common.CameraWork
{
    /// <summary>
    /// A camera that follows one bone of the model, keeping its offset from it; the mouse orbits
    /// (left or right button), pans (middle, or Shift with left) and zooms (wheel).
    /// </summary>
    public class AutoTraceCameraWork
    {
        private Point lastMousePos;
        private MouseButtons dragButtons;
        private float lockedHeight;

        public CtCameraController CameraCtrl { get; private set; }
        public string TargetBoneName { get; set; }
        /// <summary>
        /// Keeps the target at the height it had when the camera work began.
        /// </summary>
        public bool IsLockCameraHeight { get; set; }

        public AutoTraceCameraWork(CtCameraController camera)
        {
            CameraCtrl = camera;
            TargetBoneName = "Hips";
        }

        /// <summary>
        /// Starts following the model: the target moves onto the bone.
        /// </summary>
        public void CameraWorkActivate(IDanceModel model)
        {
            lockedHeight = model.GetBonePosition(TargetBoneName).Y;
            CameraMotionUpdate(model, null);
        }

        /// <summary>
        /// Moves the camera with the bone; the stage does not move it.
        /// </summary>
        public void CameraMotionUpdate(IDanceModel model, AbstractStageModel stage)
        {
            CtVector3D target = model.GetBonePosition(TargetBoneName);
            if (IsLockCameraHeight) target.Y = lockedHeight;
            CtVector3D move = target - CameraCtrl.CameraTarget;
            CameraCtrl.CameraTarget = target;
            CameraCtrl.CameraPosition = CameraCtrl.CameraPosition + move;
        }

        public void MouseDown(MouseEventArgs e, Size clientSize)
        {
            dragButtons = e.Button;
            lastMousePos = e.Location;
        }

        public void MouseMove(MouseEventArgs e, Size clientSize)
        {
            if (dragButtons == MouseButtons.Middle || (dragButtons == MouseButtons.Left && Control.ModifierKeys == Keys.Shift))
                CameraCtrl.Trancelate(e.Location, lastMousePos, clientSize);
            else if (dragButtons == MouseButtons.Left || dragButtons == MouseButtons.Right)
                CameraCtrl.Rotate(e.Location, lastMousePos, clientSize);
            lastMousePos = e.Location;
        }

        public void MouseUp(MouseEventArgs e, Size clientSize)
        {
            dragButtons = MouseButtons.None;
        }

        public void MouseWheel(MouseEventArgs e, Size clientSize)
        {
            CameraCtrl.Zoom(e.Delta / 60.0f);
        }
    }
}
