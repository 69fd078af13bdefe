/*
 * Wraps a native spectrum analyzer pointer. Each property and method passes that pointer to a
 * NativeMethods call, so each result depends on what the pointer holds, and init sets it to null.
 * Both disposal paths end in release().
 */
using System;

namespace NordeRel{
	public partial class CalnoraSpectrumAnalyzer : IDisposable {
		unsafe private CALNORA_SpectrumAnalyzer* spectrumAnalyzer;

		private unsafe void init(){ spectrumAnalyzer = null; }
		// デストラクタ
		private void OnDestruct() { release(); }
		// ファイナライザー
		private void OnFinalize() { release(); }
		public unsafe int HzCount {
			get {
				return NativeMethods.CALNORA_SpectrumAnalyzer_getHzCount(spectrumAnalyzer);
			}
		}
		public unsafe int SpectrumLength {
			get {
				return NativeMethods.CALNORA_SpectrumAnalyzer_getSlen(spectrumAnalyzer);
			}
		}
		public unsafe float HzScale {
			get {
				return NativeMethods.CALNORA_SpectrumAnalyzer_getHzScale(spectrumAnalyzer);
			}
		}
		/// <summary>
		///  時間を Hz と BPM の履歴配列の添え字に変換する。32 分音符の長さごと。
		///  整数丸めしているので、厳密には正しくない。
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public unsafe int GetFrameIndexFromTime(double time){
			return NativeMethods.CALNORA_SpectrumAnalyzer_GetFrameIndexFromTime(spectrumAnalyzer, time);
		}
		/// <summary>
		///  周波数解析実行
		/// </summary>
		/// <param name="data"></param>
		/// <param name="outSpectrum"></param>
		/// <param name="outRais"></param>
		/// <returns></returns>
		public bool AnalyzeSpectrum(float[] data, float[] outSpectrum, float[] outRais) { return AnalyzeSpectrum(data, outSpectrum, outRais, null); }
		/// <summary>
		///  解析終了処理
		/// </summary>
		/// <returns></returns>
		public unsafe void EndAnalyze() {
			NativeMethods.CALNORA_SpectrumAnalyzer_endAnalyze(spectrumAnalyzer);
		}
		/// <summary>
		/// /// for DEBUG ///
		/// ネイティブ構造体 CALNORA_SpectrumAnalyzer へのポインタ
		/// </summary>
		/// <returns></returns>
		public unsafe CALNORA_SpectrumAnalyzer* SpectrumAnalyzer {
			get {
				return spectrumAnalyzer;
			}
		}
		/// <summary>
		/// The body is empty, so calling it has no effect.
		/// </summary>
		public static void OnCrtDebug(){
		}
		/// <summary>
		/// Whether disposing is true only selects OnDestruct or OnFinalize, and both call
		/// release().
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				OnDestruct();
			} else {
				OnFinalize();
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};
}
