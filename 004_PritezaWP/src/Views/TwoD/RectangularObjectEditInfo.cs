/*
 * Holds the mutable 2D location, size and rotation of a rectangular object while it is being
 * edited. Assign copies all three values from another instance. EpsilonEquals compares them with a
 * box position's XY location, rotation and XY scale, where the scale stands in as the size.
 */
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers;

namespace Priteza.WP.Views.TwoD
{
	public class RectangularObjectEditInfo
	{
		public Distance2 Location;
		public Angle Rotation;
		public Distance2 Size;

		public RectangularObjectEditInfo(Distance2 location, Distance2 size, Angle rotation)
		{
			Location = location;
			Size = size;
			Rotation = rotation;
		}

		public void Assign(RectangularObjectEditInfo other)
		{
			Location = other.Location;
			Rotation = other.Rotation;
			Size = other.Size;
		}

		public bool EpsilonEquals(Shared.DataModel.BoxObjectPositionInfo position, Distance epsilon)
		{
			// The rotation tolerance reuses the distance epsilon's native value as radians, so an
			// epsilon of 1 native unit allows a 1 radian difference.
			return Location.EpsilonEquals(position.Location.XY(), epsilon) &&
				   Rotation.EpsilonEquals(position.Rotation, Angle.FromRadians(epsilon.ToNativeUnits())) &&
				   Size.EpsilonEquals(position.Scale.XY(), epsilon);
		}
	}
}
