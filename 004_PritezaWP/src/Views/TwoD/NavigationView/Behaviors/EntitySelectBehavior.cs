/*
 * Picks what a click selects in the navigation view: the first selectable data model item found
 * when scanning hit results from the end, and on hand-held devices only walls. When no item
 * qualifies, the selection is cleared.
 */
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using GalmeRel._2d.Priteza.Geom2D;

namespace Priteza.WP.Views.TwoD.NavigationView.Behaviors
{
    public class EntitySelectBehavior : EntitySelectBehavior2D<NavigationView>
    {
        protected override void TrySelectObject()
        {
            // A locked selection returns before both selection and deselection, so nothing
            // changes.
            if (Context.IsSelectionLocked) return;

            if (Context.View.HitTestResults2D.Length > 0)
            {
                var items = Context.View.HitTestResults2D.FindResultsWithDatamodelItems();
                for (var i = items.Length - 1; i >= 0; i--)
                {
                    if (!items[i].DatamodelItem.IsSelectable) continue;
                    if (Settings.IsHandHeldDevice && !(items[i].DatamodelItem is Wall)) continue;

                    Context.SelectionManager.QueueForSelection(items[i].DatamodelItem);
                    return;
                }
            }
            Context.SelectionManager.QueueForDeselect();
        }
    }
}
