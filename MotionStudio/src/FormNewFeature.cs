/*
 * Shows a caller-supplied bitmap in a fixed dialog that closes when the picture is clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MotionStudio
{
    public partial class FormNewFeature : Form
    {
        private Bitmap bmp;

        public FormNewFeature(Bitmap b)
        {
            bmp = b;
            InitializeComponent();
        }

        private void FormNewFeature_Load(object sender, EventArgs e)
        {
            // Load sizes the picture box, then the client area, to the bitmap, replacing the
            // designer sizes so the image fills the window exactly.
            this.picBitmap.Size = bmp.Size;
            this.picBitmap.BackgroundImage = bmp;
            this.ClientSize = picBitmap.Size;
        }

        private void picBitmap_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
