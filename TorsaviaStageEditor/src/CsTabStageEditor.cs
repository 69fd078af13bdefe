/*
 * Shows a stage model in a studio tab with a 3D view and an edit control on either side of a
 * splitter. The constructor loads the stage object from the .mstg file and starts a background
 * load. That load waits until WmRender has run once, loads resources and drop-object parameters
 * while holding a lock on the stage, then posts to the UI thread to give the stage to the edit
 * control. The mouse handlers drive camCtrl directly: rotate, pan and zoom. The repaint timer is
 * started only by TabActivate.
 */
using System;
using System.Windows.Forms;
using Lanrovia.Common.Model;
using System.IO;
using CTUtilCLR;
using System.Drawing;
using Charamin.UI;
using System.Threading;
using Lanrovia.Common;

namespace Torsavia.StageEditor
{
	public class CsTabStageEditor : CharaminStudio.ICharaminTab
	{
		string tabTitle = "Stage";
		CharaminStudio.ICharaminTabOwner tabOwner;

		/// <summary>
		/// Created in the constructor; it also serves as the lock object shared by loadStage and
		/// WmRender.
		/// </summary>
		AbstractStageModel stage;

		CsStageEditControl stageEditCtrl;
		System.Windows.Forms.Timer mediaTimer;

		int borderWidth = 4;
		CharaminStudio.BorderControl picVBorder = new CharaminStudio.BorderControl();

		CtCameraController camCtrl;

		Rectangle currentRectangle;
		Point lastMousePos;
		bool isCamRotate;
		bool isCamTrancelate;
		/// <summary>
		/// Written by WmRender and polled by loadStage on another thread.
		/// </summary>
		bool isWMRenderCalled;

		public ToolStripItem[] ExportMenuItems
		{
			// This tab offers no export menu items.
			get { return null; }
		}
		public string InitialOpenFolder
		{
			get { return null; }
			set { }
		}
		public bool IsChanged
		{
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
			get { return "MStg|*.mstg"; }
		}
		public string SaveFileName
		{
			// The empty strings give the host no default save name or folder.
			get { return ""; }
		}
		public string SuggestedSaveFileFolder
		{
			get { return ""; }
		}
		public string SuggestedSaveFileName
		{
			get { return ""; }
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
				return new Control[] { stageEditCtrl, picVBorder };
			}
		}
		public CsTabStageEditor(CharaminStudio.ICharaminTabOwner to, string stageFile)
		{
			tabTitle = Path.GetFileNameWithoutExtension(stageFile);

			stage = new OMP.OmpStageModelFromMstg(stageFile, true);
			init(to);
		}

