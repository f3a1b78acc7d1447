/*
 * Highlights murals with the enlarged oriented bounding box cuboid it inherits.
 */
namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class MuralHighlightHelper3D : OrientedBoundingBoxHighlightHelper3D
    {
    }
}
