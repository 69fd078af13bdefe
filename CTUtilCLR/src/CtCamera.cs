/*
 * Keeps perspective or orthographic camera parameters on the managed side and moves them to and
 * from a native CT_Camera struct. createInCamera writes every field into the caller's struct and
 * then passes that struct to ct_camera_setParam, while the internal constructor reads a struct
 * back. The public constructor always starts the camera as perspective.
 */
namespace CTUtilCLR {
	/// <summary>
	/// Camera data class.
	/// </summary>
	public class CtCamera {
		/// <summary>
		/// internal use only.
		/// </summary>
		internal unsafe void createInCamera( CT_Camera* camera ) {
			// Every field is written before the native call, so ct_camera_setParam sees a fully
			// filled struct.
			camera->position.x = position.X;
			camera->position.y = position.Y;
			camera->position.z = position.Z;
			camera->target.x = target.X;
			camera->target.y = target.Y;
			camera->target.z = target.Z;
			camera->up.x = up.X;
			camera->up.y = up.Y;
			camera->up.z = up.Z;
			camera->fieldOfView = fov;
			camera->aspect = aspect;
			camera->zNear = zNear;
			camera->zFar = zFar;
			// The cast carries the enum's numeric value across, so CtCameraType and CT_CameraType
			// must share values.
			camera->cameraType = (CT_CameraType)CameraType;
	
			NativeMethods.ct_camera_setParam( camera );
		}
		
		/// <summary>
		/// constructor.
		/// </summary>
		public CtCamera( CtVector3D pos, CtVector3D tar, CtVector3D up, double fov, float aspect, float znear, float zfar ) {
			this.position = pos;
			this.target = tar;
			this.up = up;
			// The double field of view is narrowed to float, the type that createInCamera writes
			// out.
			this.fov = (float)fov;
			this.aspect = aspect;
			this.zNear = znear;
			this.zFar = zfar;
			this.CameraType = CtCameraType.Perspective;
		}
		
		/// <summary>
		/// internal constructor.
		/// </summary>
		internal unsafe CtCamera( CT_Camera* cam ) {
			position = new CtVector3D( cam->position.x, cam->position.y, cam->position.z );
			target = new CtVector3D( cam->target.x, cam->target.y, cam->target.z );
			up = new CtVector3D( cam->up.x, cam->up.y, cam->up.z );
			fov = cam->fieldOfView;
			aspect = cam->aspect;
			zNear = cam->zNear;
			zFar = cam->zFar;
			// The native camera type is cast back by numeric value, as in createInCamera.
			CameraType = (CtCameraType)cam->cameraType;
		}

		/// <summary>
		/// camera type.(perspective/orthographic.)
		/// </summary>
		public CtCameraType CameraType { get; set; }

		/// <summary>
		/// aspect.
		/// </summary>
		public float Aspect {
			get { return aspect; }
			set { aspect = value; }
		}
		
		#region << variables >>
		private CtVector3D position;
		private CtVector3D target;
		private CtVector3D up;
		private float fov;
		private float aspect;
		private float zNear;
		private float zFar;
		#endregion
	};
}
