/*
 * Supplies the centring base with a MuralMoveResizeCommand. The item is cast to Mural, so any
 * other item type throws InvalidCastException.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    internal class UCenterSelectedBlockCommand : UCenterSelectionCommandBase
    {
        protected override CommandBase GetMoveResizeCommand(IBoxPositionedItem item, BoxObjectPositionInfo positionInfo)
        {
            return new MuralMoveResizeCommand((Mural)item, positionInfo);
        }
    }
}
