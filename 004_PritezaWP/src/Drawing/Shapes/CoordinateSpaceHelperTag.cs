/*
 * Data-free marker tag; only its runtime type carries meaning.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class CoordinateSpaceHelperTag : IShapeTag { }
}
