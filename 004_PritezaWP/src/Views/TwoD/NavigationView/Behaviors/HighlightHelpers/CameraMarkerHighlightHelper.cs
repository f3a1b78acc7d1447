/*
 * Hover helper whose Highlight and RemoveHighlights do nothing, so items routed to it get no
 * highlight shapes and have nothing to clear.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;

namespace Priteza.WP.Views.TwoD.NavigationView.Behaviors.HighlightHelpers
{
    internal class CameraMarkerHighlightHelper : IHoverableHighlightHelper
    {
        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
        }

        public void RemoveHighlights()
        {
        }
    }
}
