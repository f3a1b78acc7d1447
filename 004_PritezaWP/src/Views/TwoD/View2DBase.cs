/*
 * Base for a 2D view that stacks its drawing layers (grid, view content, tool overlay, static
 * tools overlay), holds the view state (zoom, offset, pixel size, grid step) and turns the
 * world-space shapes of those layers into pixel-space shapes. Changes to zoom, offset or pixel
 * size call Touch on every layer shape and refresh the grid layer. TransformShapes lets a change
 * tracker diff the layer contents, runs added, changed and re-indexed shapes through
 * ViewZoomOffsetHelper, and sorts the output into new, changed and removed sets. Hit testing scans
 * every layer shape that has hit-testable tags and orders the hits by z-index. After each
 * transform pass, ShapesUpdated fires and then the queued frame-end actions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD
{
	/// <summary>
	/// TView is the concrete view type itself, so the tool manager and the behaviors are typed to
	/// the derived view.
	/// </summary>
	public abstract class View2DBase<TView> : ViewBase<TView>, IView2D where TView : View2DBase<TView>
	{
		private readonly AllLayers _layers;
		private readonly ZIndexer _layersIndexer;
		/// <summary>
		/// These three sets hold the output of the latest transform pass and are cleared at the
		/// start of the change-tracker callback.
		/// </summary>
		private readonly HashSet<IUiAdapterShape> _finalChangedShapes = new HashSet<IUiAdapterShape>();
		private readonly HashSet<IUiAdapterShape> _finalNewShapes = new HashSet<IUiAdapterShape>();
		private readonly HashSet<IUiAdapterShape> _finalRemovedUiShapes = new HashSet<IUiAdapterShape>();
		private readonly ChangeTracker<IUiAdapterShape> _layerChangeTracker = new ChangeTracker<IUiAdapterShape>();
		/// <summary>
		/// Holds the pixel-space shapes emitted by the transform visitor, not the world-space layer
		/// items.
		/// </summary>
		private readonly HashSet<IUiAdapterShape> _visibleShapes = new HashSet<IUiAdapterShape>();
		/// <summary>
		/// Actions queued by ExecuteOnceOnFrameEnd, run and cleared at the end of TransformShapes.
		/// </summary>
		private readonly List<Action> _frameEndActions = new List<Action>();
		protected readonly WeakEventHandle WeakEventHandle = new WeakEventHandle();
		/// <summary>
		/// Set to true when an animation starts and back to false once all animations have ended.
		/// </summary>
		protected readonly ReferencedBoolean SimpleDrawing;
		private ToolManager2D<TView> _toolManager;

		protected View2DBase(Framework framework, IUiAdapter uiAdapter) : base(framework, uiAdapter)
		{
			SimpleDrawing = new ReferencedBoolean();
			_toolManager = new ToolManager2D<TView>(new ToolBehaviorBase2D<TView>[0]);
			HitTestResults2D = new HitTestResult2D[0];
			ShapeEditSubscriptionManager = new ShapeEditSubscriptionManager();
			ZoomChanged = new WeakEvent<Action<float>>();
			_zoom = Settings.ScreenPixelSize / Distance.FromCM(1);
			_layersIndexer = new ZIndexer();

			// The layer stack has to exist before the tool manager is activated, and the manager
			// is activated before its static overlay is requested.
			_layers = new AllLayers(MakeViewDrawingLayer());
			_toolManager.OnActivate(GetToolContext());
			_layers.StaticToolsLayer = _toolManager.GetStaticToolsOverlay();

			AddSubscription(framework.Animator.AnimationStarted.Subscribe(WeakEventHandle, () => SimpleDrawingMode = true));
			AddSubscription(framework.Animator.AllAnimationsEnded.Subscribe(WeakEventHandle, () => SimpleDrawingMode = false));
		}

		public abstract EntityHighlightBehaviorBase<TView> GetHighlightBehavior();

		public abstract CoordinateSpace2d GetCoordinateSpace();

		protected abstract IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer();

		public HitTestResult2D[] HitTestResults2D { get; private set; }

		public ICollection<IUiAdapterShape> TransformedVisibleShapes
		{
			// Returns the live set, so callers see later passes update it.
			get { return _visibleShapes; }
		}

		public ICollection<IUiAdapterShape> VisibleShapes
		{
			// ToArray gives a snapshot of the untransformed layer items.
			get { return _layers.Items.ToArray(); }
		}

		public override void ReplaceBehaviors(params ToolBehaviorBase<TView>[] tools)
		{
			// The tool layer is swapped into slot 2 after the behaviors are replaced, and a
			// ToolChangeEvent then carries the new behavior types.
			Framework.UpdatesManager.ReplaceBehaviors(() =>
			{
				ToolManager.ReplaceBehaviors(tools);
				IDrawingLayer<IUiAdapterShape> toolLayer = _toolManager.GetToolOverlay();
				_layers.ToolLayer = toolLayer;
				ToolManager.EventBus.PushEvent(new ToolChangeEvent(tools.SelectArray(t => t.GetType())));
			});
		}

		public override ToolManager<TView> ToolManager
		{
			get { return _toolManager; }
		}

		protected IUpdatesManager UpdatesManager
		{
			get { return Framework.UpdatesManager; }
		}

		protected IDrawingLayer<IUiAdapterShape> ViewDrawingLayer
		{
			get { return _layers.BaseLayer; }
		}

		public virtual bool SimpleDrawingMode
		{
			get { return SimpleDrawing.Value; }
			set { SimpleDrawing.Value = value; }
		}

		public override void UpdateHitTest(ToolMouseEvent e)
		{
			UpdateHitTestImpl(e.World2DPosition.ToNativeUnits());
		}

		public override void UpdateHitTest(TouchEvent e)
		{
			UpdateHitTestImpl(e.World2DPosition.ToNativeUnits());
		}

		/// <summary>
		/// A shape with several hit-testable tags adds one result per matching tag, and the
		/// tolerance is converted from screen to world units at the current zoom. PickableShapeTag
		/// supplies the datamodel object, other tags give a null object. The previous results are
		/// replaced on every call.
		/// </summary>
		private void UpdateHitTestImpl(Float2 pointPosition)
		{
			var unsortedHitTest = new List<HitTestResult2D>();
			foreach (IUiAdapterShape shape in AllShapes)
			{
				foreach (var tag in shape.Tags)
				{
					var shapeTag = tag as HitTestableShapeTag;
					if (shapeTag != null)
					{
						if (shape.Shape.ContainsPoint(pointPosition, CoordinateSpaceConverter.ScreenToWorld(shapeTag.Tolerance, Zoom).ToNativeUnits()))
						{
							var pickableShapeTag = shapeTag as PickableShapeTag;
							unsortedHitTest.Add(pickableShapeTag != null
								? new HitTestResult2D(pickableShapeTag.DatamodelObject, shape)
								: new HitTestResult2D(null, shape));
						}
					}
				}
			}
			HitTestResults2D = SortHitTestResult(unsortedHitTest);
		}

		/// <summary>
		/// Sorts the list in place with the z-index comparer; List.Sort is not stable, so hits with
		/// equal z-index may come out in any order.
		/// </summary>
		protected virtual HitTestResult2D[] SortHitTestResult(List<HitTestResult2D> unsortedHitTest)
		{
			var comparer = new HitTestResultZIndexComparer();
			unsortedHitTest.Sort(comparer);
			return unsortedHitTest.ToArray();
		}

		public AnimatableScaleOffset AnimatableScaleOffset
		{
			get { return new AnimatableScaleOffset(Zoom, CoordinateSpaceConverter.WorldOffsetToPixelOffset(ViewOffset, Zoom)); }
			// _zoom is assigned first because the pixel offset is converted back to a world offset
			// using the new zoom. ZoomChanged is raised even if the zoom did not change.
			set
			{
				_zoom = value.Zoom;
				_viewOffset = CoordinateSpaceConverter.PixelOffsetToWorldOffset(value.PixelOffset, _zoom);
				ZoomChanged.Raise(t => t(_zoom));

				TouchAllShapes();
				Refresh();
			}
		}

		public ICollection<IUiAdapterShape> AllNewShapes
		{
			get { return _finalNewShapes; }
		}

		public ICollection<IUiAdapterShape> AllChangedShapes
		{
			get { return _finalChangedShapes; }
		}

		private Float2 _pixelSize;

		public override Float2 PixelSize
		{
			get { return _pixelSize; }
			set
			{
				// Equal sizes return early, so nothing is touched or refreshed.
				if (_pixelSize == value)
					return;

				_pixelSize = value;

				TouchAllShapes();
				Refresh();
			}
		}

		public IEnumerable<IUiAdapterShape> AllShapes
		{
			get { return _layers.Items; }
		}

		private Distance _gridStep = Settings.SmallGridLineStep;

		public Distance GridStep
		{
			get { return _gridStep; }
			set
			{
				// Compared within NativeEpsilon. A new step only refreshes the grid layer and does
				// not touch the shapes.
				if (_gridStep.EpsilonEquals(value, Distance.NativeEpsilon))
					return;
				_gridStep = value;
				Refresh();
			}
		}

		public ShapeEditSubscriptionManager ShapeEditSubscriptionManager { get; private set; }

		private bool _showGrid;

		public bool ShowGrid
		{
			get { return _showGrid; }
			set
			{
				if (_showGrid == value)
					return;
				_showGrid = value;
				// Turning the grid on builds a fresh grid layer in slot 0; turning it off clears
				// that slot.
				_layers.GridLayer = ShowGrid ? GetGridDrawingLayer() : null;
				Refresh();
			}
		}

		private Distance2 _viewOffset;

		public Distance2 ViewOffset
		{
			get { return _viewOffset; }
			set
			{
				// No equality check: every assignment touches all shapes.
				_viewOffset = value;

				TouchAllShapes();
				Refresh();
			}
		}

		private float _zoom;

		public float Zoom
		{
			get { return _zoom; }
			set
			{
				_zoom = value;

				TouchAllShapes();
				ZoomChanged.Raise(t => t(value));
				Refresh();
			}
		}

		public WeakEvent<Action<float>> ZoomChanged { get; private set; }

		IToolManager2D IView2D.ToolManager2D
		{
			get { return _toolManager; }
		}

		private long _renderIteration;

		public long RenderIteration
		{
			get { return _renderIteration; }
		}

		internal virtual GridDrawingLayer GetGridDrawingLayer()
		{
			return new GridDrawingLayer(Settings.LargeGridColor, Settings.SmallGridColor);
		}

		public void TransformShapes()
		{
			// Incremented on every call, whether or not anything changed.
			_renderIteration++;
			using (Measure.Do("2d view shapes transform", TimeSpan.FromSeconds(1)))
			{
				var all = _layers.Items;
				_layerChangeTracker.Update(all, info =>
				{
					_finalRemovedUiShapes.Clear();
					_finalNewShapes.Clear();
					_finalChangedShapes.Clear();

					// Changed items are handled like added ones: the indexer gets them together
					// with the removed items and returns the shapes whose z-index moved, and those
					// also need transforming.
					var added = info.AddedItems.Concat(info.ChangedItems).ToList();
					var indexChanged = _layersIndexer.Update(added, info.RemovedItems);

					var collector = new ShapesCollector();
					var viewZoomOffsetHelper = new ViewZoomOffsetHelper(collector, ViewOffset, PixelSize, Zoom, GridStep);
					// Distinct keeps a shape that is both changed and re-indexed from being
					// visited twice.
					foreach (var shape in added.Concat(indexChanged).Distinct()) shape.Visit(viewZoomOffsetHelper);
					var newShapes = info.AddedItems.ToHashSet();
					foreach (var shape in collector.Shapes)
					{
						if (newShapes.Contains(shape))
						{
							_finalNewShapes.Add(shape);
							_visibleShapes.Add(shape);
						}
						else
						{
							// Remove then Add, because HashSet.Add keeps the existing equal
							// element; this stores the new instance.
							_visibleShapes.Remove(shape);
							_visibleShapes.Add(shape);
							_finalChangedShapes.Add(shape);
						}
					}

					foreach (var removed in info.RemovedItems)
					{
						_finalRemovedUiShapes.Add(removed);
						_visibleShapes.Remove(removed);
						// Removed shapes stop listening for changes so they are not reported
						// again.
						removed.UnsubscribeFromChangeNotifiers();
					}
				});
			}

			OnShapesUpdated();

			// Count is read on every iteration, so an action queued by another action still runs
			// in this pass; Clear then drops all of them.
			for (int i = 0; i < _frameEndActions.Count; i++)
				_frameEndActions[i]();
			_frameEndActions.Clear();
		}

		public void ExecuteOnceOnFrameEnd(Action frameEndAction)
		{
			_frameEndActions.Add(frameEndAction);
		}

		/// <summary>
		/// Projects the 3D point into the view's 2D space, then converts it to screen coordinates
		/// with the current zoom and offset, then to pixels.
		/// </summary>
		public override PointEventPosition CalculateWorldPosition(Distance3 worldSpacePosition)
		{
			var world2DPosition = GetCoordinateSpace().Project(worldSpacePosition);
			var screenSpacePosition = CoordinateSpaceConverter.WorldToScreen(world2DPosition, Zoom, ViewOffset);
			var pixelSpacePosition = ScreenToPixel(screenSpacePosition);
			return new PointEventPosition(screenSpacePosition, worldSpacePosition, pixelSpacePosition);
		}

		public override PointEventPosition CalculateWorldPosition(Distance2 world2DSpacePosition)
		{
			var pixelSpacePosition = CoordinateSpaceConverter.WorldToPixel(world2DSpacePosition, Zoom, ViewOffset);
			var worldSpacePosition = GetCoordinateSpace().ToGlobalSpace(world2DSpacePosition);
			return new PointEventPosition(world2DSpacePosition, worldSpacePosition, pixelSpacePosition);
		}

		/// <summary>
		/// Pixel to screen to 2D world, then lifted to 3D through the coordinate space.
		/// </summary>
		public override PointEventPosition CalculateWorldPosition(Float2 pixelSpacePosition)
		{
			var screenSpacePosition = PixelToScreen(pixelSpacePosition);
			var world2DPosition = ScreenToWorld(screenSpacePosition);
			var worldSpacePosition = GetCoordinateSpace().ToGlobalSpace(world2DPosition);
			return new PointEventPosition(world2DPosition, worldSpacePosition, pixelSpacePosition);
		}

		public ICollection<IUiAdapterShape> AllShapesRemoved
		{
			get { return _finalRemovedUiShapes; }
		}

		public event Action ShapesUpdated;


		private Distance2 ScreenToWorld(Distance2 screenPosition)
		{
			return CoordinateSpaceConverter.ScreenToWorld(screenPosition, Zoom, ViewOffset);
		}

		protected void OnShapesUpdated()
		{
			var shapeUpdated = ShapesUpdated;
			if (shapeUpdated != null)
				shapeUpdated();
		}

		private Distance2 PixelToWorld(Float2 position)
		{
			return CoordinateSpaceConverter.PixelToWorld(position, Zoom, ViewOffset);
		}

		private Distance2 PixelToScreen(Float2 position)
		{
			return CoordinateSpaceConverter.PixelToScreen(position);
		}

		private Float2 ScreenToPixel(Distance2 position)
		{
			return CoordinateSpaceConverter.ScreenToPixel(position);
		}

		/// <summary>
		/// Only the grid layer needs an explicit refresh; shapes are refreshed by touching them.
		/// </summary>
		private void Refresh()
		{
			RefreshGridLayer();
		}

		private void RefreshGridLayer()
		{
			if (_layers.GridLayer != null)
				_layers.GridLayer.Refresh();
		}

		private void TouchAllShapes()
		{
			foreach (IUiAdapterShape shape in _layers.Items)
				shape.Touch();
		}

		/// <summary>
		/// Fixed slots: 0 grid, 1 view content, 2 tool overlay, 3 static tools overlay. Each setter
		/// removes the existing child in its slot before adding the new one, and null leaves the
		/// slot empty.
		/// </summary>
		private class AllLayers : CompositeDrawingLayer2D
		{
			public AllLayers(IDrawingLayer<IUiAdapterShape> viewDrawingLayer)
			{
				Name = "floor view all layers";
				BaseLayer = viewDrawingLayer;
			}

			public IDrawingLayer<IUiAdapterShape> BaseLayer
			{
				get { return GetChildNode(1); }
				set
				{
					if (GetChildNode(1) != null)
						RemoveChildNode(1);
					if (value != null)
						AddChildNode(1, value);
				}
			}

			public GridDrawingLayer GridLayer
			{
				get { return (GridDrawingLayer)GetChildNode(0); }
				set
				{
					if (GetChildNode(0) != null)
						RemoveChildNode(0);
					if (value != null)
						AddChildNode(0, value);
				}
			}

			public IDrawingLayer<IUiAdapterShape> ToolLayer
			{
				get { return GetChildNode(2); }
				set
				{
					if (GetChildNode(2) != null)
						RemoveChildNode(2);
					if (value != null)
						AddChildNode(2, value);
				}
			}

			public IDrawingLayer<IUiAdapterShape> StaticToolsLayer
			{
				get { return GetChildNode(3); }
				set
				{
					if (GetChildNode(3) != null)
						RemoveChildNode(3);
					if (value != null)
						AddChildNode(3, value);
				}
			}
		}
	}
}
