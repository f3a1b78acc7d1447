/*
 * Adapts the generic rectangular-object scale command to murals. It returns a
 * MuralMoveResizeCommand for the given mural and position info.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.Shared;

namespace Priteza.WP.ViewModel.Commands.Murals
{
    class USetMuralScale : USetRectangularObjectScale<Mural>
    {
        public USetMuralScale()
        { }

        public USetMuralScale(GalmeRel.Measurements.Distance3 scale) : base(scale)
        { }

        protected override CommandBase GetMoveResizeCommand(Mural boxObject, BoxObjectPositionInfo info)
        {
            return new MuralMoveResizeCommand(boxObject, info);
        }
    }
}
