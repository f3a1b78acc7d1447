/*
 * Orders a room's walls and knots. When no wall ends at a WallKnot1 knot, the walls are one closed
 * loop followed by NextWall from the first wall. Otherwise each chain ending at such a knot is
 * walked back by PreviousWall and emitted from its start, and unreached walls follow in room
 * order. Knot lookups scan distinct knots for the first within epsilon of a location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Helpers
{
    public static class RoomExtensions
    {
        public static bool TryEnumerateKnotsInOrder(this Room room, out List<WallKnot> knots)
        {
            var walls = room.EnumerateWallsInDirectOrder().ToArray();
            if (!walls.Any())
            {
                knots = null;
                return false;
            }

            knots = new List<WallKnot>();
            // Each wall adds its start knot, and its end knot only when that is a WallKnot1, so a
            // loop lists each shared knot once and an open chain also gets its last knot.
            foreach (var t in walls)
            {
                knots.Add(t.StartKnot);
                if (t.EndKnot is WallKnot1)
                {
                    knots.Add(t.EndKnot);
                }
            }
            return true;
        }

        public static IEnumerable<Wall> EnumerateWallsInDirectOrder(this Room room)
        {
            if (room.Walls.Count == 0)
            {
                return Enumerable.Empty<Wall>();
            }

            var resultList = new List<Wall>();
            var endingWalls = new List<Wall>();
            // Collects walls whose EndKnot is a WallKnot1 knot, compared by reference.
            foreach (var knot in room.EnumerateKnots())
            {
                if (!(knot is WallKnot1))
                {
                    continue;
                }

                foreach (var wall in room.Walls)
                {
                    if (ReferenceEquals(wall.EndKnot, knot))
                    {
                        endingWalls.Add(wall);
                    }
                }
            }

            if (endingWalls.Count == 0)
            {
                var orderedList = new List<Wall>();
                var currentWall = room.Walls.First();
                var firstWall = currentWall;
                orderedList.Add(currentWall);
                // Stops when NextWall returns to the first wall, so each loop wall appears once.
                while (currentWall.NextWall() != firstWall)
                {
                    orderedList.Add(currentWall.NextWall());
                    currentWall = currentWall.NextWall();
                }

                return orderedList;
            }

            foreach (var wall in endingWalls)
            {
                // A chain A, B, C, where C ends at a WallKnot1 and A has no PreviousWall, yields
                // A, B, C.
                ProcessPreviousWall(wall, wall1 => resultList.Add(wall1));
            }

            // Walls no chain reached are appended in room.Walls order; Except also drops
            // duplicates among them.
            var notProcessedWalls = room.Walls.Except(resultList).ToList();
            if (notProcessedWalls.Count > 0)
            {
                resultList.AddRange(notProcessedWalls);
            }

            return resultList;
        }

        static void ProcessPreviousWall(Wall wall, Action<Wall> addResult)
        {
            // Recursion reaches the chain's first wall before adding, so output runs start to end
            // and depth grows with chain length.
            var prev = wall.PreviousWall();
            if (prev != null)
            {
                ProcessPreviousWall(prev, addResult);
            }

            addResult(wall);
        }

        public static IEnumerable<WallKnot> EnumerateKnots(this Room room)
        {
            // Yields each distinct knot once, in first-seen order, start before end per wall.
            var alreadyReturnedKnots = new HashSet<WallKnot>();
            foreach (var wall in room.Walls)
            {
                if (alreadyReturnedKnots.Add(wall.StartKnot))
                    yield return wall.StartKnot;
                if (alreadyReturnedKnots.Add(wall.EndKnot))
                    yield return wall.EndKnot;
            }
        }

        public static WallKnot GetWallKnotAtLocation(this Room room, Distance2 location, IEnumerable<WallKnot> except, Distance epsilon)
        {
            // Excluded knots are removed first; the first remaining knot within epsilon wins, or
            // null if none.
            return room.EnumerateKnots().Except(except).ToList().FirstOrDefault(knot => knot.Location.EpsilonEquals(location, epsilon));
        }

        public static WallKnot GetWallKnotAtLocation(this Room room, Distance2 location, Distance epsilon)
        {
            return GetWallKnotAtLocation(room, location, Enumerable.Empty<WallKnot>(), epsilon);
        }

        public static bool TryGetWallKnotAtLocation(this Room room, Distance2 location, IEnumerable<WallKnot> except, Distance epsilon, out WallKnot wallKnot)
        {
            var resKnot = room.GetWallKnotAtLocation(location, except, epsilon);
            if (resKnot != null)
            {
                wallKnot = resKnot;
                return true;
            }

            wallKnot = null;
            return false;
        }

        public static bool TryGetWallKnotAtLocation(this Room room, Distance2 location, Distance epsilon, out WallKnot wallKnot)
        {
            return room.TryGetWallKnotAtLocation(location, Enumerable.Empty<WallKnot>(), epsilon, out wallKnot);
        }
    }
}
