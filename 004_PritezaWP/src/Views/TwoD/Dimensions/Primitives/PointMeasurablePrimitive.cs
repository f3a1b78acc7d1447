/*
 * Holds two points, an offset and a dimension type, and turns them into a single dimension whose
 * label is the measured distance between the points.
 */
using System.Collections.Generic;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions.Primitives
{
    public class PointMeasurablePrimitive
    {
        public PointMeasurablePrimitive()
        {
        }

        public Distance Offset { get; set; }
        public Distance2 Point1 { get; set; }
        public Distance2 Point2 { get; set; }
        public DimensionType Type { get; set; }

        public static IEnumerable<DimensionParameters> GetDimensionParameters(PointMeasurablePrimitive primitive)
        {
            // Line and text colour both come from Settings.DimensionsColor, and the label uses the
            // current units.
            return new[] {new DimensionParameters(primitive.Type, DistanceFormatter.GetCurrentUnitsDimensionString(primitive.Point1.DistanceTo(primitive.Point2), false), primitive.Point1, primitive.Point2, primitive.Offset, Settings.DimensionsColor, Settings.DimensionsColor)};
        }
    }
}
