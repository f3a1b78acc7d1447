/*
 * Lists the outline shapes an opening can take: rectangular, top-rounded or circular.
 */
using Alpha;
using GalmeRel;

namespace Priteza.WP.DataModel.Apertures.Descriptors
{
    public enum OpeningShapeType
    {
        Rectangular,

        TopRounded,

        Circlular
    }
}
