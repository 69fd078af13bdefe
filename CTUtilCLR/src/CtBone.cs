using System;
using System.Collections.Generic;

namespace CTUtilCLR {
	/// <summary>
	/// CtBone(aka Bone) class.
	/// </summary>
	public class CtBone : IDisposable {
		/// <summary>
		/// Constructer.
		/// </summary>
		public CtBone() {
			init();
		}

		/// <summary>
		/// copy from native data.
		/// initializing only. don't need to call this method.
		/// </summary>
		internal unsafe CtBone( CT_Bone_c *b ) {
			init();
			Name = new string( b->name );
			CoffeeTimeLib.CT_M4x4_Copy( OffsetMatrix.mat, &b->offsetMatrix );
			CoffeeTimeLib.CT_M4x4_Copy( InitMatrix.mat, &b->initMatrix );
			CoffeeTimeLib.CT_M4x4_Copy( TransformMatrix.mat, &b->transformMatrix );
			MatrixIndex = b->matrixIndex;
			Attribute = b->attribute;
		}

		/// <summary>
		/// initializer.
		/// </summary>
		internal void init() {
			Name = "";
			OffsetMatrix = CtMatrix4x4.UnitMatrix();
			InitMatrix = CtMatrix4x4.UnitMatrix();
			TransformMatrix = CtMatrix4x4.UnitMatrix();
			// uint.MaxValue marks a bone with no palette slot, and indexing the palette with it
			// fails.
			MatrixIndex = uint.MaxValue;
			Attribute = 0;
			Parent = null;
			children = new List<CtBone>();
			// TransformedMatrix, OffsetTransformedMatrix and UpdateBoneMatrix need a palette set
			// here first.
			MatrixPallet = null;
		}

		/// <summary>
		/// Destroyer of native CtBone object.
		/// </summary>
		internal void deleteBone() {}

		/// <summary>
		/// bone's name.
		/// </summary>
		public string Name { get; set; }
		
		/// <summary>
		/// inverse matrix of skeleton.
		/// </summary>
		public CtMatrix4x4 OffsetMatrix { get; set; }

		/// <summary>
		/// inverse matrix of initial frame.
		/// </summary>
		public CtMatrix4x4 InitMatrix { get; set; }

		/// <summary>
		/// bone's transform matrix.
		/// </summary>
		public CtMatrix4x4 TransformMatrix { get; set; }

		/// <summary>
		/// bone's matrix index in matrix pallet.
		/// </summary>
		public uint MatrixIndex { get; set; }
		
		/// <summary>
		/// bone's parent bone.
		/// </summary>
		public CtBone Parent { get; set; }

		/// <summary>
		/// bone's children.
		/// </summary>
		public List<CtBone> Children {
			get {
				return children;
			}
		}

		/// <summary>
		/// bone's attributes.(bool flg, etc.)
		/// </summary>
		public int Attribute { get; set; }

		/// <summary>
		/// bone's matirix pallet.
		/// </summary>
		public CtMatrixPallet MatrixPallet { get; set; }

		/// <summary>
		/// update bone's matrix. must call from root.
		/// <param name="parent">update bone's parent bone.</param>
		/// <param name="child">update bone.</param>
		/// </summary>
		public static void UpdateBoneMatrix( CtBone parent, CtBone child ) {
			// A root takes Transform times Init directly. A child then multiplies by its parent's
			// palette entry, so parents must be written before their children, which is why the
			// walk starts at the roots.
			if( parent == null ) {
				child.MatrixPallet.TransformedMatrices[child.MatrixIndex] = CtMatrix4x4.MulM4xM4( child.TransformMatrix, child.InitMatrix );
			} else {
				CtMatrix4x4 work = CtMatrix4x4.MulM4xM4( child.TransformMatrix, child.InitMatrix );
				child.MatrixPallet.TransformedMatrices[child.MatrixIndex] = CtMatrix4x4.MulM4xM4( work, child.MatrixPallet.TransformedMatrices[parent.MatrixIndex] );
			}
			// Depth-first recursion, so a very deep hierarchy grows the call stack.
			for( int i = 0; i < child.Children.Count; ++i ) {
				UpdateBoneMatrix( child, child.Children[i] );
			}
		}

		/// <summary>
		/// bone's transform matrix.
		/// </summary>
		public CtMatrix4x4 TransformedMatrix {
			get {
				// Valid only after UpdateBoneMatrix has filled this slot.
				return MatrixPallet.TransformedMatrices[MatrixIndex];
			}
		}

		/// <summary>
		/// bone's transform matrix with offset.
		/// </summary>
		public CtMatrix4x4 OffsetTransformedMatrix {
			get {
				// Filled by CtMeshContainer.UpdateBoneMatrices after the bone walk.
				return MatrixPallet.OffsetTransformedMatrices[MatrixIndex];
			}
		}
		
		/// <summary>
		/// Releses the resources used by the Object.
		/// </summary>
		#region Dispose
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// Release any managed resource.
				deleteBone();
			} else {
				// Release any unmanaged resources.
				// If any managed resources are referenced in this block, this may cause units crash at finalizing.
				deleteBone();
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
		/// internal member variables.
		/// </summary>
		#region << variables >>
		private List<CtBone> children;
		#endregion
	}
}
