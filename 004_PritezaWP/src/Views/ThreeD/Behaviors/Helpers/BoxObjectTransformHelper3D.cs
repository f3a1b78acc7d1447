/*
 * Tests whether moving a box object to a new floor position and rotation keeps its footprint
 * inside the room outline. The room polygon comes from the room's wall knots in order. The
 * object's top-view polygon is built at the origin with the new angle. PolygonEnclosingConstraint
 * compares the two, together with the current and requested positions.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class BoxObjectTransformHelper3D
    {
        private readonly bool _freeMovementEnabled;
        private readonly Room _room;

        public BoxObjectTransformHelper3D(Room room)
        {
            _room = room;
            _freeMovementEnabled = false;
        }

        /// <summary>
        /// Returns true only when the move needs no constraint. offset is the constrained position
        /// minus the current XY location, and stays zero when the constraint gives no position.
        /// </summary>
        public bool TryTransform(BoxObjectPositionInfo currentInfo, Float3 newPosition, Angle newAngle, bool calculateClosestConstrainedPosition, out Distance2 offset)
        {
            List<WallKnot> knots;
            var newInfo = new BoxObjectPositionInfo();
            newInfo.Assign(currentInfo);
            newInfo.Rotation = newAngle;
            offset = Distance2.Zero;

            // Fails when the knots cannot be put in order, leaving offset zero.
            if (!_room.TryEnumerateKnotsInOrder(out knots))
            {
                return false;
            }

            var positions = knots.Select(t => t.Location);

            // The footprint is built at the origin, so the constraint gets the shape alone; the
            // current and requested positions are passed separately.
            var objectOnFloor = new BoxObjectPositionInfo();
            objectOnFloor.Assign(currentInfo);
            objectOnFloor.Location = Distance3.Zero;
            objectOnFloor.Rotation = newAngle;

            var objectPositions = BoxObjectPositionedItemDrawer.GetTopViewPolygon(objectOnFloor);

            var result = PolygonEnclosingConstraint.ConstrainPolygon(objectPositions.Select(t => t.ToNativeUnits()).ToArray(), positions.Select(t => t.ToNativeUnits()).ToArray(), currentInfo.Location.XY().ToNativeUnits(), newPosition.XY(), calculateClosestConstrainedPosition);

            if (result.ConstrainedPosition != null)
            {
                offset = result.ConstrainedPosition.Value - currentInfo.Location.XY();
            }

            return !result.IsConstrained;
        }
    }
}
