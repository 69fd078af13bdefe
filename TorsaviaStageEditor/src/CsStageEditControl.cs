/*
 * Shows a stage model in the designer-built tabs and writes background edits back to it. Assigning
 * Stage or loading the control fills the UI from the model, and the whole control is disabled
 * while no stage is set. Picking a background in the list loads its values into the edit group.
 * After that, the three float controllers write any change straight into that background. The
 * shared isUpdateLock flag is raised while code fills the controls, so their change handlers skip
 * writing back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lanrovia.Common.Model;

namespace Torsavia.StageEditor {
  /// <summary>
  /// ステージを編集するコントロール.
  /// </summary>
  public partial class CsStageEditControl : UserControl {
    private AbstractStageModel stage = null;
    private bool isUpdateLock = false;
    private StageBackGround selectedBackGround = null;

    /// <summary>
    /// 編集するステージを取得または設定する.
    /// </summary>
    public AbstractStageModel Stage {
      get { return stage; }
      set {
        // Assigning the same instance again does not refresh the UI; call SetStageToUI directly
        // for that.
        if (stage != value) {
          stage = value;
          SetStageToUI();
        }
      }
    }

    /// <summary>
    /// デフォルトコンストラクタ.
    /// </summary>
    public CsStageEditControl() {
      InitializeComponent();
    }

    // ボタン：「更新」
    private void bBgUpdate_Click(object sender, EventArgs e) {
    }

    // 水平範囲
    private void cfBgHRange_ValueChanged(object sender, EventArgs e) {
      if (isUpdateLock) {
        return;
      }
      // The new value goes straight into the selected background, with no separate commit step.
      selectedBackGround.HorizontalRange = cfBgHRange.Value;
    }

    // 平行移動
    private void cfBgTrancelate_ValueChanged(object sender, EventArgs e) {
      if (isUpdateLock) {
        return;
      }
      selectedBackGround.TranslateScale = cfBgTrancelate.Value;
    }

    // 垂直範囲
    private void cfBgVRange_ValueChanged(object sender, EventArgs e) {
      if (isUpdateLock) {
        return;
      }
      selectedBackGround.VerticalRange = cfBgVRange.Value;
    }

    // リスト項目を背景画像のファイル名にする
    private void lbBg_DrawItem(object sender, DrawItemEventArgs e) {
      // An index of -1 means there is no item to paint, so only the focus rectangle is drawn.
      if (e.Index > -1) {
        ListBox box = sender as ListBox;
        // Each list item is the StageBackGround object itself, as added in SetStageToUI, so the
        // list shows its file name.
        StageBackGround bg = box.Items[e.Index] as StageBackGround;
        e.DrawBackground();
        e.Graphics.DrawString(bg.FileName, e.Font, Brushes.Black, e.Bounds);
      }
      e.DrawFocusRectangle();
    }

    // 背景のリストで選択したアイテムが変更された
    private void lbBg_SelectedIndexChanged(object sender, EventArgs e) {
      // When nothing is selected this is null, and UpdateStageBgUI then disables the edit group.
      selectedBackGround = lbBg.SelectedItem as StageBackGround;
      UpdateStageBgUI();
    }

    private void CsStageEditControl_Load(object sender, EventArgs e) {
      SetStageToUI();
    }

    /// <summary>
    /// UIの全項目を更新する。
    /// </summary>
    public void SetStageToUI() {
      if (stage == null) {
        this.Enabled = false;
        return;
      }
      this.Enabled = true;

      isUpdateLock = true;
      tbStageName.Text = stage.ContentName;
      pbThumbnail.BackgroundImage = stage.ThumbnailBitmap;
      isUpdateLock = false;

      lbBg.Items.Clear();
      lbBg.BeginUpdate();
      foreach (StageBackGround bg in stage.StageBackGroundList) {
        lbBg.Items.Add(bg);
      }
      lbBg.EndUpdate();

      // The selection is reset after the list is refilled, so the edit group stays disabled until
      // the user picks a background.
      selectedBackGround = null;
      UpdateStageBgUI();

      UpdateDropObjectUI();
    }

    /// <summary>
    /// 拖拽オブジェクトに関するUIを更新する。
    /// </summary>
    public void UpdateDropObjectUI() {
      isUpdateLock = true;
      if (stage.IsUseDropObject) {
        cbDropEnable.Enabled = true;
        gbDropObj.Enabled = true;
      } else {
        cbDropEnable.Enabled = false;
        gbDropObj.Enabled = false;
      }
      isUpdateLock = false;
    }

    /// <summary>　
    /// 背景に関するUIを更新する.
    /// </summary>
    public void UpdateStageBgUI() {
      isUpdateLock = true;
      if (selectedBackGround != null) {
        gbEditBg.Enabled = true;
        // The text box shows the full path when one is set, otherwise just the file name.
        if (!String.IsNullOrEmpty(selectedBackGround.FileFullPath)) {
          tbBgTexFileName.Text = selectedBackGround.FileFullPath;
        } else {
          tbBgTexFileName.Text = selectedBackGround.FileName;
        }
        cfBgHRange.Value = selectedBackGround.HorizontalRange;
        cfBgVRange.Value = selectedBackGround.VerticalRange;
        cfBgTrancelate.Value = selectedBackGround.TranslateScale;
      } else {
        gbEditBg.Enabled = false;
      }
      isUpdateLock = false;
    }
  }
}
