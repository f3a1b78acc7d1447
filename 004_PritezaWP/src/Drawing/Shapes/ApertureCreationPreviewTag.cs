/*
 * Data-free marker tag, matched only by its runtime type.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class ApertureCreationPreviewTag : IShapeTag { }
}
