/*
 * Checks, on a copy of the room, whether moving a WallKnot1 by a delta onto another knot breaks
 * the rules. It locates the cloned knot, finds a knot at its shifted location, and joins the two
 * in the clone. It then tests the moved knot's wall for intersection with every other wall.
 * IsOverriddenPoint matches points within the knot attach epsilon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel._2d;

namespace Priteza.WP.Views.TwoD.Constraints.Overrides
{
    public class WallKnotConnectionConstrainOverride : IConstrainOverride
    {
        private readonly Distance2 _delta;
        private readonly WallKnot1 _knot;
        private readonly List<Distance2> _points;
        private readonly Room _room;

        public WallKnotConnectionConstrainOverride(Room room, IEnumerable<Distance2> points, WallKnot1 knot,
            Distance2 delta)
        {
            _knot = knot;
            _points = points.ToList();
            _room = room;
            _delta = delta;
        }

        #region IConstrainOverride Members

        public bool IsBreakingConstrainRules()
        {
            // Joining happens on the clone, so the real room and the _knot passed in stay
            // untouched.
            var roomClone = new RoomClone(_room, RoomClone.CopyFlags.CopyWalls);
            var clonedRoom = roomClone.GetClonedRoom();
            if (!RoomVerifier.VerifyWallsConnections(clonedRoom))
            {
                throw new InvalidOperationException();
            }
            // The clone holds different knot objects, so the original knot must be mapped to its
            // copy before any edits.
            var knot1 = (WallKnot1)roomClone.GetClonedKnot(_knot);
            WallKnot wallKnot2;
            // Example: a knot at (1,1) with delta (2,0) looks for a knot within the attach epsilon
            // of (3,1).
            if (clonedRoom.TryGetWallKnotAtLocation(knot1.Location + _delta, Settings.WallKnotAttachEpsilon, out wallKnot2))
            {
                var knot2 = wallKnot2 as WallKnot1;
                if (knot2 != null)
                {
                    JoinKnotsHelper.JoinKnots(knot1, JoinKnotsHelper.GetWallKnotType(knot1), knot2, knot2.Location);
                    // After the join, knot1.Wall is the wall whose new shape is tested; it is
                    // excluded so it is not tested against itself.
                    var walls = clonedRoom.Walls.Where(wall1 => wall1 != knot1.Wall).Select(WallDrawer.GetTopViewWallPolygon)
                        .ToList();
                    var wallPolygon = WallDrawer.GetTopViewWallPolygon(knot1.Wall);
                    return PolygonIntersection.CheckPolygonIntersection(Distance2.ToNativeArray(wallPolygon), 
                        walls.Select(Distance2.ToNativeArray), WallCollisionConstraint.CollisionTolerance);
                }
            }
            // No knot at the target, or only a non-WallKnot1 one, means the join is refused.
            return true;
        }

        public bool IsOverriddenPoint(Distance2 point)
        {
            return _points.Any(t => t.EpsilonEquals(point, Settings.WallKnotAttachEpsilon));
        }

        #endregion
    }
}
