/*
 * Data-free marker tag, recognised only by its type.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class ZoomToSelectionPreviewTag : IShapeTag { }
}
