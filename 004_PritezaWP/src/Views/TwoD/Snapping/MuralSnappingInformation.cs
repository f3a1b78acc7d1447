/*
 * Makes a mural snap like any box-positioned object, through the mural's Position.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class MuralSnappingInformation : BoxObjectPositionInfoSnappingInformation
    {
        public MuralSnappingInformation(Mural mural)
            : base(mural.Position)
        {}
    }
}
