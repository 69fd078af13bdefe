using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OMP;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.UI;
using CharaminStudio.EditControls;
using Charamin.Lib;
using Charamin.UI;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DataManager;

namespace Torsavia.StageEditor
{
	public class CsCharacterEditControl : UserControl
	{
		OmpDanceModel danceModel = null;

		/// <summary>
		/// Null until the first pick in the library, and kept when the selection is later cleared.
		/// </summary>
		public IDanceMotionLeaf CurrentDanceMotion
		{
			get { return currentDanceMotion; }
		}

		public OmpDanceModel DanceModel
		{
			get { return danceModel; }
			// Reassigning the same model does nothing; any other value, null included, refreshes
			// the UI, and null disables the whole control.
			set { 
				if(danceModel != value)
				{
					danceModel = value;
					SetCharacterToUI();
				}
			}
		}

		CmLibraryFolder danceFolder = new CmLibraryFolder();

		public bool IsPhysicsEnable
		{
			get { return cbPhysics.Checked; }
			set { cbPhysics.Checked = value; }
		}

		public bool IsPlayMotion
		{
			get { return cbPlayMotion.Checked; }
			set { cbPlayMotion.Checked = value; }
		}

		/// <summary>
		/// Built from the check boxes, not the model: bit 0 for still photos, bit 1 for movies, so
		/// both checked gives 1 | 2 = 3 and neither gives 0.
		/// </summary>
		public uint PermissionFlags
		{
			get
			{
				uint pf = 0;
				if (this.cbAllowShot.Checked)
				{
					pf |= 1u;
				}
				if (this.cbAllowMovie.Checked)
				{
					pf |= 2u;
				}
				return pf;
			}
		}

		CsTabCharacterEditor ownerEditor = null;

		/// <summary>
		/// True only while SetCharacterToUI fills the controls, so the handlers skip model writes
		/// for changes it causes.
		/// </summary>
		bool isUpdateLock = false;

		public CsCharacterEditControl(CsTabCharacterEditor oe)
		{
			// Kept for the setting button, which takes the graphics interface, edit state and
			// owner window from it.
			ownerEditor = oe;
			InitializeComponent();
		}

		private void CsCharacterEditControl_Load(object sender, EventArgs e)
		{
			LanroviaDataManager dataManager = LanroviaDataManager.GetManager();
			// danceFolder is the one folder the library shows; comMotionPack_SelectedIndexChanged
			// refills it in place.
			clbMotion.RootFolder = danceFolder;
			comMotionPack.DropDownStyle = ComboBoxStyle.DropDownList;
			comMotionPack.BeginUpdate();
			foreach (MotionPack mp in dataManager.MotionPacks)
			{
				comMotionPack.Items.Add(mp);
			}
			comMotionPack.EndUpdate();
			// With no motion pack installed, nothing is selected and the motion list stays empty.
			if (comMotionPack.Items.Count > 0) comMotionPack.SelectedIndex = 0;
			SetCharacterToUI();
		}

		private void bSettingButton_Click(object sender, EventArgs e)
		{
			// Shown modeless, owned by the tab owner's control, so the editor stays usable while
			// it is open.
			OmpCharSettingForm osf = new OmpCharSettingForm(danceModel, ownerEditor.TabOwner.GraphicsInterface, ownerEditor.EditState);
			osf.Show(ownerEditor.TabOwner.Control);
		}

		private void bPoseClear_Click(object sender, EventArgs e)
		{
			if (danceModel != null)
			{
				// The pose is cleaned before the physics world is rebuilt; without a model the
				// click does nothing.
				danceModel.CleanPose();
				danceModel.BuildPhysicsWorld();
			}
		}

		private void cbPhysics_CheckedChanged(object sender, EventArgs e)
		{
		}

