/*
 * Turns clicks and taps in the 3D view into selection requests. A mouse-down stores the pixel
 * position. A left-button mouse-up within a tolerance of 1 of that position, or a tap, runs
 * PickItem unless selection is locked. PickItem walks the view's hit-test results and queues the
 * first selectable datamodel item that passes the current type filter, or queues a deselect when
 * none qualifies. The filter is taken from pick-filter change events on the bus, and removing the
 * selected entity queues a deselect.
 */
using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class EntitySelectBehavior3D : ToolBehaviorBase3D
    {
        #region Variables

        /// <summary>
        /// Recognizes pick-filter change events among all bus events handled in OnEvent.
        /// </summary>
        private readonly TypeMatcher<IEvent, ThreeDViewPickFilterChangeEvent> _typeChangeMatcher = new TypeMatcher<IEvent, ThreeDViewPickFilterChangeEvent>();

        /// <summary>
        /// Pixel position of the last mouse-down, compared on mouse-up to tell a click from a drag.
        /// </summary>
        private Float2 _startPosition;

        /// <summary>
        /// Set from ThreeDViewPickFilterChangeEvent. An empty Item array means that no type
        /// restriction applies.
        /// </summary>
        private PickFilter _typeFilter;

		#endregion

		public EntitySelectBehavior3D()
		{
        }

        #region ToolBehaviorBase3D Overrides

        protected override void OnActivate()
        {
            base.OnActivate();

            Context.UpdatesManager.Aperture.Removed.SubscribeTo(this, OnEntityRemoved);
            Context.UpdatesManager.Mural.Removed.SubscribeTo(this, OnEntityRemoved);
            Context.UpdatesManager.Wall.Removed.SubscribeTo(this, OnEntityRemoved);
            Context.UpdatesManager.RoomObject.Removed.SubscribeTo(this, OnEntityRemoved);
            Context.UpdatesManager.Region.Removed.SubscribeTo(this, OnEntityRemoved);
            Context.UpdatesManager.RoofBevel.Removed.SubscribeTo(this, OnEntityRemoved);
        }

        /// <summary>
        /// Generic, so one handler fits each Removed event's item type. Deselect is queued, not
        /// done immediately.
        /// </summary>
        private void OnEntityRemoved<T>(T removedObject)
        {
            if (ReferenceEquals(Context.SelectionManager.Selection, removedObject))
            {
                Context.SelectionManager.QueueForDeselect();
            }
        }

        public override void OnMouseDown(Input.ToolMouseEvent e)
        {
            _startPosition = e.PixelPosition;
        }

        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            ThreeDViewPickFilterChangeEvent changeEvent;
            if (_typeChangeMatcher.TryMatch(busEvent, out changeEvent))
            {
                _typeFilter = changeEvent.Item;
            }
        }

        public override void OnMouseUp(Input.ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            if (Context.IsSelectionLocked)
            {
                return;
            }

            // A press that moved more than the tolerance is a drag and picks nothing: down at
            // (100,100) and up at (110,100) returns here.
            if (!_startPosition.EpsilonEquals(e.PixelPosition, 1))
            {
                return;
            }

            if (e.ChangedButton.Has(Input.MouseButton.Left))
            {
                PickItem();
            }
        }

        public override void OnTap(Input.TouchEvent e)
        {
            base.OnTap(e);

            if (Context.IsSelectionLocked)
            {
                return;
            }

            PickItem();
        }

        private void PickItem()
        {
            // Results are checked in the order the view gives them, and the first qualifying item
            // wins.
            foreach (var baseInfo in Context.View.HitTestResults3D)
            {
                var itemCarrier = baseInfo.BoundObject.GetComponentOfType<ItemCarrierComponent>();

                if (itemCarrier == null)
                {
                    continue;
                }

                // With a non-empty filter, the item's exact runtime type must be listed, so an
                // unlisted subclass is skipped.
                if (_typeFilter.Item.Length > 0 && _typeFilter.Item.All(t => t != itemCarrier.DatamodelItem.GetType()))
                {
                    continue;
                }

                var pickableItem = itemCarrier.DatamodelItem as IPickableItem;
                if (pickableItem == null || !pickableItem.IsSelectable)
                {
                    continue;
                }

                Context.Framework.SelectionManager.QueueForSelection(pickableItem);
                // Return so that only one item is queued and the deselect below is not reached.
                return;
            }
            // Reached when no result qualifies, including an empty hit list, so clicking empty
            // space clears the selection.
            Context.Framework.SelectionManager.QueueForDeselect();
        }

        #endregion // ToolBehaviorBase3D Overrides
    }
}
