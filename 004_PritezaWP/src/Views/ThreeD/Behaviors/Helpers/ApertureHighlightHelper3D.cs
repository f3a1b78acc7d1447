/*
 * Highlights apertures with the inherited oriented-bounding-box highlight, adding nothing of its
 * own.
 */
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class ApertureHighlightHelper3D : OrientedBoundingBoxHighlightHelper3D
    {
        public ApertureHighlightHelper3D()
        {
        }
    }
}