		private void CsCharacterEditControl_Resize(object sender, EventArgs e)
		{
			// Keeps the tab control's left margin on both sides and 5 pixels below, e.g. client
			// width 364 with Left 3 gives 358.
			tabCtrl.Width = ClientSize.Width - tabCtrl.Left * 2;
			tabCtrl.Height = ClientSize.Height - tabCtrl.Top - 5;
		}

		private void comMotionPack_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first so that with no selection the library shows nothing rather than the
			// previous pack.
			danceFolder.Clear();
			if (comMotionPack.SelectedItem == null) return;
			Dictionary<IDanceMotionLeaf, CsLibraryMotion> h = new Dictionary<IDanceMotionLeaf, CsLibraryMotion>();
			CsLibraryMotion clm;
			// Each motion is wrapped in a CsLibraryMotion so the library can show it and
			// clbMotion_SelectedIndexChaged can get the leaf back; Dictionary.Add throws if a pack
			// lists the same motion twice.
			foreach (IDanceMotionLeaf m in (comMotionPack.SelectedItem as MotionPack).Motions)
			{
				clm = new CsLibraryMotion(m);
				danceFolder.AddChild(clm);
				h.Add(m, clm);
			}
			clbMotion.UpdateContainers();
		}

		public void SetCharacterToUI()
		{
			if(danceModel == null)
			{
				Enabled = false;
				return;
			}
			Enabled = true;
			isUpdateLock = true;

			List<ModelStringData> modelNames = danceModel.ModelNames;
			List<string> copyRights = danceModel.CopyRights;

			tbNameJp.Text = ModelStringData.GetText(MchaLanguageID.Japanese, modelNames);
			tbNameEn.Text = ModelStringData.GetText(MchaLanguageID.English, modelNames);
			lbCopyRights.Items.Clear();
			lbCopyRights.BeginUpdate();
			foreach (string r in copyRights)
			{
				lbCopyRights.Items.Add(r);
			}
			lbCopyRights.EndUpdate();
			// The picture box shares the model's bitmap object, which pbThumbnail_Click disposes
			// when it is replaced.
			pbThumbnail.BackgroundImage = danceModel.ThumbnailBitmap;

			cbWarning.Checked = danceModel.IsHasOutputWarningMessage;
			// Without a warning, the text box is emptied. Only the Japanese text is loaded.
			if (danceModel.IsHasOutputWarningMessage)
			{
				tbEmWarning.Text = danceModel.GetOutputWarningMessage(MchaLanguageID.Japanese);
			}
			else
			{
				tbEmWarning.Text = "";
			}

			// These boxes have no change handler, so their state leaves the control only through
			// PermissionFlags.
			cbAllowShot.Checked = danceModel.IsAllowShotPhoto;
			cbAllowMovie.Checked = danceModel.IsAllowRecordMovie;

			isUpdateLock = false;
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
			this.bSettingButton = new System.Windows.Forms.Button();
			this.cbPhysics = new System.Windows.Forms.CheckBox();
			this.tabCtrl = new System.Windows.Forms.TabControl();
			this.tpInfo = new System.Windows.Forms.TabPage();
			this.bRemoveCopyRight = new System.Windows.Forms.Button();
			this.bAddCopyRight = new System.Windows.Forms.Button();
			this.tbEmWarning = new System.Windows.Forms.TextBox();
			this.cbWarning = new System.Windows.Forms.CheckBox();
			this.gbPermission = new System.Windows.Forms.GroupBox();
			this.cbAllowMovie = new System.Windows.Forms.CheckBox();
			this.cbAllowShot = new System.Windows.Forms.CheckBox();
			this.pbThumbnail = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lbCopyRights = new System.Windows.Forms.ListBox();
			this.tbNameEn = new System.Windows.Forms.TextBox();
			this.tbNameJp = new System.Windows.Forms.TextBox();
			this.tpMotion = new System.Windows.Forms.TabPage();
			this.comMotionPack = new System.Windows.Forms.ComboBox();
			this.clbMotion = new CmLibrarySelectionControl();
			this.bPoseClear = new System.Windows.Forms.Button();
			this.cbPlayMotion = new System.Windows.Forms.CheckBox();
			this.tabCtrl.SuspendLayout();
			this.tpInfo.SuspendLayout();
			this.tpMotion.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).BeginInit();
			this.gbPermission.SuspendLayout();
			this.SuspendLayout();
			// 
			// bSettingButton
			// 
			this.bSettingButton.Location = new System.Drawing.Point(3, 3);
			this.bSettingButton.Name = "bSettingButton";
			this.bSettingButton.Size = new System.Drawing.Size(129, 23);
			this.bSettingButton.TabIndex = 0;
			this.bSettingButton.Text = "人物调整";
			this.bSettingButton.UseVisualStyleBackColor = true;
			this.bSettingButton.Click += new System.EventHandler(this.bSettingButton_Click);
			// 
			// cbPhysics
			// 
			this.cbPhysics.AutoSize = true;
			this.cbPhysics.Location = new System.Drawing.Point(3, 32);
			this.cbPhysics.Name = "cbPhysics";
			this.cbPhysics.Size = new System.Drawing.Size(72, 16);
			this.cbPhysics.TabIndex = 1;
			this.cbPhysics.Text = "物理计算";
			this.cbPhysics.UseVisualStyleBackColor = true;
			this.cbPhysics.CheckedChanged += new System.EventHandler(this.cbPhysics_CheckedChanged);
			// 
			// tabCtrl
			// 
			this.tabCtrl.Controls.Add(this.tpInfo);
			this.tabCtrl.Controls.Add(this.tpMotion);
			this.tabCtrl.Location = new System.Drawing.Point(3, 82);
			this.tabCtrl.Name = "tabCtrl";
			this.tabCtrl.SelectedIndex = 0;
			this.tabCtrl.Size = new System.Drawing.Size(358, 567);
			this.tabCtrl.TabIndex = 2;
			// 
			// tpInfo
			// 
			this.tpInfo.Controls.Add(this.bRemoveCopyRight);
			this.tpInfo.Controls.Add(this.bAddCopyRight);
			this.tpInfo.Controls.Add(this.tbEmWarning);
			this.tpInfo.Controls.Add(this.cbWarning);
			this.tpInfo.Controls.Add(this.gbPermission);
			this.tpInfo.Controls.Add(this.pbThumbnail);
			this.tpInfo.Controls.Add(this.label3);
			this.tpInfo.Controls.Add(this.label2);
			this.tpInfo.Controls.Add(this.label1);
			this.tpInfo.Controls.Add(this.lbCopyRights);
			this.tpInfo.Controls.Add(this.tbNameEn);
			this.tpInfo.Controls.Add(this.tbNameJp);
			this.tpInfo.Location = new System.Drawing.Point(4, 22);
			this.tpInfo.Name = "tpInfo";
			this.tpInfo.Padding = new System.Windows.Forms.Padding(3);
			this.tpInfo.Size = new System.Drawing.Size(350, 541);
			this.tpInfo.TabIndex = 0;
			this.tpInfo.Text = "模型信息";
			this.tpInfo.UseVisualStyleBackColor = true;
			// 
			// bRemoveCopyRight
			// 
			this.bRemoveCopyRight.Enabled = false;
			this.bRemoveCopyRight.Location = new System.Drawing.Point(220, 74);
			this.bRemoveCopyRight.Name = "bRemoveCopyRight";
			this.bRemoveCopyRight.Size = new System.Drawing.Size(19, 23);
			this.bRemoveCopyRight.TabIndex = 11;
			this.bRemoveCopyRight.Text = "-";
			this.bRemoveCopyRight.UseVisualStyleBackColor = true;
			this.bRemoveCopyRight.Click += new System.EventHandler(this.bRemoveCopyRight_Click);
			// 
			// bAddCopyRight
			// 
			this.bAddCopyRight.Location = new System.Drawing.Point(195, 74);
			this.bAddCopyRight.Name = "bAddCopyRight";
			this.bAddCopyRight.Size = new System.Drawing.Size(19, 23);
			this.bAddCopyRight.TabIndex = 10;
			this.bAddCopyRight.Text = "+";
			this.bAddCopyRight.UseVisualStyleBackColor = true;
			this.bAddCopyRight.Click += new System.EventHandler(this.bAddCopyRight_Click);
			// 
			// tbEmWarning
			// 
			this.tbEmWarning.AcceptsReturn = true;
			this.tbEmWarning.Enabled = false;
			this.tbEmWarning.Location = new System.Drawing.Point(6, 272);
			this.tbEmWarning.Multiline = true;
			this.tbEmWarning.Name = "tbEmWarning";
			this.tbEmWarning.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbEmWarning.Size = new System.Drawing.Size(313, 93);
			this.tbEmWarning.TabIndex = 9;
			this.tbEmWarning.TextChanged += new System.EventHandler(this.tbEmWarning_TextChanged);
			// 
			// cbWarning
			// 
			this.cbWarning.AutoSize = true;
			this.cbWarning.Location = new System.Drawing.Point(6, 250);
			this.cbWarning.Name = "cbWarning";
			this.cbWarning.Size = new System.Drawing.Size(106, 16);
			this.cbWarning.TabIndex = 8;
			this.cbWarning.Text = "内置警告";
			this.cbWarning.UseVisualStyleBackColor = true;
			this.cbWarning.CheckedChanged += new System.EventHandler(this.cbWarning_CheckedChanged);
			// 
			// gbPermission
			// 
			this.gbPermission.Controls.Add(this.cbAllowMovie);
			this.gbPermission.Controls.Add(this.cbAllowShot);
			this.gbPermission.Location = new System.Drawing.Point(6, 170);
			this.gbPermission.Name = "gbPermission";
			this.gbPermission.Size = new System.Drawing.Size(311, 64);
			this.gbPermission.TabIndex = 7;
			this.gbPermission.TabStop = false;
			this.gbPermission.Text = "权限";
			// 
			// cbAllowMovie
			// 
			this.cbAllowMovie.AutoSize = true;
			this.cbAllowMovie.Location = new System.Drawing.Point(6, 40);
			this.cbAllowMovie.Name = "cbAllowMovie";
			this.cbAllowMovie.Size = new System.Drawing.Size(82, 16);
			this.cbAllowMovie.TabIndex = 1;
			this.cbAllowMovie.Text = "拍摄视频";
			this.cbAllowMovie.UseVisualStyleBackColor = true;
			// 
			// cbAllowShot
			// 
			this.cbAllowShot.AutoSize = true;
			this.cbAllowShot.Location = new System.Drawing.Point(6, 18);
			this.cbAllowShot.Name = "cbAllowShot";
			this.cbAllowShot.Size = new System.Drawing.Size(94, 16);
			this.cbAllowShot.TabIndex = 0;
			this.cbAllowShot.Text = "拍摄静态图像";
			this.cbAllowShot.UseVisualStyleBackColor = true;
			// 
			// pbThumbnail
			// 
			this.pbThumbnail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.pbThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbThumbnail.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbThumbnail.Location = new System.Drawing.Point(255, 100);
			this.pbThumbnail.Name = "pbThumbnail";
			this.pbThumbnail.Size = new System.Drawing.Size(64, 64);
			this.pbThumbnail.TabIndex = 6;
			this.pbThumbnail.TabStop = false;
			this.pbThumbnail.Click += new System.EventHandler(this.pbThumbnail_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(253, 85);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(54, 12);
			this.label3.TabIndex = 5;
			this.label3.Text = "缩略图";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 81);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(65, 12);
			this.label2.TabIndex = 4;
			this.label2.Text = "版权声明";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(46, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "模型名称";
			// 
			// lbCopyRights
			// 
			this.lbCopyRights.FormattingEnabled = true;
			this.lbCopyRights.ItemHeight = 12;
			this.lbCopyRights.Location = new System.Drawing.Point(6, 98);
			this.lbCopyRights.Name = "lbCopyRights";
			this.lbCopyRights.Size = new System.Drawing.Size(233, 64);
			this.lbCopyRights.TabIndex = 2;
			this.lbCopyRights.SelectedIndexChanged += new System.EventHandler(this.lbCopyRights_SelectedIndexChanged);
			// 
			// tbNameEn
			// 
			this.tbNameEn.Location = new System.Drawing.Point(6, 49);
			this.tbNameEn.Name = "tbNameEn";
			this.tbNameEn.Size = new System.Drawing.Size(313, 19);
			this.tbNameEn.TabIndex = 1;
			this.tbNameEn.TextChanged += new System.EventHandler(this.tbNameEn_TextChanged);
			// 
			// tbNameJp
			// 
			this.tbNameJp.Location = new System.Drawing.Point(6, 24);
			this.tbNameJp.Name = "tbNameJp";
			this.tbNameJp.Size = new System.Drawing.Size(313, 19);
			this.tbNameJp.TabIndex = 0;
			this.tbNameJp.TextChanged += new System.EventHandler(this.tbNameJp_TextChanged);
			// 
			// tpMotion
			// 
			this.tpMotion.Controls.Add(this.comMotionPack);
			this.tpMotion.Controls.Add(this.clbMotion);
			this.tpMotion.Location = new System.Drawing.Point(4, 22);
			this.tpMotion.Name = "tpMotion";
			this.tpMotion.Padding = new System.Windows.Forms.Padding(3);
			this.tpMotion.Size = new System.Drawing.Size(350, 541);
			this.tpMotion.TabIndex = 1;
			this.tpMotion.Text = "动作";
			this.tpMotion.UseVisualStyleBackColor = true;
			this.tpMotion.Resize += new System.EventHandler(this.tpMotion_Resize);
			// 
			// comMotionPack
			// 
			this.comMotionPack.FormattingEnabled = true;
			this.comMotionPack.Location = new System.Drawing.Point(6, 6);
			this.comMotionPack.Name = "comMotionPack";
			this.comMotionPack.Size = new System.Drawing.Size(227, 20);
			this.comMotionPack.TabIndex = 1;
			this.comMotionPack.SelectedIndexChanged += new System.EventHandler(this.comMotionPack_SelectedIndexChanged);
			// 
			// clbMotion
			// 
			this.clbMotion.CurrentFolder = null;
			this.clbMotion.IsAddButtonEnable = true;
			this.clbMotion.IsAddButtonVisible = false;
			this.clbMotion.IsCheckable = false;
			this.clbMotion.IsControlPanelVisible = false;
			this.clbMotion.IsEnableDragOut = false;
			this.clbMotion.IsRemoveButtonEnable = false;
			this.clbMotion.IsRemoveButtonVisible = false;
			this.clbMotion.IsSelectionClearClickOnEmpty = true;
			this.clbMotion.IsSettingButtonEnable = false;
			this.clbMotion.IsSettingButtonVisible = false;
			this.clbMotion.ItemSize = new System.Drawing.Size(64, 64);
			this.clbMotion.Location = new System.Drawing.Point(3, 32);
			this.clbMotion.Name = "clbMotion";
			this.clbMotion.RootFolder = null;
			this.clbMotion.SelectedElement = null;
			this.clbMotion.SelectedElementFilePath = null;
			this.clbMotion.Size = new System.Drawing.Size(341, 503);
			this.clbMotion.TabIndex = 0;
			this.clbMotion.TabTitle = "库";
			this.clbMotion.ViewType = CmLibraryControlViewType.LargeIcon;
			this.clbMotion.SelectedIndexChaged += new System.EventHandler(this.clbMotion_SelectedIndexChaged);
			// 
			// bPoseClear
			// 
			this.bPoseClear.Location = new System.Drawing.Point(138, 3);
			this.bPoseClear.Name = "bPoseClear";
			this.bPoseClear.Size = new System.Drawing.Size(129, 23);
			this.bPoseClear.TabIndex = 3;
			this.bPoseClear.Text = "清除姿势";
			this.bPoseClear.UseVisualStyleBackColor = true;
			this.bPoseClear.Click += new System.EventHandler(this.bPoseClear_Click);
			// 
			// cbPlayMotion
			// 
			this.cbPlayMotion.AutoSize = true;
			this.cbPlayMotion.Checked = true;
			this.cbPlayMotion.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPlayMotion.Location = new System.Drawing.Point(138, 32);
			this.cbPlayMotion.Name = "cbPlayMotion";
			this.cbPlayMotion.Size = new System.Drawing.Size(92, 16);
			this.cbPlayMotion.TabIndex = 4;
			this.cbPlayMotion.Text = "播放动作";
			this.cbPlayMotion.UseVisualStyleBackColor = true;
			// 
			// CsCharacterEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cbPlayMotion);
			this.Controls.Add(this.bPoseClear);
			this.Controls.Add(this.tabCtrl);
			this.Controls.Add(this.cbPhysics);
			this.Controls.Add(this.bSettingButton);
			this.Name = "CsCharacterEditControl";
			this.Size = new System.Drawing.Size(364, 652);
			this.Load += new System.EventHandler(this.CsCharacterEditControl_Load);
			this.Resize += new System.EventHandler(this.CsCharacterEditControl_Resize);
			this.tabCtrl.ResumeLayout(false);
			this.tpInfo.ResumeLayout(false);
			this.tpInfo.PerformLayout();
			this.tpMotion.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).EndInit();
			this.gbPermission.ResumeLayout(false);
			this.gbPermission.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private Button bSettingButton;
		private CheckBox cbPhysics;
		private TabControl tabCtrl;
		private TabPage tpInfo;
		private TabPage tpMotion;
		private ComboBox comMotionPack;
		private Button bPoseClear;
		private CheckBox cbPlayMotion;
		private TextBox tbNameEn;
		private TextBox tbNameJp;
		private Label label2;
		private Label label1;
		private ListBox lbCopyRights;
		private PictureBox pbThumbnail;
		private Label label3;
		private GroupBox gbPermission;
		private CheckBox cbWarning;
		private TextBox tbEmWarning;
		private Button bAddCopyRight;
		private Button bRemoveCopyRight;
		private CheckBox cbAllowMovie;
		private CheckBox cbAllowShot;
		CmLibrarySelectionControl clbMotion;
			
