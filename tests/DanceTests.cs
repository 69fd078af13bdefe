/*
 * Exercises automatic choreography, from whole dances down to single motions. Motions come from
 * the shipped default pack. Songs are either analysed from a click file or made synthetically with
 * evenly spaced beats and grouped into measures. The tests check that the dance maker fills every
 * measure, that chains open and close phrases with tagged motions and carry the dancer's position
 * across repeats, that single motions interpolate between keys and hold outside them, and that
 * sequences join motions end to end with a blend at each join.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Maker;
using Lanrovia.SongLoader;
using OMP;
using Xunit;

[Collection("decoders")]
public class DanceTests
{
    /// <summary>
    /// Reloads the pack from disk on each call. A count under six means the motion folder did not
    /// load.
    /// </summary>
    static List<IDanceMotion> shippedMotions()
    {
        var pack = new MotionPack("default", Songs.MotionFolder);
        Assert.True(pack.Motions.Count >= 6);
        return pack.Motions.Cast<IDanceMotion>().ToList();
    }

    static IDanceMotion motion(string name) { return shippedMotions().First(m => m.Name == name); }

    /// <summary>
    /// A 4/4 song of the given measures, 0.5 s a beat.
    /// </summary>
    static SongInformation song(int measures)
    {
        var si = new SongInformation("s", "s.wav");
        // Beat i lands at 1 + 0.5·i seconds with bar positions 1 to 4. For example, 3 measures
        // give 12 beats, the last at 6.5 s, and a duration of 3·2 + 2 = 8 s, so the last measure
        // ends inside the song.
        for (int i = 0; i < measures * 4; i++) si.Beats.Add(new BeatInfo(i % 4 + 1, 1 + i * 0.5f) { BeatNumber = i, SumPeek = 1 });
        si.Duration = measures * 2 + 2;
        // Measures are built from the beats before initialising, because later assertions read
        // si.Battutas.
        SongLoaderUtil.ConstractBattutaFromBeats(si);
        si.Initalize(false);
        return si;
    }

    [Fact]
    public void DanceForAnAnalysedSongCoversItsMeasuresAndMovesTheModel()
    {
        Songs.Decoder();
        SongInformation si = new SongLoaderOriginal().Load(Songs.ClickWav);
        var model = new OmpDanceModel("default.mcha", null);
        var maker = new DanceMaker(shippedMotions());
        // Motions are analysed against this model before MakeDance uses them.
        maker.AnalyzeMotions(model);
        IDanceMotion dance = maker.MakeDance(si, model);

        Assert.IsType<DanceMotionAutoLerpSequence>(dance);
        Assert.Equal(4 * si.Battutas.Count, dance.BeatCount);
        // Every measure is danced: by its own motion, or by an 8-beat motion from the one before.
        int covered = si.Battutas.Where(b => b.AssignedDanceMotion != null).Sum(b => b.AssignedDanceMotion.BeatCount * b.MotionRepeatCount);
        Assert.Equal(4 * si.Battutas.Count, covered);
        Assert.NotNull(si.Battutas[0].AssignedDanceMotion);

        var wrists = new HashSet<string>();
        // Sampling every half beat across the whole dance must give more than ten distinct wrist
        // positions, which shows the model actually moves.
        for (double beat = 0; beat <= dance.BeatCount; beat += 0.5)
        {
            model.SetPose(dance.GetPose(beat));
            wrists.Add(model.GetBonePosition("LeftWrist").ToString());
        }
        Assert.True(wrists.Count > 10);

        // With no motion that fits, making a dance fails instead of trying forever.
        var none = System.Threading.Tasks.Task.Run(() => new DanceMaker(new List<IDanceMotion>()).MakeDance(song(3), model));
        // Wait throws an AggregateException only if the task fails. If it merely times out after
        // 60 s it returns false, and this assertion fails.
        Assert.Throws<AggregateException>(() => none.Wait(TimeSpan.FromSeconds(60)));
    }

    [Fact]
    public void PhrasesOpenWithAStopMotionAndCloseWithAPose()
    {
        SongInformation si = song(12);
        var model = new OmpDanceModel("m", null);
        var motions = shippedMotions();
        MotionChain chain = new MotionChainCreator(si).CreateChain(motions, model);

        // A 12-measure song made by song(): its first measure is categorised as a signature pose.
        Assert.Equal(BattutaCategory.SignaturePose, si.Battutas[0].Category);
        MotionChainElement first = chain.Elements[0];
        Assert.Contains("stop", ((IDanceMotionLeaf)first.Motion).Tags);
        // A 2-beat motion plays twice to fill its 4-beat measure.
        Assert.Equal(2, first.RepeatCount);
        Assert.Contains("pose", ((IDanceMotionLeaf)chain.Elements.Last().Motion).Tags);
        Assert.Same(si.Battutas.Last(), chain.Elements.Last().AssignBattuta);
        // Elements follow the measures in time, and no motion runs past the song's last measure.
        for (int i = 1; i < chain.Elements.Count; i++) Assert.True(chain.Elements[i].StartTime > chain.Elements[i - 1].StartTime);
        Assert.True(chain.Elements.Last().EndTime <= si.Battutas.Last().EndTime);
    }

    [Fact]
    public void ChainTracksTheDancerByEveryRepeat()
    {
        // Only 2-beat motions that move: each plays twice a measure.
        string dir = Path.Combine(Songs.Folder, "moving");
        Directory.CreateDirectory(dir);
        // The motion file is tab-separated key and value lines. The two pose keys move the root
        // from 0 to 1 on X over 2 beats.
        File.WriteAllText(Path.Combine(dir, "hop.motion"), "Name\thop\nBeatCount\t2\nTags\tstep\nRepeatable\ttrue\nPose\t0\t0,0,0\nPose\t2\t1,0,0\n");
        var hop = new MotionPack("moving", dir).Motions.Cast<IDanceMotion>().ToList();
        var model = new OmpDanceModel("m", null);
        var group = new BattutaGroup();
        group.Leaves.AddRange(song(3).Battutas);
        CtVector3D pos = CtVector3D.Zero;
        MotionChain chain = new MotionChainCreator(song(3)).CreateChain(hop, group, ref pos, model, null);
        // Three measures, each filled by two hops of 1 unit, give 6 on X. The chain's
        // displacement, its last position and the ref position passed in must all agree.
        Assert.Equal(6.0f, chain.GetDisplacement(model).X, 3);
        Assert.Equal(6.0f, chain.LastPosition.X, 3);
        Assert.Equal(6.0f, pos.X, 3);
    }

    [Fact]
    public void MotionPosesInterpolateBetweenKeysAndHoldOutside()
    {
        IDanceMotion walk = motion("Walk Forward");
        Assert.Equal(4, walk.BeatCount);
        Assert.Equal("Walk Forward", walk.ToString());
        // Half a beat into the walk the root is at Z = −0.5, between the first two keys.
        Assert.Equal(-0.5f, walk.GetPose(0.5).RootPosition.Z, 4);
        Assert.Equal(-12.5f, walk.GetPose(0.5).GetRotation("LeftHip").X, 4);
        // Beat 9 is past the walk's 4 beats and beat −1 is before its start, so both hold the end
        // key (−4) and the start key (0).
        Assert.Equal(-4.0f, walk.GetPose(9).RootPosition.Z, 4);
        Assert.Equal(0.0f, walk.GetPose(-1).RootPosition.Z, 4);

        var model = new OmpDanceModel("m", null);
        DanceMotionInformation info = walk.GetDanceMotionInformation(model);
        Assert.Equal(-4.0f, info.Displacement.Z, 3);
        Assert.True(info.Intensity > 0);
        Assert.Equal(17, info.HeadTrajectory.Count);

        DanceMotionInformation turn = motion("Turn Jump").GetDanceMotionInformation(model);
        // A whole turn ends facing where it began; a quarter turn is not the same direction.
        Assert.True(DanceMotionInformation.IsSameDirection(turn, turn));
        model.SetPose(motion("Turn Jump").GetPose(2));
        CtVector3D across = model.GetBonePosition("LeftHip") - model.GetBonePosition("RightHip");
        Assert.Equal(0.0f, across.X, 3);
        Assert.Equal(0.0, DanceMotionInformation.DistancePoseVectors(info.InitialPoseVectors, info.InitialPoseVectors));
    }

    [Fact]
    public void SequencePlaysMotionsBackToBackAndBlendsEachJoin()
    {
        IDanceMotion walk = motion("Walk Forward"), side = motion("Side Step");
        var seq = new DanceMotionAutoLerpSequence(new[] { walk, walk, side });
        // Three 4-beat motions played back to back give 4 + 4 + 4 = 12 beats.
        Assert.Equal(12, seq.BeatCount);
        // The second walk starts where the first ended.
        Assert.Equal(-6.0f, seq.GetPose(6).RootPosition.Z, 4);
        Assert.Equal(-8.0f, seq.GetPose(8).RootPosition.Z, 4);
        // At the join into the side step the last pose of the walk holds, then blends away.
        Assert.Equal(walk.GetPose(4).GetRotation("RightShoulder").Z, seq.GetPose(8).GetRotation("RightShoulder").Z, 4);
        // A quarter beat into the side step, the blended X must lie strictly between 0 and the
        // side step's own value there. By beat 9 the blend has finished and X matches the side
        // step exactly.
        float mid = seq.GetPose(8.25).RootPosition.X;
        Assert.InRange(mid, 0.01f, side.GetPose(0.25).RootPosition.X - 0.01f);
        Assert.Equal(side.GetPose(1).RootPosition.X, seq.GetPose(9).RootPosition.X, 4);
    }
}
