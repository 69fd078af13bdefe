namespace MotionStudio
{
    partial class FormVersion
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
            this.lbVersion = new MotionStudio.FormVersion.AALabel();
            this.pbOmp = new System.Windows.Forms.PictureBox();
            this.lbCopyright = new MotionStudio.FormVersion.AALabel();
            this.lbProvider = new MotionStudio.FormVersion.AALabel();
            this.lbInclude = new System.Windows.Forms.Label();
            this.bFeedBackSetting = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbOmp)).BeginInit();
            this.SuspendLayout();
            // 
            // lbVersion
            // 
            this.lbVersion.BackColor = System.Drawing.Color.White;
            this.lbVersion.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lbVersion.ForeColor = System.Drawing.Color.Black;
            this.lbVersion.Location = new System.Drawing.Point(12, 9);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.Size = new System.Drawing.Size(575, 60);
            this.lbVersion.TabIndex = 102;
            this.lbVersion.Text = "Version";
            this.lbVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbOmp
            // 
            this.pbOmp.InitialImage = null;
            this.pbOmp.Location = new System.Drawing.Point(331, 326);
            this.pbOmp.Name = "pbOmp";
            this.pbOmp.Size = new System.Drawing.Size(339, 107);
            this.pbOmp.TabIndex = 103;
            this.pbOmp.TabStop = false;
            // 
            // lbCopyright
            // 
            this.lbCopyright.BackColor = System.Drawing.Color.White;
            this.lbCopyright.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCopyright.ForeColor = System.Drawing.Color.Black;
            this.lbCopyright.Location = new System.Drawing.Point(15, 69);
            this.lbCopyright.Name = "lbCopyright";
            this.lbCopyright.Size = new System.Drawing.Size(572, 42);
            this.lbCopyright.TabIndex = 104;
            this.lbCopyright.Text = "Copyright";
            // 
            // lbProvider
            // 
            this.lbProvider.BackColor = System.Drawing.Color.White;
            this.lbProvider.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbProvider.ForeColor = System.Drawing.Color.Black;
            this.lbProvider.Location = new System.Drawing.Point(15, 129);
            this.lbProvider.Name = "lbProvider";
            this.lbProvider.Size = new System.Drawing.Size(572, 76);
            this.lbProvider.TabIndex = 105;
            this.lbProvider.Text = "Provider";
            // 
            // lbInclude
            // 
            this.lbInclude.BackColor = System.Drawing.Color.White;
            this.lbInclude.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbInclude.ForeColor = System.Drawing.Color.Black;
            this.lbInclude.Location = new System.Drawing.Point(16, 235);
            this.lbInclude.Name = "lbInclude";
            this.lbInclude.Size = new System.Drawing.Size(575, 79);
            this.lbInclude.TabIndex = 106;
            this.lbInclude.Text = "Include";
            // 
            // bFeedBackSetting
            // 
            this.bFeedBackSetting.Location = new System.Drawing.Point(12, 410);
            this.bFeedBackSetting.Name = "bFeedBackSetting";
            this.bFeedBackSetting.Size = new System.Drawing.Size(285, 23);
            this.bFeedBackSetting.TabIndex = 107;
            this.bFeedBackSetting.Text = "サービス品質向上のための情報送信";
            this.bFeedBackSetting.UseVisualStyleBackColor = true;
            this.bFeedBackSetting.Click += new System.EventHandler(this.bFeedBackSetting_Click);
            // 
            // FormVersion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(682, 448);
            this.Controls.Add(this.bFeedBackSetting);
            this.Controls.Add(this.lbInclude);
            this.Controls.Add(this.lbProvider);
            this.Controls.Add(this.lbCopyright);
            this.Controls.Add(this.pbOmp);
            this.Controls.Add(this.lbVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormVersion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "バージョン情報";
            this.Load += new System.EventHandler(this.FormVersion_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbOmp)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox pbOmp;
        private FormVersion.AALabel lbVersion;
        private FormVersion.AALabel lbCopyright;
        private FormVersion.AALabel lbProvider;
        private System.Windows.Forms.Label lbInclude;
        private System.Windows.Forms.Button bFeedBackSetting;
    }
}
