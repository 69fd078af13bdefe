// Stand-in for the engine's character settings window (OMP.OmpCharSettingForm): not the real one.
// The engine's per-model rendering and physics settings are not here; it shows the model's file.
using System.Drawing;
using System.Windows.Forms;
using CTUtilCLR;

namespace OMP
{
    public class OmpCharSettingForm : Form
    {
        public OmpCharSettingForm(OmpDanceModel model, CtGraphicsInterface gi, OmpCharEditState state)
        {
            Text = "Character settings";
            ClientSize = new Size(360, 80);
            Controls.Add(new Label { Text = model.ContentFileName, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
