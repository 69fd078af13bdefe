using System;
using System.Collections.Generic;

namespace CTUtilCLR {
	/// <summary>
	/// Matrix palette class.
	/// </summary>
	public class CtMatrixPallet : IDisposable {
		/// <summary>
		/// initializer.
		/// </summary>
		internal void init() {
			bones = new List<CtBone>();
		}

		/// <summary>
		/// Destroyer of native CtMatrixPallet object.
		/// </summary>
		internal void deletePallet() {}

		/// <summary>
		/// constructor.
		/// </summary>
		public CtMatrixPallet() {
			init();
		}

		/// <summary>
		/// constructor. each bone gets its palette slot in list order.
		/// </summary>
		public CtMatrixPallet( List<CtBone> boneList ) {
			init();
			bones.AddRange( boneList );
			TransformedMatrices = new CtMatrix4x4[ bones.Count ];
			OffsetTransformedMatrices = new CtMatrix4x4[ bones.Count ];
			for( int i = 0; i < bones.Count; ++i ) {
				bones[i].MatrixPallet = this;
				bones[i].MatrixIndex = (uint)i;
				TransformedMatrices[i] = CtMatrix4x4.UnitMatrix();
				OffsetTransformedMatrices[i] = CtMatrix4x4.UnitMatrix();
			}
		}

		/// <summary>
		/// transform matricies.
		/// </summary>
		public CtMatrix4x4[] TransformedMatrices { get; set; }
		
		/// <summary>
		/// transform matricies with offset.
		/// </summary>
		public CtMatrix4x4[] OffsetTransformedMatrices { get; set; }
		
		/// <summary>
		/// Releses the resources used by the Object.
		/// </summary>
		#region Dispose
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// Release any managed resource.
				deletePallet();
			} else {
				// Release any unmanaged resources.
				// If any managed resources are referenced in this block, this may cause units crash at finalizing.
				deletePallet();
			}
		}
		
		/// <summary>
		/// Releases the resources used by the Object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Update mesh using vertex transformed by palette.
		/// <param name="vertex">target vertexes.</param>
		/// <param name="tranceformedPositions">output transformed vertexes positions.</param>
		/// <param name="tranceformedNormals">output transformed vertexes normals.</param>
		/// </summary>
		public void UpdateSoftwareBlendMesh( CtVertex[] vertex, ref CtVector3D[] tranceformedPositions, ref CtVector3D[] tranceformedNormals ) {
			int maxc = vertex.Length;

			CtMatrix4x4 mat = new CtMatrix4x4();

			// Without offset matrices no output is written, and callers keep their previous
			// buffers.
			if( OffsetTransformedMatrices == null ) { return; }

			for( int i = 0; i < maxc; ++i ) {
				CtVertex v = vertex[i];
				// Vertices without skin data are skipped, so their output slots keep earlier
				// values.
				if( v.MatrixIndex == null || v.Weight == null ) { continue; }

				float wi = 1.0f;
				// Weight 0 always contributes. Weights 1 and 2 count only when positive.
				mat.CopyFrom( OffsetTransformedMatrices[v.MatrixIndex[0]] );
				mat.Mul4x3( v.Weight[0] );
				wi -= v.Weight[0];

				if( v.Weight[1] > 0 ) {
					mat.AddMul4x3( OffsetTransformedMatrices[v.MatrixIndex[1]], v.Weight[1] );
					wi -= v.Weight[1];
				}
				if( v.Weight[2] > 0 ) {
					mat.AddMul4x3( OffsetTransformedMatrices[v.MatrixIndex[2]], v.Weight[2] );
					wi -= v.Weight[2];
				}
				// The fourth matrix takes the remainder of 1 after the first three weights, not
				// Weight[3]. For example, with weights 0.5, 0.3 and 0.1 it gets 0.1. The threshold
				// is the smallest normal float.
				if( v.Weight[3] > 1.17549435e-38f ) {
					mat.AddMul4x3( OffsetTransformedMatrices[v.MatrixIndex[3]], wi );
				}

				// The output arrays need at least vertex.Length entries.
				tranceformedPositions[i] = CtMatrix4x4.Mulv3xM4( v.Position, mat );
				tranceformedNormals[i] = CtMatrix4x4.Mulv3xM4N( v.Normal, mat );
			}
		}

		/// <summary>
		/// get count of bones.
		/// </summary>
		public int GetBoneCount() { return bones.Count; }
		
		/// <summary>
		/// get bone by name.
		/// </summary>
		public CtBone GetBone( string name ) {
			for( int i = 0; i < bones.Count; ++i ) {
				if( string.Equals( bones[i].Name, name ) ) {
					return bones[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// get bone by index.
		/// </summary>
		public CtBone GetBone( int index ) {
			return bones[index];
		}
		
		#region << variables >>
		private List<CtBone> bones;	// bone list.
		#endregion
	}
}
