/*
 * Adapts the generic rectangular-object location command to murals. Its only mural-specific step
 * builds a MuralMoveResizeCommand from the mural and the position info it receives.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.Shared;

namespace Priteza.WP.ViewModel.Commands.Murals
{
    class USetMuralLocation : USetRectangularObjectLocation<Mural>
    {
        public USetMuralLocation()
        { }

        public USetMuralLocation(GalmeRel.Measurements.Distance3 location) : base(location)
        { }

        protected override CommandBase GetMoveResizeCommand(Mural boxObject, BoxObjectPositionInfo info)
        {
             return new MuralMoveResizeCommand(boxObject, info);
        }
    }
}
