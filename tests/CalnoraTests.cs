/*
 * Checks the native beat-analysis wrappers from the managed side. A spectrum analyzer is set up
 * for 8000 Hz audio in 256-sample blocks, fed one pure tone twice, and then handed inputs of the
 * wrong size. A perceptron model is parsed from comma-separated text. A sub-beat tracker info is
 * built from structs laid out in stack memory, the way a native caller would lay them out, and the
 * test checks that it holds its own copy of them.
 */
using System;
using System.IO;
using NordeRel;
using Xunit;

public class CalnoraTests
{
    [Fact]
    public void SpectrumAnalyzerFindsTheToneAndItsRise()
    {
        using (var anz = new CalnoraSpectrumAnalyzer(8000, 256))
        {
            // At 8000 Hz with 256-sample blocks there are 256 / 2 = 128 bins, each 8000 / 256 =
            // 31.25 Hz wide. Half a second is 4000 samples, or 15.625 blocks, and the analyzer
            // reports frame 16 for it.
            Assert.Equal(128, anz.HzCount);
            Assert.Equal(256, anz.SpectrumLength);
            Assert.Equal(31.25f, anz.HzScale);
            Assert.Equal(16, anz.GetFrameIndexFromTime(0.5));

            float[] tone = new float[256];
            // A 1000 Hz sine belongs in bin 1000 / 31.25 = 32, which is where the peak search
            // below must land.
            for (int i = 0; i < tone.Length; i++) tone[i] = (float)Math.Sin(2 * Math.PI * 1000 * i / 8000.0);
            float[] spec = new float[128], rais = new float[128], pre = new float[128];
            Assert.True(anz.AnalyzeSpectrum(tone, spec, rais));
            int peak = 0;
            for (int k = 0; k < spec.Length; k++) if (spec[k] > spec[peak]) peak = k;
            Assert.Equal(32, peak);
            // The first call has no earlier spectrum to compare with, so the rise at the peak
            // equals the whole peak height.
            Assert.Equal(spec[peak], rais[peak]);

            // The same block again: no rise, and the previous spectrum is handed back.
            Assert.True(anz.AnalyzeSpectrum(tone, spec, rais, pre));
            Assert.Equal(0.0f, rais[peak]);
            Assert.Equal(spec[peak], pre[peak]);

            // A block that is not 256 samples long, or a spectrum buffer shorter than 128 bins,
            // makes the call return false rather than throw.
            Assert.False(anz.AnalyzeSpectrum(new float[100], spec, rais));
            Assert.False(anz.AnalyzeSpectrum(tone, new float[10], rais));
        }
    }

    [Fact]
    public void PerceptronModelFileIsParsedAndShortLinesThrow()
    {
        // Each neuron line gives its V value and then its weights. The two inner neurons take one
        // weight per input, and the single output neuron takes one weight per inner neuron.
        var model = new CalnoraPerceptronModelData(new StringReader("2,2,1\n0.5,1,2\n-1,3,4\n0.25,-1,1\n"));
        Assert.Equal(2, model.InputCount);
        Assert.Equal(new[] { 3.0, 4.0 }, model.InnerNeurons[1].Weights);
        Assert.Equal(0.25, model.OutputNeurons[0].V);
        // The single inner neuron has only one weight for two inputs, so parsing reads past the
        // end of that line's fields.
        Assert.Throws<IndexOutOfRangeException>(() => new CalnoraPerceptronModelData(new StringReader("2,1,1\n0.5,1\n0,1\n")));
    }

    [Fact]
    public unsafe void SubTrackerInfoCopiesTheNativeBeatRow()
    {
        float* scores = stackalloc float[2];
        scores[0] = 1.5f; scores[1] = 2.5f;
        CALNORA_BeatInfo* beats = stackalloc CALNORA_BeatInfo[2];
        beats[0] = new CALNORA_BeatInfo { FrameNumber = 10, BeatIndex = 1, IsSnareDrum = 1, Scores = scores, ScoreCount = 2, TotalScore = 4 };
        beats[1] = new CALNORA_BeatInfo { FrameNumber = 20, BeatIndex = 2, BarEstimateValue = 0.5 };
        CALNORA_BeatRow row = new CALNORA_BeatRow { Count = 2, Items = beats };
        CALNORA_SubBeatTracker sub = new CALNORA_SubBeatTracker { Score = 3, TargetSpan = 10, Beats = &row };

        var info = new CalnoraSubBeatTrackerInfo(&sub);
        // The native score is changed after construction, but the info must still report 1.5. This
        // shows the scores were copied out, not referenced.
        scores[0] = 0;
        Assert.Equal(10, info.TargetSpan);
        Assert.Equal(2, info.Beats.Count);
        Assert.True(info.Beats[0].IsSnareDrum);
        Assert.False(info.Beats[0].IsBassDrum);
        Assert.Equal(new[] { 1.5f, 2.5f }, info.Beats[0].Scores);
        Assert.Equal(20, info.Beats[1].FrameNumber);
        // A beat with a null score pointer and a zero count gives an empty array. Flag bytes left
        // at zero, such as IsBassDrum on the first beat, read as false.
        Assert.Empty(info.Beats[1].Scores);
        Assert.Equal(0.5, info.Beats[1].BarEstimateValue);
    }
}
