/*
 * Highlights walls using its base's oriented bounding box highlighting, unchanged.
 */
namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class WallHighlightHelper3D : OrientedBoundingBoxHighlightHelper3D
    {
    }
}
