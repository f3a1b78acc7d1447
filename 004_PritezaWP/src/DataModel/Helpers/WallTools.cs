/*
 * Links walls to the knots at their ends. A WallKnot1 holds one Wall, and a WallKnot2 holds a
 * PreviousWall and a NextWall. Work that depends on the knot's type is done by private visitors
 * passed to knot.Accept, which either record a result or rewire walls inside their Visit
 * overloads. Adding a wall to a WallKnot1 replaces it with a WallKnot2 ordered previous-to-next.
 * Removing a wall from a WallKnot2 gives the remaining wall a new WallKnot1 at the same location.
 * Draw direction is read from whichever end of the wall is a WallKnot2.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;
using GalmeRel;

namespace Priteza.WP.DataModel.Helpers
{
    public static class WallTools
    {
        /// <summary>
        /// Valid only for a WallKnot1; passing a WallKnot2 makes the adder throw
        /// InvalidOperationException.
        /// </summary>
        public static void AddWall(WallKnot wallKnot, Wall wall)
        {
            var visitor = new WallknotWallAdder(wall);
            wallKnot.Accept(visitor);
        }

        /// <summary>
        /// Sets both sides of the link, overwriting whatever wall the knot held before.
        /// </summary>
        public static void AttachEndKnot(this Wall wall, WallKnot1 knot)
        {
            wall.EndKnot = knot;
            knot.Wall = wall;
        }

        public static void AttachStartKnot(this Wall wall, WallKnot1 knot)
        {
            wall.StartKnot = knot;
            knot.Wall = wall;
        }

        /// <summary>
        /// Quick checks if a wall can be connected to these knots. Does not validate if walls are similar etc.
        /// </summary>
        public static bool CanConnectWallWithKnots(WallKnot knot1, WallKnot knot2)
        {
            // One finder is reused for both knots. Visiting a WallKnot1 resets Found to false, so
            // the result is true only when both knots are WallKnot1.
            var maximumConnectionsKnotFinder = new MaximumConnectionsKnotFinder();
            knot1.Accept(maximumConnectionsKnotFinder);
            if (maximumConnectionsKnotFinder.Found)
                return false;

            knot2.Accept(maximumConnectionsKnotFinder);
            if (maximumConnectionsKnotFinder.Found)
                return false;

            return true;
        }

        /// <summary>
        /// Compares by reference, and throws when the knot is neither end of the wall.
        /// </summary>
        public static WallKnot GetAnotherKnot(this Wall wall, WallKnot knot)
        {
            if (ReferenceEquals(wall.StartKnot, knot))
            {
                return wall.EndKnot;
            }
            if (ReferenceEquals(wall.EndKnot, knot))
            {
                return wall.StartKnot;
            }
            else
            {
                throw new System.InvalidOperationException();
            }

        }

        public static Wall GetAnotherWall(this WallKnot2 knot, Wall wall)
        {
            if ((!ReferenceEquals(knot.NextWall, wall)) && (!ReferenceEquals(knot.PreviousWall, wall)))
                throw new System.InvalidOperationException("This knot does not contain specified wall");

            // If wall is the PreviousWall, NextWall is returned; in every other case PreviousWall
            // is returned.
            return ReferenceEquals(wall, knot.PreviousWall) ? knot.NextWall : knot.PreviousWall;
        }

        public static Float2 GetDirection(this Wall wall)
        {
            // A unit-length vector at the wall's angle.
            return Float2.FromPolarCoordinates(wall.Angle(), 1);
        }

        public static WallDrawDirection GetDrawDirection(this Wall wall, WallKnot knot)
        {
            return WallDrawDirectionFinder.GetWallDrawDirection(wall, knot);
        }

        public static System.Collections.Generic.IEnumerable<Wall> GetWalls(this WallKnot knot)
        {
            var getter = new WallKnotWallsGetter();
            knot.Accept(getter);
            return getter.Walls;
        }

        public static void RemoveWall(WallKnot knot, Wall wall)
        {
            var visitor = new WallKnotWallRemover(wall);
            knot.Accept(visitor);
        }

        /// <summary>
        /// The previous wall ends at this knot and the next wall starts at it. The knots those
        /// walls held before are not changed.
        /// </summary>
        public static void SetWalls(this WallKnot2 knot, Wall previous, Wall next)
        {
            knot.NextWall = next;
            knot.PreviousWall = previous;
            previous.EndKnot = knot;
            next.StartKnot = knot;
        }

        class MaximumConnectionsKnotFinder : IWallknotVisitor
        {
            /// <summary>
            /// True exactly when the most recently visited knot was a WallKnot2.
            /// </summary>
            public bool Found { get; private set; }

            void IWallknotVisitor.Visit(WallKnot1 knot)
            {
                Found = false;
            }

            void IWallknotVisitor.Visit(WallKnot2 knot)
            {
                Found = true;
            }
        }

        class WallDrawDirectionFinder : IWallknotVisitor
        {
            private readonly Wall _wall;
            private WallDrawDirection _result;

            private WallDrawDirectionFinder(Wall wall)
            {
                _wall = wall;
                _result = WallDrawDirection.Unknown;
            }

            /// <summary>
            /// The given knot is checked first. If it is a WallKnot1, the result is Unknown, and
            /// the wall's other knot is checked with the answer inverted, since a wall outgoing at
            /// one end is incoming at the other. If both ends are WallKnot1, Unknown is returned.
            /// </summary>
            public static WallDrawDirection GetWallDrawDirection(Wall wall, WallKnot knot)
            {
                var visitor = new WallDrawDirectionFinder(wall);
                knot.Accept(visitor);
                if (visitor._result == WallDrawDirection.Unknown)
                {
                    var secondKnot = wall.GetAnotherKnot(knot);
                    secondKnot.Accept(visitor);
                    if (visitor._result == WallDrawDirection.Incoming)
                    {
                        visitor._result = WallDrawDirection.Outgoing;
                    }
                    else if (visitor._result == WallDrawDirection.Outgoing)
                    {
                        visitor._result = WallDrawDirection.Incoming;
                    }
                }
                return visitor._result;
            }

            public void Visit(WallKnot1 knot)
            {
                _result = WallDrawDirection.Unknown;
            }

            public void Visit(WallKnot2 knot)
            {
                // A wall that is the knot's NextWall leaves the knot (Outgoing); a wall that is
                // its PreviousWall enters it (Incoming).
                if (ReferenceEquals(knot.NextWall, _wall))
                {
                    _result = WallDrawDirection.Outgoing;
                }
                else if (ReferenceEquals(knot.PreviousWall, _wall))
                {
                    _result = WallDrawDirection.Incoming;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        class WallKnotWallRemover : IWallknotVisitor
        {
            private readonly Wall _wallToRemove;

            public WallKnotWallRemover(Wall wallToRemove)
            {
                _wallToRemove = wallToRemove;
            }


            void IWallknotVisitor.Visit(WallKnot1 knot)
            {
            }

            void IWallknotVisitor.Visit(WallKnot2 knot)
            {
                // If the removed wall was NextWall, PreviousWall gets a new WallKnot1 end.
                // Otherwise NextWall gets a new WallKnot1 start at the same location. The visited
                // WallKnot2 itself is left untouched.
                if (ReferenceEquals(knot.NextWall, _wallToRemove))
                {
                    var shiftingWall = knot.PreviousWall;
                    shiftingWall.EndKnot = new WallKnot1 {Location = knot.Location, Wall = knot.PreviousWall};
                }
                else
                {
                    var shiftingWall = knot.NextWall;
                    shiftingWall.StartKnot = new WallKnot1 {Location = knot.Location, Wall = knot.NextWall};
                }
            }
        }

        class WallKnotWallsGetter : IWallknotVisitor
        {
            /// <summary>
            /// Holds one entry after visiting a WallKnot1 and two after visiting a WallKnot2.
            /// </summary>
            public readonly System.Collections.Generic.List<Wall> Walls = new System.Collections.Generic.List<Wall>();


            public void Visit(WallKnot1 knot)
            {
                Walls.Add(knot.Wall);
            }

            public void Visit(WallKnot2 knot)
            {
                Walls.Add(knot.PreviousWall);
                Walls.Add(knot.NextWall);
            }
        }

        class WallknotWallAdder:IWallknotVisitor
        {
            private readonly Wall _wall;

            public WallknotWallAdder(Wall wall)
            {
                _wall = wall;
            }

            void IWallknotVisitor.Visit(WallKnot1 knot)
            {
                // If neither end of the existing wall decides its direction, it is treated as
                // Outgoing when this knot is its StartKnot. For example, a lone wall whose
                // StartKnot is this knot makes the new wall the PreviousWall.
                var direction = GetDrawDirection(knot.Wall, knot);
                if (direction == WallDrawDirection.Unknown) direction = knot == knot.Wall.StartKnot ? WallDrawDirection.Outgoing : WallDrawDirection.Incoming;

                if (direction == WallDrawDirection.Outgoing)
                {
                    var newKnot = new WallKnot2() {Location = knot.Location, NextWall = knot.Wall};
                    newKnot.PreviousWall = _wall;
                    // A chained assignment makes the new wall's EndKnot and the existing wall's
                    // StartKnot the same new WallKnot2, which replaces the WallKnot1.
                    _wall.EndKnot = knot.Wall.StartKnot = newKnot;
                }
                else
                {
                    var newKnot = new WallKnot2 {Location = knot.Location, PreviousWall = knot.Wall, NextWall = _wall };
                    _wall.StartKnot = knot.Wall.EndKnot = newKnot;
                }
            }

            void IWallknotVisitor.Visit(WallKnot2 knot)
            {
                throw new System.InvalidOperationException();
            }
        }
    }
}
