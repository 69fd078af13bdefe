/*
 * Holds a managed copy of one native beat record. The native constructor reads each scalar through
 * the pointer, turns each integer drum and melody flag into a bool (nonzero is true), and copies
 * both arrays into new managed arrays, so later reads do not go through the pointer.
 */
namespace NordeRel {
	public class CalnoraBeatInfo {
		public CalnoraBeatInfo() {
			Scores = null;
			BarEstimateVector = null;
		}
		/// <summary>
		/// Copies one native beat record, with its score and bar-estimate arrays.
		/// </summary>
		internal unsafe CalnoraBeatInfo(CALNORA_BeatInfo* bi) {
			FrameNumber = bi->FrameNumber;
			BeatIndex = bi->BeatIndex;
			IsBassDrum = bi->IsBassDrum != 0;
			IsSnareDrum = bi->IsSnareDrum != 0;
			IsHihatDrum = bi->IsHihatDrum != 0;
			IsMelody = bi->IsMelody != 0;
			// The length comes from ScoreCount, so a count of zero gives an empty array, while the
			// parameterless constructor leaves both arrays null.
			Scores = new float[bi->ScoreCount];
			for (int i = 0; i < Scores.Length; i++) Scores[i] = bi->Scores[i];
			TotalScore = bi->TotalScore;
			PreAverage = bi->PreAverage;
			TargetSpan = bi->TargetSpan;
			Modified = bi->Modified;
			BarEstimateVector = new float[bi->BarEstimateCount];
			for (int i = 0; i < BarEstimateVector.Length; i++) BarEstimateVector[i] = bi->BarEstimateVector[i];
			BarEstimateValue = bi->BarEstimateValue;
		}
		public int FrameNumber;
		public int BeatIndex;
		public bool IsBassDrum;
		public bool IsSnareDrum;
		public bool IsHihatDrum;
		public bool IsMelody;
		public float[] Scores;
		public float TotalScore;
		public float PreAverage;
		public float TargetSpan;
		public int Modified;
		public float[] BarEstimateVector;
		public double BarEstimateValue;
	};
}
