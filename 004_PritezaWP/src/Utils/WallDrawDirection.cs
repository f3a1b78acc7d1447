/*
 * Three-way direction marker for a wall: incoming, outgoing or not known.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Utils
{
    public enum WallDrawDirection
    {
        Unknown,

        Incoming,

        Outgoing
    }
}
