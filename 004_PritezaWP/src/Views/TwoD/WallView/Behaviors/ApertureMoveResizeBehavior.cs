/*
 * Moves and resizes apertures in a WallView by building on the generic rectangular move/resize
 * behavior. It adds mounting-height snapping and snapping against the wall's other apertures,
 * leaving out the one being edited (ActiveHelper.Tag). On activation it passes aperture add,
 * remove and invalidate events to the base handlers. Changes are committed as an
 * ApertureMoveResizeCommand. A position is rejected when any corner of the aperture outline lies
 * outside the wall polygon.
 */
using System;
using System.Linq;
using Alpha;
using GalmeRel;
using static GalmeRel.ExtendedPolygonStructures;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class ApertureMoveResizeBehavior : RectangularObjectMoveResizeBehavior<Aperture>
    {
        public ApertureMoveResizeBehavior()
        {
            RegisterSnapping(new MountingHeightSnappingFactory(GetMountingHeight));
            // Both lambdas are re-evaluated on every snapping pass, so the candidate apertures and
            // the coordinate space follow the current wall.
            RegisterSnapping(new WallViewApertureSnappingFactory(() => Context.View.Wall.GetBoundChildren<Aperture>(Context.Room).Except(new[] { ActiveHelper.Tag }),
                                   () => Context.View.GetCoordinateSpace()));
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.SubscribeTo<Action<Aperture>>(Context.Framework.UpdatesManager.Aperture.Added, ObjectAdded);
            this.SubscribeTo<Action<Aperture>>(Context.Framework.UpdatesManager.Aperture.Removed, ObjectRemoved);
            this.SubscribeTo<Action<Aperture>>(Context.Framework.UpdatesManager.Aperture.Invalidated, ObjectInvalidated);
        }

        protected override CommandBase CreateMoveResizeCommand(ToolContext<WallView> context, Aperture item, BoxObjectPositionInfo info, bool updateBindigs)
        {
            return new ApertureMoveResizeCommand(context.Framework.Room, item, info);
        }

        protected override bool IsConstrained(BoxObjectPositionInfo info, Distance2 mousePosition)
        {
            var wallPolygon = new PolygonNode(WallDrawer.GetWallViewWallPolygon(Context.View.Wall).ToNativeArray());
            var shapePolygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(info, Context.View.GetCoordinateSpace()).ToNativeArray();

            // A corner that lies exactly on the wall edge is allowed. Only corners that are
            // neither inside the polygon nor on its edges make the position constrained.
            foreach (var point in shapePolygon)
            {
                if (!wallPolygon.ContainsPoint(point) &&
                    !wallPolygon.OnEdges(point))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like the create behavior, this subtracts the mounting height from the wall height, here
        /// using the aperture currently being edited and Context.Room.WallHeight.
        /// </summary>
        private Distance GetMountingHeight()
        {
            Distance maximumAperturePlacementHeight = AperturePlacementHelper.GetMaximumAperturePlacementHeightForWall(Context.Room, Context.View.Wall);

            return Context.Room.WallHeight -
                         AperturePlacementHelper.GetApertureMountingHeight(
                             ActiveHelper.Tag.Data.OpeningType,
                             ActiveHelper.Tag.Position.Scale.Z,
                             maximumAperturePlacementHeight);
        }

    }
}
