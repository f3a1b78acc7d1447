/*
 * Checks, on a copy of the room, whether drawing a new wall between a start point and the mouse
 * position breaks the rules. It finds the knots at both points, refuses unsuitable endpoints, then
 * creates the wall in the copy. The answer is the result of a polygon intersection test between
 * the new wall and every other wall. IsOverriddenPoint reports whether a point lies within the
 * knot attach epsilon of any stored point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Measurements;
using GalmeRel._2d;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Constraints.Overrides
{
    public class WallConnectionConstrainOverride : IConstrainOverride
    {
        private readonly Distance2 _mousePosition;
        private readonly List<Distance2> _points;
        private readonly Room _room;
        private readonly Distance2 _startWallAt;

        public WallConnectionConstrainOverride(Room room, IEnumerable<Distance2> points, Distance2 startWallAt, 
            Distance2 mousePosition)
        {
            _startWallAt = startWallAt;            
            _mousePosition = mousePosition;
            _points = points.ToList();
            _room = room;
        }
        
        #region IConstrainOverride Members

        public bool IsBreakingConstrainRules()
        {
            // All edits happen on the clone, so the real room is never modified by this check.
            var roomClone = new RoomClone(_room, RoomClone.CopyFlags.CopyWalls);
            var clonedRoom = roomClone.GetClonedRoom();
            if (!RoomVerifier.VerifyWallsConnections(clonedRoom))
            {
                throw new InvalidOperationException();
            }
            var startWallAt = _startWallAt;
            var mousePosition = _mousePosition;
            var startKnot = clonedRoom.GetWallKnotAtLocation(startWallAt, Settings.WallKnotAttachEpsilon);
            var endKnot = clonedRoom.GetWallKnotAtLocation(mousePosition, Settings.WallKnotAttachEpsilon);
            // A WallKnot2 at either end counts as breaking the rules.
            if (((startKnot is WallKnot2) || (endKnot is WallKnot2)))
            {
                return true;
            }
            // Any non-null knot reaching the casts below must be a WallKnot1, or the cast throws.
            // If the start point sits on a wall's start knot, or the mouse sits on a wall's end
            // knot, the two locations are swapped. The new wall is then created in the opposite
            // direction. Only the locations are swapped; startKnot and endKnot keep their original
            // meaning for the tests below.
            var dirFlag = false;
            if (startKnot != null && ReferenceEquals(((WallKnot1)startKnot).Wall.StartKnot, startKnot))
            {
                dirFlag = true;
            }
            if (endKnot != null && ReferenceEquals(((WallKnot1)endKnot).Wall.EndKnot, endKnot))
            {
                dirFlag = true;
            }
            if (dirFlag)
            {
                startWallAt = _mousePosition;
                mousePosition = _startWallAt;
            }
            // Start and mouse resolving to the same knot, including both null, means a zero-length
            // or unattached wall and is refused.
            if (ReferenceEquals(startKnot, endKnot))
            {
                return true;
            }
            // The new wall must end on an existing WallKnot1 at the mouse position; with no knot
            // there the connection is refused.
            var endWallKnot = endKnot as WallKnot1;
            if (endWallKnot == null)
            {
                return true;
            }
            var wall = WallAddRemoveHelper.CreateAttachedWall(clonedRoom, startWallAt, mousePosition);
            // The new wall is excluded so it is not tested against itself.
            var walls = clonedRoom.Walls.Where(wall1 => wall1 != wall).Select(WallDrawer.GetTopViewWallPolygon).
                ToList();
            var wallPolygon = WallDrawer.GetTopViewWallPolygon(wall);
            return PolygonIntersection.CheckPolygonIntersection(Distance2.ToNativeArray(wallPolygon),
                walls.Select(Distance2.ToNativeArray), WallCollisionConstraint.CollisionTolerance);
        }

        /// <summary>
        /// Matching uses Settings.WallKnotAttachEpsilon, the same tolerance used to find knots.
        /// </summary>
        public bool IsOverriddenPoint(Distance2 point)
        {
            return _points.Any(t => t.EpsilonEquals(point, Settings.WallKnotAttachEpsilon));
        }

        #endregion
    }
}
