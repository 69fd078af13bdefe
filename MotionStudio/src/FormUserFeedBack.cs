/*
 * A dialog of four check boxes that lets the user choose which kinds of information may be sent:
 * system information, error reports, play history and song titles with artists. The boxes start
 * from the application settings. Pressing OK writes all four choices back and marks the question
 * as answered. Cancel closes the dialog without changing any setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MotionStudio
{
    /// <summary>
    /// Which information the user allows to be sent to improve the service; all off until chosen.
    /// </summary>
    public class FormUserFeedBack : Form
    {
        private CheckBox cbSystemInfo = new CheckBox { Text = "System information (processor, memory, graphics, OS)", Width = 380 };
        private CheckBox cbError = new CheckBox { Text = "Error reports", Width = 380 };
        private CheckBox cbHistory = new CheckBox { Text = "Play history", Width = 380 };
        private CheckBox cbMusic = new CheckBox { Text = "Titles and artists of added songs", Width = 380 };
        private Button bOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private Button bCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public FormUserFeedBack()
        {
            Text = "サービス品質向上のための情報送信";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(400, 170);
            CheckBox[] boxes = { cbSystemInfo, cbError, cbHistory, cbMusic };
            // Boxes sit 26 pixels apart, at y = 12, 38, 64 and 90, above the buttons at y = 130.
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Location = new Point(12, 12 + i * 26);
            }
            bOK.Location = new Point(232, 130);
            bCancel.Location = new Point(313, 130);
            Controls.AddRange(boxes);
            Controls.Add(bOK);
            Controls.Add(bCancel);
            AcceptButton = bOK;
            CancelButton = bCancel;

            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            cbSystemInfo.Checked = setting.IsFeedBackSysytemInfo;
            cbError.Checked = setting.IsFeedBackError;
            cbHistory.Checked = setting.IsFeedBackHistory;
            cbMusic.Checked = setting.IsFeedBackMusic;
            // Only OK saves; the buttons' DialogResult values close the dialog either way.
            bOK.Click += bOK_Click;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            LanroviaApplicationSetting setting = LanroviaApplicationUtil.ApplicationSetting;
            setting.IsFeedBackSysytemInfo = cbSystemInfo.Checked;
            setting.IsFeedBackError = cbError.Checked;
            setting.IsFeedBackHistory = cbHistory.Checked;
            setting.IsFeedBackMusic = cbMusic.Checked;
            // The question counts as answered even when every box is left unchecked.
            setting.IsCheckedFeedBack = true;
        }
    }
}
