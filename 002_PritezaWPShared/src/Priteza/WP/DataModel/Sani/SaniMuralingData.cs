/*
 * Carries the inputs for building a sanitary mural: its height, the outer area and the inner
 * cutout area, each set once through the constructor.
 */
using Priteza.Geom2D.Shapes;
using GalmeRel.Measurements;

namespace Priteza.WP.DataModel.Sani
{
    public class SaniMuralingData
    {
        public readonly Area SanitaryMuralOuterArea;
        public readonly Area SanitaryMuralInnerCutoutArea;
        public readonly Distance MuralHeight;

        public SaniMuralingData(Distance muralHeight, Area outerArea, Area innerArea)
        {
            SanitaryMuralOuterArea = outerArea;
            SanitaryMuralInnerCutoutArea = innerArea;
            MuralHeight = muralHeight;
        }
    }
}
