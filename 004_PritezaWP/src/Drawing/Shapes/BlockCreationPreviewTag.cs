/*
 * Data-free marker tag; it carries nothing and is matched by type.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class BlockCreationPreviewTag : IShapeTag { }
}
