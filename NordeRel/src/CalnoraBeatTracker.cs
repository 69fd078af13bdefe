/*
 * Builds a managed snapshot of a native sub-tracker and holds the settings that choose how halved
 * tempo is detected. CalnoraSubBeatTrackerInfo copies the tracker's scores, then walks its native
 * beat row by index and wraps each entry in a copied CalnoraBeatInfo. CalnoraBeatTracker keeps the
 * analyzer it is given, with the threshold check on by default and the perceptron check off.
 */
using System.Collections.Generic;

namespace NordeRel {
	public class CalnoraSubBeatTrackerInfo {
		public unsafe CalnoraSubBeatTrackerInfo(CALNORA_SubBeatTracker* subTracker) {
			Score = subTracker->Score;
			TargetSpan = subTracker->TargetSpan;
			CurrentHalfScore = subTracker->CurrentHalfScore;
			CurrentBassRate = subTracker->CurrentBassRate;
			this.Beats = new List<CalnoraBeatInfo>();

			// The count is fetched again on every pass and cast to uint to match the index type
			// that CALNORA_BeatRow_get takes.
			for (uint lp = 0; lp < (uint)NativeMethods.CALNORA_BeatRow_getCount(subTracker->Beats); lp++)
				this.Beats.Add(new CalnoraBeatInfo(NativeMethods.CALNORA_BeatRow_get(subTracker->Beats, lp)));
		}
		public float Score;
		public List<CalnoraBeatInfo> Beats;
		public float TargetSpan;
		public float CurrentHalfScore;
		public float CurrentBassRate;
	};

	public class CalnoraBeatTracker {
		public CalnoraBeatTracker(CalnoraSpectrumAnalyzer spectrumAnalyzer) {
			this.calnoraSpAnz = spectrumAnalyzer;
			this.IsUseEasyHalfSpeedTrack = true;
		}
		bool isUseEasyHalfSpeedTrack;
		bool isUsePerceptronHalfSpeedTrack;
		CalnoraSpectrumAnalyzer calnoraSpAnz;
		/// <summary>
		/// 閾値による BPM半角の判定
		/// </summary>
		public bool IsUseEasyHalfSpeedTrack {
			get { return this.isUseEasyHalfSpeedTrack; }
			set { this.isUseEasyHalfSpeedTrack = value; }
		}
		/// <summary>
		/// ニューラルネットによる BPM半角の判定
		/// </summary>
		public bool IsUsePerceptronHalfSpeedTrack {
			get { return this.isUsePerceptronHalfSpeedTrack; }
			set { this.isUsePerceptronHalfSpeedTrack = value; }
		}
	};
}
