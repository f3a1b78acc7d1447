/*
 * Interactive tag for a wall knot, exposed as Item; Walls asks WallTools for the knot's walls on
 * every access, with no caching.
 */
using System.Collections.Generic;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class WallknotGizmoTag : IInteractiveItemTag
    {
        public readonly WallKnot Knot;

        public WallknotGizmoTag(WallKnot knot)
        {
            Knot = knot;
        }

        public IEnumerable<Wall> Walls => WallTools.GetWalls(Knot);
        public object Item => Knot;
    }
}
