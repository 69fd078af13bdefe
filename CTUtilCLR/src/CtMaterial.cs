using System;
using System.Drawing;

namespace CTUtilCLR {
	/// <summary>
	/// Material class.
	/// </summary>
	[Serializable()]
	public class CtMaterial : IDisposable {
		/// <summary>
		/// <param name="diffuse">Diffuse color of material.</param>
		/// <param name="ambient">Ambient color of material.</param>
		/// </summary>
		public unsafe CtMaterial(Color diffuse, Color ambient) {
			// The native pointer starts null, so Dispose has nothing to free unless native code
			// assigns it later.
			material = null;

			Diffuse = diffuse;
			Ambient = ambient;
			Culling = CtMaterialCulling.Back;
			TextureFile = "";
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public unsafe CtMaterial() {
			material = null;

			Culling = CtMaterialCulling.Back;
			TextureFile = "";
		}

		/// <summary>
		/// copy from native data.
		/// initializing only. don't need to call this method.
		/// </summary>
		internal unsafe CtMaterial(CT_Material_c* mat)
		{
			// Native channels are scaled from 0..1 to 0..255 and truncated, e.g. 0.5 becomes 127.
			// A channel outside 0..1 makes Color.FromArgb throw.
			Diffuse = Color.FromArgb(
				(int)(mat->diffuse.a * 255.0),
				(int)(mat->diffuse.r * 255.0),
				(int)(mat->diffuse.g * 255.0),
				(int)(mat->diffuse.b * 255.0));

			Ambient = Color.FromArgb(
				(int)(mat->ambient.a * 255.0),
				(int)(mat->ambient.r * 255.0),
				(int)(mat->ambient.g * 255.0),
				(int)(mat->ambient.b * 255.0));

			Specular = Color.FromArgb(
				(int)(mat->specular.a * 255.0),
				(int)(mat->specular.r * 255.0),
				(int)(mat->specular.g * 255.0),
				(int)(mat->specular.b * 255.0));
			// Specular and its power are set only here, so materials built by the public
			// constructors keep an empty specular color and a power of zero.
			SpecularPower = mat->specularPower;

			Culling = (CtMaterialCulling)(mat->culling);
			// The texture name is read as a null-terminated native char string.
			TextureFile = new string(mat->texFileName);
			TextureIdNumber = mat->textureIdNumber;
		}

		/// <summary>
		/// <para>material name</para>
		/// </summary>
		public string Name {get;set;}

		/// <summary>
		/// diffuse color of material.
		/// </summary>
		public Color Diffuse { get; set; }

		/// <summary>
		/// ambient color of material.
		/// </summary>
		public Color Ambient { get; set; }
		
		/// <summary>
		/// culling state of material.
		/// </summary>
		public CtMaterialCulling Culling { get; set; }

		/// <summary>
		/// Texture file path.
		/// </summary>
		public string TextureFile { get; set; }
		
		/// <summary>
		/// Texture ID number.
		/// </summary>
		public int TextureIdNumber { get; set; }

		/// <summary>
		/// Specular color of material.
		/// </summary>
		public Color Specular { get; set; }

		/// <summary>
		/// Specular power of material.
		/// </summary>
		public float SpecularPower { get; set; }
		
		/// <summary>
		/// internal destructor.
		/// please don't call this method.
		/// </summary>
		unsafe void delete() {
			// Nulling the pointer after free keeps a second Dispose from freeing the same block
			// twice.
			if( this.material != null ) {
				NativeMethods.free( this.material );
                this.material = null;
			}
		}

		/// <summary>
		/// internal deconstructor.
		/// please don't call this method.
		/// </summary>
		unsafe void decon() {
			// Same release as delete, used on the finalizer path, and it touches only the native
			// pointer.
			if( this.material != null ) {
				NativeMethods.free( this.material );
                this.material = null;
			}
		}

		/// <summary>
		/// set alpha
		/// </summary>
		public int Alpha {
			set {
				// Only diffuse and ambient take the new alpha, and specular keeps its own. The
				// value must be 0..255 or FromArgb throws.
				Diffuse = Color.FromArgb( value, Diffuse );
				Ambient = Color.FromArgb( value, Ambient );
			}
		}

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
		/// Releases the resources used by the Object.
		/// </summary>
		public void Dispose() {
			// Finalization is suppressed because the native block has already been freed.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	    #region << variables >>
		internal unsafe CT_Material_c *material;	// native pointer.
	    #endregion
	}
}
