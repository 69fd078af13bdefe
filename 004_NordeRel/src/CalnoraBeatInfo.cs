namespace NordeRel {
	/// <summary>
	/// Plain managed copy of one native beat record; Scores and BarEstimateVector stay null until
	/// filled.
	/// </summary>
	public class CalnoraBeatInfo {
		public CalnoraBeatInfo() {
			Scores = null;
			BarEstimateVector = null;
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
