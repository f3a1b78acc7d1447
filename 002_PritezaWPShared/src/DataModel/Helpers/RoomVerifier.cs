/*
 * Checks that a room's walls are linked together consistently, using one visitor that is shared
 * across all walls. VerifyWallsConnections returns false at once if any wall lacks a start or end
 * knot. Otherwise it passes both knots of each wall to the same WallKnotVerifyingVisitor, which
 * keeps its state across all walls, and then asks it for a final verdict. A broken back-reference
 * ends the check with an InvalidOperationException from a Visit method, while a shared knot
 * reached only once makes the result false.
 */
using System;
using System.Collections.Generic;
using Alpha;

namespace Priteza.WP.Shared.DataModel.Helpers
{
    public static class RoomVerifier
    {
        public static bool VerifyWallsConnections(this Room room)
        {
            var visitor = new WallKnotVerifyingVisitor();

            foreach (var wall in room.Walls)
            {
                if(wall.StartKnot==null || wall.EndKnot==null) return false;
                wall.StartKnot.Accept(visitor);
                wall.EndKnot.Accept(visitor);
            }

            // Verify must run only after every wall has been fed in, because a WallKnot2 counts as
            // complete only once both the wall ending at it and the wall starting at it have
            // passed it.
            return visitor.Verify();
        }

        private class WallKnotVerifyingVisitor:IWallknotVisitor
        {
            private readonly HashSet<WallKnot> _processedOnce;
            private readonly HashSet<WallKnot> _processedTwice;

            public WallKnotVerifyingVisitor()
            {
                _processedOnce=new HashSet<WallKnot>(ReferenceEqualityComparer<WallKnot>.Instance);
                _processedTwice = new HashSet<WallKnot>(ReferenceEqualityComparer<WallKnot>.Instance); 
            }

            public bool Verify()
            {
                // Any WallKnot2 seen once but not twice means only one of its two walls belongs to
                // this room.
                foreach (var knot in _processedOnce)
                    if(knot is WallKnot2 && !_processedTwice.Contains(knot))
                        return false;

                return true;
            }

            public void Visit(WallKnot1 knot)
            {
                if(_processedOnce.Contains(knot)) throw new InvalidOperationException("WallKnot1 must be met only once.");

                // A WallKnot1 belongs to a single wall, which must hold it as its start or its end
                // knot; a detached knot, or one its wall does not point back to, throws.
                var wall = knot.Wall;
                if (wall == null) throw new InvalidOperationException("WallKnot1 must be attached");

                if (!ReferenceEquals(wall.StartKnot, knot) && !ReferenceEquals(wall.EndKnot, knot))
                    throw new InvalidOperationException("WallKnot1 is not properly referenced");
            }

            public void Visit(WallKnot2 knot)
            {
                // A WallKnot2 is shared, so it must be the end knot of its previous wall and the
                // start knot of its next wall.
                if (!ReferenceEquals(knot, knot.PreviousWall.EndKnot) ||
                    !ReferenceEquals(knot, knot.NextWall.StartKnot))
                    throw new InvalidOperationException("Knot is not properly shared");

                // The first visit records the knot and the second moves it into the twice-set; a
                // third visit throws. In a valid room each shared knot arrives once as an end knot
                // and once as a start knot.
                if (_processedOnce.Contains(knot))
                {
                    if(_processedTwice.Contains(knot))
                        throw new InvalidOperationException("Wallknot2 must be met maximum twice.");

                    _processedTwice.Add(knot);
                }else
                    _processedOnce.Add(knot);

                if(knot.PreviousWall==null || knot.NextWall==null) throw new InvalidOperationException("Wallknot2 must have 2 walls attached.");
            }
        }
    }
}
