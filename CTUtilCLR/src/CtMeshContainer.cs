using System.Collections.Generic;
using System.Drawing;

namespace CTUtilCLR {
	/// <summary>
	/// Model data interface.
	/// </summary>
	public class CtMeshContainer {
		#region << variables >>
		private List<CtMaterial> materials;
		private List<CtMeshBase> meshes;
		private List<CtBone> rootBones;
		#endregion

		/// <summary>
		/// get/set matrix pallet.
		/// </summary>
		public CtMatrixPallet MatrixPallet { get; set; }

		/// <summary>
		/// get material list.
		/// </summary>
		public List<CtMaterial> Materials {
			get { return materials; }
		}

		/// <summary>
		/// get mesh list.
		/// </summary>
		public List<CtMeshBase> Meshes {
			get { return meshes; }
		}

		/// <summary>
		/// get bone list.
		/// </summary>
		public List<CtBone> RootBones {
			get { return rootBones; }
			set { rootBones = value; }
		}
		
		/// <summary>
		/// constructor.
		/// </summary>
		public CtMeshContainer() {
			materials = new List<CtMaterial>();
			meshes = new List<CtMeshBase>();
			MatrixPallet = null;
			RootBones = new List<CtBone>();
		}

		/// <summary>
		/// create mesh of box shape.
		/// </summary>
		/// <param name="w">bounding volume width.</param>
		/// <param name="h">bounding volume height.</param>
		/// <param name="d">bounding volume depth.</param>
		/// <param name="diffuce">diffuce color.</param>
		/// <param name="ambient">ambient color.</param>
		public static CtMeshContainer CreateBox(float w, float h, float d, Color diffuce, Color ambient) {
			CtMeshContainer ret = new CtMeshContainer();
			ret.Meshes.Add( CtBufferedVerticesMesh.CreateBox( w, h, d ) );

			CtMaterial mat = new CtMaterial( diffuce, ambient );
			ret.Materials.Add( mat );
			// 後ろは見えない
			mat.Culling = CtMaterialCulling.Back;

			return ret;
		}
		
		/// <summary>
		/// create mesh of sphere shape.
		/// </summary>
		/// <param name="radius">bounding volume radius.</param>
		/// <param name="stack">sphere stack.</param>
		/// <param name="slice">sphere slice.</param>
		/// <param name="diffuce">diffuce color.</param>
		/// <param name="ambient">ambient color.</param>
		public static CtMeshContainer CreateSphere(float radius, int stack, int slice, Color diffuce, Color ambient) {
			CtMeshContainer ret = new CtMeshContainer();
			ret.Meshes.Add( CtBufferedVerticesMesh.CreateSphere( radius, stack, slice ) );

			CtMaterial mat = new CtMaterial( diffuce, ambient );
			ret.Materials.Add( mat );
			// 後ろは見えない
			mat.Culling = CtMaterialCulling.Back;

			return ret;
		}

		/// <summary>
		/// update all bones matricies.
		/// </summary>
		public virtual void UpdateBoneMatrices() {
			// Roots must be walked before the offset step because that step reads
			// TransformedMatrices.
			for( int i = 0; i < RootBones.Count; ++i ) {
				CtBone.UpdateBoneMatrix( null, RootBones[i] );
			}
			// Models without a palette have no offset matrices to update.
			if( MatrixPallet == null ) { return; }
			for( int i = 0; i < MatrixPallet.GetBoneCount(); ++i ) {
				CtBone bone = MatrixPallet.GetBone( i );
				// OffsetMatrix is applied before the bone's transformed matrix, and the result is
				// what skinning reads.
				MatrixPallet.OffsetTransformedMatrices[bone.MatrixIndex] = CtMatrix4x4.MulM4xM4( bone.OffsetMatrix, MatrixPallet.TransformedMatrices[bone.MatrixIndex] );
			}
		}

		/// <summary>
		/// update model vertices by matrix pallet.
		/// </summary>
		public virtual void UpdateSoftwareBlendMesh() {
			// Models without a palette are left unskinned.
			if( MatrixPallet == null ) { return; }

			for( int i = 0; i < meshes.Count; ++i ) {
				meshes[i].UpdateSoftwareBlendMesh( MatrixPallet );
			}
		}
	}
}
