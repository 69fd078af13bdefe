using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using MotionStudio;
using Xunit;

[Collection("decoders")]
public class PlayerWindowTests
{
    static FormMain openPlayer()
    {
        File.Delete(LanroviaApplicationUtil.ApplicationSettingFileName);
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        LanroviaApplicationUtil.ApplicationSetting.PlayerSetting.CharaminDataFolder = Path.Combine(Songs.Folder, "player-" + Guid.NewGuid().ToString("N"));
        LanroviaDataManager m = LanroviaDataManager.GetManager();
        foreach (var mpo in m.PlayableObjectList) m.RemovePlayableObject(mpo);
        if (m.MotionPacks.Count == 0) m.MotionPacks.Add(new MotionPack("default", Songs.MotionFolder));
        LanroviaApplicationUtil.LoadLibrary();
        Songs.Decoder();
        var form = new FormMain();
        LanroviaTabOwnerManager.TabOwner = form;
        form.Show();
        return form;
    }

    static MusicListView libraryList(FormMain form)
    {
        return (MusicListView)typeof(SydeNo).GetField("musicListView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form.LibraryTab);
    }

    [Fact]
    public void LoadSongsEndsOkInTheLibraryListAndPlayPosesTheDancer()
    {
        FormMain form = openPlayer();
        bool libraryClosed = false;
        form.LibraryTab.HandleDestroyed += (s, e) => libraryClosed = true;
        try
        {
            loadAndPlay(form);
        }
        finally
        {
            form.Dispose();
        }
        // The library tab's handle goes with the window, and those listening hear it.
        Assert.True(libraryClosed);
    }

    static void loadAndPlay(FormMain form)
    {
        string notes = Path.Combine(Songs.Folder, "notes.txt");
        File.WriteAllText(notes, "not a song");
        ILanroviaTabOwner owner = LanroviaTabOwnerManager.TabOwner;
        owner.LoadSongs(new[] { Songs.ClickWav, notes }, null, true);

        // The song plays once loaded; the file no decoder takes is not queued.
        Songs.PumpUntil(() => owner.IsPlaying, 1200);
        MusicListView list = libraryList(form);
        Assert.Equal(MusicItemStatus.OK, list.Items.Single().Status);
        Assert.Equal("click", list.Items.Single().GetText(MusicItemColumns.Title));
        Assert.Same(LanroviaDataManager.GetManager().PlayableObjectList.Single(), owner.CurrentPlayingObject);
        Assert.Same(form.PlayerTab, form.ActiveTab);

        // The dancer is posed from the dance as the song's clock runs.
        var model = form.PlayerTab.DanceModel;
        var first = model.GetBonePosition("LeftWrist");
        Songs.PumpUntil(() => model.GetBonePosition("LeftWrist").ToString() != first.ToString(), 1200);
        Assert.Equal(4 * owner.CurrentPlayingObject.SongInformation.Battutas.Count, form.PlayerTab.Dance.BeatCount);

        int history = LanroviaDataManager.GetManager().PlayHistoryCount;
        form.Close();
        Assert.Equal(history + 1, LanroviaDataManager.GetManager().PlayHistoryCount);
        Assert.Equal("click", LanroviaDataManager.GetManager().PlayHistoryList.Last().ContentsName);
    }

    [Fact]
    public void DanceBeatFollowsTheMeasuresOfTheSong()
    {
        var si = new Lanrovia.Common.Song.SongInformation("s", "s.wav");
        for (int i = 0; i < 8; i++) si.Beats.Add(new Lanrovia.Common.Song.BeatInfo(i % 4 + 1, 1 + i * 0.5f));
        Lanrovia.SongLoader.SongLoaderUtil.ConstractBattutaFromBeats(si);
        si.Initalize(false);
        Assert.Equal(0.0, OMP.OMPTab.BeatAt(si, 0.5));
        Assert.Equal(1.5, OMP.OMPTab.BeatAt(si, 1.75), 6);
        Assert.Equal(4.0, OMP.OMPTab.BeatAt(si, 3.0), 6);
        Assert.Equal(7.5, OMP.OMPTab.BeatAt(si, 4.75), 6);
        Assert.Equal(8.0, OMP.OMPTab.BeatAt(si, 10), 6);
    }

    [Fact]
    public void VersionDialogOpensAndFeedbackChoicesAreKept()
    {
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        using (var version = new FormVersion())
        {
            version.Show();
            Application.DoEvents();
            Assert.Contains(version.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())), c => c.Text.StartsWith("OMP Version "));
        }
        using (var feedback = new FormUserFeedBack())
        {
            var boxes = feedback.Controls.OfType<CheckBox>().ToArray();
            Assert.All(boxes, b => Assert.False(b.Checked));
            boxes[1].Checked = true;
            feedback.Show();
            feedback.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
        }
        Assert.True(LanroviaApplicationUtil.ApplicationSetting.IsFeedBackError);
        Assert.False(LanroviaApplicationUtil.ApplicationSetting.IsFeedBackMusic);
        Assert.True(LanroviaApplicationUtil.ApplicationSetting.IsCheckedFeedBack);
    }
}
