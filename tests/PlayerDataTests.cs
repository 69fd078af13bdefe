/*
 * Covers the player's saved state: settings, the song library and playlists, across simulated
 * restarts. A restart reloads the settings file, puts a new data manager into its private static
 * field through reflection, and reloads the library from the saved resource list. Each test that
 * loads songs starts from fresh settings with a unique data folder. It posts load tasks and polls
 * them until they reach OK. View models are given a dispatcher that runs actions inline, so their
 * lists update synchronously. The tests that rewrite the settings file delete it at the end, so
 * later runs start from defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.SongLoader;
using MotionStudio;
using MotionStudio.ViewModels;
using Xunit;

/// <summary>
/// The player's settings, library and playlists. The library is one per process, so these run
/// one at a time with the other song tests.
/// </summary>
[Collection("decoders")]
public class PlayerDataTests
{
    /// <summary>
    /// Fresh settings whose data folder is a new temporary one, and an empty library joined the
    /// way the player joins it at start.
    /// </summary>
    static string freshPlayer()
    {
        // Deleting the file makes the reload fall back to defaults, like a first run.
        File.Delete(LanroviaApplicationUtil.ApplicationSettingFileName);
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        // A new GUID folder for each test keeps one test's saved songs out of another's library.
        string data = Path.Combine(Songs.Folder, "data-" + Guid.NewGuid().ToString("N"));
        LanroviaApplicationUtil.ApplicationSetting.PlayerSetting.CharaminDataFolder = data;
        LanroviaApplicationUtil.SaveApplicationSetting();
        // The restart must follow saving the folder, so the new library reads the new data folder.
        restart();
        Songs.Decoder();
        return data;
    }

    /// <summary>
    /// What the player keeps at exit (Program.Main), then a new start: the saved settings, and a
    /// new library restored from the saved resource list.
    /// </summary>
    static void exitAndRestart()
    {
        LanroviaApplicationUtil.SavePlayLists();
        LanroviaApplicationUtil.SaveApplicationSetting();
        LanroviaApplicationUtil.SaveDataPaths();
        restart();
    }

    static void restart()
    {
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        // GetManager hands out the instance in this private static field, so replacing it gives an
        // empty library, just as a new process has.
        typeof(LanroviaDataManager).GetField("manager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new LanroviaDataManager());
        // The paths are cleared so LoadLibrary restores only what the saved list holds.
        LanroviaApplicationUtil.DataResourcePaths.Clear();
        LanroviaApplicationUtil.LoadLibrary();
    }

    static SongLoadTask loadAndWait(string file, LanroviaPlayList playList = null)
    {
        SongLoadTask task = LanroviaDataManager.GetManager().PostLoadTask(file, playList, false, false);
        // Polls up to 600 × 50 ms, about 30 s, while the task is waiting or analysing. The
        // assertion then requires that it ended in OK.
        for (int i = 0; i < 600 && (task.State == SongLoadTaskState.Waiting || task.State == SongLoadTaskState.Analyzing); i++) Thread.Sleep(50);
        Assert.Equal(SongLoadTaskState.OK, task.State);
        // The view models hear of the end just after the state is set.
        Thread.Sleep(300);
        return task;
    }

    [Fact]
    public void SettingsAreWrittenAndReadBackAndAFirstRunHasItsFolders()
    {
        File.Delete(LanroviaApplicationUtil.ApplicationSettingFileName);
        LanroviaApplicationUtil.ReLoadApplicationSetting();
        LanroviaApplicationSetting s = LanroviaApplicationUtil.ApplicationSetting;
        // On a first run the data folder sits under the application data directory, and analysed
        // music is saved under the data folder.
        Assert.StartsWith(LanroviaApplicationUtil.ApplicationDataDirectory, s.PlayerSetting.CharaminDataFolder);
        Assert.StartsWith(s.PlayerSetting.CharaminDataFolder, LanroviaApplicationUtil.AnalyzedMusicSaveFolder);
        Assert.False(string.IsNullOrEmpty(s.PlayerSetting.ModelFolder));
        Assert.False(s.IsFeedBackError || s.IsFeedBackHistory || s.IsFeedBackMusic || s.IsFeedBackSysytemInfo);

        s.WindowLocation = new Point(12, -3);
        s.WindowSize = new Size(1024, 700);
        s.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        // The settings file is tab-separated (see "Volume\t33" below), so a tab inside this value
        // is read back as a space.
        s.CurrentPlayListName = "Mix\tTape";
        s.ShopAccountPassword = "p@ss word";
        s.IsFeedBackMusic = true;
        s.MovieSplitCount = 7;
        s.PlayerSetting.Volume = 33;
        s.PlayerSetting.PhysicsGravity = 3.25f;
        s.PlayerSetting.ObjectListPanelSize = new SizeF(1.5f, 2.25f);
        s.PlayerSetting.ScreenToneColor = new CtVector3D(0.1f, 0.2f, 0.3f);
        s.PlayerSetting.WriteMovieBgColor = Color.FromArgb(10, 20, 30, 40);
        s.PlayerSetting.ObjectListPanelState = OMP.OmpWindowsState.Hide;
        s.PlayerSetting.CurrentModelFileName = "models/x.mcha";
        LanroviaApplicationUtil.SaveApplicationSetting();
        Assert.Equal("p@ss word", s.ShopAccountPassword);
        string text = File.ReadAllText(LanroviaApplicationUtil.ApplicationSettingFileName);
        // The password is kept in memory as typed, but it does not appear in the file as plain
        // text.
        Assert.DoesNotContain("p@ss word", text);
        Assert.Contains("Volume\t33", text);
        // A key the settings do not know is ignored on reload and does not stop the other values
        // from loading.
        File.AppendAllText(LanroviaApplicationUtil.ApplicationSettingFileName, "NoSuchSetting\t1\n");

        LanroviaApplicationUtil.ReLoadApplicationSetting();
        LanroviaApplicationSetting r = LanroviaApplicationUtil.ApplicationSetting;
        Assert.NotSame(s, r);
        Assert.Equal(new Point(12, -3), r.WindowLocation);
        Assert.Equal(new Size(1024, 700), r.WindowSize);
        Assert.Equal(System.Windows.Forms.FormWindowState.Maximized, r.WindowState);
        Assert.Equal("Mix Tape", r.CurrentPlayListName);
        Assert.Equal("p@ss word", r.ShopAccountPassword);
        Assert.True(r.IsFeedBackMusic);
        Assert.Equal(7, r.MovieSplitCount);
        Assert.Equal(33, r.PlayerSetting.Volume);
        Assert.Equal(3.25f, r.PlayerSetting.PhysicsGravity);
        Assert.Equal(new SizeF(1.5f, 2.25f), r.PlayerSetting.ObjectListPanelSize);
        Assert.Equal(0.2f, r.PlayerSetting.ScreenToneColor.Y);
        // Colours are compared by ARGB value, so all four channels must come back.
        Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), r.PlayerSetting.WriteMovieBgColor.ToArgb());
        Assert.Equal(OMP.OmpWindowsState.Hide, r.PlayerSetting.ObjectListPanelState);
        // The player tab's settings reflect the settings just reloaded.
        Assert.Equal("models/x.mcha", OMP.OMPTab.PlayerSetting.CurrentModelFileName);
        File.Delete(LanroviaApplicationUtil.ApplicationSettingFileName);
    }

    [Fact]
    public void PasswordEncodingUndoesItselfAndKeepsTextPrintable()
    {
        string enc = Api.Encrypt16String("secret pass\u3042", "A1B2");
        Assert.NotEqual("secret pass\u3042", enc);
        // Encoding is its own inverse with the same key. The output contains no control
        // characters, and an empty key leaves the text unchanged.
        Assert.True(enc.All(c => c >= 0x20));
        Assert.Equal("secret pass\u3042", Api.Encrypt16String(enc, "A1B2"));
        Assert.Equal("x", Api.Encrypt16String("x", ""));
    }

    [Fact]
    public void LoadedSongGoesWaitingAnalyzingOKAndIsSavedListedAndRestored()
    {
        string data = freshPlayer();
        var statuses = new List<string>();
        // Runs dispatched actions inline, so ItemsChanged fires on the loading thread while the
        // statuses are recorded.
        var list = new WholeMusicListViewModel(a => a());
        list.ItemsChanged += (s, e) => { lock (statuses) statuses.Add(string.Join(",", list.Items.Select(i => i.Status))); };

        SongLoadTask task = loadAndWait(Songs.ClickWav);
        // Only the first three snapshots are compared, and they must show the one song going
        // Waiting, Analyzing, then OK.
        Assert.Equal(new[] { "Waiting", "Analyzing", "OK" }, statuses.Take(3));
        IMusicItem item = list.Items.Single();
        Assert.Equal("click", item.GetText(MusicItemColumns.Title));
        Assert.Contains(task.PlayableObject.SongInformation, LanroviaDataManager.GetManager().AddedSongInformationList);

        // Saved as .mmax and .mpo under the data folder, and listed for the next start.
        string mmax = task.PlayableObject.SongInformation.SavedFileName;
        // Slashes are normalised before the path is compared with the data folder.
        Assert.StartsWith(data, mmax.Replace('\\', '/'));
        Assert.True(File.Exists(mmax) && File.Exists(task.PlayableObject.SavedFileName));
        LanroviaApplicationUtil.SaveDataPaths();
        Assert.True(File.Exists(LanroviaApplicationUtil.DataResourceFileName));

        // A restart: an empty library restored from the saved list.
        restart();
        LanroviaPlayableObject back = LanroviaDataManager.GetManager().PlayableObjectList.Single();
        Assert.Equal("click", back.SongInformation.SongName);
        Assert.Equal(mmax, back.SongInformation.SavedFileName);
        // The restored song is read back from its saved file with the same beats, not re-analysed.
        Assert.Equal(task.PlayableObject.SongInformation.Beats.Count, back.SongInformation.Beats.Count);
        list.Dispose();
    }

    [Fact]
    public void LibraryEditsSortAndDeleteAreSavedToTheSongsFiles()
    {
        freshPlayer();
        loadAndWait(Songs.ClickWav);
        loadAndWait(Songs.ClickMp3);
        var main = new MainViewModel(a => a());
        IMusicItem[] items = main.WholeMusicList.Items.ToArray();
        IMusicItem wav = items.First(i => i.GetText(MusicItemColumns.Title) == "click");

        // An empty title is refused with false. A non-empty one is accepted and saved.
        Assert.False(main.ChangeMusicItemTitle(wav, ""));
        Assert.True(main.ChangeMusicItemTitle(wav, "Zebra"));
        // The artist change covers both songs, while the album change covers only the WAV song.
        main.ChangeMusicItemsArtist(items, "Both");
        main.ChangeMusicItemsAlbum(new[] { wav }, "");
        var mpo = ((IPlayableMusicItem)wav).PlayableObj;
        var saved = new SongInformation();
        // Both saved files are checked: the song's .mmax, parsed with LoadMMAX, and the playable
        // object's file, read as text.
        using (var fs = File.OpenRead(mpo.SongInformation.SavedFileName)) SongLoaderFromFile.LoadMMAX(saved, fs, true);
        Assert.Equal("Zebra", saved.SongName);
        Assert.Equal("Both", saved.Artist);
        Assert.Contains("SongName\tZebra", File.ReadAllText(mpo.SavedFileName));

        main.WholeMusicList.OrderBy = MusicItemColumns.Title;
        // Sorting by title puts "Clicks" (the MP3's tag title) before the renamed "Zebra".
        Assert.Equal(new[] { "Clicks", "Zebra" }, main.WholeMusicList.Items.Select(i => i.GetText(MusicItemColumns.Title)));

        // A deleted song leaves the lists at once, its files go, and the next start does not list it.
        main.PlayListsList.CreateNewPlayList();
        main.PlayListsList.SelectedPlayList.AddMusicItem(wav);
        int changes = 0;
        main.WholeMusicList.ItemsChanged += (s, e) => changes++;
        main.PlayListsList.SelectedPlayList.ItemsChanged += (s, e) => changes++;
        main.WholeMusicList.DeleteMusicItems(new[] { wav });
        // Deleting the song raises one change on the library list and one on the playlist that
        // held it.
        Assert.Equal(2, changes);
        Assert.Equal(new[] { "Clicks" }, main.WholeMusicList.Items.Select(i => i.GetText(MusicItemColumns.Title)));
        Assert.Empty(main.PlayListsList.SelectedPlayList.Items);
        // Both saved files of the deleted song are removed from disk.
        Assert.False(File.Exists(mpo.SavedFileName) || File.Exists(mpo.SongInformation.SavedFileName));
        main.Dispose();
        exitAndRestart();
        // Only the remaining song is restored after saving and restarting.
        Assert.Equal(new[] { "Clicks" }, LanroviaDataManager.GetManager().PlayableObjectList.Select(p => p.SongInformation.SongName));
    }

    [Fact]
    public void PlaylistsTheirSongsAndTheSelectionComeBackAtTheNextStart()
    {
        freshPlayer();
        loadAndWait(Songs.ClickWav);
        loadAndWait(Songs.ClickMp3);
        var main = new MainViewModel(a => a());
        IMusicItem[] songs = main.WholeMusicList.Items.ToArray();
        main.PlayListsList.CreateNewPlayList();
        main.PlayListsList.CreateNewPlayList();
        main.PlayListsList.SelectedPlayList.AddMusicItem(songs[1]);
        main.PlayListsList.SelectedPlayList.AddMusicItem(songs[0]);
        main.Dispose();
        exitAndRestart();

        var m = LanroviaDataManager.GetManager();
        // A new playlist named like an existing one gets the next free "(n)". The one created last
        // is the current playlist and survives the restart.
        Assert.Equal(new[] { "PlayList", "PlayList(1)" }, m.PlayLists.Select(p => p.ListName));
        Assert.Equal("PlayList(1)", m.CurrentPlayList.ListName);
        string[] titles = new[] { songs[1], songs[0] }.Select(i => i.GetText(MusicItemColumns.Title)).ToArray();
        // Songs keep the order they were added in: the second song first.
        Assert.Equal(titles, m.CurrentPlayList.PlayList.Select(p => p.SongInformation.SongName));
        // Playlist entries are the same objects as those in the library, not separate copies.
        Assert.Contains(m.CurrentPlayList.PlayList[0], m.PlayableObjectList);

        // Delete one and rename the other: the next start has the renamed one alone.
        main = new MainViewModel(a => a());
        // The first playlist is deleted and the remaining one renamed, so only "Evening" comes
        // back, still with both songs in order.
        main.PlayListsList.SelectedPlayList = main.PlayListsList.Items.First();
        main.PlayListsList.DeleteSelectedPlayList();
        main.PlayListsList.SelectedPlayList = main.PlayListsList.Items.Single();
        main.PlayListsList.ChangeSelectedPlayListName("Evening");
        main.Dispose();
        exitAndRestart();
        Assert.Equal("Evening", LanroviaDataManager.GetManager().PlayLists.Single().ListName);
        Assert.Equal(titles, LanroviaDataManager.GetManager().CurrentPlayList.PlayList.Select(p => p.SongInformation.SongName));
        File.Delete(LanroviaApplicationUtil.ApplicationSettingFileName);
    }

    [Fact]
    public void PlaylistsAreMadeRenamedUniquelyFilledOrderedAndDeleted()
    {
        freshPlayer();
        loadAndWait(Songs.ClickWav);
        loadAndWait(Songs.ClickMp3);
        var lists = new PlayListsListViewModel(a => a());
        var whole = new WholeMusicListViewModel(a => a());

        lists.CreateNewPlayList();
        lists.CreateNewPlayList();
        Assert.Equal(new[] { "PlayList", "PlayList(1)" }, lists.Items.Select(p => p.Name));
        lists.ChangeSelectedPlayListName("PlayList");
        // "PlayList" and "PlayList(1)" are both taken, so renaming to "PlayList" yields
        // "PlayList(2)".
        Assert.Equal("PlayList(2)", lists.SelectedPlayList.Name);

        PlayListViewModel pl = lists.SelectedPlayList;
        IMusicItem[] songs = whole.Items.ToArray();
        pl.AddMusicItem(songs[0]);
        pl.AddMusicItem(songs[1]);
        // Adding a song already in the playlist is ignored, so the count stays 2.
        pl.AddMusicItem(whole.Items.First());
        Assert.Equal(2, pl.Items.Count());
        pl.MoveMusicItemDownward(songs[0]);
        Assert.Equal(new[] { songs[1], songs[0] }, pl.Items);
        // Moving the bottom song down again changes nothing. Moving it up restores the first
        // order.
        pl.MoveMusicItemDownward(songs[0]);
        Assert.Equal(new[] { songs[1], songs[0] }, pl.Items);
        pl.MoveMusicItemUpward(songs[0]);
        Assert.Equal(songs, pl.Items);
        pl.RemoveMusicItems(new[] { songs[1] });
        Assert.Equal(new[] { songs[0] }, pl.Items);

        // A song whose load finishes joins the selected playlist.
        SongLoadTask task = LanroviaDataManager.GetManager().PostLoadTask(Songs.ClickWav, null, true, false);
        Assert.Equal(2, pl.Items.Count());
        for (int i = 0; i < 600 && task.State != SongLoadTaskState.OK; i++) Thread.Sleep(50);
        Thread.Sleep(300);
        Assert.Contains(task.PlayableObject, pl.SourcePlayList.PlayList);

        // Deleting the selected playlist tells the views that nothing is selected now.
        int selectionChanges = 0;
        lists.SelectedPlayListChanged += (s, e) => selectionChanges++;
        // The selected "PlayList(2)" is deleted. This raises exactly one selection change, leaves
        // nothing selected, and keeps the first "PlayList".
        lists.DeleteSelectedPlayList();
        Assert.Equal(1, selectionChanges);
        Assert.Null(lists.SelectedPlayList);
        Assert.Equal(new[] { "PlayList" }, lists.Items.Select(p => p.Name));
        lists.Dispose();
        whole.Dispose();
    }
}
