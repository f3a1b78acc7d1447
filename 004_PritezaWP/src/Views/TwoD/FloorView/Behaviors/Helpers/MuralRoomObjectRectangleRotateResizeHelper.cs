/*
 * Lets the user move, resize and rotate a rectangular box-positioned item on a room's floor plan
 * by dragging its gizmos or its body. TryStartDragTransforming picks the transform state from the
 * hit test. OnMouseMove then updates CurrentInfo from the cursor delta, and GetSnappingPoints
 * offers the points that may snap for that state. While moving, positions go through
 * ConstraintHelper unless free movement is on. Invalidation events for murals and room objects
 * copy the tag's stored position back into CurrentInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
    public class MuralRoomObjectRectangleRotateResizeHelper<T> : RectangularObjectRotateResizeHelperBase<T> where T : class, IBoxPositionedItem
    {
        /// <summary>
        /// When true, every ConstraintHelper and rectangle-constraint check in this class is
        /// skipped. It is set only through SetFreeMovementState.
        /// </summary>
        private bool _freeMovementEnabled;

        public MuralRoomObjectRectangleRotateResizeHelper(T tag, IZoomChangeNotifier context, GizmoSet gizmoSet, Room room, IUpdatesManager updatesManager)
            : base(tag, context, gizmoSet, room)
        {
            // Casting through object lets a Mural or RoomObject be tried as T. A non-T gives null,
            // which BoxObjectInvalidated ignores because it fails the reference check against Tag.
            this.SubscribeTo<Action<Mural>>(updatesManager.Mural.Invalidated, block => BoxObjectInvalidated((object)block as T));
            this.SubscribeTo<Action<RoomObject>>(updatesManager.RoomObject.Invalidated, ro => BoxObjectInvalidated((object)ro as T));
        }

        public override Distance2[] GetSnappingPoints(Distance2 mousePosition)
        {
            // The delta is taken from the last accepted cursor position, not the drag start,
            // because OnMouseMove moves StoredMousePosition forward after each accepted step.
            var newInfo = CalculateResizeInfo(mousePosition - StoredMousePosition);
            if (State == TransformState.Moving && !_freeMovementEnabled && ConstraintHelper != null)
            {
                // While a constrained move is in progress, snapping uses the outline of the
                // constrained position instead of the raw rectangle.
                var position = ConstraintHelper.CalculatePosition(Tag.Position, mousePosition - ClickOffset, false);
                return BoxObjectPositionedItemDrawer.GetTopViewPolygon(position);
            }

            if (State == TransformState.Sizing)
            {
                if (MovingEdge)
                {
                    // A gizmo with a zero X multiplier sits on an edge that runs along X. Its two
                    // end points therefore use X = -1 and 1 with the gizmo's Y multiplier.
                    // Otherwise the edge runs along Y and the two points use Y = -1 and 1.
                    if (MathHelper.EpsilonEquals(SizingGizmo.MultiplierX, 0f, 0.0001f))
                        return new[]
                        {
                            GetPoint(newInfo, -1f, SizingGizmo.MultiplierY),
                            GetPoint(newInfo, 1f, SizingGizmo.MultiplierY)
                        };
                    else
                        return new[]
                        {
                            GetPoint(newInfo, SizingGizmo.MultiplierX, -1f),
                            GetPoint(newInfo, SizingGizmo.MultiplierX, 1f)
                        };
                }
                else
                {
                    // A corner gizmo snaps by its single point.
                    var pos = GetPoint(newInfo, SizingGizmo.MultiplierX, SizingGizmo.MultiplierY);
                    return new[] { pos };
                }
            }

            // If the proposed rectangle breaks the room constraint, the tag's current outline is
            // offered instead, matching how OnMouseMove rejects that step.
            if (RectangleConstraint.IsConstrainedRectangularObjectPosition(CurrentRoom, newInfo) && !_freeMovementEnabled)
                return BoxObjectPositionedItemDrawer.GetTopViewPolygon(Tag.Position);

            // Builds the rectangle at the new location and rotates each corner about that location
            // by the new rotation.
            return PolygonBuilder.MakeRectangle(newInfo.Location, newInfo.Size.X, newInfo.Size.Y)
                .Select(t => t.RotateAround(newInfo.Location, newInfo.Rotation)).ToArray();
        }

        public Distance2 GetCenterSnappingPoint(Distance2 mousePosition)
        {
            var newInfo = CalculateResizeInfo(mousePosition - StoredMousePosition);
            // Like the other methods, this one checks ConstraintHelper for null before
            // using it while moving.
            if (!_freeMovementEnabled && State == TransformState.Moving && ConstraintHelper != null)
            {
                var position = ConstraintHelper.CalculatePosition(Tag.Position, mousePosition - ClickOffset, false);
                // The constrained position is projected into the floor face's 2D space. Size and
                // rotation stay unchanged.
                newInfo = new RectangularObjectEditInfo(CurrentRoom.Floor.Face.CoordinateSpace.Project(position.Location),
                    CurrentInfo.Size, CurrentInfo.Rotation);
            }
            return newInfo.Location;
        }

        protected override IEnumerable<IShapeTag> GetSpecificGizmoTags()
        {
            yield return new ColorTag(Settings.ConstructionHighlightColor);
        }

        public override bool IsConstrained(Distance2 world2DPosition, Float2 delta)
        {
            if (_freeMovementEnabled || ConstraintHelper == null)
                return false;
            // ClickOffset is subtracted so the test uses the object's location rather than the
            // cursor.
            return ConstraintHelper.IsConstrained(Tag.Position, world2DPosition - ClickOffset, delta);
        }

        public override bool OnMouseMove(Distance2 mouseUnsnappedPosition, Distance2 mousePosition)
        {
            if (State == TransformState.None)
                return false;

            var newInfo = CalculateResizeInfo(mousePosition - StoredMousePosition);
            if (!_freeMovementEnabled && ConstraintHelper != null)
            {
                if (State == TransformState.Moving)
                {
                    StoredMousePosition = mousePosition;
                    // Under constraints a move is always accepted. Its location comes from the
                    // constraint helper, which is given both the snapped and the unsnapped cursor,
                    // each shifted by ClickOffset.
                    var position = ConstraintHelper.CalculateFinalPosition(Tag.Position, mousePosition - ClickOffset, mouseUnsnappedPosition - ClickOffset, false);
                    newInfo = new RectangularObjectEditInfo(CurrentRoom.Floor.Face.CoordinateSpace.Project(position.Location),
                        CurrentInfo.Size, CurrentInfo.Rotation);
                    CurrentInfo.Assign(newInfo);
                    return true;
                }

                // For sizing or rotating, a constrained result is rejected without updating
                // StoredMousePosition. The next delta is then still measured from the last
                // accepted position, so cursor motion keeps adding up.
                if (RectangleConstraint.IsConstrainedRectangularObjectPosition(CurrentRoom, newInfo))
                    return false;
            }
            StoredMousePosition = mousePosition;
            CurrentInfo.Assign(newInfo);
            return true;
        }

        public void SetFreeMovementState(bool value)
        {
            _freeMovementEnabled = value;
        }

        /// <summary>
        /// Hits are checked in priority order: a size gizmo first, then the rotation gizmo, then
        /// the item's body.
        /// </summary>
        public override bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 position)
        {
            var sizeObject = hitTestResults.GetObjects<AttachableGizmo<SizeGizmo>>();
            foreach (var sizeGizmo in sizeObject)
                foreach (var gizmo in Gizmos)
                    if (ReferenceEquals(sizeGizmo.DatamodelItem.Gizmo, gizmo))
                    {
                        State = TransformState.Sizing;
                        // For sizing, the offset runs from the cursor to the gizmo's point on the
                        // rectangle.
                        ClickOffset = GetPoint(CurrentInfo, gizmo) - position;
                        StoredMousePosition = position;
                        SizingGizmo = gizmo;
                        // The aspect lock is reset from MAspectLocked at the start of each sizing
                        // drag.
                        AspectLocked = MAspectLocked;
                        return true;
                    }

            if (RotationGizmos != null)
            {
                var rotGizmo = RotationGizmos;
                var rotObject = hitTestResults.GetObjects<AttachableGizmo<RotationGizmo>>();
                foreach (var rot in rotObject)
                    if (ReferenceEquals(rot.DatamodelItem.Gizmo, rotGizmo))
                    {
                        State = TransformState.Rotating;
                        StoredMousePosition = position;
                        return true;
                    }
            }

            if (IsOverTag(hitTestResults))
            {
                State = TransformState.Moving;
                // For moving, the offset runs from the location to the cursor, so the cursor minus
                // the offset gives back the location.
                ClickOffset = position - CurrentInfo.Location;
                StoredMousePosition = position;
                return true;
            }
            return false;
        }

        private void BoxObjectInvalidated(T blockObject)
        {
            if (Tag != null && ReferenceEquals(Tag, blockObject))
            {
                // Only the X and Y of the location and scale are copied, with scale becoming size.
                // Any third component is dropped.
                CurrentInfo.Location = new Distance2(blockObject.Position.Location.X, blockObject.Position.Location.Y);
                CurrentInfo.Rotation = blockObject.Position.Rotation;
                CurrentInfo.Size = new Distance2(blockObject.Position.Scale.X, blockObject.Position.Scale.Y);
            }
        }
    }
}
