/*
 * Three tags for a navigation camera: location and field-of-view tags, both pickable items with
 * the given tolerance and pick height 0, and a data-free object marker.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class NavigationViewCameraLocationTag : PickableShapeTag
    {
        public NavigationViewCameraLocationTag(IPickableItem tag, Distance tolerance) : base(tag, tolerance, 0) { }
    }

    public class NavigationViewCameraFOVTag : PickableShapeTag
    {
        public NavigationViewCameraFOVTag(IPickableItem tag, Distance tolerance) : base(tag, tolerance, 0) { }
    }

    public class NavigationViewCameraObjectTag : IShapeTag { }
}
