/*
 * Empty marker tag with no data; code recognises it only by its type.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class AngleDimensionTag : IShapeTag { }
}
