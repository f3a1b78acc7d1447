/*
 * Runs the delete action. When something is selected, it tests the selection for each supported
 * kind in turn, deletes it through UHelper with a delete command built for that kind, and throws
 * if the helper reports failure. Each check asks the selection manager again, so a later check
 * sees whatever selection is left after an earlier deletion. When nothing is selected but a
 * create-mode tool is active, it switches to the edit-mode tool that matches the right panel's
 * active tab and, for most tabs, queues that collection's last item for selection.
 */
using System;
using System.Linq;
using Alpha;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.Shared {
    [ObjMember(Name = "ucommanddeletebutton", 
        Type = "UDeleteButtonClick_")]
    // ReSharper disable once InconsistentNaming
    internal class UDeleteButtonClick : InteractionCommand {
        /// <summary>
        /// With a selection that matches none of the kinds below, or with no selection and no
        /// create-mode tool, the call does nothing.
        /// </summary>
        public override void Run(UiCommandContext context) {
            if (context.Framework.SelectionManager.Selection != null) {
                if (context.Framework.SelectionManager.GetSelection<Mural>() !=
                    null) {
                    // The lambda builds the delete command for the selected mural, and
                    // TryDeleteSelectedObject reports whether the deletion succeeded; false is
                    // turned into an exception.
                    if (!UHelper
                        .TryDeleteSelectedObject<Mural>(context,
                            block => new DeleteMuralCommand(
                                context.Framework.Room, block)))
                        throw new InvalidOperationException(
                            $"Block deletion failed!");
                }

                if (context.Framework.SelectionManager
                        .GetSelection<RoofBevel>() != null) {
                    if (!UHelper
                        .TryDeleteSelectedObject<RoofBevel>(context,
                            roofbevel => new DeleteRoofBevelCommand(
                                context.Framework.Room, roofbevel)))
                        throw new InvalidOperationException(
                            $"Roofbevel deletion failed!");
                }

                if (context.Framework.SelectionManager
                        .GetSelection<Wall>() != null) {
                    // Walls are deleted through a dedicated helper instead of the generic
                    // TryDeleteSelectedObject path used for the other kinds.
                    if (!UHelper
                        .TryDeleteSelectedWall(context))
                        throw new InvalidOperationException(
                            $"Wall deletion failed!");

                    // When that deletion removed the room's last wall, UDeleteAllCommand is run on
                    // the same context straight after it.
                    if (context.Framework.Room.Walls.Count == 0) {
                        var command = new UDeleteAllCommand();
                        command.Run(context);
                    }
                }

                if (context.Framework.SelectionManager
                        .GetSelection<Aperture>() != null) {
                    if (!UHelper
                        .TryDeleteSelectedObject<Aperture>(context,
                            aperture => new DeleteApertureCommand(
                                context.Framework.Room, aperture)))
                        throw new InvalidOperationException(
                            $"Aperture deletion failed!");
                }

                if (context.Framework.SelectionManager
                        .GetSelection<RoomObject>() != null) {
                    // Room objects get their delete command from RoomObjectDeleteCommandMaker
                    // instead of a fixed command type.
                    if (!UHelper
                        .TryDeleteSelectedObject<RoomObject>(context,
                            ro => RoomObjectDeleteCommandMaker
                                .CreateRoomObjectDeleteCommand(
                                    context.Framework.Room, ro)))
                        throw new InvalidOperationException(
                            $"Room object deletion failed!");
                }

                // The region selection is read once and reused, because the owning face has to be
                // found before the region is removed.
                SurfaceRegion regionSelection = context
                    .Framework.SelectionManager.GetSelection<SurfaceRegion>();
                if (regionSelection != null) {
                    // The face is found among the faces of all the room's constructions.
                    ConstructionFace face = context.Framework.Room
                        .GetAllConstructions().GetAllFaces()
                        .GetRegionOwner(regionSelection);
                    // The factory ignores its own parameter and uses the captured regionSelection;
                    // the last argument says whether the region being deleted is the face's
                    // background region, compared by reference.
                    if (!UHelper
                        .TryDeleteSelectedObject<SurfaceRegion>(context,
                            region => new DeleteRegionCommand(
                                face,
                                regionSelection,
                                ReferenceEquals(regionSelection,
                                    face.BackgroundRegion))))
                        throw new InvalidOperationException(
                            $"Region deletion failed!");
                }
            }
            // no selection
            else if (context.UiState.IsCreateModeToolActive) {
                // For the collection tabs, LastOrDefault on an empty collection gives null, and
                // that null is what gets queued for selection.
                switch (context.UiState.RightPanel.ActiveTabPage) {
                    case UiState.TabPage.Wall:
                        // The Wall tab only leaves the region or wall drawing view and sets the
                        // wall edit tool; no wall is queued for selection.
                        UHelper.SwitchFromRegionOrWallDrawingView(context);
                        UHelper.SetWallEditModeTool(context);
                        break;
                    case UiState.TabPage.Aperture:
                        context.Framework.SelectionManager.QueueForSelection(
                            context.Framework.Room.Apertures.LastOrDefault());
                        UHelper.SetApertureEditModeTool(context);
                        break;
                    case UiState.TabPage.Mural:
                        context.Framework.SelectionManager.QueueForSelection(
                            context.Framework.Room.Murals.LastOrDefault());
                        UHelper.SetBlockEditModeTool(context);
                        break;
                    case UiState.TabPage.RoofBevel:
                        context.Framework.SelectionManager.QueueForSelection(
                            context.Framework.Room.RoofBevels.LastOrDefault());
                        UHelper.SetRoofBevelEditModeTool(context);
                        break;
                    case UiState.TabPage.Sani:
                        context.Framework.SelectionManager.QueueForSelection(
                            context.Framework.Room.Objects.LastOrDefault());
                        UHelper.SetRoomObjectEditModeTool(context);
                        break;
                    // Region, Tile and Joint share the region edit tool and queue no selection.
                    case UiState.TabPage.Region:
                    case UiState.TabPage.Tile:
                    case UiState.TabPage.Joint:
                        UHelper.SetRegionEditModeTool(context);
                        break;
                    default:
                        // Any other tab throws, so a new tab page has to be added here before
                        // delete can be used with it.
                        throw new NotImplementedException("Tab not implemented");
                }
            }
        }
    }
}
