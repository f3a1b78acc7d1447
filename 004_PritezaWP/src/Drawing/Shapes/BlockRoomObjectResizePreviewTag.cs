/*
 * Empty marker tag with no fields, recognised only by its type.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class BlockRoomObjectResizePreviewTag : IShapeTag { }
}
