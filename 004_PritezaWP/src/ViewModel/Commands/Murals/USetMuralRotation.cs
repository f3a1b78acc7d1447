/*
 * Adapts the generic rectangular-object rotation command to murals. It supplies
 * MuralMoveResizeCommand as the command that applies a mural's new position info.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.Shared;

namespace Priteza.WP.ViewModel.Commands.Murals
{
    class USetMuralRotation : USetRectangularObjectRotation<Mural>
    {
        public USetMuralRotation()
        { }

        public USetMuralRotation(GalmeRel.Measurements.Angle rotation) : base(rotation)
        { }

        protected override CommandBase GetMoveResizeCommand(Mural boxObject, BoxObjectPositionInfo info)
        {
            return new MuralMoveResizeCommand(boxObject, info);
        }
    }
}
