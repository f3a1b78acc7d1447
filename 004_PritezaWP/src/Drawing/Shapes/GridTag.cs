/*
 * Data-free marker tag; only its runtime type carries meaning.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class GridTag : IShapeTag { }
}
