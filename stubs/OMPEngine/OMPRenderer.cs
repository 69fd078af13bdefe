// Stand-in for the engine's renderer (OMP.OMPRenderer): not the real renderer. It sets the
// camera on the graphics interface, counts the scenes it is asked to draw and draws nothing.
using System.Drawing;
using CTUtilCLR;

namespace OMP
{
    public class OMPRenderer
    {
        public Size ClientSize { get; set; }

        /// <summary>
        /// How many scenes were rendered, and the model of the last.
        /// </summary>
        public int SceneCount { get; private set; }
        public OmpDanceModel LastModel { get; private set; }

        public void Render3DScene(CtGraphicsInterface gi, OmpDanceModel model, object stage, CtCameraController camera)
        {
            if (camera != null) gi.SetCameraMatrix(camera.GetCamera());
            LastModel = model;
            SceneCount++;
        }
    }
}
