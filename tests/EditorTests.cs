/*
 * Drives the character and stage editors through their real WinForms controls. Every test shares
 * one path: reload settings, make sure a motion pack is installed, register the main form as tab
 * owner, show it, and find controls by name. Files are written to unique paths. Each edit is made
 * through a control, saved through the tab, and read back with a fresh model or stage object. The
 * tests also check that motion playback moves the model, that the character panel copes with no
 * motion packs, and that a right-button drag orbits the stage camera.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CharaminStudio;
using CTUtilCLR;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Model;
using Lanrovia.Common.UI;
using MotionStudio;
using OMP;
using Torsavia.StageEditor;
using Xunit;

[Collection("decoders")]
public class EditorTests
{
    /// <summary>
    /// Searches the whole control tree. Single makes the test fail if the name is missing or
    /// appears twice.
    /// </summary>
    static T find<T>(Control root, string name) where T : Control
    {
        return (T)root.Controls.Find(name, true).Single();
    }

    static FormMain openWindow()
    {
        // Settings are reloaded first, so the window opens with what is saved on disk.
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        var m = LanroviaDataManager.GetManager();
        // The motion page of the character editor needs at least one pack, so the default one is
        // added when none is installed.
        if (m.MotionPacks.Count == 0) m.MotionPacks.Add(new MotionPack("default", Songs.MotionFolder));
        var form = new FormMain();
        // The form is registered as tab owner before Show, so the tabs it opens have an owner.
        LanroviaTabOwnerManager.TabOwner = form;
        form.Show();
        return form;
    }

    [Fact]
    public void CharacterTabEditsAreSavedAndAMotionPlaysOnTheModel()
    {
        string file = Path.Combine(Songs.Folder, "chara-" + Guid.NewGuid().ToString("N") + ".mcha");
        Directory.CreateDirectory(Songs.Folder);
        var blank = new OmpDanceModel(file, null);
        // An empty model is written to a unique file so the editor has something to open.
        using (var bw = new BinaryWriter(File.Create(file))) blank.WriteModelToMchaFile(bw, 0);
        FormMain form = openWindow();
        try
        {
            Util.LoadOMPFiles(new[] { file });
            var tab = (CsTabCharacterEditor)form.ActiveEditor;
            Assert.Equal(file, OMPTab.PlayerSetting.CurrentModelFileName);
            var ctrl = (CsCharacterEditControl)tab.TabUserControls[0];
            // The model loads after the tab opens, so the message loop is pumped until it appears.
            Songs.PumpUntil(() => ctrl.DanceModel != null, 400);

            find<TextBox>(ctrl, "tbNameJp").Text = "舞";
            find<TextBox>(ctrl, "tbNameEn").Text = "Mai";
            ctrl.DanceModel.CopyRights.Add("(C) Sample Team");
            find<CheckBox>(ctrl, "cbWarning").Checked = true;
            find<TextBox>(ctrl, "tbEmWarning").Text = "Not for sale";
            find<CheckBox>(ctrl, "cbAllowMovie").Checked = true;
            // Only the recording box was checked, so after saving, movie recording is allowed and
            // photo shots stay off.
            form.SaveActiveEditor(false);

            var back = new OmpDanceModel(file, null);
            Assert.Equal("舞", ModelStringData.GetText(MchaLanguageID.Japanese, back.ModelNames));
            Assert.Equal("Mai", ModelStringData.GetText(MchaLanguageID.English, back.ModelNames));
            Assert.Equal(new[] { "(C) Sample Team" }, back.CopyRights);
            Assert.Equal("Not for sale", back.GetOutputWarningMessage(MchaLanguageID.Japanese));
            Assert.True(back.IsAllowRecordMovie);
            Assert.False(back.IsAllowShotPhoto);

            // A motion chosen from the pack plays on the model.
            find<TabControl>(ctrl, "tabCtrl").SelectedIndex = 1;
            Application.DoEvents();
            // A save that fails leaves the view drawing: the motion below still plays.
            Assert.ThrowsAny<IOException>(() => tab.SaveFile(Path.Combine(Songs.Folder, "no-such-folder", "x.mcha")));
            var motions = (Charamin.Lib.CmLibrarySelectionControl)ctrl.Controls.Find("clbMotion", true).Single();
            var walk = LanroviaDataManager.GetManager().MotionPacks[0].Motions.First(mo => mo.Name == "Walk Forward");
            var list = (ListView)motions.Controls[0];
            // Selecting the list row is what sets CurrentDanceMotion. The assertion below checks
            // that it is the pack's own motion object.
            list.Items.Cast<ListViewItem>().First(i => i.Text == "Walk Forward").Selected = true;
            Assert.Same(walk, ctrl.CurrentDanceMotion);
            ctrl.IsPlayMotion = true;
            var rest = ctrl.DanceModel.GetBonePosition("Hips");
            // Walk Forward moves the root toward negative Z, so playback is confirmed once the
            // hips fall more than 0.5 below their rest Z.
            Songs.PumpUntil(() => ctrl.DanceModel.GetBonePosition("Hips").Z < rest.Z - 0.5f, 400);

            form.CloseActiveEditor();
            // Closing the only open editor leaves no active editor.
            Assert.Null(form.ActiveEditor);
        }
        finally
        {
            form.Dispose();
        }
    }

    [Fact]
    public void CharacterPanelLoadsWithNoMotionPackInstalled()
    {
        var packs = LanroviaDataManager.GetManager().MotionPacks;
        var installed = packs.ToList();
        // The data manager's pack list is shared, so it is emptied here and refilled in finally
        // for later tests.
        packs.Clear();
        try
        {
            using (var host = new Form())
            {
                var ctrl = new CsCharacterEditControl(null);
                host.Controls.Add(ctrl);
                host.Show();
                Assert.Empty(find<ComboBox>(ctrl, "comMotionPack").Items);
                // With no packs the motion combo box has no entries and the whole control is
                // disabled.
                Assert.False(ctrl.Enabled);
            }
        }
        finally
        {
            packs.AddRange(installed);
        }
    }

    [Fact]
    public void StageTabEditsBackgroundsSavesThemAndOrbitsTheCamera()
    {
        string file = Path.Combine(Songs.Folder, "stage-" + Guid.NewGuid().ToString("N") + ".mstg");
        Directory.CreateDirectory(Songs.Folder);
        var made = new OmpStageModelFromMstg(file, true) { ContentName = "Hall" };
        made.StageBackGroundList.Add(new StageBackGround { FileName = "sky.png", HorizontalRange = 0.5f, VerticalRange = 0.25f, TranslateScale = 0.1f });
        made.SaveToFile(file);
        FormMain form = openWindow();
        try
        {
            ICharaminTab tab = form.OpenEditor(file);
            var ctrl = (CsStageEditControl)tab.TabUserControls[0];
            var backgrounds = find<ListBox>(ctrl, "lbBg");
            // The background list fills after the tab opens, so the loop is pumped until its
            // single entry appears.
            Songs.PumpUntil(() => backgrounds.Items.Count == 1, 400);
            Assert.Equal("Hall", find<TextBox>(ctrl, "tbStageName").Text);
            // Selecting the entry loads its values into the float controllers, so the horizontal
            // range reads 0.5 as saved.
            backgrounds.SelectedIndex = 0;
            var h = (Torsavia.UI.CmFloatController)ctrl.Controls.Find("cfBgHRange", true).Single();
            Assert.Equal(0.5f, h.Value);
            h.Value = 0.75f;
            ((Torsavia.UI.CmFloatController)ctrl.Controls.Find("cfBgTrancelate", true).Single()).Value = 0.3f;
            tab.SaveFile(file);

            var back = new OmpStageModelFromMstg(file, true);
            Assert.Equal("Hall", back.ContentName);
            Assert.Equal(0.75f, back.StageBackGroundList[0].HorizontalRange);
            Assert.Equal(0.25f, back.StageBackGroundList[0].VerticalRange);
            // The vertical range was not touched, so it must still read 0.25. The translate scale
            // is compared to 4 decimal places.
            Assert.Equal(0.3f, back.StageBackGroundList[0].TranslateScale, 4);

            // A drag with the right button orbits the camera around its target.
            CtGraphicsInterface gi = form.GraphicsInterface;
            // Rendering once first makes the view matrix current before it is captured.
            tab.WmRender(gi, form.Renderer);
            float[] before = gi.View.GetArray();
            // A right-button drag of 60 pixels along X, from press to release, must change the
            // view matrix on the next render.
            tab.OnWmMouseDown(new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
            tab.OnWmMouseMove(new MouseEventArgs(MouseButtons.Right, 0, 160, 100, 0));
            tab.OnWmMouseUp(new MouseEventArgs(MouseButtons.Right, 1, 160, 100, 0));
            tab.WmRender(gi, form.Renderer);
            Assert.NotEqual(before, gi.View.GetArray());
        }
        finally
        {
            form.Dispose();
        }
    }
}
