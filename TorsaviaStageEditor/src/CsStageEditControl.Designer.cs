namespace Torsavia.StageEditor
{
    partial class CsStageEditControl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tbBackGround = new System.Windows.Forms.TabPage();
            this.tbDropObject = new System.Windows.Forms.TabPage();
            this.tbMaterial = new System.Windows.Forms.TabPage();
            this.tbInfo = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.tbStageName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pbThumbnail = new System.Windows.Forms.PictureBox();
            this.lbBg = new System.Windows.Forms.ListBox();
            this.gbEditBg = new System.Windows.Forms.GroupBox();
            this.tbBgTexFileName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cfBgVRange = new Torsavia.UI.CmFloatController();
            this.cfBgHRange = new Torsavia.UI.CmFloatController();
            this.cfBgTrancelate = new Torsavia.UI.CmFloatController();
            this.bBgUpdate = new System.Windows.Forms.Button();
            this.cbDropEnable = new System.Windows.Forms.CheckBox();
            this.gbDropObj = new System.Windows.Forms.GroupBox();
            this.tabMain.SuspendLayout();
            this.tbBackGround.SuspendLayout();
            this.tbDropObject.SuspendLayout();
            this.tbInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).BeginInit();
            this.gbEditBg.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tbInfo);
            this.tabMain.Controls.Add(this.tbBackGround);
            this.tabMain.Controls.Add(this.tbDropObject);
            this.tabMain.Controls.Add(this.tbMaterial);
            this.tabMain.Location = new System.Drawing.Point(3, 3);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(263, 477);
            this.tabMain.TabIndex = 0;
            // 
            // tbBackGround
            // 
            this.tbBackGround.Controls.Add(this.gbEditBg);
            this.tbBackGround.Controls.Add(this.lbBg);
            this.tbBackGround.Location = new System.Drawing.Point(4, 22);
            this.tbBackGround.Name = "tbBackGround";
            this.tbBackGround.Padding = new System.Windows.Forms.Padding(3);
            this.tbBackGround.Size = new System.Drawing.Size(255, 451);
            this.tbBackGround.TabIndex = 0;
            this.tbBackGround.Text = "背景";
            this.tbBackGround.UseVisualStyleBackColor = true;
            // 
            // tbDropObject
            // 
            this.tbDropObject.Controls.Add(this.gbDropObj);
            this.tbDropObject.Controls.Add(this.cbDropEnable);
            this.tbDropObject.Location = new System.Drawing.Point(4, 22);
            this.tbDropObject.Name = "tbDropObject";
            this.tbDropObject.Padding = new System.Windows.Forms.Padding(3);
            this.tbDropObject.Size = new System.Drawing.Size(255, 451);
            this.tbDropObject.TabIndex = 1;
            this.tbDropObject.Text = "物体";
            this.tbDropObject.UseVisualStyleBackColor = true;
            // 
            // tbMaterial
            // 
            this.tbMaterial.Location = new System.Drawing.Point(4, 22);
            this.tbMaterial.Name = "tbMaterial";
            this.tbMaterial.Size = new System.Drawing.Size(255, 451);
            this.tbMaterial.TabIndex = 2;
            this.tbMaterial.Text = "材料";
            this.tbMaterial.UseVisualStyleBackColor = true;
            // 
            // tbInfo
            // 
            this.tbInfo.Controls.Add(this.pbThumbnail);
            this.tbInfo.Controls.Add(this.label2);
            this.tbInfo.Controls.Add(this.tbStageName);
            this.tbInfo.Controls.Add(this.label1);
            this.tbInfo.Location = new System.Drawing.Point(4, 22);
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.Size = new System.Drawing.Size(255, 451);
            this.tbInfo.TabIndex = 3;
            this.tbInfo.Text = "信息";
            this.tbInfo.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "艺名";
            // 
            // tbStageName
            // 
            this.tbStageName.Location = new System.Drawing.Point(64, 12);
            this.tbStageName.Name = "tbStageName";
            this.tbStageName.Size = new System.Drawing.Size(166, 19);
            this.tbStageName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "缩略图";
            // 
            // pbThumbnail
            // 
            this.pbThumbnail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pbThumbnail.Location = new System.Drawing.Point(63, 47);
            this.pbThumbnail.Name = "pbThumbnail";
            this.pbThumbnail.Size = new System.Drawing.Size(64, 64);
            this.pbThumbnail.TabIndex = 3;
            this.pbThumbnail.TabStop = false;
            // 
            // lbBg
            // 
            this.lbBg.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lbBg.FormattingEnabled = true;
            this.lbBg.Location = new System.Drawing.Point(11, 11);
            this.lbBg.Name = "lbBg";
            this.lbBg.Size = new System.Drawing.Size(228, 43);
            this.lbBg.TabIndex = 0;
            this.lbBg.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lbBg_DrawItem);
            this.lbBg.SelectedIndexChanged += new System.EventHandler(this.lbBg_SelectedIndexChanged);
            // 
            // gbEditBg
            // 
            this.gbEditBg.Controls.Add(this.bBgUpdate);
            this.gbEditBg.Controls.Add(this.cfBgVRange);
            this.gbEditBg.Controls.Add(this.cfBgHRange);
            this.gbEditBg.Controls.Add(this.cfBgTrancelate);
            this.gbEditBg.Controls.Add(this.label6);
            this.gbEditBg.Controls.Add(this.label5);
            this.gbEditBg.Controls.Add(this.label4);
            this.gbEditBg.Controls.Add(this.label3);
            this.gbEditBg.Controls.Add(this.tbBgTexFileName);
            this.gbEditBg.Location = new System.Drawing.Point(11, 87);
            this.gbEditBg.Name = "gbEditBg";
            this.gbEditBg.Size = new System.Drawing.Size(228, 235);
            this.gbEditBg.TabIndex = 1;
            this.gbEditBg.TabStop = false;
            this.gbEditBg.Text = "编辑背景";
            // 
            // tbBgTexFileName
            // 
            this.tbBgTexFileName.Location = new System.Drawing.Point(6, 34);
            this.tbBgTexFileName.Name = "tbBgTexFileName";
            this.tbBgTexFileName.Size = new System.Drawing.Size(194, 19);
            this.tbBgTexFileName.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 12);
            this.label3.TabIndex = 1;
            this.label3.Text = "贴图文件名";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 127);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "平行移动量";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 3;
            this.label5.Text = "水平范围";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 91);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 4;
            this.label6.Text = "垂直范围";
            // 
            // cfBgVRange
            // 
            this.cfBgVRange.DecimalPlaces = 2;
            this.cfBgVRange.Location = new System.Drawing.Point(77, 84);
            this.cfBgVRange.Maximum = 1F;
            this.cfBgVRange.Minimum = 0F;
            this.cfBgVRange.Name = "cfBgVRange";
            this.cfBgVRange.Size = new System.Drawing.Size(88, 19);
            this.cfBgVRange.TabIndex = 7;
            this.cfBgVRange.Value = 0F;
            this.cfBgVRange.ValueChange = 0.01F;
            this.cfBgVRange.ValueChanged += new System.EventHandler(this.cfBgVRange_ValueChanged);
            // 
            // cfBgHRange
            // 
            this.cfBgHRange.DecimalPlaces = 2;
            this.cfBgHRange.Location = new System.Drawing.Point(77, 59);
            this.cfBgHRange.Maximum = 1F;
            this.cfBgHRange.Minimum = 0F;
            this.cfBgHRange.Name = "cfBgHRange";
            this.cfBgHRange.Size = new System.Drawing.Size(88, 19);
            this.cfBgHRange.TabIndex = 6;
            this.cfBgHRange.Value = 0F;
            this.cfBgHRange.ValueChange = 0.01F;
            this.cfBgHRange.ValueChanged += new System.EventHandler(this.cfBgHRange_ValueChanged);
            // 
            // cfBgTrancelate
            // 
            this.cfBgTrancelate.DecimalPlaces = 2;
            this.cfBgTrancelate.Location = new System.Drawing.Point(77, 120);
            this.cfBgTrancelate.Maximum = 1F;
            this.cfBgTrancelate.Minimum = 0F;
            this.cfBgTrancelate.Name = "cfBgTrancelate";
            this.cfBgTrancelate.Size = new System.Drawing.Size(88, 19);
            this.cfBgTrancelate.TabIndex = 5;
            this.cfBgTrancelate.Value = 0F;
            this.cfBgTrancelate.ValueChange = 0.01F;
            this.cfBgTrancelate.ValueChanged += new System.EventHandler(this.cfBgTrancelate_ValueChanged);
            // 
            // bBgUpdate
            // 
            this.bBgUpdate.Location = new System.Drawing.Point(147, 206);
            this.bBgUpdate.Name = "bBgUpdate";
            this.bBgUpdate.Size = new System.Drawing.Size(75, 23);
            this.bBgUpdate.TabIndex = 8;
            this.bBgUpdate.Text = "更新";
            this.bBgUpdate.UseVisualStyleBackColor = true;
            this.bBgUpdate.Click += new System.EventHandler(this.bBgUpdate_Click);
            // 
            // cbDropEnable
            // 
            this.cbDropEnable.AutoSize = true;
            this.cbDropEnable.Location = new System.Drawing.Point(6, 6);
            this.cbDropEnable.Name = "cbDropEnable";
            this.cbDropEnable.Size = new System.Drawing.Size(161, 16);
            this.cbDropEnable.TabIndex = 0;
            this.cbDropEnable.Text = "拖拽对象以使用";
            this.cbDropEnable.UseVisualStyleBackColor = true;
            // 
            // gbDropObj
            // 
            this.gbDropObj.Location = new System.Drawing.Point(6, 28);
            this.gbDropObj.Name = "gbDropObj";
            this.gbDropObj.Size = new System.Drawing.Size(243, 195);
            this.gbDropObj.TabIndex = 1;
            this.gbDropObj.TabStop = false;
            this.gbDropObj.Text = "删除对象";
            // 
            // CsStageEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabMain);
            this.Name = "CsStageEditControl";
            this.Size = new System.Drawing.Size(269, 505);
            this.Load += new System.EventHandler(this.CsStageEditControl_Load);
            this.tabMain.ResumeLayout(false);
            this.tbBackGround.ResumeLayout(false);
            this.tbDropObject.ResumeLayout(false);
            this.tbDropObject.PerformLayout();
            this.tbInfo.ResumeLayout(false);
            this.tbInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).EndInit();
            this.gbEditBg.ResumeLayout(false);
            this.gbEditBg.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tbBackGround;
        private System.Windows.Forms.TabPage tbDropObject;
        private System.Windows.Forms.TabPage tbMaterial;
        private System.Windows.Forms.TabPage tbInfo;
        private System.Windows.Forms.TextBox tbStageName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pbThumbnail;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lbBg;
        private System.Windows.Forms.GroupBox gbEditBg;
        private System.Windows.Forms.TextBox tbBgTexFileName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private Torsavia.UI.CmFloatController cfBgVRange;
        private Torsavia.UI.CmFloatController cfBgHRange;
        private Torsavia.UI.CmFloatController cfBgTrancelate;
        private System.Windows.Forms.Button bBgUpdate;
        private System.Windows.Forms.CheckBox cbDropEnable;
        private System.Windows.Forms.GroupBox gbDropObj;
    }
}
