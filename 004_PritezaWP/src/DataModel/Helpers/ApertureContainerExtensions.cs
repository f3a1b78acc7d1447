// ApertureContainerExtensions
using System.Runtime.CompilerServices;
using GalmeRel;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.DataModel;
using static Priteza.WP.Views.TwoD.Helpers.ApertureDrawer;

namespace Priteza.WP.DataModel.Helpers
{
    /// <summary>
    /// Wraps each shape of an aperture container for the UI, tagging every wrapped shape with the
    /// aperture z-index hint.
    /// </summary>
    public static class ApertureContainerExtensions
    {
        /// <summary>
        /// ApertureShapeContainer を ApertureUIAdapterShapeContainer に変換する。
        /// </summary>
        public static ApertureUIAdapterShapeContainer ToUIShapeContainer(this ApertureShapeContainer container)
        {
            var result = new ApertureUIAdapterShapeContainer();

            // Every polygon is wrapped in the order the source enumerates them, so the result
            // holds one UI shape per source polygon.
            foreach(var p in container.Polygons)
            {
                var uiShape = new UiAdapterShape<PolygonShape>(p, ZIndexHint.Aperture);
                result.Polygons.Add(uiShape);
            }
            // Arc and Line are optional: a null source shape is not wrapped, and the result's
            // property then keeps the value the new container starts with.
            if(container.Arc != null) {
                var arcShape = new UiAdapterShape<Pie>(container.Arc, ZIndexHint.Aperture);
                result.Arc = arcShape;
            }

            if(container.Line != null) {
                var lineShape = new UiAdapterShape<Path>(container.Line, ZIndexHint.Aperture);
                result.Line = lineShape;
            }
            return result;
        }
    }
}
