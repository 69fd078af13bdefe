/*
 * Shows a character model in a studio tab, split between a 3D view and an edit control. The
 * constructor builds the model and layout, then starts a background load. That load waits until
 * WmRender has run once, loads the model's resources while holding a lock on the model, and posts
 * back to the UI thread to hand the model to the edit control. A 20 ms timer invalidates the
 * owner's view, and each repaint calls WmRender, which skips the frame when it cannot take that
 * lock. Mouse input goes to the model first and otherwise to the camera work.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Lanrovia.Common.Model;
using System.IO;
using CTUtilCLR;
using System.Drawing;
using Lanrovia.Common.CameraWork;
using Charamin.UI;
using Lanrovia.Common.UI;
using Lanrovia.Common;

namespace Torsavia.StageEditor
{
	public class CsTabCharacterEditor : CharaminStudio.ICharaminTab
	{
		string tabTitle = "Stage";
		CharaminStudio.ICharaminTabOwner tabOwner;
		/// <summary>
		/// One instance is passed both to the model's mouse handlers and to the renderer every
		/// frame, so both read the same edit mode.
		/// </summary>
		OMP.OmpCharEditState editState = new OMP.OmpCharEditState();

		/// <summary>
		/// Created in the constructor and not reassigned in this class; it also serves as the lock
		/// object shared by loadCharacter and WmRender.
		/// </summary>
		OMP.OmpDanceModel danceModel;

		CsCharacterEditControl charEditCtrl;
		ToolStripMenuItem exportDMcha;

		/// <summary>
		/// Built around camCtrl, so mouse handling through this object and rendering through
		/// camCtrl act on one camera.
		/// </summary>
		AutoTraceCameraWork editCameraWork;
		Timer mediaTimer;

		/// <summary>
		/// Width in pixels of the splitter between the 3D view and the edit control.
		/// </summary>
		int borderWidth = 4;
		CharaminStudio.BorderControl picVBorder = new CharaminStudio.BorderControl();
		private List<ToolStripItem> exportItems = new List<ToolStripItem>();

		CtCameraController camCtrl;

		Rectangle currentRectangle;
		Point lastMousePos;
		bool isCamRotate;
		bool isCamTrancelate;

		/// <summary>
		/// Written by WmRender on the UI thread and polled by loadCharacter on another thread.
		/// </summary>
		bool isWMRenderCalled;
		/// <summary>
		/// Playback position in beats; it advances 0.1 per drawn frame while playing and returns to
		/// 0 once it passes the motion's beat count.
		/// </summary>
		double danceBeatTime;

		bool isSaving;

		public OMP.OmpCharEditState EditState
		{
			get { return editState; }
		}
		public ToolStripItem[] ExportMenuItems
		{
			get { return exportItems.ToArray(); }
		}
		public string InitialOpenFolder
		{
			get { return null; }
			set { }
		}
		public bool IsChanged
		{
			// Always true; this class keeps no change tracking.
			get { return true; }
		}
		public bool IsCopyable
		{
			get { return false; }
		}
		public bool IsPastable
		{
			get { return false; }
		}
		public bool IsRedoEnable
		{
			get { return false; }
		}
		public bool IsSaveEnable
		{
			get { return true; }
		}
		public bool IsUndoEnable
		{
			get { return false; }
		}
		public CharaminStudio.ICharaminTabOwner Owner
		{
			get { return tabOwner; }
		}
		public string SaveFileFilter
		{
			get { return "Mcha|*.mcha"; }
		}
		public string SaveFileName
		{
			get
			{
				string saveFile = null;
				// Returns the loaded path only when its extension is .mcha in any letter case:
				// a.MCHA gives the path, a.xyz gives null.
				if (Path.GetExtension(danceModel.ContentFileName).ToLower().Equals(".mcha"))
				{
					saveFile = danceModel.ContentFileName;
				}
				return saveFile;
			}
		}
		public string SuggestedSaveFileFolder
		{
			get { return Path.GetDirectoryName(danceModel.ContentFileName); }
		}
		public string SuggestedSaveFileName
		{
			get { return Path.GetFileName(danceModel.ContentFileName); }
		}
		public CharaminStudio.ICharaminTabOwner TabOwner
		{
			get
			{
				return tabOwner;
			}
		}
		public string TabTitle
		{
			get { return tabTitle; }
			set { tabTitle = value; }
		}
		public Control[] TabUserControls
		{
			get
			{
				return new Control[] { charEditCtrl, picVBorder };
			}
		}
		/// <summary>
		/// IsStoreTextureData is set before init, because init starts the background load that uses
		/// the model.
		/// </summary>
		public CsTabCharacterEditor(CharaminStudio.ICharaminTabOwner to, string modelFile)
		{
			tabTitle = Path.GetFileNameWithoutExtension(modelFile);
			danceModel = new OMP.OmpDanceModel(modelFile, null);
			danceModel.IsStoreTextureData = true;
			init(to);
		}

		/// <summary>
		/// Reached through BeginInvoke from loadCharacter even after a failed load, so the edit
		/// control receives the model either way.
		/// </summary>
		public void characterLoaded(object sender, EventArgs e)
		{
			charEditCtrl.DanceModel = danceModel;
		}
		public void CopyObject()
		{
		}
		/// <summary>
		/// The export goes to two files named after the chosen path: x.dmcha gives x.dmcha.header
		/// and x.dmcha.body, and x.dmcha itself is never created.
		/// </summary>
		void exportDMcha_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfDlg = new SaveFileDialog();
			sfDlg.Filter = "dMcha|*.dmcha";
			sfDlg.Title = LanroviaUIResourceManager.GetText("保存");
			sfDlg.InitialDirectory = this.SuggestedSaveFileFolder;
			if (sfDlg.ShowDialog(tabOwner.Control) == DialogResult.OK)
			{
				CsAsyncTask task = new CsAsyncTask(delegate(FormAsyncTask form)
				{
					form.ProgressMessage = "保存中...";

					string headerFile = sfDlg.FileName + ".header";
					string bodyFile = sfDlg.FileName + ".body";

					// FileMode.Create overwrites existing files; the nesting closes the body file
					// before the header file.
					using (FileStream hfs = new FileStream(headerFile, FileMode.Create, FileAccess.Write))
					{

						using (BinaryWriter hbw = new BinaryWriter(hfs))
						{
							using (FileStream bfs = new FileStream(bodyFile, FileMode.Create, FileAccess.Write))
							{
								using (BinaryWriter bbw = new BinaryWriter(bfs))
								{
									danceModel.WriteModelTodMchaFiles(hbw, bbw, charEditCtrl.PermissionFlags);
								}
							}
						}

					}
					// The warning list is shown on the UI thread after both files are closed.
					tabOwner.Control.BeginInvoke(new EventHandler(showErrrorDialog));
				});
				// Set on the UI thread before the task starts, so no frame is being drawn while the
				// model is written. WmRender skips frames while it is true; showErrrorDialog clears
				// it again, or the line below when writing threw.
				isSaving = true;
				FormAsyncTask formTask = new FormAsyncTask(task, "保存"); 
				// The progress dialog is modal and returns when the task ends; Error is non-null
				// when the write threw.
				formTask.ShowDialog(tabOwner.Control);
				if (formTask.Error != null) isSaving = false;
			}
		}

		private void init(CharaminStudio.ICharaminTabOwner to)
		{
			tabOwner = to;

			// resize reads tabOwner, charEditCtrl and camCtrl, so all three are assigned before
			// the splitter handler is attached and BorderValue is set.
			charEditCtrl = new CsCharacterEditControl(this);

			// Eye at (0, 18, -50), looking at (0, 11, 0), with Y as up, and an angle of 27 degrees
			// passed in radians.
			camCtrl = new CtCameraController(new CtVector3D(0.0f, 18f, -50.0f),
				new CtVector3D(0.0f, 11.0f, 0.0f),
				new CtVector3D(0.0f, 1.0f, 0.0f),
				CtMath.DegToRad(27.0f),
				1.0f,
				1.0f,
				500.0f);

			picVBorder.BackColor = Color.DimGray;
			picVBorder.Orient = CharaminStudio.BorderOrient.Vertical;
			picVBorder.BoederValueChanged += new EventHandler(picVBorder_BoederValueChanged);
			// 0.7 puts the splitter at 70 percent of the client width (see resize).
			picVBorder.BorderValue = 0.7f;

			editCameraWork = new AutoTraceCameraWork(camCtrl);
			editCameraWork.IsLockCameraHeight = true;
			editCameraWork.TargetBoneName = "Chest2";

			this.exportDMcha = new ToolStripMenuItem("暗号化ファイルの書き出し");
			this.exportDMcha.Click += new System.EventHandler(this.exportDMcha_Click);
			this.exportItems.Add(this.exportDMcha);

			EventHandler characterLoadAction = loadCharacter;
			// BeginInvoke on the delegate runs loadCharacter on a thread-pool thread; it makes no
			// progress until a repaint has called WmRender.
			characterLoadAction.BeginInvoke(this, EventArgs.Empty, null, null);

			mediaTimer = new Timer();
			// A 20 ms interval requests at most about 50 repaints per second.
			mediaTimer.Interval = 20;
			mediaTimer.Tick += new EventHandler(mediaTimer_Tick);
			mediaTimer.Start();
		}
		void loadCharacter(object sender, EventArgs e)
		{
			// This waits for a first frame, drawn or failed. WmRender returns early while
			// danceModel is null or a save is running, so no frame is counted then.
			while (!isWMRenderCalled)
				System.Threading.Thread.Sleep(10);

			if (danceModel != null)
			{
				// WmRender skips its frames while the model is loaded here.
				lock (danceModel)
				{
					try
					{
						danceModel.LoadResource(tabOwner.GraphicsInterface);
						editCameraWork.CameraWorkActivate(danceModel);
					}
					catch (Exception ex)
					{
						tabOwner.Control.BeginInvoke(new Action(() => LanroviaErrorManager.ShowErrorDialog(tabTitle, ex)));
					}
				}
			}
			tabOwner.Control.BeginInvoke(new EventHandler(characterLoaded));
		}
		void mediaTimer_Tick(object sender, EventArgs e)
		{
			// Only marks the view as needing a repaint; the frame itself is drawn when the owner
			// repaints and calls WmRender.
			tabOwner.WmControl.Invalidate();
		}
		public void OnTabContainerResized(Rectangle clientSize)
		{
			resize(clientSize);
		}
		public void OnWmMouseDown(MouseEventArgs e)
		{
            // When the model handles the press, the camera ignores it and lastMousePos keeps its
            // earlier value.
            if (danceModel != null && danceModel.OnMouseDown(e, editCameraWork.CameraCtrl, tabOwner.WmControl.ClientSize, editState))
            {
				return;
			}

			editCameraWork.MouseDown(e, tabOwner.WmControl.ClientSize);

			lastMousePos = e.Location;
		}
		public void OnWmMouseMove(MouseEventArgs e)
		{
			// モーフ操作チェック
			if (danceModel != null && danceModel.OnMouseMove(e, editCameraWork.CameraCtrl, tabOwner.WmControl.ClientSize, editState))
			{
				return;
			}

			editCameraWork.MouseMove(e, tabOwner.WmControl.ClientSize);

			lastMousePos = e.Location;
		}
		public void OnWmMouseUp(MouseEventArgs e)
		{
            // Clicks the model consumes are not passed to the camera work, and the camera flags
            // are not reset for them.
            if (danceModel != null && danceModel.OnMouseUp(e, editCameraWork.CameraCtrl, tabOwner.WmControl.ClientSize, editState))
			{
				return;
			}
			editCameraWork.MouseUp(e, tabOwner.WmControl.ClientSize);

			isCamRotate = false;
			isCamTrancelate = false;
		}
		public void OnWmMouseWheel(MouseEventArgs e)
		{
			editCameraWork.MouseWheel(e, tabOwner.WmControl.ClientSize);
		}
		public void PasteObject()
		{
		}
		void picVBorder_BoederValueChanged(object sender, EventArgs e)
		{
			resize(currentRectangle);
		}
		public void Redo()
		{
		}
		void resize(Rectangle clientSize)
		{
			// Kept so the splitter handler can lay out again without a new size.
			currentRectangle = clientSize;

			// ボーダーをコントロールのサイズ省いたサイズに合わせる
			picVBorder.OwnerRectangle = clientSize;

			// Example: a client rectangle at x 0 and 1000 wide at 0.7 puts the 4 px splitter at x
			// 700, gives the view 700 px, and leaves 296 px for the edit control.
			int borderOffset = (int)(clientSize.Width * picVBorder.BorderValue);
			picVBorder.Size = new Size(borderWidth, clientSize.Height);
			picVBorder.Location = new Point(clientSize.Left + borderOffset, clientSize.Top);

			tabOwner.WmControl.Bounds = new Rectangle(clientSize.Left, clientSize.Top, picVBorder.Left - clientSize.Left, clientSize.Height);
			charEditCtrl.Bounds = new Rectangle(
					picVBorder.Right,
					clientSize.Top,
					clientSize.Right-picVBorder.Right,
					clientSize.Height);

			// Uses float division, so a view of zero height gives infinity rather than an
			// exception.
			camCtrl.Aspect = (float)tabOwner.WmControl.Width / tabOwner.WmControl.Height;

		}
		public void SaveFile(string fileName)
		{
			// The model is written on the UI thread. isSaving is cleared later by
			// showErrrorDialog, posted through BeginInvoke, or at once when the write fails.
			isSaving = true;

			try
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				{
					using (BinaryWriter bw = new BinaryWriter(fs))
					{
						danceModel.WriteModelToMchaFile(bw, charEditCtrl.PermissionFlags);
					}
				}
			}
			catch
			{
				isSaving = false;
				throw;
			}
			tabOwner.Control.BeginInvoke(new EventHandler(showErrrorDialog));
		}
		/// <summary>
		/// A message box appears only when the model reports write warnings, but isSaving is
		/// cleared in every case so rendering can resume.
		/// </summary>
		void showErrrorDialog(object sender, EventArgs e)
		{
			StringWriter sw = new StringWriter();
			List<string> errors = danceModel.WriteErrors;
			if (errors != null && errors.Count > 0)
			{
				sw.WriteLine("------以下、警告-------");
				foreach (string msg in danceModel.WriteErrors)
				{
					sw.WriteLine(msg);
				}
				MessageBox.Show(tabOwner.Control, "导出完毕\r\n" + sw);
			}

			isSaving = false;
		}
		public void TabActivate(Rectangle clientSize)
		{
			tabOwner.WmControl.Visible = true;
			foreach (Control ctrl in TabUserControls)
				ctrl.Visible = true;

			resize(clientSize);
			// The timer was already started in init; restarting it here resumes repaints after
			// TabDisactivate.
			mediaTimer.Start();
		}
		public void TabClosed()
		{
		}
		public bool TabClosing()
		{
			return false;
		}
		public void TabDisactivate(Rectangle clientSize)
		{
			// Stopping the timer ends repaint requests; WmControl itself stays visible here.
			mediaTimer.Stop();
			foreach (Control ctrl in TabUserControls)
				ctrl.Visible = false;
		}
		public void Undo()
		{
		}
		public void WmRender(CtGraphicsInterface gi, OMP.OMPRenderer renderer)
		{
			// These early returns come before try, so finally calls Monitor.Exit only after
			// TryEnter has succeeded.
			if (danceModel == null) return;
			if (isSaving) return;
			if (!System.Threading.Monitor.TryEnter(danceModel)) return;
			try
			{
				//	Rendererクライアントサイズを自分のコントロールのサイズへ
				renderer.ClientSize = tabOwner.WmControl.ClientSize;

				// Order of steps: update the camera motion, set the pose, apply camera barriers,
				// then draw the scene and the grid.
				editCameraWork.CameraMotionUpdate(danceModel, null);

				renderer.CharEditState = editState;
				danceModel.ModelEffectParams.IsEnablePhysics = charEditCtrl.IsPhysicsEnable;
                danceModel.CurrentCameraWork = editCameraWork;

				// With no motion selected, each frame builds a new pose from all bone names.
				if (charEditCtrl.CurrentDanceMotion == null)
				{
					Lanrovia.Common.DanceMotion.DancePose pose = new Lanrovia.Common.DanceMotion.DancePose(Lanrovia.Common.BoneNames.Values);
					danceModel.SetPose(pose);
				}
				else
				{
					// The pose is taken before the advance, and the wrap check follows it, so the
					// next frame reads a time from 0 to BeatCount unless the motion changed in
					// between.
					Lanrovia.Common.DanceMotion.DancePose pose = charEditCtrl.CurrentDanceMotion.GetPose(danceBeatTime);
					danceModel.SetPose(pose);

					if (charEditCtrl.IsPlayMotion)
					{
						danceBeatTime += 0.1;
					}
					if (danceBeatTime > charEditCtrl.CurrentDanceMotion.BeatCount)
					{
						danceBeatTime = 0.0;
					}
				}

				danceModel.ApplyCameraBarriers(camCtrl);

				gi.BeginDraw();
                renderer.Render3DScene(gi, danceModel, null, camCtrl);

				//グリッド描画
				gi.RenderGridXZ(1.0f, 1.0f, 20, Color.FromArgb(50, 0, 0, 0), Color.Red, Color.Blue);

				gi.EndDraw();
				gi.Present();
				// This also ends the wait loop in loadCharacter.
				isWMRenderCalled = true;
			}
			catch (Exception ex)
			{
				// The first failure is logged, and the loader waits no longer for a frame.
				if (!isWMRenderCalled) LanroviaErrorManager.WriteError(tabTitle, ex);
				isWMRenderCalled = true;
			}
			finally
			{
				System.Threading.Monitor.Exit(danceModel);
			}
		}

		public bool IsDeletable
		{
			get { return false; }
		}
		public bool IsSelectable
		{
			get { return false; }
		}
		public void AllSelectObject()
		{
		}
		public void CutObject()
		{
		}
		public void DeleteObject()
		{
		}
	}
}