		private IDanceMotionLeaf currentDanceMotion = null;

		private void clbMotion_SelectedIndexChaged(object sender, EventArgs e)
		{
			// Only a CsLibraryMotion selection changes the current motion.
			if (clbMotion.SelectedElement != null)
			{
				CsLibraryMotion clm = clbMotion.SelectedElement as CsLibraryMotion;
				if (clm != null)
				{
					currentDanceMotion = clm.Leaf;
				}
			}
		}

		private void lbCopyRights_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The remove button is enabled only while a line is selected.
			bRemoveCopyRight.Enabled = (lbCopyRights.SelectedIndex >= 0);
		}

		private void bAddCopyRight_Click(object sender, EventArgs e)
		{
			if (isUpdateLock) return;
			using (FormEditCopyRight fec = new FormEditCopyRight())
			{
				// Cancelling leaves list and model unchanged; OK with an empty box still adds an
				// empty line.
				if (fec.ShowDialog(this) == DialogResult.OK)
				{
					lbCopyRights.Items.Add(fec.Copyright);
					updateModelCopyrights();
				}
			}
		}

		private void bRemoveCopyRight_Click(object sender, EventArgs e)
		{
			if (isUpdateLock) return;
			// With no selection the list stays the same, but the model is still rewritten from it.
			int ci = lbCopyRights.SelectedIndex;
			if (ci >= 0)
			{
				lbCopyRights.Items.RemoveAt(ci);
			}
			updateModelCopyrights();
		}

		void updateModelCopyrights()
		{
			// The list box becomes the source: the model's list is emptied and refilled in display
			// order.
			danceModel.CopyRights.Clear();
			foreach (object o in lbCopyRights.Items)
			{
				danceModel.CopyRights.Add(o.ToString());
			}
		}


		private void pbThumbnail_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.Filter = "图片文件|*.bmp;*.png;*.jpg;*.gif";
				if (ofd.ShowDialog(this) == DialogResult.OK)
				{
					// A copy, so the image file is not kept locked.
					Bitmap b;
					using (Bitmap f = new Bitmap(ofd.FileName)) b = new Bitmap(f);
					// The old bitmap is disposed only after both the model and the picture box
					// point to the new one.
					Image old = danceModel.ThumbnailBitmap;
					danceModel.ThumbnailBitmap = b;
					pbThumbnail.BackgroundImage = b;
					if (old != null) old.Dispose();
				}
			}
		}

		private void cbWarning_CheckedChanged(object sender, EventArgs e)
		{
			// Runs even under the lock, so SetCharacterToUI also sets whether the text box can be
			// edited.
			tbEmWarning.Enabled = cbWarning.Checked;
			if (isUpdateLock) return;
			if (!cbWarning.Checked)
			{
				danceModel.OutputWarningMessage.Clear();
			}
			else
			{
				// Checking replaces every message with one entry, tagged with the current UI
				// language, holding the box's current text; unchecking clears them all.
				danceModel.OutputWarningMessage.Clear();
				if (LanroviaUIResourceManager.CurrentLanguageID == MchaLanguageID.Japanese)
				{
					danceModel.OutputWarningMessage.Add(new ModelStringData(MchaLanguageID.Japanese, tbEmWarning.Text));
				}
				else
				{
					danceModel.OutputWarningMessage.Add(new ModelStringData(MchaLanguageID.English, tbEmWarning.Text));
				}
			}
		}

		private void tbEmWarning_TextChanged(object sender, EventArgs e)
		{
			if (isUpdateLock) return;
			// Only the first message is updated; with none, typed text is kept just in the box
			// until the check box is checked.
			if (danceModel.IsHasOutputWarningMessage)
			{
				danceModel.OutputWarningMessage[0].Text = tbEmWarning.Text;
			}
		}

		private void tbNameJp_TextChanged(object sender, EventArgs e)
		{
			if (isUpdateLock) return;
			// Find gives the first Japanese entry or null; with none, a new entry is appended, so
			// typing creates the name.
			ModelStringData s = danceModel.ModelNames.Find(delegate(ModelStringData msd) { return msd.LanguageID == MchaLanguageID.Japanese; });
			if (s != null)
			{
				s.Text = tbNameJp.Text;
			}
			else
			{
				danceModel.ModelNames.Add(new ModelStringData(MchaLanguageID.Japanese, tbNameJp.Text));
			}
		}

		private void tbNameEn_TextChanged(object sender, EventArgs e)
		{
			if (isUpdateLock) return;
			// Same as the Japanese handler, for the English entry.
			ModelStringData s = danceModel.ModelNames.Find(delegate(ModelStringData msd) { return msd.LanguageID == MchaLanguageID.English; });
			if (s != null)
			{
				s.Text = tbNameEn.Text;
			}
			else
			{
				danceModel.ModelNames.Add(new ModelStringData(MchaLanguageID.English, tbNameEn.Text));
			}
		}

		private void tpMotion_Resize(object sender, EventArgs e)
		{
			// Same margins inside the motion tab as the control's own resize handler.
			clbMotion.Width = tpMotion.ClientSize.Width - clbMotion.Left * 2;
			clbMotion.Height = tpMotion.ClientSize.Height - clbMotion.Top - 5;
		}

	}
}
