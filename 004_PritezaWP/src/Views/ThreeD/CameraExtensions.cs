/*
 * Derives the camera's forward and up vectors by transforming base vectors with one matrix that
 * combines tilt (rotation about X) and pan (rotation about Z).
 */
using GalmeRel;

namespace Priteza.WP.Views.ThreeD
{
	public static class CameraExtensions
	{
		public static Float3 ForwardDirection(this Camera camera)
		{
			var tilt = Float4x4.RotationX(camera.Tilt.ToRadians());
			var pan = Float4x4.RotationZ(camera.Pan.ToRadians());
			var product = tilt * pan;
			// Forward starts as −Y. At zero tilt and pan the results are forward (0, −1, 0) and up
			// (0, 0, 1).
			return Float3.TransformNormal(new Float3(0.0f, -1.0f, 0.0f), product);
		}

		public static Float3 UpDirection(this Camera camera)
		{
			var tilt = Float4x4.RotationX(camera.Tilt.ToRadians());
			var pan = Float4x4.RotationZ(camera.Pan.ToRadians());
			var product = tilt * pan;
			return Float3.TransformNormal(new Float3(0.0f, 0.0f, 1.0f), product);
		}
	}
}
