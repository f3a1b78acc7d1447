/*
 * Base for tools that create a region by pointer input. Left-button mouse events and touch drag
 * phases are turned into InputStarted, InputUpdate and InputEnded calls for subclasses.
 * CreateRegion combines the subclass's GetRegionArea with CurrentAffineTransform through the
 * factory, then commits a create command, announces the region and queues it for selection. Grid,
 * tiling-grid and region snapping are registered at construction, and only the pointer's world
 * position is offered for snapping. The overlay holds a square crosshair in slot 0 that follows
 * the pointer and is resized on zoom.
 */
using System.Collections.Generic;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using GalmeRel;
using GalmeRel.Measurements;
using Distance = GalmeRel.Measurements.Distance;


namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public abstract class RegionCreateBehavior : ToolBehaviorBase2D<RegionView>
	{
		private readonly RegionFactory _regionFactory;
		/// <summary>
		/// Composite overlay: slot 0 holds the crosshair, and subclasses may place their own layers
		/// at other indices.
		/// </summary>
		protected readonly ToolDrawingLayer BehaviorDrawingLayer;
		/// <summary>
		/// Subclasses must set this before calling CreateRegion; it is passed to the factory as is.
		/// </summary>
		protected AffineTransform CurrentAffineTransform;

		/// <summary>
		/// Gets the area of the new region based on the drawn creation gizmos
		/// </summary>
		/// <returns>The <see cref="Area"/> of the new region</returns>
		protected abstract Area GetRegionArea();

		/// <summary>
		/// Gets called on mouse move/drag update/frame update.
		/// </summary>
		/// <param name="world2DPosition">The current position of the mouse.</param>
		protected abstract void InputUpdate(Distance2 world2DPosition);

		/// <summary>
		/// Gets called on MouseDown/TouchStart.
		/// </summary>
		/// <param name="worl2DPosition">The current position of the mouse.</param>
		protected abstract void InputStarted(Distance2 worl2DPosition);

		/// <summary>
		/// Gets called on MouseUp/TouchEnd.
		/// </summary>
		/// <param name="worl2DPosition">The current position of the mouse.</param>
		protected abstract void InputEnded(Distance2 worl2DPosition);

		protected RegionCreateBehavior(RegionFactory factory)
		{
			BehaviorDrawingLayer = new ToolDrawingLayer();
			CurrentAffineTransform = new AffineTransform();

			_regionFactory = factory;

			RegisterSnapping(new GridSnappingFactory());
			// The region lists are fetched through lambdas, so snapping sees the face's regions at
			// the moment it runs rather than at construction.
			RegisterSnapping(new TilingGridSnappingFactory(
				() => true,
				() => Context.View.Face.GetRegionsOfType<TiledSurfaceRegion>()));

			RegisterSnapping(new RegionSnappingFactory(
				() => true,
				() => Context.View.Face.GetRegionsOfType<SurfaceRegion>()));
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// Rebuilding the crosshair on zoom keeps its on-screen size fixed without waiting for
			// a pointer event.
			this.SubscribeTo(Context.View.ZoomChanged, f =>
			{
				BehaviorDrawingLayer.UpdateZoom(f);
			});

			Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;

			Snap = true;
		}

		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			return new[] { mousePosition.World2DPosition };
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();

			Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
		}

		protected void CreateRegion()
		{
			var region = _regionFactory.MakeRegion(GetRegionArea(), CurrentAffineTransform);

			var command = new CreateRegionCommand(region, Context.View.Face, false);

			Context.CommandsAcceptor.DoAndCommit(command);

			PushEvent(new CrossBehaviorInteractionEvents.RegionCreateBehaviorDeactivateEvent(region));

			Context.SelectionManager.QueueForSelection(region);
		}

		public override void OnDrag(TouchEvent e)
		{
			// The crosshair follows the finger in every phase, including start and end.
			BehaviorDrawingLayer.UpdateCrosshair(e.World2DPosition, Context.View.Zoom);

			if (e.Phase == TouchPhase2.Start)
			{
				InputStarted(e.World2DPosition);
			}
			else if (e.Phase == TouchPhase2.Move)
			{
				InputUpdate(e.World2DPosition);
			}
			else if (e.Phase == TouchPhase2.End)
			{
				InputEnded(e.World2DPosition);
			}
		}

		public override void OnMouseDown(ToolMouseEvent e)
		{
			// Presses start only with the left button; release checks the changed button, so
			// letting go of another button while left is held does not end input.
			if (!e.Pressed.Has(MouseButton.Left))
			{
				return;
			}

			InputStarted(e.World2DPosition);
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			if (!e.ChangedButton.Has(MouseButton.Left))
			{
				return;
			}

			InputEnded(e.World2DPosition);
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			// Moves are forwarded whether or not a button is down, so subclasses must ignore
			// updates outside an active drag themselves.
			base.OnMouseMove(e);
			BehaviorDrawingLayer.UpdateCrosshair(e.World2DPosition, Context.View.Zoom);

			InputUpdate(e.World2DPosition);
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return BehaviorDrawingLayer;
		}

		protected class ToolDrawingLayer : CompositeDrawingLayer2D
		{
			private readonly IUiAdapterShape<PolygonShape> _crosshairShape;
			/// <summary>
			/// Kept so UpdateZoom can redraw the crosshair at its last position.
			/// </summary>
			private Distance2 _crosshairPosition;

			public ToolDrawingLayer()
			{
				var simpleLayer = new SimpleDrawingLayer2D();
				this[0] = simpleLayer;

				_crosshairShape = CreateCrosshair();
				simpleLayer.AddItem(_crosshairShape);

				_crosshairPosition = new Distance2();
			}

			public void UpdateZoom(float zoom)
			{
				UpdateCrosshair(_crosshairPosition, zoom);
			}

			public void UpdateCrosshair(Distance2 mousePosition, float zoom)
			{
				// Converts the configured screen side length to world units at the current zoom,
				// so a higher zoom gives a smaller world-size square of the same on-screen size.
				var screenToMM = CoordinateSpaceConverter.ScreenToWorld(Settings.RegionDrawingBehaviorCrosshairSideSize, zoom);

				_crosshairPosition = mousePosition;
				var crossPoints = PolygonBuilder
					.MakeRectangle(mousePosition, screenToMM, screenToMM)
					.ToNativeArray();

				_crosshairShape.Shape.Path = crossPoints;
			}

			private IUiAdapterShape<PolygonShape> CreateCrosshair()
			{
				return new UiAdapterShape<PolygonShape>(
					new PolygonShape
					{
						Brush = new Brush(Settings.RegionDrawingBehaviorCrosshairBrushColor),
						Pen = new Pen(Settings.RegionDrawingBehaviorCrosshairColor),
						Path = PolygonBuilder
							.MakeRectangle(new Distance2(), Settings.RegionDrawingBehaviorCrosshairSideSize, Settings.RegionDrawingBehaviorCrosshairSideSize)
							.ToNativeArray(),
					},
					ZIndexHint.Gizmo,
					new RegionCreationCrosshairTag()
				);
			}
		}
	}
}
