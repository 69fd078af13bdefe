using System;
using System.Drawing;

namespace CTUtilCLR {
	/// <summary>
	/// Camera controller.
	/// </summary>
	public partial class CtCameraController : IDisposable {
		
		public unsafe CtCameraType CameraType {
			// Every accessor goes to the native controller, so it fails once that controller is
			// freed.
			get { return (CtCameraType)NativeMethods.ct_camCtrl_cameraType(cameraCtrl); }
			set { NativeMethods.ct_camCtrl_setCameraType(cameraCtrl, (CT_CameraType)value); }
		}

		public unsafe float Aspect {
			get { return NativeMethods.ct_camCtrl_aspect(cameraCtrl); }
			set { NativeMethods.ct_camCtrl_setAspect(cameraCtrl, value); }
		}
		
		public unsafe double FieldOfView {
			get { return NativeMethods.ct_camCtrl_fov(cameraCtrl); }
			set { NativeMethods.ct_camCtrl_setFov(cameraCtrl, value); }
		}

		/// <summary>
		/// Rotate camera with mouse drag operation.
		/// <param name="currentPos">current mouse position.</param>
		/// <param name="lastPos">last mouse position.</param>
		/// <param name="size">screen size.</param>
		/// </summary>
		public void Rotate( Point currentPos, Point lastPos, SizeF size ) {
			// The pixel points are widened to floats and passed to the vector overload with the
			// screen size.
			Rotate( new CtVector2D(currentPos), new CtVector2D(lastPos), size );
		}
		
		public unsafe void Zoom(float z) {
			NativeMethods.ct_camCtrl_zoom( cameraCtrl, z );
		}

		/// <summary>
		/// Trancelate camera with mouse drag operation.
		/// <param name="currentPos">current mouse position.</param>
		/// <param name="lastPos">last mouse position.</param>
		/// <param name="size">screen size.</param>
		/// </summary>
		public void Trancelate( Point currentPos, Point lastPos, SizeF size ) {
			Trancelate( new CtVector2D(currentPos), new CtVector2D(lastPos), size );
		}

		/// <summary>
		/// get native camera controller obj pointer.
		/// </summary>
		public unsafe IntPtr NativeCameraController {
			get {
				// The returned pointer is owned by this object and becomes invalid after Dispose.
				return (IntPtr)cameraCtrl;
			}
		}

		/// <summary>
		/// clone camera controller.
		/// </summary>
		public unsafe CtCameraController Clone() {
			// The clone gets a new native controller built from the current parameters, and the
			// caller must dispose it separately.
			return new CtCameraController( CameraPosition, CameraTarget, CameraUp, FieldOfView, Aspect, NativeMethods.ct_camCtrl_nearClip( cameraCtrl ), NativeMethods.ct_camCtrl_farClip( cameraCtrl ) );
		}
		
		#region Dispose
		/// <summary>
		/// destructor.
		/// don't call. maybe called in garbaged collection.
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
		/// destructor.
		/// dispose manually.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		
		#region << variables >>
		/// <summary>
		/// native pointer.
		/// </summary>
		private unsafe CT_CameraController* cameraCtrl;
		#endregion
	};
}
