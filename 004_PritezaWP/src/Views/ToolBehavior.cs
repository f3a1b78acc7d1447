/*
 * Base classes for tool behaviors. A behavior receives input callbacks that do nothing by default,
 * and it pushes events through a bus set by SetBus. It supplies snapping data and a movement
 * constraint, and has overlays for the 3D and 2D views. The generic layer adds a ToolContext,
 * which Activate must supply before Context can be read. The non-generic base holds the registered
 * snapping factories and a weak-event handle, and releases that handle on deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Annotations;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Snapping;
using GalmeRel;
using GalmeRel.Measurements;
using Float2 = GalmeRel.Float2;

namespace Priteza.WP.Views
{
	public abstract class ToolBehaviorBase<TView> : ToolBehaviorBase where TView : ViewBase<TView>
	{
		private ToolContext<TView> _context;

		protected ToolBehaviorBase()
		{
		}

		/// <summary>
		/// Stores the context before calling OnActivate, so overrides can already read Context.
		/// </summary>
		public void Activate([NotNull] ToolContext<TView> context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			_context = context;
			OnActivate();
		}

		protected virtual void OnActivate()
		{
		}

		protected ToolContext<TView> Context
		{
			get
			{
				// Any read before Activate throws instead of returning null.
				if (_context == null)
					throw new InvalidOperationException("Tool must be activated.");
				return _context;
			}
		}
	}

	public abstract class ToolBehaviorBase : IWeakEventHandleOwner
	{
		private readonly WeakEventHandle _handle = new WeakEventHandle();
		protected IEventSink EventSink;
		/// <summary>
		/// Filled by RegisterSnapping and returned as is by the default GetSnappingFactories.
		/// </summary>
		private readonly List<ISnappingFactory> _snappings = new List<ISnappingFactory>();

		protected ToolBehaviorBase()
		{
			Snap = false;
		}

		public bool Snap { get; protected set; }

		public WeakEventHandle Handle
		{
			get { return _handle; }
		}

		/// <summary>
		/// Combines the factories, the snapping points converted to native units, and the movement
		/// provider for this position. By default the points are empty and movement is free.
		/// </summary>
		public SnapInformation GetSnapInformation(PointEventPosition mousePosition)
		{
			return new SnapInformation(
				GetSnappingFactories(),
				GetSnappingPoints(mousePosition).Select(t => t.ToNativeUnits()).ToArray(),
				GetSnapMovementProvider(mousePosition));
		}

		public virtual IEnumerable<ISnappingFactory> GetSnappingFactories()
		{
			return _snappings;
		}

		protected virtual ISnapMovementProvider GetSnapMovementProvider(PointEventPosition mousePosition)
		{
			return new FreeMovementProvider();
		}

		protected virtual IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			yield break;
		}

		public virtual void OnAfterActivate()
		{
		}

		/// <summary>
		/// The handle is disposed after unsubscribing, so a behavior should not subscribe with it
		/// again after deactivation.
		/// </summary>
		public virtual void OnDeactivate()
		{
			Handle.UnsubscribeAll();
			Handle.Dispose();
		}

		public virtual void OnEvent(IEvent busEvent)
		{
		}

		public virtual void OnKeyDown(KeyboardEvent e)
		{
		}

		public virtual void OnKeyUp(KeyboardEvent e)
		{
		}

		public virtual void OnMouseDown(ToolMouseEvent e)
		{
		}

		public virtual void OnMouseMove(ToolMouseEvent e)
		{
		}

		public virtual void OnTap(TouchEvent e)
		{
		}

		public virtual void OnDrag(TouchEvent e)
		{
		}

		public virtual void OnDrag2Fingers(TouchEvent e)
		{
		}

		public virtual void OnDrag3Fingers(TouchEvent e)
		{
		}

		public virtual void OnPinch(TouchEvent e)
		{
		}

		public virtual void OnMouseScroll(ToolMouseEvent e)
		{
		}

		public virtual void OnMouseUp(ToolMouseEvent e)
		{
		}

		public virtual void OnDoubleTap(TouchEvent e)
		{
		}

		public virtual void OnTick()
		{
		}

		public void SetBus(IEventSink bus)
		{
			EventSink = bus;
		}

		protected void PushEvent(IEvent busEvent)
		{
			// Requires SetBus to have been called first. While EventSink is null this throws
			// NullReferenceException.
			this.EventSink.PushEvent(busEvent);
		}

		protected void RegisterSnapping(ISnappingFactory snappingFactory)
		{
			_snappings.Add(snappingFactory);
		}

		/// <summary>
		/// The default EmptyConstraint never reports a delta as constrained.
		/// </summary>
		public virtual IConstraint GetConstraint(PointEventPosition mousePosition)
		{
			return new EmptyConstraint();
		}
	}

	public abstract class ToolBehaviorBase3D : ToolBehaviorBase<View3D>
	{
		protected ToolBehaviorBase3D()
		{
		}

		public virtual IDrawingLayer<SceneObject> GetToolOverlay()
		{
			return EmptyDrawingLayer<SceneObject>.Instance;
		}
	}

	public abstract class ToolBehaviorBase2D<TView> : ToolBehaviorBase<TView> where TView : View2DBase<TView>
	{
		protected ToolBehaviorBase2D()
		{
		}

		public virtual IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return EmptyDrawingLayer<IUiAdapterShape>.Instance;
		}
	}
}
