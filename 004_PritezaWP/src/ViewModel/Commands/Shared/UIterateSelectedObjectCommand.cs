/*
 * Base for commands that move the selection to a neighbouring item in one of the room's
 * collections; the delegate passed by the subclass decides which neighbour to take from a
 * linked-list node. Run does nothing while a create-mode tool is active. Otherwise it picks the
 * collection, checking the Wall tab first and then the selected item's type or the active tab for
 * each kind. It passes the collection, the current item and the delegate to
 * IterationHelper.IterateObjects, queues the result for selection, and switches to that kind's
 * edit tool.
 */
using System;
using System.Linq;
using Alpha;
using Suo;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Utils;
using Priteza.WP.Views;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    [ObjMember(Name = "ucommanditeratecommand",
        Type = "UIterateSelectedObjectCommand_")]
    // ReSharper disable once InconsistentNaming
    internal abstract class UIterateSelectedObjectCommand
        : InteractionCommand
    {
        public override void Run(UiCommandContext context)
        {
            if (context.UiState.IsCreateModeToolActive)
                return;

            // May be null or of any pickable kind; when it is null, only the active tab decides
            // the branch.
            IPickableItem selectedItem = context.Framework.SelectionManager.GetSelection<IPickableItem>();

            if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Wall)
            {
                // With no walls there is nothing to step through, so the command stops.
                if (context.Framework.Room.Walls.Count == 0)
                    return;

                Wall selectedWall = context.Framework.SelectionManager.GetSelection<Wall>();

                // With no wall selected and none remembered, the first wall is queued and
                // selectedWall stays null. In every other case selectedWall becomes the remembered
                // last selected wall, even if a different wall is selected now.
                if (selectedWall == null &&
                    context.UiState.Misc.LastSelectedWall == null)
                    context.Framework.SelectionManager
                        .QueueForSelection(
                            context.Framework.Room.Walls.First());
                else
                    selectedWall = context.UiState.Misc.LastSelectedWall;

                // Walls are stepped through in direct order, and the delegate's result is cast
                // back to Wall. This queue call comes after any first-wall queue above.
                context.Framework.SelectionManager
                    .QueueForSelection(IterationHelper.IterateObjects(
                        context.Framework.Room.EnumerateWallsInDirectOrder(), selectedWall,
                        node => (Wall)_processIndex(node)));

                UHelper.SetWallEditModeTool(context);
            }
            else if (selectedItem is Mural || context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Mural)
            {
                // selectedItem as Mural is null when the selection is of another kind, and that
                // null is passed as the starting item.
                context.Framework.SelectionManager.QueueForSelection(
                    IterationHelper.IterateObjects(
                        context.Framework.Room.Murals, selectedItem as Mural,
                        _processIndex));

                UHelper.SetBlockEditModeTool(context);
            }
            else if (selectedItem is Aperture || context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Aperture)
            {
                context.Framework.SelectionManager.QueueForSelection(
                    IterationHelper.IterateObjects(
                        context.Framework.Room.Apertures, selectedItem as Aperture,
                        _processIndex));

                UHelper.SetApertureEditModeTool(context);
            }
            else if (selectedItem is RoomObject || context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Sani)
            {
                context.Framework.SelectionManager.QueueForSelection(
                    IterationHelper.IterateObjects(
                        context.Framework.Room.Objects, selectedItem as RoomObject,
                        _processIndex));

                UHelper.SetRoomObjectEditModeTool(context);
            }
            else if (selectedItem is RoofBevel || context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.RoofBevel)
            {
                context.Framework.SelectionManager.QueueForSelection(
                    IterationHelper.IterateObjects(
                        context.Framework.Room.RoofBevels, selectedItem as RoofBevel,
                        _processIndex));
                UHelper.SetRoofBevelEditModeTool(context);
            }
            else
            {
                // Reached only when neither the selected item's type nor the active tab matches a
                // supported kind.
                throw new NotImplementedException(
                    $"Iteration over this item type is not supported");
            }
        }

        #region Implementation details

        /// <summary>
        /// Set once by the constructor and used for every branch, including the cast wall case.
        /// </summary>
        private readonly Func<ILinkedListNode<IPickableItem>, IPickableItem>
            _processIndex;

        /// <summary>
        /// Protected so that only subclasses can fix the step direction.
        /// </summary>
        protected UIterateSelectedObjectCommand(
            Func<ILinkedListNode<IPickableItem>, IPickableItem>
                processIndex)
        {
            _processIndex = processIndex;
        }

        #endregion
    }
}
