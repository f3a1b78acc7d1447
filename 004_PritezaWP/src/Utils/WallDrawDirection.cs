using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Constructions.Walls;

namespace Priteza.WP.Utils
{
    /// <summary>
    /// Direction of a wall relative to a knot.
    /// </summary>
    public enum WallDrawDirection
    {
        Unknown,

        Incoming,

        Outgoing
    }
}
