/*
 * Loads a two-layer perceptron model from comma-separated text and reads results back from the
 * native perceptron. The first line gives the input, inner and output counts. One line follows for
 * each inner neuron, then one for each output neuron, each starting with V and then its weights.
 * Inner neurons take InputCount weights and output neurons take InnerCount, so the first line
 * fixes how many fields each later line needs.
 */
using System;
using System.IO;
namespace NordeRel {
	public class CalnoraNeuronData {
		public double V;
		public double[] Weights;
	};
	public class CalnoraPerceptronModelData {
		public int InputCount;
		public int InnerCount;
		public int OutputCount;
		public CalnoraNeuronData[] InnerNeurons;
		public CalnoraNeuronData[] OutputNeurons;
		public CalnoraPerceptronModelData(System.IO.TextReader tr) {
			string[] csvelem;
			CalnoraNeuronData neuron = null;
			// For example, the header 3,2,1 is followed by two lines shaped V,w1,w2,w3 and one
			// line shaped V,w1,w2. Too few fields throw IndexOutOfRangeException, extra fields are
			// ignored, and numbers are parsed with the current culture.
			csvelem = tr.ReadLine().Split(new Char[] { ',' });
			InputCount = int.Parse(csvelem[0]);
			InnerCount = int.Parse(csvelem[1]);
			OutputCount = int.Parse(csvelem[2]);
			InnerNeurons = new CalnoraNeuronData[InnerCount];
			OutputNeurons = new CalnoraNeuronData[OutputCount];
			for (int i = 0; i < InnerNeurons.Length; i++) {	// internal neurons
				neuron = new CalnoraNeuronData();
				InnerNeurons[i] = neuron;
				csvelem = tr.ReadLine().Split(new Char[] { ',' });
				neuron.V = double.Parse(csvelem[0]);
				neuron.Weights = new double[InputCount];
				for (int j = 0; j < neuron.Weights.Length; j++) {
					neuron.Weights[j] = double.Parse(csvelem[j + 1]);
				}
			}
			for (int i = 0; i < OutputNeurons.Length; i++) {	// output neurons
				neuron = new CalnoraNeuronData();
				OutputNeurons[i] = neuron;
				csvelem = tr.ReadLine().Split(new Char[] { ',' });
				neuron.V = double.Parse(csvelem[0]);
				neuron.Weights = new double[InnerCount];
				for (int j = 0; j < neuron.Weights.Length; j++) {
					neuron.Weights[j] = double.Parse(csvelem[j + 1]);
				}
			}
		}
		public CalnoraPerceptronModelData() {
		}
	}
	public partial class CalnoraPerceptron : IDisposable {
		unsafe private CALNORA_Perceptron* perceptron;
		// デストラクタ
		private void OnDestruct() { release(); }
		// ファイナライザー
		private void OnFinalize() { release(); }
		/// <summary>
		/// 前回の学習ベクトルでの計算結果を返す
		/// </summary>
		/// <returns></returns>
		unsafe public double[] GetOutput() {
			double* resultVec;
			// A native scratch buffer of OutputCount doubles is filled by the native call, copied
			// into a managed array of the same count, then freed before returning.
			resultVec = (double*)NativeMethods.malloc(NativeMethods.GetCount(&perceptron->OutputCount) * sizeof(double));
			NativeMethods.CALNORA_Perceptron_GetOutput(perceptron, resultVec);
			var results = new double[NativeMethods.GetCount(&perceptron->OutputCount)];
			for (int i = 0; i < results.Length; ++i) results[i] = resultVec[i];
			if (resultVec != null) { NativeMethods.free(resultVec); resultVec = null; }
			return results;
		}
		/// <summary>
		/// Both branches end in release(); the flag only chooses which hook runs.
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
			// This stops the runtime from finalizing the object once it has been disposed
			// explicitly.
			GC.SuppressFinalize(this);
		}
	};
}
