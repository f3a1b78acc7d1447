using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers
{
	/// <summary>
	/// Interface to calculate/draw highlights on objects.
	/// </summary>
	public interface IHoverableHighlightHelper
	{
		/// <summary>
		/// Highlights the wall the mouse is currently hovering over in the scene.
		/// </summary>
		/// <param name="datamodelItem">The datamodel item which is currently hovered.</param>
		/// <param name="shapes">The shapes enumeration.</param>
		void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes);

		/// <summary>
		/// Removes highlights for objects which are currently not hovered.
		/// </summary>
		void RemoveHighlights();
	}

	/// <summary>
	/// Interface to calculate/draw highlights on objects.
	/// </summary>
	/// <seealso cref="IHoverableHighlightHelper" />
	public interface ISelectableHighlightHelper : IHoverableHighlightHelper
	{
		/// <summary>
		/// Highlights objects which are selected and hovered.
		/// </summary>
		/// <param name="selectedObject">Selected object</param>
		/// <param name="shapes">The shapes enumeration.</param>
		bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes);

		/// <summary>
		/// Highlights objects which are selected.
		/// </summary>
		/// <param name="selectedObject">Selected object</param>
		void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes);
	}
}
