/*
 * Specialises the generic rectangular move/resize behavior for murals in a wall view. It supplies
 * the mural command and adds mural-specific constraint rules: keeping the box in relation to the
 * wall's wall-view polygon unless free movement is on, and a minimum size on every axis. On
 * activation it routes the mural add, remove and invalidate notifications to the base handlers,
 * which rebuild, drop or refresh the active resize helper.
 */
#region Usings

using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;
using GalmeRel.Measurements;

#endregion

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class MuralMoveResizeBehavior : RectangularObjectMoveResizeBehavior<Mural>
    {
        public MuralMoveResizeBehavior() {}

        /// <summary>
        /// The context and updatesBindings arguments are ignored; the command is built only from
        /// the mural and the computed position info.
        /// </summary>
        protected override CommandBase CreateMoveResizeCommand(ToolContext<WallView> context, Mural item, BoxObjectPositionInfo info, bool updatesBindings) {
            return new MuralMoveResizeCommand(item, info);
        }

        protected override void OnActivate() {
            base.OnActivate();
            // These handlers act only when the affected mural is the selected or edited one.
            Context.Framework.UpdatesManager.Mural.Added.SubscribeTo(this, ObjectAdded);
            Context.Framework.UpdatesManager.Mural.Removed.SubscribeTo(this, ObjectRemoved);
            Context.Framework.UpdatesManager.Mural.Invalidated.SubscribeTo(this, ObjectInvalidated);
        }

        protected override bool IsConstrained(BoxObjectPositionInfo info, Distance2 mousePosition) {
            // While free movement is off, a true result from the enclosing-polygon check against
            // the wall's wall-view polygon makes the position constrained at once.
            if (!FreeMovementEnabled) {
                if (PolygonEnclosingConstraint.IsConstrainedObjectInsidePolygon(info, WallDrawer.GetWallViewWallPolygon(Context.View.Wall), Context.View.GetCoordinateSpace())) {
                    return true;
                }
            }
            // Otherwise any scale axis below Settings.MinimumBlockSize constrains. For example,
            // with a minimum of 0.1, a scale of (0.5, 0.05, 1) is rejected because of Y.
            return info.Scale.X < Settings.MinimumBlockSize || info.Scale.Y < Settings.MinimumBlockSize || info.Scale.Z < Settings.MinimumBlockSize;
        }

        protected override RectangularObjectResizeHelper<Mural> CreateHelper(Mural tag) {
            // The face is resolved from the viewed wall and the mural's position, and this class's
            // IsConstrained is passed as the helper's callback.
            return new RectangularObjectResizeHelper<Mural>(tag, BlockSideResolver.ResolveCurrentFace(Context.View.Wall, tag.Position), Context.View.Wall, Context.Room, IsConstrained, Context.View, GetGizmoSet(), Context.View.GetCoordinateSpace());
        }
    }
}
