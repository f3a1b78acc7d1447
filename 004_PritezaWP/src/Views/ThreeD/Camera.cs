/*
 * Holds the camera's location, pan, tilt, field of view, clip planes and screen size. Each setter
 * recomputes the view or projection matrix, and the field of view, location, pan and tilt setters
 * also raise change events. Location is clamped to a minimum height. The two orbit methods turn
 * the camera about a point, either horizontally around -Z or vertically in the plane of view, and
 * convert the rotated up and forward vectors back into tilt and pan through CameraHelper.
 */
using System;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.ThreeD.Helpers;

namespace Priteza.WP.Views.ThreeD
{
	public class Camera
	{
		#region Fields (12) 

		public readonly WeakEvent<Action<Angle>> OnFieldOfViewChanged = new WeakEvent<Action<Angle>>();
		public readonly WeakEvent<Action<Float3>> OnLocationChanged = new WeakEvent<Action<Float3>>();
		public readonly WeakEvent<Action<Angle>> OnPanChanged = new WeakEvent<Action<Angle>>();
		public readonly WeakEvent<Action<Angle>> OnTiltChanged = new WeakEvent<Action<Angle>>();
		public readonly WeakEvent<Action> OnUpdateFinished = new WeakEvent<Action>();
		/// <summary>
		/// Both matrices are recomputed only inside setters, so each stays at its default until a
		/// matching setter or ScreenSizeChanged runs.
		/// </summary>
		private float _farClipPlane = Settings.DefaultFarClipPlane;
		private Angle _fieldOfView;
		private Float3 _location;
		private float _nearClipPlane = Settings.DefaultNearClipPlane;
		private Angle _pan;
		private Float2 _pixelSize;
		private Angle _tilt;

		#endregion Fields 

		#region Constructors (1) 

		public Camera()
		{
		}

		#endregion Constructors 

		#region Properties (8) 

		public float FarClipPlane
		{
			get { return _farClipPlane; }
			set
			{
				_farClipPlane = value;
				RecalculateProjectionMatrix();
			}
		}

		public Angle FieldOfView
		{
			get { return _fieldOfView; }
			set
			{
				_fieldOfView = value;
				// The event is raised before ProjectionMatrix is recomputed, so handlers still
				// read the old matrix.
				OnFieldOfViewChanged.Raise( t => t( value ) );
				RecalculateProjectionMatrix();
			}
		}

		public Float3 Location
		{
			get { return _location; }
			set
			{
				// Example: with minimum height H, setting Z below H keeps X and Y but uses Z = H;
				// the event and the view matrix get the clamped value.
				if ( value.Z < Settings.MinimumCameraHeight )
				{
					_location = new Float3( value.XY(), Settings.MinimumCameraHeight );
				}
				else
				{
					_location = value;
				}

				// Raised before ViewMatrix is recomputed, as in the Pan and Tilt setters, so
				// handlers reading ViewMatrix see the previous one.
				OnLocationChanged.Raise( t => t( _location ) );
				RecalculateViewMatrix();
			}
		}

		public float NearClipPlane
		{
			get { return _nearClipPlane; }
			set
			{
				_nearClipPlane = value;
				RecalculateProjectionMatrix();
			}
		}

		public Angle Pan
		{
			get { return _pan; }
			set
			{
				_pan = value;
				OnPanChanged.Raise( t => t( value ) );
				RecalculateViewMatrix();
			}
		}

		public Float4x4 ProjectionMatrix { get; private set; }

		public Angle Tilt
		{
			get { return _tilt; }
			set
			{
				_tilt = value;
				OnTiltChanged.Raise( t => t( value ) );
				RecalculateViewMatrix();
			}
		}

		public Float4x4 ViewMatrix { get; private set; }

		#endregion Properties 

		#region Methods (9) 

		// Public Methods (7) 

		public void UpdateFinished()
		{
			OnUpdateFinished.Raise(t => t());
		}

		/// <summary>
		/// Goes through the setters, so each copy raises its event; clip planes and screen size are
		/// not copied.
		/// </summary>
		public void AssignFrom( Camera other )
		{
			FieldOfView = other.FieldOfView;
			Location = other.Location;
			Pan = other.Pan;
			Tilt = other.Tilt;
		}

		public void ScreenSizeChanged( Float2 newSize )
		{
			// The aspect ratio is width over height, X / Y.
			_pixelSize = newSize;
			RecalculateProjectionMatrix();
		}



