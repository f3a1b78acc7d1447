/*
 * Combines several snapping sources into one: the child sources are copied into a private list
 * when the object is built, and GetSnappingPrimitives concatenates what each child returns for the
 * same viewport.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class CompositeSnappingInformation : ISnappingInformation
    {
        private readonly List<ISnappingInformation> _children = new List<ISnappingInformation>();

        public CompositeSnappingInformation(IEnumerable<ISnappingInformation> children)
        {
            _children.AddRange(children);
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            // SelectMany is deferred, so each child is asked for its primitives only when the
            // result is enumerated, and again on each new enumeration.
            return _children.SelectMany(t => t.GetSnappingPrimitives(viewPort));
        }
    }
}
