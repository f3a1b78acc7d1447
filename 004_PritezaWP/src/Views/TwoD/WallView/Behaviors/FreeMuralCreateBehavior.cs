/*
 * A click-by-click polygon tool for free-form murals on the shown wall. Each left mouse release
 * stores a vertex in native units, and mouse moves redraw a rubber-band line from the stored
 * vertices to the cursor. A right release with at least three vertices builds a path from them,
 * shifts it by half its bounds, and derives a box position from the bounds and the default
 * free-mural height. It then commits a CreateFreeMuralCommand, queues the new mural for selection
 * and announces it. The only state is the vertex list and the preview path, both of which
 * OnActivate prepares.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Commands;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using GalmeRel;
using Priteza.WP.DataModel.Helpers;
using GalmeRel.Measurements;
using Alpha;
using AffineTransform = Priteza.Geom2D.Shapes.AffineTransform;
using Point2D = Priteza.Geom2D.Point2D;
using Path = Priteza.WP.Drawing.Shapes.Path;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class FreeMuralCreateBehavior : ToolBehaviorBase2D<global::Priteza.WP.Views.TwoD.WallView.WallView>
    {
        private readonly ToolDrawingLayer _behaviorDrawingLayer;
        private readonly BoxObjectPositionInfo _info;
        /// <summary>
        /// Vertices in native units, in click order; they are used both for the preview and for the
        /// final path.
        /// </summary>
        private readonly List<Float2> _points = new List<Float2>();
        private readonly MuralMetadata _metadata;
        private readonly SimpleDrawingLayer2D _previewDrawingLayer;

        /// <summary>
        /// Preview polyline created in OnActivate; its Points are replaced whole on each update.
        /// </summary>
        private IUiAdapterShape<Path> _line;

        public FreeMuralCreateBehavior(MuralMetadata metadata)
        {
            _metadata = metadata;
            _info = new BoxObjectPositionInfo();

            _previewDrawingLayer = new SimpleDrawingLayer2D("Block creation preview");

            _behaviorDrawingLayer = new ToolDrawingLayer();
            _behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);

            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(new MuralSnappingFactory(() => Context.Framework.Room.Murals));

            if (!Settings.IsHandHeldDevice)
            {
                Snap = true;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            Context.SelectionManager.QueueForDeselect();

            _line = CreatePreviewShape();
            // Starting with no points means nothing is drawn until the first vertex is clicked.
            _line.Shape.Points = new Float2[0];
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
            // Before the first vertex there is no line to stretch toward the cursor.
            if (_points.Count < 1)
            {
                return;
            }

            // Works on a copy so the cursor point is shown but never stored as a vertex.
            var points = _points.ToList();
            points.Add(e.World2DPosition.ToNativeUnits());

            _line.Shape.Points = points.ToArray();
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            if (e.ChangedButton.Has(MouseButton.Left))
            {
                _points.Add(e.World2DPosition.ToNativeUnits());
            }

            // Refreshed on every release, so the cursor segment disappears and the line ends at
            // the last stored vertex.
            _line.Shape.Points = _points.ToArray();

            // A right-button release finishes the mural once at least three vertices exist; it
            // adds no vertex of its own.
            if (e.ChangedButton.Has(MouseButton.Right) && _points.Count >= 3)
            {
                CreateFreeMural();
            }
        }

        private void CreateFreeMural()
        {
            var collection = new Point2DCollection();
            for (int i = 0; i < _points.Count; i++)
            {
                collection.Add(new Point2D(_points[i].X, _points[i].Y));
            }

            var path = new GeneralPath(collection);
            // Bounds are taken before Normalize and the translation, so they describe the points
            // as clicked.
            var bounds = path.GetBounds2D();
            path.Normalize();
            // Shifts the path by minus half its width and height; for bounds of 400 by 200, that
            // is (-200, -100).
            path = path.CreateTransformedPath(AffineTransform.GetTranslateInstance(-(float)bounds.Width * 0.5f, -(float)bounds.Height * 0.5f));

            var size = new Float2((float)bounds.Width, (float)bounds.Height);
            // Box size: X is the bounds width, Y is the default free-mural height and Z is the
            // bounds height. With 400 by 200 bounds and height h, that gives (400, h, 200).
            _info.Scale = Distance3.FromNativeUnits(size.X, Settings.DefaultFreeMuralHeight.ToNativeUnits(), size.Y);

            // The box centre is the bounds centre in global space, moved half the default height
            // along the view normal.
            Float3 location = Context.View.GetCoordinateSpace().ToGlobalSpace(new Float2((float)bounds.CenterX, (float)bounds.CenterY)) + Context.View.GetCoordinateSpace().Normal * Settings.DefaultFreeMuralHeight.ToNativeUnits() * 0.5f;
            _info.Location = Distance3.FromNativeUnits(location);
            _info.Rotation = Context.View.Wall.Angle();

            var area = new Area(path);
            // The mural's 2D space uses the view origin, the global X axis and the view's Y
            // direction.
            var command = new CreateFreeMuralCommand(Context.Framework.Room, area, _info, _metadata, new CoordinateSpace2d(Context.View.GetCoordinateSpace().Origin, Float3.UnitX, Context.View.GetCoordinateSpace().DirectionY));
            Context.CommandsAcceptor.DoAndCommit(command);
            FreeMural newFreeMural = command.NewFreeMural;
            Context.SelectionManager.QueueForSelection(newFreeMural);

            PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(newFreeMural));
        }


        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _behaviorDrawingLayer;
        }

        private UiAdapterShape<Path> CreatePreviewShape()
        {
            // The pick tag wraps a new FreeMural with an empty Area in XY space, using
            // BlockPickTolerance.
            return new UiAdapterShape<Path>(new Path
                                                {
                                                    Pen = new Pen(Settings.ConstructionStrokeColor)
                                                },
                                            ZIndexHint.HighlightedGizmo,
                                            new PickableShapeTag(new FreeMural(_metadata, new Area(), CoordinateSpace2d.XYSpace), Settings.BlockPickTolerance, 0));
        }

        /// <summary>
        /// Only slot 0 is used, holding the preview layer.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[0] = layer;
            }
        }
    }
}
