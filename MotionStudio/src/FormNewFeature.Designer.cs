namespace MotionStudio
{
    partial class FormNewFeature
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.picBitmap = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picBitmap)).BeginInit();
            this.SuspendLayout();
            // 
            // picBitmap
            // 
            this.picBitmap.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picBitmap.Location = new System.Drawing.Point(0, 0);
            this.picBitmap.Name = "picBitmap";
            this.picBitmap.Size = new System.Drawing.Size(189, 280);
            this.picBitmap.TabIndex = 0;
            this.picBitmap.TabStop = false;
            this.picBitmap.Click += new System.EventHandler(this.picBitmap_Click);
            // 
            // FormNewFeature
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 411);
            this.Controls.Add(this.picBitmap);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNewFeature";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "新機能";
            this.Load += new System.EventHandler(this.FormNewFeature_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picBitmap)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox picBitmap;
    }
}
