/*
 * Tests for the dance evaluator and its features. One test builds a beat-analysis JSON and lets
 * DanceMaker assign motions from the "default" motion pack. It writes and reads back an
 * EvaluatorProject and rebuilds the dance from it. Another feeds synthetic PCM tones to the two
 * audio feature methods. A third measures the feature vector of a walk motion on the skeleton of
 * OmpDanceModel.
 */
using System;
using System.IO;
using System.Linq;
using BrasaZo;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Maker;
using Lanrovia.SongLoader;
using OMP;
using Xunit;

public class BrasaZoTests
{
    static string writeJson(string folder)
    {
        Directory.CreateDirectory(folder);
        // There are 24 beats, half a second apart from 1.0 s (1.0, 1.5, … 12.5). The fourth field
        // cycles 1, 2, 3, 4.
        var beats = Enumerable.Range(0, 24).Select(i => string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0},0,0,{1},null]", 1.0 + i * 0.5, i % 4 + 1));
        string json = "{\"analysis\":{\"beats\":[[" + string.Join(",", beats) + "]],\"voice\":[[[[200,200],5]]],"
            + "\"repetitive_segment\":[],\"initial_repetitive_segment\":[]}}";
        string path = Path.Combine(folder, "song.json");
        File.WriteAllText(path, json);
        return path;
    }

    static IDanceMotion[] motions()
    {
        return new MotionPack("default", Songs.MotionFolder).Motions.ToArray();
    }

    [Fact]
    public void ProjectFileRoundTripsAndMakesTheStoredDance()
    {
        // A '+' in the folder name must survive the relative path.
        string json = writeJson(Path.Combine(Songs.Folder, "eval+1 x"));
        // No file named "m" exists, so the model loads with no texts, and its null graphics
        // interface is never touched.
        var model = new OmpDanceModel("m", null);
        SongInformation song = SongLoaderFromJSON.Load(json, false);
        new DanceMaker(motions().ToList()).MakeDance(song, model);
        // Each battuta's evaluation is set to its index, so the read-back check below can expect i
        // at position i.
        var written = new EvaluatorProject(motions().ToList(), song, song.Battutas.Select(b => new EvaluatableBattuta(b) { Evaluation = b.BattutaIndex }).ToList());
        string projectFile = Path.Combine(Songs.Folder, "project.csv");
        written.WriteProjectFile(projectFile, json);

        var read = new EvaluatorProject();
        read.MotionList.AddRange(motions());
        read.LoadProjectFromFile(projectFile);
        Assert.Equal(json, read.openedJsonFileName);
        // The song file is expected as song.mp3 beside the JSON.
        Assert.Equal(Path.Combine(Path.GetDirectoryName(json), "song.mp3"), read.songFileName);
        Assert.Equal(song.Battutas.Count, read.EvaluatableBattutas.Count);
        for (int i = 0; i < song.Battutas.Count; i++)
        {
            Assert.Equal(song.Battutas[i].AssignedDanceMotion?.Name, read.EvaluatableBattutas[i].Battuta.AssignedDanceMotion?.Name);
            Assert.Equal(song.Battutas[i].MotionRepeatCount, read.EvaluatableBattutas[i].Battuta.MotionRepeatCount);
            Assert.Equal(i, read.EvaluatableBattutas[i].Evaluation);
        }

        IDanceMotion dance = read.MakeDance(read.CurrentSongInfo, model);
        // Each battuta is expected to give four beats of dance.
        Assert.Equal(4 * song.Battutas.Count, dance.BeatCount);
        Assert.Equal(song.Battutas[0].AssignedDanceMotion.Name, ((DanceMotionAutoLerpSequence)dance).Motions[0].Name);
    }

    static byte[] tone(int blocks, double hz)
    {
        // 8-bit unsigned PCM at 8 kHz.
        byte[] b = new byte[2048 * blocks];
        for (int i = 0; i < b.Length; i++) b[i] = (byte)(128 + 100 * Math.Sin(2 * Math.PI * hz * (i % 2048) / 8000.0));
        return b;
    }

    [Fact]
    public void MeasureFeaturesFindTheBandOfEachBlockAlike()
    {
        // 750 Hz at 8 kHz falls in FFT bin 192: the second 128-bin band, the third 64-bin band.
        var f2 = EvaluatableBattuta.FeatureMethod2(tone(2, 750));
        Assert.Equal(320, f2.Count);
        Assert.True(f2[1] > 10 * f2[0]);
        // Identical blocks give identical features.
        for (int i = 0; i < 4; i++) Assert.Equal(f2[i], f2[4 + i], 6);
        // With two blocks of four values each, only the first eight entries come from the audio,
        // so entry 8 is expected to be zero.
        Assert.Equal(0.0, f2[8]);

        var f3 = EvaluatableBattuta.FeatureMethod3(tone(3, 750));
        Assert.Equal(320, f3.Count);
        Assert.True(f3[2] > 10 * f3[0]);
        // The 320 entries are 40 groups of eight, and the test expects the third value of every
        // group to match the first group's.
        for (int w = 1; w < 40; w++) Assert.Equal(f3[2], f3[8 * w + 2], 3);
    }

    [Fact]
    public void MotionFeaturesFollowTheMotionOnTheModel()
    {
        IDanceMotion walk = motions().First(m => m.Name == "Walk Forward");
        var container = new DanceMotionContainer(walk);
        container.ComputeFeatureVector(new OmpDanceModel("m", null));
        // Entries 32 to 47 are expected to hold the hips' Z at the 16 samples.
        Assert.Equal(384, container.FeatureVector.Count);
        // Hips Z over the 16 samples walks from 0 to -4, scaled by 1/50.
        Assert.Equal(0.0, container.FeatureVector[32], 3);
        Assert.Equal(-4.0 / 50, container.FeatureVector[47], 3);
        // A container built from a sequence is expected to keep no single Motion.
        Assert.Null(new DanceMotionContainer(new DanceMotionAutoLerpSequence(new[] { walk })).Motion);
    }
}
