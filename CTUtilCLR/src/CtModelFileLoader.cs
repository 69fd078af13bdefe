using System;
using System.Collections.Generic;

namespace CTUtilCLR {
	/// <summary>
	/// Model file loader.
	/// </summary>
	public partial class CtModelFileLoader : IDisposable {
		/// <summary>
		/// constructor.
		/// </summary>
		internal unsafe CtModelFileLoader() {
			// Every native pointer starts null so that deleteLoader can tell what was allocated.
			vertcies = null;
			faces = null;
			meshContainer = null;
		}
		
		/// <summary>
		/// load textures.
		/// </summary>
		public static void LoadTextures( CtGraphicsInterface gi, List<CtMaterial> materials, string textureDir ) {}

		/// <summary>
		/// internal destructor.
		/// please don't call this method.
		/// </summary>
		void delete() {
			// Both disposal paths release the same native data, so neither touches managed state.
			deleteLoader();
		}

		/// <summary>
		/// internal deconstructor.
		/// please don't call this method.
		/// </summary>
		void decon() {
			deleteLoader();
		}

		#region Dispose
		/// <summary>
		/// Releses the resources used by the Object.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// Release any managed resource.
				delete();
			} else {
				// Release any unmanaged resources.
				// If any managed resources are referenced in this block, this may cause units crash at finalizing.
				decon();
			}
		}
		
		/// <summary>
		/// Releses the resources used by the Object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		
		/// <summary>
		/// variables.
		/// </summary>
		#region << variables >>
		internal unsafe CT_VertexPNUv4_c* vertcies;
		internal unsafe CT_BufferedFace_c* faces;
		internal uint vCount;
		internal uint fCount;
		internal unsafe CT_MeshContainer* meshContainer;
		internal List<CtMaterial> materials;
		#endregion
	}
}
