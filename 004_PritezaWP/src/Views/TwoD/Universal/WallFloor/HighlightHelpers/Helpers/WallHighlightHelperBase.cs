/*
 * Declares the highlighting contract for walls, both for a selected object and for hover, with
 * every member left to subclasses.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public abstract class WallHighlightHelperBase<TView> : ISelectableHighlightHelper, IHoverableHighlightHelper
        where TView : View2DBase<TView>
    {
        /// <summary>
        /// Each derived class decides what the returned flag means and when it is set.
        /// </summary>
        public abstract bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes);
        public abstract void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes);
        public abstract void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes);
        public abstract void RemoveHighlights();
    }
}
