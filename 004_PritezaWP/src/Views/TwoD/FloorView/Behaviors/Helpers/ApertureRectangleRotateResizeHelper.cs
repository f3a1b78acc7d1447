/*
 * Lets the user drag an aperture along the walls of a room, or resize it with its size gizmos, in
 * the 2D floor view, and keeps the edit in CurrentInfo. TryStartDragTransforming picks the mode
 * and records ClickOffset and StoredMousePosition. OnMouseMove and GetSnappingPoints both run
 * CalculateEditInfo, which returns null whenever the candidate breaks a wall or rectangle
 * constraint, and only accepted results are written into CurrentInfo. When the aperture's data is
 * invalidated elsewhere, its stored position, rotation and scale overwrite CurrentInfo.
 */
using Priteza.WP.Drawing.Shapes;
using System.Collections.Generic;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Alpha;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers {
    public class ApertureRectangleRotateResizeHelper : RectangularObjectRotateResizeHelperBase<Aperture> {
        public ApertureRectangleRotateResizeHelper(Aperture tag, IZoomChangeNotifier context, GizmoSet gizmoSet, Room room, IUpdatesManager updatesManager)
            : base(tag, context, gizmoSet, room) {

            // Every aperture invalidation reaches this handler, so it filters for its own tag by
            // reference.
            updatesManager.Aperture.Invalidated.SubscribeTo(this, ApertureInvalidated);
        }

        void ApertureInvalidated(Aperture aperture) {
            if (ReferenceEquals(Tag, aperture)) {
                var pos = aperture.Position;
                // Only X and Y of the 3D location and scale are copied; the height parts are
                // dropped for the top view.
                CurrentInfo.Location = new Distance2(pos.Location.X, pos.Location.Y);
                CurrentInfo.Rotation = pos.Rotation;
                CurrentInfo.Size = new Distance2(pos.Scale.X, pos.Scale.Y);
            }
        }

        protected override IEnumerable<IShapeTag> GetSpecificGizmoTags() {
            yield return new ColorTag(Settings.ConstructionHighlightColor);
        }

        public override Distance2[] GetSnappingPoints(Distance2 mousePosition) {
            var newInfo = CalculateEditInfo(mousePosition);
            if (newInfo != null) {
                if (State == TransformState.Sizing) {
                    // When the gizmo's X multiplier is about zero, the two points take X
                    // multipliers -1 and +1 with the gizmo's Y multiplier; otherwise X stays at
                    // the gizmo's multiplier and Y takes -1 and +1. The 1E-5 tolerance absorbs
                    // float error.
                    if (MathHelper.EpsilonEquals(SizingGizmo.MultiplierX, 0, 1E-5f)) {
                        return (new[] { GetPoint(newInfo, -1, SizingGizmo.MultiplierY), GetPoint(newInfo, +1, SizingGizmo.MultiplierY), });
                    } else {
                        return (new[] { GetPoint(newInfo, SizingGizmo.MultiplierX, -1), GetPoint(newInfo, SizingGizmo.MultiplierX, +1), });
                    }
                } else {
                    // While moving, the whole outline snaps: the edit info becomes a box with zero
                    // height, and GetTopViewPolygon gives its top-view corners.
                    return BoxObjectPositionedItemDrawer.GetTopViewPolygon(new BoxObjectPositionInfo() { Location = new Distance3(newInfo.Location, Distance.Zero), Scale = new Distance3(newInfo.Size, Distance.Zero), Rotation = newInfo.Rotation });
                }
            } else {
                return new Distance2[] { };
            }
        }

        public override bool IsConstrained(Distance2 world2DPosition, Float2 delta) {
            // Tests the resize that the delta would produce without changing CurrentInfo; the
            // position argument is not used.
            var newInfo = CalculateResizeInfo(delta);
            return RectangleConstraint.IsConstrainedRectangularObject(newInfo);
        }

        public override bool OnMouseMove(Distance2 unsnappedPosition, Distance2 position) {
            var newInfo = CalculateEditInfo(position);

            // A rejected position leaves StoredMousePosition and CurrentInfo unchanged, so the
            // next sizing delta is still measured from the last accepted position.
            if (newInfo != null) {
                StoredMousePosition = position;
                CurrentInfo.Assign(newInfo);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// In the moving case this has a side effect: CurrentInfo.Rotation is set to the nearest
        /// wall's angle even when the result only feeds snapping points.
        /// </summary>
        RectangularObjectEditInfo CalculateEditInfo(Distance2 position) {
            RectangularObjectEditInfo newInfo;

            if (State == TransformState.Sizing) {
                Binding binding;
                // Resizing is only allowed for an aperture bound to a wall in this room; any other
                // state throws.
                if (!Tag.TryGetParentBinding(CurrentRoom, out binding)) {
                    throw new System.InvalidOperationException("Aperture is not bound!");
                }
                var parent = binding.Parent as WallBindingParent;
                if (parent == null) {
                    throw new System.NotImplementedException("Binging parent is not implemented!");
                }
                var wall = parent.Wall;
                // The delta runs from the last accepted mouse position, which OnMouseMove updates
                // on each accepted step.
                newInfo = CalculateResizeInfo(position - StoredMousePosition);
                if (RectangleConstraint.IsConstrainedRectangularObject(newInfo)) {
                    return null;
                }
                // The centre must lie on the usable part of the wall, with half the width as the
                // margin, and the width must fit that usable length; for example, a width of 1.2
                // needs a placeable segment of at least 1.2 and a margin of 0.6.
                if (AperturePlacementHelper.ConstrainedWallSegmentContainsPoint(wall, newInfo.Location, newInfo.Size.X / 2) && newInfo.Size.X <= AperturePlacementHelper.GetPlaceableSegmentLength(wall)) {
                    return newInfo;
                } else {
                    return null;
                }
            }

            if (State == TransformState.Moving) {
                Wall nearest;
                Distance2 nearestPoint;

                // Adding ClickOffset moves the mouse position back to where the aperture centre
                // would be, and half the current width is passed so that the point found leaves
                // room for the whole aperture.
                if (CurrentRoom.TryGetNearestWall(position, out nearest) && AperturePlacementHelper.TryGetNearestConstrainedWallPoint(nearest, position + ClickOffset, Tag.Position.Scale.X / 2, out nearestPoint)) {
                    // Rotation is set before the info is built, so info taken from CurrentInfo
                    // carries the wall's angle and the aperture turns to follow whichever wall is
                    // nearest.
                    CurrentInfo.Rotation = nearest.Angle();
                    newInfo = CalculateResizeInfo(nearestPoint);
                    return newInfo;
                }
            }

            return null;
        }

        public override bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 position) {
            // Gizmo hits are checked first, so a click on a size gizmo resizes even when it also
            // lies over the aperture body.
            var hitTestResultsWithGizmos = hitTestResults.GetObjects<AttachableGizmo<SizeGizmo>>();

            foreach (var hitTestResultWithGizmo in hitTestResultsWithGizmos) {
                foreach (var gizmo in Gizmos) {
                    if (ReferenceEquals(hitTestResultWithGizmo.DatamodelItem.Gizmo, gizmo)) {
                        State = TransformState.Sizing;
                        // ClickOffset records how far the grabbed gizmo point lies from the mouse.
                        ClickOffset = GetPoint(CurrentInfo, gizmo) - position;
                        StoredMousePosition = position;
                        SizingGizmo = gizmo;
                        return true;
                    }
                }
            }

            Wall nearest; Distance2 nearestPoint;
            // Moving only starts when the aperture itself was hit and a valid wall point exists
            // for the click.
            if (IsOverTag(hitTestResults) && CurrentRoom.TryGetNearestWall(position, out nearest) && AperturePlacementHelper.TryGetNearestConstrainedWallPoint(nearest, position, Tag.Position.Scale.X / 2, out nearestPoint)) {
                // Example: a centre at (2, 0) clicked at (2.3, 0.1) gives an offset of (-0.3,
                // -0.1), so a later mouse position of (3.3, 0.1) targets a centre at (3, 0).
                ClickOffset = Tag.Position.Location.XY() - position;
                StoredMousePosition = nearestPoint;
                State = TransformState.Moving;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the location changes; size and rotation come from CurrentInfo, whose rotation
        /// CalculateEditInfo may just have set to the wall angle.
        /// </summary>
        protected override RectangularObjectEditInfo CalculateMovingInfo(Distance2 position) {
            return new RectangularObjectEditInfo(position, CurrentInfo.Size, CurrentInfo.Rotation);
        }
    }
}
