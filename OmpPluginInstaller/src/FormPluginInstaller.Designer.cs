namespace OmpPluginInstaller
{
    partial class FormPluginInstaller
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
            this.label1 = new System.Windows.Forms.Label();
            this.pbDownloadList = new System.Windows.Forms.ProgressBar();
            this.lvPlugin = new System.Windows.Forms.ListView();
            this.ch01 = new System.Windows.Forms.ColumnHeader();
            this.ch02 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lDesc = new System.Windows.Forms.Label();
            this.bInstall = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(359, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "インストールしたいプラグインを選択し、インストールボタンを押してください。";
            // 
            // pbDownloadList
            // 
            this.pbDownloadList.Location = new System.Drawing.Point(400, 9);
            this.pbDownloadList.MarqueeAnimationSpeed = 50;
            this.pbDownloadList.Name = "pbDownloadList";
            this.pbDownloadList.Size = new System.Drawing.Size(100, 19);
            this.pbDownloadList.Step = 2;
            this.pbDownloadList.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbDownloadList.TabIndex = 1;
            // 
            // lvPlugin
            // 
            this.lvPlugin.CheckBoxes = true;
            this.lvPlugin.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch01,
            this.ch02,
            this.columnHeader1});
            this.lvPlugin.FullRowSelect = true;
            this.lvPlugin.GridLines = true;
            this.lvPlugin.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvPlugin.Location = new System.Drawing.Point(12, 42);
            this.lvPlugin.Name = "lvPlugin";
            this.lvPlugin.Size = new System.Drawing.Size(488, 101);
            this.lvPlugin.TabIndex = 2;
            this.lvPlugin.UseCompatibleStateImageBehavior = false;
            this.lvPlugin.View = System.Windows.Forms.View.Details;
            this.lvPlugin.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvPlugin_ItemChecked);
            this.lvPlugin.SelectedIndexChanged += new System.EventHandler(this.lvPlugin_SelectedIndexChanged);
            // 
            // ch01
            // 
            this.ch01.Text = "名前";
            this.ch01.Width = 117;
            // 
            // ch02
            // 
            this.ch02.Text = "発行元";
            this.ch02.Width = 69;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "説明";
            this.columnHeader1.Width = 293;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lDesc);
            this.groupBox1.Location = new System.Drawing.Point(12, 149);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(488, 113);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "説明";
            // 
            // lDesc
            // 
            this.lDesc.Location = new System.Drawing.Point(13, 24);
            this.lDesc.Name = "lDesc";
            this.lDesc.Size = new System.Drawing.Size(469, 73);
            this.lDesc.TabIndex = 0;
            this.lDesc.Text = "説明";
            // 
            // bInstall
            // 
            this.bInstall.Enabled = false;
            this.bInstall.Location = new System.Drawing.Point(384, 275);
            this.bInstall.Name = "bInstall";
            this.bInstall.Size = new System.Drawing.Size(116, 23);
            this.bInstall.TabIndex = 4;
            this.bInstall.Text = "インストール";
            this.bInstall.UseVisualStyleBackColor = true;
            this.bInstall.Click += new System.EventHandler(this.bInstall_Click);
            // 
            // FormPluginInstaller
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(512, 310);
            this.Controls.Add(this.bInstall);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lvPlugin);
            this.Controls.Add(this.pbDownloadList);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormPluginInstaller";
            this.Text = "プラグインインストーラー";
            this.Load += new System.EventHandler(this.FormPluginInstaller_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar pbDownloadList;
        private System.Windows.Forms.ListView lvPlugin;
        private System.Windows.Forms.ColumnHeader ch01;
        private System.Windows.Forms.ColumnHeader ch02;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lDesc;
        private System.Windows.Forms.Button bInstall;
    }
}
