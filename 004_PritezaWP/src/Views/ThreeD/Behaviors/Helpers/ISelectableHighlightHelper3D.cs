using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    /// <summary>
    /// Interface to calculate/draw highlights on objects.
    /// </summary>
    public interface ISelectableHighlightHelper3D
    {
        /// <summary>
        /// Highlights objects which are selected.
        /// </summary>
        /// <param name="selectedObject">Selected object</param>
        void HighlightSelected(SceneObject selectedObject);
        /// <summary>
        /// Returns the layer the highlights are drawn into, so callers can show or clear them as a
        /// whole.
        /// </summary>
        SimpleDrawingLayer3D GetDrawingLayer();
    }
}
