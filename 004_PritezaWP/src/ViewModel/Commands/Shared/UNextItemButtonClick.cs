/*
 * UNextItemButtonClick fixes the shared iteration step to the next node.
 * UNextPreviousWallIterationCommand changes which wall the active wall view or wall region view
 * shows, stepping forward or back through the walls in direct order according to its stored
 * IterationType. It then frames the view, queues a deselect and sets the empty tool. The iteration
 * type is kept in JSON as the enum member's name, which Init parses back.
 */
using Alpha;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Utils;
using Priteza.WP.Views;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    // ReSharper disable once InconsistentNaming
    internal class UNextItemButtonClick
        : UIterateSelectedObjectCommand
    {
        /// <summary>
        /// Steps from the current node to its Next item.
        /// </summary>
        public UNextItemButtonClick() : base(
            node => node.Next.Item)
        {
        }
    }

    [ObjMember(Name = "ucommandnextpreviouswalliteration",
        Type = "UNextPreviousWallIterationCommand_")]
    // ReSharper disable once InconsistentNaming
    public class UNextPreviousWallIterationCommand
        : InteractionCommand
    {
        #region Implementation details

        private WallIterationType _iterationType;

        public UNextPreviousWallIterationCommand()
        {
        }

        public UNextPreviousWallIterationCommand(
            WallIterationType iteration)
        {
            _iterationType = iteration;
        }

        protected override void Init(JObject dataObject)
        {
            // Enum.Parse here is case-sensitive, and a name that is not a WallIterationType member
            // throws.
            _iterationType = (WallIterationType)System.Enum.Parse(
                typeof(WallIterationType),
                dataObject["IterationType"].ToObject<string>());
        }

        protected override JObject SerializeData()
        {
            // Writes the enum name under the same key that Init parses.
            return new JObject
            {
                {
                    "IterationType", _iterationType.ToString()
                    }
                };
        }

        public override void Run(UiCommandContext context)
        {
            // With no walls there is nothing to switch to, so the command returns without changes.
            if (context.Framework.Room.Walls.Count == 0)
                return;

            // Null means the active view is neither a wall view nor a region view whose face
            // belongs to a wall, and that is reported as an error.
            Wall currentWallView = ResolveCurrentView(context);
            if (currentWallView == null)
                throw new System.InvalidOperationException(
                    $"Trying to select next wall while face owner is not wall!");

            Wall nextWall =
                IterationHelper.IterateObjects(
                    context.Framework.Room.EnumerateWallsInDirectOrder(),
                    currentWallView,
                    ProcessIndex);

            // The new wall is set before FrameAll runs, so framing (with factor 1.2) works on the
            // new wall's content; the selection is cleared afterwards and the empty tool is set.
            SetWallToCurrentView(context, nextWall);
            ZoomOffsetHelper.FrameAll(
                context.CurrentView2D, 
                context.Framework.Animator, 
                true, 1.2f);
            context.Framework.SelectionManager.QueueForDeselect();
            UHelper.SetEmptyTool(context);
        }

        private IPickableItem ProcessIndex(
            ILinkedListNode<IPickableItem> item)
        {
            // Left steps back, anything else forward. The parameterless constructor leaves Left,
            // the enum's default.
            if (_iterationType == WallIterationType.Left)
                return item.Previous.Item;

            return item.Next.Item;
        }

        private Wall ResolveCurrentView(
            UiCommandContext context)
        {
            // The combined WallView and RegionView test must come first. A region view over a wall
            // also has the WallView flag, so testing WallView alone first would cast a RegionView
            // to WallView and get null.
            if (context.UiState.ActiveViewType.Has(
                    UiState.ViewType.WallView) &&
                context.UiState.ActiveViewType.Has(
                    UiState.ViewType.RegionView))
            {
                RegionView regionView =
                    context.CurrentView2D as RegionView;
                // Null when the region view's face owner is not a wall.
                return regionView.FaceOwner as Wall;
            }
            if (context.UiState.ActiveViewType.Has(
                UiState.ViewType.WallView))
            {
                WallView wallView =
                    context.CurrentView2D as WallView;
                return wallView.Wall;
            }
            return null;
        }

        private void SetWallToCurrentView(UiCommandContext context,
            Wall wall)
        {
            // Uses the same flag order as ResolveCurrentView, so the view that supplied the
            // current wall is the one given the next wall.
            if (context.UiState.ActiveViewType.Has(
                    UiState.ViewType.WallView) &&
                context.UiState.ActiveViewType.Has(
                    UiState.ViewType.RegionView))
            {
                RegionView regionView =
                    context.CurrentView2D as RegionView;
                // A region view is given the new wall's front face, with the wall as owner.
                regionView.SetFace(wall.FrontFace, wall);
            }
            else if (context.UiState.ActiveViewType.Has(
                UiState.ViewType.WallView))
            {
                WallView wallView =
                    context.CurrentView2D as WallView;
                wallView.ChangeWall(wall);
            }
        }

        #endregion
    }
}
