/*
 * Fills the wall highlighting contract for the wall view with members that do nothing: no shape is
 * changed, and the hover query reports false.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    /// <summary>
    /// Every override is empty, so the wall view shows no wall highlights through this helper.
    /// </summary>
    public class WallViewWallHighlightHelper : WallHighlightHelperBase<WallView.WallView>
    {
        #region Constructors

        public WallViewWallHighlightHelper()
        {
        }

        #endregion
        #region WallHighlightHelperBase<WallView.WallView> overrides

        /// <summary>
        /// Returns false without looking at its arguments.
        /// </summary>
        public override bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            return false;
        }

        public override void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
        }

        public override void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
        }

        public override void RemoveHighlights()
        {
        }

        #endregion
    }
}
