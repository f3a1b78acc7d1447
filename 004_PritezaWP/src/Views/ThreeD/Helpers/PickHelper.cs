using System;
using GalmeRel;
using GalmeRel.Shapes2;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    public static class PickHelper
    {
        /// <summary>
        /// The ray from the camera through a pixel of the view; pixels count from the top left
        /// corner. The direction is normalised.
        /// </summary>
        public static Ray<Float3> CalculatePickRay(Float2 pixelPosition, Float2 pixelSize, Camera camera)
        {
            var forward = camera.ForwardDirection().Normalize();
            var up = camera.UpDirection().Normalize();
            var right = Float3.Cross(up, forward).Normalize();

            var halfHeight = MathF.Tan(camera.FieldOfView.ToRadians() / 2f);
            var halfWidth = halfHeight * pixelSize.X / pixelSize.Y;
            var x = 2f * pixelPosition.X / pixelSize.X - 1f;
            var y = 1f - 2f * pixelPosition.Y / pixelSize.Y;

            var direction = forward + right * (x * halfWidth) + up * (y * halfHeight);
            return new Ray<Float3>(camera.Location, direction.Normalize());
        }
    }
}
