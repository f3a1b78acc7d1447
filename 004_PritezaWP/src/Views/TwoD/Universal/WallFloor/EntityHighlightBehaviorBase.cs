/*
 * Routes pointer and touch events to per-type highlight helpers, so the hovered and selected items
 * are drawn highlighted. Each refresh removes hover and gizmo highlights, then picks one path. A
 * gizmo helper for the topmost hit type wins first. Otherwise, when the selection is under the
 * pointer, its helper may draw a selected-hover look. Otherwise the selection highlight is drawn,
 * then a hover highlight for the topmost hit type. Helpers are looked up by exact runtime type, so
 * a type that is neither ignored nor registered throws `KeyNotFoundException`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
	public class EntityHighlightBehaviorBase< TView > : ToolBehaviorBase2D< TView > where TView : View2DBase< TView >
	{
		/// <summary>
		/// The dictionaries start empty and are protected; subclasses register helpers keyed by
		/// concrete type, since lookups use `GetType()` and ignore base types.
		/// </summary>
		protected readonly Dictionary< Type, ISelectableHighlightHelper > Helpers = new Dictionary< Type, ISelectableHighlightHelper >();
		protected readonly Dictionary< Type, IHoverableHighlightHelper > GizmoHoverHelpers = new Dictionary< Type, IHoverableHighlightHelper >();

		protected readonly Dictionary< Type, IHoverableHighlightHelper > HoverHelpers = new Dictionary< Type, IHoverableHighlightHelper >();
		protected readonly List< Type > IgnoredTypes = new List< Type >();

		public EntityHighlightBehaviorBase()
		{
		}

		public override void OnMouseMove( ToolMouseEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}

			RefreshHighlights();

			base.OnMouseMove( e );
		}

		public override void OnMouseUp( ToolMouseEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}

			RefreshHighlights();

			base.OnMouseUp( e );
		}

		public override void OnMouseDown( ToolMouseEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}

			RefreshHighlights();
		}

		public override void OnMouseScroll( ToolMouseEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}
			RefreshHighlights();

			base.OnMouseScroll( e );
		}

		/// <summary>
		/// When locked, only the end of a drag clears hover highlights. When unlocked, a drag in
		/// progress shows gizmo and selection highlights. Every path ends by reapplying the
		/// selection highlight.
		/// </summary>
		public override void OnDrag( TouchEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				if( e.Phase == TouchPhase2.End )
				{
					this.RemoveAllHighlights();
				}
			}
			else
			{
				if( Context.View.HitTestResults2D == null )
					return;

				RemoveAllHighlights();

				if( e.Phase != TouchPhase2.End )
				{
					RefreshTouchHighlights();
				}
				else
				{
					HighlightSelection();
				}
			}
			HighlightSelection();
		}

		private void RefreshHighlights()
		{
			if( Context.View.HitTestResults2D == null )
			{
				return;
			}

			RemoveAllHighlights();

			// Hand-held devices skip gizmo, selected-hover and hover highlighting and get only the
			// selection highlight.
			if( Settings.IsHandHeldDevice == false )
			{
				if( HighlightGizmos() )
				{
					return;
				}

				// True when the current selection is among the hit items, that is, the pointer is
				// over the selected item.
				var selected = Context.View.HitTestResults2D.FindResultsWithDatamodelItems().ContainsObject( Context.SelectionManager.Selection );

				if( selected && !IgnoredTypes.Contains( Context.SelectionManager.Selection.GetType() ) )
				{
					var selectedType = Context.SelectionManager.Selection.GetType();

					ISelectableHighlightHelper helper = Helpers[ selectedType ];

					// A true result means the helper drew the selected-hover look, so the plain
					// selection and hover highlights are skipped.
					if( helper.HighlightSelectedHover( Context.SelectionManager.Selection, Context.View.AllShapes ) )
					{
						return;
					}
				}
			}

			HighlightSelection();

			if( !Settings.IsHandHeldDevice )
				HighlightHover();
		}

		private void RefreshTouchHighlights()
		{
			HighlightGizmos();
			HighlightSelection();
		}

		/// <summary>
		/// Callable without fresh hit-test results; in that case only the selection highlight is
		/// redrawn.
		/// </summary>
		public void RefreshCachedHighlight()
		{
			if( Context.View.HitTestResults2D == null )
			{
				RemoveAllHighlights();
				HighlightSelection();
			}
			else
			{
				RefreshHighlights();
			}
		}

		private void HighlightHover()
		{
			if( Context.View.HitTestResults2D.FindResultsWithDatamodelItems().Length <= 0 )
			{
				return;
			}

			var res = Context.View.HitTestResults2D.FindResultsWithDatamodelItems().Last();
			var type = res.DatamodelItem.GetType();

			if( IgnoredTypes.Contains( type ) )
			{
				return;
			}

			IHoverableHighlightHelper helper = HoverHelpers[ type ];

			// Among all hits of the topmost item's type, sorting by the z-height comparer and
			// taking the last picks the one highlighted.
			var sameType = Context.View.HitTestResults2D.FindResultsWithDatamodelItems().Where( item => item.DatamodelItem.GetType() == type ).ToList();

			var comparer = new HitTestResultZHeightComparer();

			sameType.Sort( comparer );

			helper.Highlight( sameType.Last().DatamodelItem, Context.View.AllShapes );
		}

		private void HighlightSelection()
		{
			if( Context.SelectionManager.Selection != null )
			{
				Type selectedType = Context.SelectionManager.Selection.GetType();

				if( IgnoredTypes.Contains( selectedType ) )
				{
					return;
				}

				var helper = Helpers[ selectedType ];

				helper.HighlightSelected( Context.SelectionManager.Selection, Context.View.AllShapes );
			}
		}

		/// <summary>
		/// Returns true only when the topmost hit type has a gizmo helper, which tells
		/// `RefreshHighlights` to stop there.
		/// </summary>
		private bool HighlightGizmos()
		{
			if( Context.View.HitTestResults2D.FindResultsWithDatamodelItems().Length > 0 )
			{
				var res = Context.View.HitTestResults2D.FindResultsWithDatamodelItems().Last();

				var type = res.DatamodelItem.GetType();

				if( IgnoredTypes.Contains( type ) )
					return false;

				if( GizmoHoverHelpers.ContainsKey( type ) )
				{
					var helper = GizmoHoverHelpers[ type ];

					helper.Highlight( res.DatamodelItem, Context.View.AllShapes );

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Selection helpers are not cleared here, so the selection highlight persists between
		/// refreshes.
		/// </summary>
		private void RemoveAllHighlights()
		{
			foreach( var helper in HoverHelpers )
			{
				helper.Value.RemoveHighlights();
			}

			foreach( var helper in GizmoHoverHelpers )
			{
				helper.Value.RemoveHighlights();
			}
		}
	}
}
