/*
 * Selects the topmost selectable hit item on left mouse up or tap, and queues a deselect when
 * nothing selectable was hit. It also queues a deselect when the selected wall, mural, aperture,
 * room object, region or roof bevel is removed.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
	public class EntitySelectBehavior2D< TView > : ToolBehaviorBase2D< TView > where TView : View2DBase< TView >
	{
		public EntitySelectBehavior2D()
		{
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			Context.UpdatesManager.Wall.Removed.SubscribeTo( this, OnEntityRemoved );
			Context.UpdatesManager.Mural.Removed.SubscribeTo( this, OnEntityRemoved );
			Context.UpdatesManager.Aperture.Removed.SubscribeTo( this, OnEntityRemoved );
			Context.UpdatesManager.RoomObject.Removed.SubscribeTo( this, OnEntityRemoved );
			Context.UpdatesManager.Region.Removed.SubscribeTo( this, OnEntityRemoved );
			Context.UpdatesManager.RoofBevel.Removed.SubscribeTo( this, OnEntityRemoved );
		}

		public override void OnMouseUp( ToolMouseEvent e )
		{
			base.OnMouseUp( e );

			if( e.ChangedButton == MouseButton.Left )
			{
				TrySelectObject();
			}
		}

		public override void OnTap( TouchEvent e )
		{
			base.OnTap( e );

			TrySelectObject();
		}

		/// <summary>
		/// Compares by reference with the current selection of type `T`, so removing a different
		/// entity of the same type leaves the selection alone.
		/// </summary>
		private void OnEntityRemoved < T >( T entity ) where T : class
		{
			if( ReferenceEquals( Context.SelectionManager.GetSelection< T >(), entity ) )
			{
				Context.SelectionManager.QueueForDeselect();
			}
		}

		protected virtual void TrySelectObject( )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}

			if( Context.View.HitTestResults2D != null && Context.View.HitTestResults2D.Length > 0 )
			{
				var res = Context.View.HitTestResults2D.FindResultsWithDatamodelItems();

				// Walks from the last, topmost result downward and queues the first selectable
				// item, returning before the deselect below.
				for( int i = res.Length - 1; i >= 0; --i )
				{
					if( !res[ i ].DatamodelItem.IsSelectable )
						continue;

					Context.SelectionManager.QueueForSelection( res[ i ].DatamodelItem );
					return;
				}
			}
			// Reached when there are no results or none is selectable; a locked selection returns
			// earlier and keeps the selection unchanged.
			Context.SelectionManager.QueueForDeselect();
		}
	}
}
