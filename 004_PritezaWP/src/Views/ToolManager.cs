/*
 * Base tool manager that forwards input from the frontend to every behavior from GetAllBehaviors.
 * For most pointer events it first converts the raw event into world and snapped positions and
 * refreshes the view's hit test. After that it dispatches to each behavior in order. The latest
 * mouse and touch events are cached, so the hit test can be redone when the selection changes.
 * Events pushed on the owned EventBus are passed to every behavior's OnEvent. Subclasses supply
 * the ToolContext and may override Snap, ClearSnappingOverlay and RefreshHighlight.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Priteza.WP.Views.Input;

namespace Priteza.WP.Views
{
	public abstract class ToolManager : IToolManager, IWeakEventHandleOwner
	{
		protected abstract ToolContext ToolContext { get; }

		public abstract IEnumerable<ToolBehaviorBase> GetAllBehaviors();

		private readonly EventBus _eventBus = new EventBus();
		/// <summary>
		/// Cached so that OnSelectionChanged and RefreshHitTestFromCache can hit-test again without
		/// new input.
		/// </summary>
		private ToolMouseEvent _lastMouseEvent;
		private TouchEvent _lastTouchEvent;

		public ToolManager()
		{
			// Subscribed for the manager's lifetime, so each push reaches all current behaviors.
			_eventBus.EventPushed += EventBusOnEventPushed;
			Handle = new WeakEventHandle();
		}

		public EventBus EventBus { get { return _eventBus; } }

		public WeakEventHandle Handle { get; private set; }

		private void EventBusOnEventPushed(IEvent busEvent)
		{
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnEvent(busEvent);
			}
		}

		/// <summary>
		/// The hit test is redone only from a cached mouse event, since the selection change may
		/// alter what is hit. The highlight refresh runs in either case.
		/// </summary>
		protected void OnSelectionChanged()
		{
			if (_lastMouseEvent != null)
			{
				ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			}
			RefreshHighlight();
		}

		public virtual void RefreshHighlight()
		{
		}

		public void OnDeactivate()
		{
			if (ToolContext != null)
			{
				foreach (var tool in GetAllBehaviors())
				{
					tool.OnDeactivate();
				}
			}

			// Unsubscribes the weak-event handle after the behaviors are deactivated, which drops
			// the selection subscriptions made by the typed manager.
			Handle.UnsubscribeAll();
		}

		/// <summary>
		/// Snaps, refreshes the hit test and dispatches on every drag phase. The snapping overlay
		/// is cleared only in the End phase, so it stays visible while the drag goes on.
		/// </summary>
		public void OnDrag(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastTouchEvent);

			foreach (var tool in GetAllBehaviors())
			{
				tool.OnDrag(_lastTouchEvent);
			}

			if (e.Phase == TouchPhase2.End)
			{
				ClearSnappingOverlay();
			}
		}

		public void OnDrag2Fingers(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastTouchEvent);

			foreach (var tool in GetAllBehaviors())
			{
				tool.OnDrag2Fingers(_lastTouchEvent);
			}

			if (e.Phase == TouchPhase2.End)
			{
				ClearSnappingOverlay();
			}
		}

		public void OnDrag3Fingers(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastTouchEvent);

			foreach (var tool in GetAllBehaviors())
			{
				tool.OnDrag3Fingers(_lastTouchEvent);
			}

			if (e.Phase == TouchPhase2.End)
			{
				ClearSnappingOverlay();
			}
		}

		public void OnKeyDown(KeyboardEvent e)
		{
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnKeyDown(e);
			}
		}

		public void OnKeyUp(KeyboardEvent e)
		{
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnKeyUp(e);
			}
			// NOTE Many tools won't change the SnappingOverlay when they finish - release the snapping overlay by default
			ClearSnappingOverlay();
		}

		public void OnMouseDown(FrontendMouseEvent e)
		{
			_lastMouseEvent = CalculateMouseEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnMouseDown(_lastMouseEvent);
			}
		}

		public void OnMouseMove(FrontendMouseEvent e)
		{
			// Measure.Do wraps the whole handler with a one-second TimeSpan.
			using(Measure.Do("OnMouseMove", TimeSpan.FromSeconds(1d)))
			{
			_lastMouseEvent = CalculateMouseEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnMouseMove(_lastMouseEvent);
			}
			}
		}
		public void OnMouseScroll(FrontendMouseEvent e)
		{
			_lastMouseEvent = CalculateMouseEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnMouseScroll(_lastMouseEvent);
			}
		}

		public void OnMouseUp(FrontendMouseEvent e)
		{
			_lastMouseEvent = CalculateMouseEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnMouseUp(_lastMouseEvent);
			}
			// NOTE Many tools won't change the SnappingOverlay when they finish - release the snapping overlay by default
			ClearSnappingOverlay();
		}

		/// <summary>
		/// Unlike tap and drag, double tap does not refresh the hit test, and the overlay is
		/// cleared after every call.
		/// </summary>
		public void OnDoubleTap(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnDoubleTap(_lastTouchEvent);
			}
			ClearSnappingOverlay();
		}

		/// <summary>
		/// Pinch also skips the hit-test refresh and clears the overlay every time.
		/// </summary>
		public void OnPinch(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnPinch(_lastTouchEvent);
			}
			ClearSnappingOverlay();
		}

		public void OnTap(TouchEvent e)
		{
			_lastTouchEvent = CalculateTouchEventPosition(e);
			ToolContext.WeakView.UpdateHitTest(_lastTouchEvent);

			foreach (var tool in GetAllBehaviors())
			{
				tool.OnTap(_lastTouchEvent);
			}
			ClearSnappingOverlay();
		}

		public void OnTick()
		{
			foreach (var tool in GetAllBehaviors())
			{
				tool.OnTick();
			}
		}

		/// <summary>
		/// Resolves the pixel position to world coordinates through the view, then applies Snap.
		/// Both the raw and snapped results are published to GlobalWatches. Returns null when
		/// ToolContext is null.
		/// </summary>
		private ToolMouseEvent CalculateMouseEventPosition(FrontendMouseEvent e)
		{
			if (ToolContext == null)
				return null;

			var position = ToolContext.WeakView.CalculateWorldPosition(e.PixelSpacePosition);
			var snappedPosition = Snap(position);

			GlobalWatches.Set("position pixel:", position.PixelPosition);
			GlobalWatches.Set("position world 2d:", position.World2DPosition);
			GlobalWatches.Set("position world:", position.WorldPosition);

			GlobalWatches.Set("snapped position pixel:", snappedPosition.PixelPosition);
			GlobalWatches.Set("snapped position world 2d:", snappedPosition.World2DPosition);
			GlobalWatches.Set("snapped position world:", snappedPosition.WorldPosition);

			return new ToolMouseEvent(e.ChangedButton, e.Pressed, e.ScrollDelta, position, snappedPosition);
		}

		private TouchEvent CalculateTouchEventPosition(TouchEvent e)
		{
			// Snaps from the event's unsnapped position, so snapping does not build up over
			// repeated events.
			var position = Snap(e.UnsnappedPosition);
			return e.WithSnappedPosition(position);
		}

		/// <summary>
		/// The default returns the position unchanged. Subclasses override this to apply snapping.
		/// </summary>
		protected virtual PointEventPosition Snap(PointEventPosition position)
		{
			return position;
		}

		protected virtual void ClearSnappingOverlay()
		{
		}

		/// <summary>
		/// Prefers the cached mouse event and falls back to the cached touch event. With neither
		/// cached, it does nothing.
		/// </summary>
		protected void RefreshHitTestFromCache()
		{
			if (_lastMouseEvent != null)
			{
				ToolContext.WeakView.UpdateHitTest(_lastMouseEvent);
			}
			else if (_lastTouchEvent != null)
			{
				ToolContext.WeakView.UpdateHitTest(_lastTouchEvent);
			}
		}
	}
}
