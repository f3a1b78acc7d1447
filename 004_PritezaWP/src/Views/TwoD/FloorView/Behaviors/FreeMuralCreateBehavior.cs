/*
 * Lets the user draw a free-form mural outline. Each left mouse-up appends the pointer position in
 * native units to _points, and mouse moves preview a polyline from those points to the pointer. A
 * right mouse-up with at least three points builds a GeneralPath, shifts it by half its bounding
 * size, and commits a CreateFreeMuralCommand at the outline's bounding-box centre with the default
 * height. The new mural is then queued for selection and a deactivate event is pushed.
 */
using System.Collections.Generic;
using System.Linq;

using Alpha;

using GalmeRel.Measurements;

using Priteza.Geom2D.Shapes;

using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Shared.DataModel.Helpers;

using Point2D = Priteza.Geom2D.Point2D;
using Point2DCollection = Priteza.Geom2D.Point2DCollection;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	public class FreeMuralCreateBehavior : ToolBehaviorBase2D<FloorView>
	{
		private readonly ToolDrawingLayer _behaviorDrawingLayer;
		private readonly BoxObjectPositionInfo _info;
		private readonly MuralMetadata _metadata;
		private readonly SimpleDrawingLayer2D _previewDrawingLayer;

		/// <summary>
		/// Outline vertices in native units, in click order.
		/// </summary>
		private readonly List<GalmeRel.Float2> _points = new List<GalmeRel.Float2>();

		private IUiAdapterShape<Path> _line;

		public FreeMuralCreateBehavior(MuralMetadata metadata)
		{
			_metadata = metadata;
			_info = new BoxObjectPositionInfo();

			_previewDrawingLayer = new SimpleDrawingLayer2D("Block creation preview");

			_behaviorDrawingLayer = new ToolDrawingLayer();
			_behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);

			// Cad Ability Snapping Add wallpoint auto-/magnet-snapping and grid auto-snap.
			RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls));
			RegisterSnapping(new GridSnappingFactory());
			RegisterSnapping(new MuralSnappingFactory(() => Context.Framework.Room.Murals));
			RegisterSnapping(new WallKnotSnappingFactory(() => Context.Framework.Room.EnumerateKnots()));

			// Use Snapping by default on devices that are not hand-held.
			if (!Settings.IsHandHeldDevice)
				Snap = true;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			Context.SelectionManager.QueueForDeselect();

			_line = CreatePreviewShape();
			// The preview starts with no points.
			_line.Shape.Points = new GalmeRel.Float2[0];
			_previewDrawingLayer.Clear();
			_previewDrawingLayer.AddItem(_line);

			Context.IsSelectionLocked = true;
		}

		public override void OnDeactivate()
		{
			Context.IsSelectionLocked = false;
			base.OnDeactivate();
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);

			// Until the first point is placed there is no line to extend.
			if (_points.Count < 1)
				return;

			// A copy gets the pointer appended, so the rubber-band point is never stored in
			// _points.
			List<GalmeRel.Float2> points = _points.ToList();
			points.Add(e.World2DPosition.ToNativeUnits());
			_line.Shape.Points = points.ToArray();
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);

			if (e.ChangedButton.Has(MouseButton.Left))
				_points.Add(e.World2DPosition.ToNativeUnits());

			// Redraws only the fixed points, which drops the rubber-band segment.
			_line.Shape.Points = _points.ToArray();

			// A right click adds no point of its own; with only two points placed it does nothing.
			if (e.ChangedButton.Has(MouseButton.Right) && _points.Count >= 3)
				CreateFreeMural(e.World2DPosition);
		}

		private void CreateFreeMural(Distance2 mousePosition)
		{
			var points = new Point2DCollection();
			for (int i = 0; i < _points.Count; i++)
				points.Add(new Point2D(_points[i].X, _points[i].Y));

			var area = new GeneralPath(points);
			var areaBounds = area.GetBounds2D();
			area.Normalize();

			// The bounding width and height become the mural's X and Y scale.
			GalmeRel.Float2 dimensions = new GalmeRel.Float2((float)areaBounds.Width, (float)areaBounds.Height);

			//Move the prism to (0,0)
			area = area.CreateTransformedPath(AffineTransform.GetTranslateInstance(-(float)areaBounds.Width * 0.5f, -(float)areaBounds.Height * 0.5f));

			_info.Scale = Distance3.FromNativeUnits(dimensions.X, dimensions.Y, Settings.DefaultFreeMuralHeight.ToNativeUnits());
			// Location is the bounding-box centre, raised by half the default height.
			_info.Location = Distance3.FromNativeUnits(
				(float)areaBounds.CenterX, 
				(float)areaBounds.CenterY, 
				Settings.DefaultFreeMuralHeight.ToNativeUnits() * 0.5f);

			// The command only runs once the outline has at least three points.
			var command = new CreateFreeMuralCommand(Context.Framework.Room, new Area(area), _info, _metadata,Context.View.GetCoordinateSpace());
			Context.CommandsAcceptor.DoAndCommit(command);
			FreeMural freeMural = command.NewFreeMural;
			Context.SelectionManager.QueueForSelection(freeMural);

			PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(freeMural));
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _behaviorDrawingLayer;
		}

		/// <summary>
		/// The pick tag carries a new FreeMural built from the metadata and an empty Area.
		/// </summary>
		private UiAdapterShape<Path> CreatePreviewShape()
		{
			return new UiAdapterShape<Path>(
				new Path
				{
					Pen = new Pen(Settings.ConstructionStrokeColor)
				},
				ZIndexHint.HighlightedGizmo,
				new PickableShapeTag(new FreeMural(_metadata, new Area(), GalmeRel.CoordinateSpace2d.XYSpace), Settings.BlockPickTolerance, 0f));
		}

		/// <summary>
		/// Has only the preview slot, index 0.
		/// </summary>
		private class ToolDrawingLayer
			: CompositeDrawingLayer2D
		{
			public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[0] = layer;
			}
		}
	}
}
