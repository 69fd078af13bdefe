using System;

namespace CTUtilCLR {

	/// <summary>
	/// Mesh of 3D model data base class.
	/// </summary>
	[Serializable()]
	public abstract class CtMeshBase {
		
		/// <summary>
		/// constructor.
		/// can't instance directly.
		/// </summary>
		public CtMeshBase() {
			// The name starts empty rather than null, so ToString never returns null.
			Name = "";
		}

		/// <summary>
		/// <para>Mesh name</para>
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Render this mesh.
		/// </summary>
		public abstract void RenderMesh( CtGraphicsInterface gi, CtMaterial[] materials );
		
		/// <summary>
		/// Update mesh vertexes by using matrix pallet transform.
		/// </summary>
		public virtual void UpdateSoftwareBlendMesh( CtMatrixPallet pallet ) {}

		/// <summary>
		/// Update mesh vertexes to transform origin. this's reset to inital state.
		/// </summary>
		public virtual void UpdateNoneSoftwareBlendMesh() {}
	
		/// <summary>
		/// return name.
		/// </summary>
		public override string ToString() {
			return Name;
		}
	};
}