		public void CopyObject()
		{
		}
		private void init(CharaminStudio.ICharaminTabOwner to)
		{
			tabOwner = to;

			stageEditCtrl = new CsStageEditControl() ;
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
			picVBorder.BorderValue = 0.7f;

			EventHandler stageLoadAction = loadStage;
			// Runs loadStage on a thread-pool thread; it waits until some repaint has called
			// WmRender.
			stageLoadAction.BeginInvoke(this, EventArgs.Empty, null, null);

			mediaTimer = new System.Windows.Forms.Timer();
			mediaTimer.Interval = 20;
			// Unlike the character tab, the timer is not started here; TabActivate starts it.
			mediaTimer.Tick += new EventHandler(mediaTimer_Tick);
		}
		void loadStage(object sender, EventArgs e)
		{
			// WmRender sets the flag after its first frame, whether drawn or failed.
			while (!isWMRenderCalled)
				Thread.Sleep(10);

			if (stage != null)
			{
				// WmRender skips its frames while the stage is loaded here.
				lock (stage)
				{
					try
					{
						stage.LoadResource(tabOwner.GraphicsInterface);
						// Drop-object parameters are set up after the resources load, still inside
						// the same lock.
						tabOwner.Renderer.InitDropObjectParams(stage);
					}
					catch (Exception ex)
					{
						tabOwner.Control.BeginInvoke(new Action(() => LanroviaErrorManager.ShowErrorDialog(tabTitle, ex)));
					}
				}
			}
			// Posted even after a failed load, so the edit control always receives the stage.
			tabOwner.Control.BeginInvoke(new EventHandler(stageLoaded));
		}
		void mediaTimer_Tick(object sender, EventArgs e)
		{
			tabOwner.WmControl.Invalidate();
		}
		public void OnTabContainerResized(Rectangle clientSize)
		{
			resize(clientSize);
		}
		public void OnWmMouseDown(MouseEventArgs e)
		{
			// Middle, or Left with Shift alone, selects panning; Right or any other Left press
			// selects rotation. The choice lasts until mouse-up.
			if (e.Button == MouseButtons.Middle
				|| (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Shift))
				isCamTrancelate = true;

			else if (e.Button == MouseButtons.Right
				|| e.Button == MouseButtons.Left)
				isCamRotate = true;

			lastMousePos = e.Location;
		}
		public void OnWmMouseMove(MouseEventArgs e)
		{
			// The else branch runs when left and right are both held, or when left alone is held
			// with Alt. Then a vertical drag zooms: 22 px down gives Zoom(-2).
			if (((e.Button & MouseButtons.Right) != MouseButtons.Right
				|| (e.Button & MouseButtons.Left) != MouseButtons.Left)
				&& (e.Button != MouseButtons.Left || Control.ModifierKeys != Keys.Alt))
			{
				if (isCamRotate)
					camCtrl.Rotate(e.Location, lastMousePos, tabOwner.WmControl.ClientSize);
				if (isCamTrancelate)
					camCtrl.Trancelate(e.Location, lastMousePos, tabOwner.WmControl.ClientSize);
			}
			else    // WACOMにおいて右クリックできないための対応
			{
				float zoomPix = e.Y - lastMousePos.Y;
				camCtrl.Zoom(-zoomPix / 11.0f);
			}
			lastMousePos = e.Location;
		}
		public void OnWmMouseUp(MouseEventArgs e)
		{
			isCamRotate = false;
			isCamTrancelate = false;
		}
		public void OnWmMouseWheel(MouseEventArgs e)
		{
			// One standard wheel notch of 120 gives Zoom(2).
			camCtrl.Zoom(e.Delta / 60.0f);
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
			// Stored so a splitter move can redo the layout with the last size.
			currentRectangle = clientSize;

			// ボーダーをコントロールのサイズ省いたサイズに合わせる
			picVBorder.OwnerRectangle = clientSize;

			// Same split as in the character tab: BorderValue 0.7 on a width of 1000 puts the
			// splitter at 700.
			int borderOffset = (int)(clientSize.Width * picVBorder.BorderValue);
			picVBorder.Size = new Size(borderWidth, clientSize.Height);
			picVBorder.Location = new Point(clientSize.Left + borderOffset, clientSize.Top);

			tabOwner.WmControl.Bounds = new Rectangle(clientSize.Left, clientSize.Top, picVBorder.Left - clientSize.Left, clientSize.Height);
			stageEditCtrl.Bounds = new Rectangle(
					picVBorder.Right,
					clientSize.Top,
					clientSize.Right-picVBorder.Right,
					clientSize.Height);

			camCtrl.Aspect = (float)tabOwner.WmControl.Width / tabOwner.WmControl.Height;

		}
		public void SaveFile(string fileName)
		{
			// The stage itself writes the file.
			stage.SaveToFile(fileName);
		}
		public void stageLoaded(object sender, EventArgs e)
		{
			// Runs on the UI thread after loadStage, whether the load succeeded or failed.
			stageEditCtrl.Stage = stage;
		}
		public void TabActivate(Rectangle clientSize)
		{
			tabOwner.WmControl.Visible = true;
			foreach (Control ctrl in TabUserControls)
				ctrl.Visible = true;

			resize(clientSize);
			// The timer starts here on the first activation, which in turn lets loadStage proceed.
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
			mediaTimer.Stop();
			foreach (Control ctrl in TabUserControls)
				ctrl.Visible = false;
		}
		public void Undo()
		{
		}
		/// <summary>
		/// isWMRenderCalled is set after the first frame, presented or failed; the first failure is
		/// logged.
		/// </summary>
		public void WmRender(CtGraphicsInterface gi, OMP.OMPRenderer renderer)
		{
			// While loadStage holds the lock, the frame is skipped rather than waited for.
			if (!Monitor.TryEnter(stage)) return;
			try
			{
				//	Rendererクライアントサイズを自分のコントロールのサイズへ
				renderer.ClientSize = tabOwner.WmControl.ClientSize;
					
				if (stage != null)
				{
					// Drop objects advance by a fixed 1/30 s per frame, regardless of the 20 ms
					// timer interval.
					renderer.UpdateDropObjectMesh(stage, 1.0/30.0);
				}

				// Drawing order: clear to the stage's background colour, start 3D with an identity
				// world matrix and the camera, draw the stage and drop objects with the effect on,
				// then the grid.
				gi.BeginDraw();

				//	画面クリア
				gi.Clear(stage.BackGroundColor, true, true);

				// 3D画面描画開始
				gi.Begin3DRender();
				gi.World = CtMatrix4x4.UnitMatrix();
				gi.SetCameraMatrix(camCtrl.GetCamera());
				renderer.SetEffectParameter(camCtrl);

				renderer.EnableEffect();

                renderer.RenderStage(gi, stage);
				renderer.RenderDropObject(gi, stage);
				renderer.DiableEffect();


				//グリッド描画
				gi.RenderGridXZ(1.0f, 1.0f, 20, Color.FromArgb(50, 0, 0, 0), Color.Red, Color.Blue);

				// 3D画面描画終了
				gi.End3DRender();
				gi.EndDraw();
				gi.Present();
				isWMRenderCalled = true;
			}
			catch (Exception ex)
			{
				if (!isWMRenderCalled) LanroviaErrorManager.WriteError(tabTitle, ex);
				isWMRenderCalled = true;
			}
			finally
			{
				// Reached only after TryEnter has succeeded, because the failed case returns
				// before the try.
				Monitor.Exit(stage);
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
