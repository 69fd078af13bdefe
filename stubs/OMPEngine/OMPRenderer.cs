// Stand-in for the engine's renderer (OMP.OMPRenderer): not the real renderer. It sets the
// camera on the graphics interface and draws nothing; it has no effects and no falling stage
// objects.
using System.Drawing;
using CTUtilCLR;
using Lanrovia.Common.Model;

namespace OMP
{
    public class OMPRenderer
    {
        public Size ClientSize { get; set; }

        public OmpCharEditState CharEditState { get; set; }

        public void Render3DScene(CtGraphicsInterface gi, OmpDanceModel model, AbstractStageModel stage, CtCameraController camera)
        {
            if (camera != null) gi.SetCameraMatrix(camera.GetCamera());
        }

        public void RenderStage(CtGraphicsInterface gi, AbstractStageModel stage) { }

        public void SetEffectParameter(CtCameraController camera) { }
        public void EnableEffect() { }
        public void DiableEffect() { }
        public void InitDropObjectParams(AbstractStageModel stage) { }
        public void UpdateDropObjectMesh(AbstractStageModel stage, double seconds) { }
        public void RenderDropObject(CtGraphicsInterface gi, AbstractStageModel stage) { }
    }
}