		public void RotateAroundPointHorizontal( Float3 around, float angle )
		{
			// Turns the view direction by angle about -Z, then converts it back to tilt and pan,
			// keeping the same negated-tilt convention as elsewhere.
			Float4x4 rotationMatrix = Float4x4.BuildPriteZaRotationMatrix( -Float3.UnitZ, angle );

			Float3 pUp, pDir;

			CameraHelper.CalculateUpForward( -Tilt, Pan, out pUp, out pDir );

			pUp=pUp.TransformNormal(rotationMatrix);
			pDir=pDir.TransformNormal(rotationMatrix);

			float tilt, pan;
			CameraHelper.CalculateTiltPan( pUp, pDir, out tilt, out pan );

			Tilt = -Angle.FromRadians( tilt );
			Pan = Angle.FromRadians( pan );


			float radius;
			// The location orbits the pivot by the same angle, so the camera keeps facing the same
			// way relative to the point.
			Float3 result = Location.RotateAroundPoint( around, angle, 0.0f, out radius );
			Location = result;
		}

		public void RotateAroundPointSagittal( Float3 around, float angle )
		{
			// The angle is first clamped so that tilt stays within about ±π/2.
			angle = LimitTiltAngle( angle );

			Float3 pUp, pDirection;

			CameraHelper.CalculateUpForward( -Tilt, Pan, out pUp, out pDirection );

			Float3 pUo = pDirection;
			Float3 pCenter = this.Location;

			// The pivot is projected onto the line through the camera along its negated horizontal
			// forward, so the pivot lies in the vertical plane of view.
			Float2 lineAxis = new Float2( -pUo.X, -pUo.Y );
			lineAxis = lineAxis.Normalize();

			Float2 lineOrigin = new Float2( pCenter.X, pCenter.Y );
			Float2 point = new Float2( around.X, around.Y );
			Float2 v = point - lineOrigin;

			float dist = lineAxis * v;

			Float2 proj = lineOrigin + lineAxis * dist;

			around = new Float3( proj.X, proj.Y, around.Z );

			float radius;
			Float3 result;

			// The sign of dist, meaning which side of the camera the projected pivot is on, picks
			// the rotation direction.
			if ( dist < 0.0f )
			{
				result = Location.RotateAroundPoint( around, 0.0f, angle, out radius );
			}
			else
			{
				result = Location.RotateAroundPoint( around, 0.0f, -angle, out radius );
			}

			bool limitAngle = false;

			if ( result.Z < Settings.MinimumCameraHeight )
			{
				limitAngle = true;
				// Shrinks the angle by the difference of polar angles. Example: radius 10, result
				// Z 2, minimum height 5 gives acos(0.2) − acos(0.5) ≈ 1.369 − 1.047 = 0.322 rad.
				float altAngle = MathF.Acos( result.Z / radius ) - MathF.Acos( Settings.MinimumCameraHeight / radius );
				angle -= altAngle;
			}

			if ( limitAngle )
			{
				result = Location.RotateAroundPoint( around, 0.0f, dist < 0.0f ? angle : -angle, out radius );
			}

			Location = result;

			// The right axis (forward × up) turns forward and up by the final, possibly reduced,
			// angle, so the view stays aimed the way the location moved.
			Float3 vector1 = pUo.Cross( pUp );
			Float4x4 rotationMatrix = Float4x4.BuildPriteZaRotationMatrix( vector1, -angle );

			pUo = pUo.TransformNormal( rotationMatrix );
			pUp = pUp.TransformNormal( rotationMatrix );

			float tilt, pan;
			CameraHelper.CalculateTiltPan( pUp, pUo, out tilt, out pan );

			Tilt = -Angle.FromRadians( tilt );
			Pan = Angle.FromRadians( pan );
		}

		/// <summary>
		/// Adds angle to the current negated tilt and clamps the sum by reducing angle. Example:
		/// −tilt 1.5 and angle 0.2 give 1.7 &gt; 1.5707973, so the returned angle is 0.2 − (1.7 −
		/// 1.5707973) ≈ 0.0708.
		/// </summary>
		public float LimitTiltAngle( float angle )
		{
			// Limits lie at about plus and minus pi/2: the lower one just inside, the upper one
			// just past.
			const float LOWER_ANGLE = -1.5707954f;
			const float UPPER_ANGLE = 1.5707973f;
			float radTilt = -Tilt.ToRadians();

			float calcAngle = radTilt + angle;

			if ( calcAngle > UPPER_ANGLE )
			{
				angle -= calcAngle - UPPER_ANGLE;
			}
			else if ( calcAngle < LOWER_ANGLE )
			{
				angle -= calcAngle - LOWER_ANGLE;
			}

			return angle;
		}


		// Private Methods (2) 

		private void RecalculateProjectionMatrix()
		{
			// Left-handed perspective projection, using field of view in radians and aspect =
			// width / height.
			ProjectionMatrix = Float4x4.PerspectiveFovLH( _fieldOfView.ToRadians(), _pixelSize.X / _pixelSize.Y, NearClipPlane,
				FarClipPlane );
		}

		private void RecalculateViewMatrix()
		{
			// Looks from the location one unit along the forward direction, with the up vector
			// from CameraExtensions.
			ViewMatrix = Float4x4.LookAtLH( _location, _location + this.ForwardDirection(), this.UpDirection() );
		}

		#endregion Methods 
	}
}
