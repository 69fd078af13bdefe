using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Torsavia.StageEditor
{
	public class FormEditCopyRight : Form
	{
		public FormEditCopyRight()
		{
			InitializeComponent();
		}

		string copyright = "";

		public string Copyright
		{
			get { return copyright; }
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			// The text is taken as typed, empty or not.
			copyright = tbCopyright.Text;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void FormEditCopyRight_Load(object sender, EventArgs e)
		{

		}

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
			this.tbCopyright = new System.Windows.Forms.TextBox();
			this.bOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbCopyright
			// 
			this.tbCopyright.Location = new System.Drawing.Point(12, 12);
			this.tbCopyright.Name = "tbCopyright";
			this.tbCopyright.Size = new System.Drawing.Size(280, 19);
			this.tbCopyright.TabIndex = 0;
			// 
			// bOK
			// 
			this.bOK.Location = new System.Drawing.Point(218, 37);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 1;
			this.bOK.Text = "OK";
			this.bOK.UseVisualStyleBackColor = true;
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// FormEditCopyRight
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(305, 66);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.tbCopyright);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEditCopyRight";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "编辑版权信息";
			this.Load += new System.EventHandler(this.FormEditCopyRight_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private TextBox tbCopyright;
		private Button bOK;
	}
}
