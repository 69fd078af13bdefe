namespace NordeRel {
	public partial class CalnoraSpectrumAnalyzer {
		/// <summary>
		/// sampleRate のデータを spectrumLength サンプルずつ解析する。
		/// </summary>
		public unsafe CalnoraSpectrumAnalyzer(int sampleRate, int spectrumLength) {
			init();
			spectrumAnalyzer = NativeMethods.CALNORA_SpectrumAnalyzer_new(sampleRate, spectrumLength);
		}
		/// <summary>
		///  周波数解析実行: the spectrum of data's first SpectrumLength samples, its rise over the
		///  previous block, and that previous block's spectrum (each output may be null).
		/// </summary>
		public unsafe bool AnalyzeSpectrum(float[] data, float[] outSpectrum, float[] outRais, float[] outPreSpectrum) {
			if ((outSpectrum != null && outSpectrum.Length < HzCount) || (outRais != null && outRais.Length < HzCount)
				|| (outPreSpectrum != null && outPreSpectrum.Length < HzCount)) return false;
			fixed (float* d = data, s = outSpectrum, r = outRais, p = outPreSpectrum) {
				return NativeMethods.CALNORA_SpectrumAnalyzer_analyze(spectrumAnalyzer, d, data.Length, s, r, p) != 0;
			}
		}
		private unsafe void release() {
			if (spectrumAnalyzer != null) {
				NativeMethods.CALNORA_SpectrumAnalyzer_delete(spectrumAnalyzer);
				spectrumAnalyzer = null;
			}
		}
	};
	public partial class CalnoraPerceptron {
		private unsafe void release() {
			if (perceptron != null) {
				NativeMethods.CALNORA_Perceptron_delete(perceptron);
				perceptron = null;
			}
		}
	};
}
