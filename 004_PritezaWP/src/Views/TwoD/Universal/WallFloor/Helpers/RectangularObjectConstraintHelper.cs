/*
 * Keeps a box-shaped object's wall-view outline inside a constraint polygon while it is dragged in
 * a 2D coordinate space. `CalculatePosition` turns the mouse movement into a world-space move and,
 * when the polygon check calls for it, lets `ConstrainPolygon` limit the move.
 * `CalculateFinalPosition` constrains the unsnapped position first and then adds the snap offset.
 * `IsConstrained` places the box at the constrained target and tests it against the constraint
 * polygon vertex by vertex.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using static GalmeRel.ExtendedPolygonStructures;
using Polygon = GalmeRel.ExtendedPolygonStructures.Polygon;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers
{
    public class RectangularObjectConstraintHelper
    {
        private readonly Distance2[] _constrainPolygon;
        private readonly CoordinateSpace2d _space;

        public RectangularObjectConstraintHelper(Distance2[] constrainPolygon, CoordinateSpace2d space)
        {
            _constrainPolygon = constrainPolygon;
            _space = space;
        }

        /// <summary>
        /// The snap offset (snapped − unsnapped) is added after constraining and is not checked
        /// against the polygon again.
        /// </summary>
        public BoxObjectPositionInfo CalculateFinalPosition(BoxObjectPositionInfo currentInfo, Distance2 snappedPosition, Distance2 unsnappedPosition, bool findClosestPoint = false)
        {
            var delta = snappedPosition - unsnappedPosition;
            var unrotatedDesiredInfo = CalculatePosition(currentInfo, unsnappedPosition, findClosestPoint);
            var newInfo = unrotatedDesiredInfo.Clone();
            newInfo.Location +=
                Distance3.FromNativeUnits(_space.ToGlobalSpaceVector(delta.ToNativeUnits()));
            return newInfo;
        }
        
        public BoxObjectPositionInfo CalculatePosition(BoxObjectPositionInfo currentInfo, Distance2 mousePosition, bool findClosestPoint = false)
        {
            // Shifts the 3D location by the mouse's offset from the object's current projection,
            // converted to a world-space vector; scale and rotation stay the same.
            var newZeroProjectionPositionInWorldSpaceCoordinates = currentInfo.Location + Distance3.FromNativeUnits(_space.ToGlobalSpaceVector((mousePosition - _space.Project(currentInfo.Location)).ToNativeUnits()));
            var unrotatedDesiredInfo = new BoxObjectPositionInfo
            {
                Location = newZeroProjectionPositionInWorldSpaceCoordinates,
                Scale = currentInfo.Scale,
                Rotation = currentInfo.Rotation
            };

            // Only when this check passes is the move limited; otherwise the raw moved location is
            // returned.
            if(PolygonEnclosingConstraint.IsConstrainedObjectInsidePolygon(unrotatedDesiredInfo, _constrainPolygon, _space))
            {
                // The outline and reference point come from the current position, so
                // `ConstrainPolygon` limits the move from there towards the mouse.
                var unconstrainedPolygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(currentInfo, _space).ToNativeArray();
                var oldZeroProjectionVector = _space.Project(currentInfo.Location).ToNativeUnits();

                var result = PolygonEnclosingConstraint.ConstrainPolygon(unconstrainedPolygon, _constrainPolygon.ToNativeArray(), oldZeroProjectionVector, mousePosition.ToNativeUnits(), findClosestPoint);
       
                if (result.ConstrainedPosition.HasValue)
                {
                    // `ConstrainPolygon` returns an absolute 2D position; subtracting the old
                    // projection turns it into a displacement that can be added to the current 3D
                    // location.
                    var constrainedZeroProjectionVectorInNativeUnits = result.ConstrainedPosition.Value.ToNativeUnits() - oldZeroProjectionVector;
                    unrotatedDesiredInfo.Location = currentInfo.Location + Distance3.FromNativeUnits(_space.ToGlobalSpaceVector(constrainedZeroProjectionVectorInNativeUnits));
                }
            }

            return unrotatedDesiredInfo;
        }

        /// <summary>
        /// Returns true if the box, placed at the constrained target, has any constraint-polygon
        /// vertex strictly inside it, or has any vertex of its own strictly outside the constraint
        /// polygon; vertices on edges count as neither.
        /// </summary>
        public bool IsConstrained(BoxObjectPositionInfo currentInfo, Distance2 unsnappedPosition, Float2 delta)
        {
            var unconstrainedPolygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(currentInfo, _space).ToNativeArray();
            var oldZeroProjectionVector = _space.Project(currentInfo.Location).ToNativeUnits();
            var result = PolygonEnclosingConstraint.ConstrainPolygon(unconstrainedPolygon, _constrainPolygon.ToNativeArray(), oldZeroProjectionVector, unsnappedPosition.ToNativeUnits() + delta, false);
            var unrotatedDesiredInfo = currentInfo.Clone();
            // The location is converted as a point (`ToGlobalSpace`), not as a vector, and falls
            // back to `Distance3.Zero` when no constrained position is found.
            unrotatedDesiredInfo.Location = result.ConstrainedPosition.HasValue ? Distance3.FromNativeUnits(_space.ToGlobalSpace(result.ConstrainedPosition.Value.ToNativeUnits() + delta)) : Distance3.Zero;
            var point = new Polygon(BoxObjectPositionedItemDrawer.GetWallViewPolygon(unrotatedDesiredInfo, _space).ToNativeArray());
            var containPoints = new Polygon(_constrainPolygon.ToNativeArray());
            
            foreach (var ob in containPoints.Points)
            {
                if (point.ContainsPoint(ob) && !point.OnEdges(ob))
                {
                    return true;
                }
            }
            
            foreach (var ob in point.Points)
            {
                if (!containPoints.ContainsPoint(ob) && !containPoints.OnEdges(ob))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
