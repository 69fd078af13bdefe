/*
 * Wraps a native camera-controller struct that the constructor allocates and delete frees. The
 * properties read and write position, target and up in that struct on every access, so nothing is
 * cached on the managed side. Rotate orbits the eye offset around a fixed target, Trancelate pans
 * the position and target together, and GetCamera copies the current values into a new CtCamera.
 */
using System;
using System.Drawing;

namespace CTUtilCLR {
	public partial class CtCameraController {
		/// <summary>
		/// constructor.
		/// </summary>
		public unsafe CtCameraController( CtVector3D pos, CtVector3D target, CtVector3D up, double fovRad, float aspect, float znear, float zfar ) {
			// The struct must exist before the property setters below, since each one writes
			// through cameraCtrl.
			cameraCtrl = (CT_CameraController*)CoffeeTimeLib.malloc( (uint)sizeof( CT_CameraController ) );
			CameraPosition = pos;
			CameraTarget = target;
			CameraUp = up;
			cameraCtrl->fov = fovRad;
			cameraCtrl->aspect = aspect;
			cameraCtrl->nearClip = znear;
			cameraCtrl->farClip = zfar;
			cameraCtrl->cameraType = CT_CameraType.Perspective;
		}

		~CtCameraController() {
			Dispose( false );
		}

		public unsafe CtVector3D CameraPosition {
			get { return new CtVector3D( &cameraCtrl->position ); }
			set { value.WriteToCT_Vector( &cameraCtrl->position ); }
		}

		public unsafe CtVector3D CameraTarget {
			get { return new CtVector3D( &cameraCtrl->target ); }
			set { value.WriteToCT_Vector( &cameraCtrl->target ); }
		}

		public unsafe CtVector3D CameraUp {
			get { return new CtVector3D( &cameraCtrl->up ); }
			set { value.WriteToCT_Vector( &cameraCtrl->up ); }
		}

		/// <summary>
		/// Orbit the camera around its target; a drag across the whole screen turns it by pi.
		/// </summary>
		public void Rotate( CtVector2D currentPos, CtVector2D lastPos, SizeF size ) {
			// The angle is proportional to the drag. Example: a 400 px drag on an 800 px wide view
			// gives pi/2.
			float yaw = ( currentPos.X - lastPos.X ) / size.Width * (float)Math.PI;
			float pitch = ( currentPos.Y - lastPos.Y ) / size.Height * (float)Math.PI;
			CtVector3D up = CtVector3D.Normalize( CameraUp );
			// Rotating the offset from the target keeps the target fixed and the distance
			// unchanged.
			CtVector3D eye = CameraPosition - CameraTarget;

			using( CtMatrix4x4 m = CtMatrix4x4.Rotate( up, yaw ) ) {
				eye = CtMatrix4x4.Mulv3xM4( eye, m );
			}
			// right is up × forward, since -eye points from the eye to the target.
			CtVector3D right = CtVector3D.Normalize( CtVector3D.Cross( up, -eye ) );
			using( CtMatrix4x4 m = CtMatrix4x4.Rotate( right, pitch ) ) {
				CtVector3D pitched = CtMatrix4x4.Mulv3xM4( eye, m );
				// 真上・真下を越える回転はしない (右方向が反転したら越えている)
				CtVector3D newRight = CtVector3D.Cross( up, -pitched );
				// Passing over a pole flips the right vector, so the dot product turns negative
				// and the pitch is dropped while the yaw still applies. newRight is unnormalized,
				// with length |eye|·sin(angle to up), so the 0.01·|eye| threshold also refuses
				// pitches that end within about 0.6° of up.
				if( newRight.X * right.X + newRight.Y * right.Y + newRight.Z * right.Z > 0.01f * eye.Length ) {
					eye = pitched;
				}
			}
			CameraPosition = CameraTarget + eye;
		}

		/// <summary>
		/// Move the camera and its target in the view plane, so the point under the mouse follows it.
		/// </summary>
		public void Trancelate( CtVector2D currentPos, CtVector2D lastPos, SizeF size ) {
			CtVector3D forward = CameraTarget - CameraPosition;
			float dist = forward.Length;
			forward.Normalize();
			CtVector3D right = CtVector3D.Normalize( CtVector3D.Cross( CameraUp, forward ) );
			CtVector3D up = CtVector3D.Cross( forward, right );
			// scale is world units per pixel at the target's distance, because the visible height
			// there is 2·dist·tan(fov/2). Example: dist 10 and fov 90° give 20 units over 400 px,
			// which is 0.05 per pixel.
			float scale = 2.0f * dist * (float)Math.Tan( FieldOfView / 2.0 ) / size.Height;
			// X is negated and Y is not (screen Y grows downward), so the scene follows the mouse.
			CtVector3D move = right * ( -( currentPos.X - lastPos.X ) * scale ) + up * ( ( currentPos.Y - lastPos.Y ) * scale );
			CameraPosition = CameraPosition + move;
			// Moving both by the same vector keeps the view direction and distance.
			CameraTarget = CameraTarget + move;
		}

		/// <summary>
		/// get camera of current parameters.
		/// </summary>
		public unsafe CtCamera GetCamera() {
			CtCamera cam = new CtCamera( CameraPosition, CameraTarget, CameraUp, FieldOfView, Aspect, cameraCtrl->nearClip, cameraCtrl->farClip );
			cam.CameraType = CameraType;
			return cam;
		}

		unsafe void delete() {
			// The pointer is nulled after freeing, so a second call does nothing.
			if( cameraCtrl != null ) {
				CoffeeTimeLib.free( cameraCtrl );
				cameraCtrl = null;
			}
		}

		void decon() {
			delete();
		}
	};
}
