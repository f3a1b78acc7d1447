/*
 * Callbacks for dimension edits, receiving the new value before the old one.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Dimensions
{
	public delegate void DimensionEditDelegate(Distance newDistance, Distance oldDistance);

	public delegate void AngleDimensionEditDelegate(Angle newAngle, Angle oldAngle);
}
