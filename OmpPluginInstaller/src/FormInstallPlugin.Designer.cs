namespace OmpPluginInstaller
{
    partial class FormInstallPlugin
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

        private void InitializeComponent()
        {
            this.lvPlugin = new System.Windows.Forms.ListView();
            this.ch01 = new System.Windows.Forms.ColumnHeader();
            this.ch02 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lbMessage = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvPlugin
            // 
            this.lvPlugin.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch01,
            this.ch02,
            this.columnHeader1});
            this.lvPlugin.FullRowSelect = true;
            this.lvPlugin.GridLines = true;
            this.lvPlugin.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvPlugin.Location = new System.Drawing.Point(12, 12);
            this.lvPlugin.Name = "lvPlugin";
            this.lvPlugin.Size = new System.Drawing.Size(361, 167);
            this.lvPlugin.TabIndex = 3;
            this.lvPlugin.UseCompatibleStateImageBehavior = false;
            this.lvPlugin.View = System.Windows.Forms.View.Details;
            // 
            // ch01
            // 
            this.ch01.Text = "name";
            this.ch01.Width = 117;
            // 
            // ch02
            // 
            this.ch02.Text = "publisher";
            this.ch02.Width = 69;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "description";
            this.columnHeader1.Width = 293;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pbProgress);
            this.groupBox1.Controls.Add(this.lbMessage);
            this.groupBox1.Location = new System.Drawing.Point(12, 185);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(361, 94);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Progress";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(8, 57);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(339, 23);
            this.pbProgress.TabIndex = 6;
            // 
            // lbMessage
            // 
            this.lbMessage.Location = new System.Drawing.Point(6, 26);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(341, 28);
            this.lbMessage.TabIndex = 5;
            // 
            // FormInstallPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(385, 289);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lvPlugin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormInstallPlugin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Installing the Plug-in...";
            this.Load += new System.EventHandler(this.FormInstallPlugin_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormInstallPlugin_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView lvPlugin;
        private System.Windows.Forms.ColumnHeader ch01;
        private System.Windows.Forms.ColumnHeader ch02;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lbMessage;
    }
}
