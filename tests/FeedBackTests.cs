/*
 * Checks the feedback sending against a local feedback server. The server listens on the service
 * address from the settings, with "Service.asmx" cut off. The constructor starts the server, fixes
 * the client ID, and hooks error dialogs to error sending. Dispose undoes both, and xUnit makes a
 * new instance for each test. Every test turns on one feedback kind, triggers it, and then polls
 * the server for the tab-separated line it received. The last test checks that nothing is sent
 * while every kind is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lanrovia.Common;
using Lanrovia.Common.DataManager;
using MotionStudio;
using Xunit;

/// <summary>
/// Feedback reaches the stand-in server at the address the player's settings give (this machine).
/// </summary>
[Collection("decoders")]
public class FeedBackTests : IDisposable
{
    /// <summary>
    /// Removing "Service.asmx" from the configured URL leaves the base address the server listens
    /// on.
    /// </summary>
    readonly FeedBackServer.FeedBackServer server = new FeedBackServer.FeedBackServer(MotionStudio.Properties.Settings.Default.OMP_FeedBack_Service.Replace("Service.asmx", ""), null);
    readonly LanroviaApplicationSetting setting;

    public FeedBackTests()
    {
        server.Start();
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        setting = LanroviaApplicationUtil.ApplicationSetting;
        setting.ClientID = "client-7";
        // Without this handler, a shown error dialog would not lead to a sent error report.
        LanroviaErrorManager.ErrorShown += LanroviaApplicationUtil.SendError;
    }

    public void Dispose()
    {
        // The handler is removed again so errors shown in later test classes are not sent.
        LanroviaErrorManager.ErrorShown -= LanroviaApplicationUtil.SendError;
        server.Stop();
    }

    List<string> received(int count)
    {
        // Polls up to 200 × 25 ms, about 5 s, until enough lines arrive, then takes a copy under
        // the list's lock.
        for (int i = 0; i < 200 && server.Received.Count < count; i++) Thread.Sleep(25);
        lock (server.Received) return server.Received.ToList();
    }

    /// <summary>
    /// Shows an error the way the UI does, closing the message box once it is up.
    /// </summary>
    static void showError(string message)
    {
        // CloseModals is disposed after ShowErrorDialog returns, so the dialog is closed for as
        // long as it blocks.
        using (Songs.CloseModals()) LanroviaErrorManager.ShowErrorDialog(message, new InvalidOperationException("bad state"));
    }

    static void addHistory(int count)
    {
        var m = LanroviaDataManager.GetManager();
        m.ClearPlayHistory();
        // The history is cleared first so the count is exact. 61000 ms of play is sent as
        // PlaySpan=61.
        for (int i = 0; i < count; i++) m.AddPlayHistory(new PlayHistory("song" + i, PlayHistoryCategory.Music, 61000));
    }

    [Fact]
    public void ShownErrorIsSentWithClientAndVersion()
    {
        setting.IsFeedBackError = true;
        showError("Something failed");
        string line = received(1).Single();
        Assert.StartsWith("AddError\tclientId=client-7\tversion=" + LanroviaApplicationUtil.VersionString + "\tmessage=Something failed", line);
        Assert.Contains("bad state", line);
    }

    [Fact]
    public void AddedSongsAreSentWithTheirDurations()
    {
        setting.IsFeedBackMusic = true;
        var songs = LanroviaDataManager.GetManager().AddedSongInformationList;
        if (songs.Length == 0)
        {
            Songs.Decoder();
            LanroviaApplicationUtil.LoadLibrary();
            var task = LanroviaDataManager.GetManager().PostLoadTask(Songs.ClickWav, null, false, false);
            for (int i = 0; i < 600 && task.State != SongLoadTaskState.OK; i++) Thread.Sleep(50);
            songs = LanroviaDataManager.GetManager().AddedSongInformationList;
        }
        LanroviaApplicationUtil.SendMusics();
        string line = received(1).Single();
        Assert.StartsWith("AddMusicList\tclientId=client-7\tversion=", line);
        Assert.Contains("title=" + songs[0].SongName + "\tartist=" + songs[0].Artist + "\tduration=" + (int)(songs[0].Duration * 1000), line);
    }

    [Fact]
    public void PlayHistoryIsSentPastThirtyEntriesAndThenCleared()
    {
        setting.IsFeedBackHistory = true;
        addHistory(30);
        LanroviaApplicationUtil.CheckAndSendPlayHistory();
        Thread.Sleep(300);
        // Thirty entries are not enough to send, and nothing arrives within 300 ms.
        Assert.Empty(server.Received);

        addHistory(31);
        LanroviaApplicationUtil.CheckAndSendPlayHistory();
        string line = received(1).Single();
        Assert.StartsWith("AddPlayModel\tclientId=client-7\tversion=", line);
        // With 31 entries the history is sent, song30 (the last one added) is in the line, and the
        // history is cleared.
        Assert.Contains("Category=Music\tModelName=song30\tPlaySpan=61", line);
        Assert.Equal(0, LanroviaDataManager.GetManager().PlayHistoryCount);
    }

    [Fact]
    public void NothingIsSentWhileFeedbackIsOff()
    {
        // After a settings reload every feedback kind is off, so this test does not turn any of
        // them on.
        Assert.False(setting.IsFeedBackError || setting.IsFeedBackMusic || setting.IsFeedBackHistory || setting.IsFeedBackSysytemInfo);
        showError("Quiet failure");
        LanroviaApplicationUtil.SendMusics();
        addHistory(40);
        LanroviaApplicationUtil.CheckAndSendPlayHistory();
        LanroviaApplicationUtil.SendSystemInfo();
        Thread.Sleep(500);
        Assert.Empty(server.Received);
        // The history is not sent, so all 40 entries are kept.
        Assert.Equal(40, LanroviaDataManager.GetManager().PlayHistoryCount);
    }
}
