/*
 * Produces the 2D shapes that draw a door or window aperture in a given view and wraps them for
 * display. GetApertureShapeContainer picks the drawing by view type. Top views get a body
 * rectangle widened to the mounting depth, plus a swing arc and leaf line for rotating doors. The
 * wall view gets the aperture's width-by-height rectangle projected into the view's coordinate
 * space. A plain ApertureShapeContainer is turned into an ApertureUIAdapterShapeContainer, whose
 * shapes go onto an internal layer; later plain containers feed UpdateShapes, which copies their
 * geometry into the existing adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.NavigationView;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public static class ApertureDrawer
    {
        /// <summary>
        /// Plain shapes for one aperture. Arc and Line stay null unless a rotating door is drawn in
        /// a top view, and Polygons holds the body.
        /// </summary>
        public class ApertureShapeContainer
        {
            public Pie Arc;
            public Path Line;
            public List<PolygonShape> Polygons = new List<PolygonShape>();

            /// <summary>
            /// Wraps every shape for the view, all at the aperture's z-index, keeping the order of
            /// the polygons so UpdateShapes can match them by index.
            /// </summary>
            public ApertureUIAdapterShapeContainer ToUIShapeContainer()
            {
                var result = new ApertureUIAdapterShapeContainer();
                if (Arc != null)
                {
                    result.Arc = new UiAdapterShape<Pie>(Arc, ZIndexHint.Aperture);
                }

                if (Line != null)
                {
                    result.Line = new UiAdapterShape<Path>(Line, ZIndexHint.Aperture);
                }

                foreach (var polygon in Polygons)
                {
                    result.Polygons.Add(new UiAdapterShape<PolygonShape>(polygon, ZIndexHint.Aperture));
                }

                return result;
            }
        }

        /// <summary>
        /// The display-side counterpart of ApertureShapeContainer; it keeps the same adapters
        /// across updates and owns a private layer that lists them.
        /// </summary>
        public class ApertureUIAdapterShapeContainer
        {
            /// <summary>
            /// Set by the first GetDrawingLayer call, so later calls return the layer without
            /// adding the shapes again.
            /// </summary>
            private bool _added;
            private readonly SimpleDrawingLayer2D _layer = new SimpleDrawingLayer2D("Aperture internal layer");
            public IUiAdapterShape<Pie> Arc;
            public IUiAdapterShape<Path> Line;

            public List<IUiAdapterShape<PolygonShape>> Polygons =
                new List<IUiAdapterShape<PolygonShape>>();

            /// <summary>
            /// Returns a new list in arc, line, polygons order, skipping a null arc or line.
            /// </summary>
            public IEnumerable<IUiAdapterShape> GetAllShapes()
            {
                var list = new List<IUiAdapterShape>();

                if (Arc != null)
                {
                    list.Add(Arc);
                }

                if (Line != null)
                {
                    list.Add(Line);
                }

                list.AddRange(Polygons.Cast<IUiAdapterShape>());

                return list;
            }

            /// <summary>
            /// Copies geometry field by field, so the adapters, their tags and their layer entries
            /// stay the same objects. The source must have an arc and a line wherever this
            /// container has them, and at least as many polygons, which are matched by index. Its
            /// pens and brushes are not copied.
            /// </summary>
            public void UpdateShapes(ApertureShapeContainer shapeContainer)
            {
                if (Arc != null)
                {
                    Arc.Shape.Location = shapeContainer.Arc.Location;
                    Arc.Shape.RadiusX = shapeContainer.Arc.RadiusX;
                    Arc.Shape.RadiusY = shapeContainer.Arc.RadiusY;
                    Arc.Shape.StartDegree = shapeContainer.Arc.StartDegree;
                    Arc.Shape.EndDegree = shapeContainer.Arc.EndDegree;
                }

                if (Line != null)
                {
                    Line.Shape.Points = shapeContainer.Line.Points;
                }

                for (var i = 0; i < Polygons.Count; i++)
                {
                    Polygons[i].Shape.Path = shapeContainer.Polygons[i].Path;
                }
            }

            /// <summary>
            /// Tags only the body polygons, not the arc or the line.
            /// </summary>
            public void AddPrimaryShapeTags(IShapeTag tag)
            {
                foreach (var uiAdapterShape in Polygons)
                {
                    uiAdapterShape.Tags.Add(tag);
                }
            }

            /// <summary>
            /// Tags the arc and the leaf line when present; wall-view and window containers have
            /// neither, so nothing happens for them.
            /// </summary>
            public void AddSecondaryShapeTags(IShapeTag tag)
            {
                if (Arc != null)
                {
                    Arc.Tags.Add(tag);
                }

                if (Line != null)
                {
                    Line.Tags.Add(tag);
                }
            }

            /// <summary>
            /// Fills the layer on the first call only; shapes assigned to Arc, Line or Polygons
            /// afterwards are not added to it.
            /// </summary>
            public SimpleDrawingLayer2D GetDrawingLayer()
            {
                if (_added)
                {
                    return _layer;
                }

                if (Arc != null)
                {
                    _layer.AddItem(Arc);
                }

                if (Line != null)
                {
                    _layer.AddItem(Line);
                }

                foreach (var item in Polygons)
                {
                    _layer.AddItem(item);
                }

                _added = true;
                return _layer;
            }
        }

        /// <summary>
        /// Throws for views other than the floor, navigation, plan and wall views, and, in top
        /// views, for opening types other than doors and windows.
        /// </summary>
        public static ApertureShapeContainer GetApertureShapeContainer(this Aperture aperture, IView2D currentView)
        {

            if (currentView is FloorView.FloorView || currentView is NavigationView.NavigationView || currentView is PlanView)
            {
                // The depth-corrected position from GetTopViewBodyPositionInfo; only the top views
                // use it.
                var bodyPositionInfo = GetTopViewBodyPositionInfo(aperture);
                if (aperture.Data.OpeningType == Shared.DataModel.Apertures.OpeningType.Door)
                {
                    // The corners in millimetres; the body path a, c, d, b walks TopLeft,
                    // TopRight, BottomRight, BottomLeft around the rectangle.
                    var a = bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.TopLeft).ToMM();
                    var b = bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.BottomLeft).ToMM();
                    var c = bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.TopRight).ToMM();
                    var d = bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.BottomRight).ToMM();

                    var body = new PolygonShape
                    {
                        Pen = new Pen(Settings.ApertureBodyStrokeColor),
                        Brush = new Brush(Settings.ApertureBodyFillColor),
                        Path = new[] {a, c, d, b}
                    };

                    var container = new ApertureDrawer.ApertureShapeContainer();

                    // Only rotating doors get a swing arc and leaf line. Other door types show just
                    // the body.
                    if (aperture.Data.DoorTransformationType == Shared.DataModel.Apertures.DoorTransformationType.Rotate)
                    {
                        // The direction of the TopLeft-to-BottomLeft edge; the leaf line below is
                        // drawn at right angles to it.
                        var doorHingesDirection = a.DirectionTo(b);
                        Float2 start;
                        Angle startAngle, endAngle;
                        // none is drawn the same as Left. Each combination of hinge side and
                        // Inside/Outside picks one quarter circle and the corner it pivots on.
                        if (aperture.HingesDirection == Shared.DataModel.Apertures.HingesDirections.Left || aperture.HingesDirection == Shared.DataModel.Apertures.HingesDirections.none)
                        {
                            // Inside with Left or none hinges sweeps 0 to 90 degrees around
                            // TopRight. Outside with Left sweeps 90 to 180 around TopLeft, Inside
                            // with Right sweeps 270 to 360 around BottomRight, and Outside with
                            // Right sweeps 180 to 270 around BottomLeft.
                            if (aperture.OpeningDirection == Shared.DataModel.Apertures.OpeningDirections.Inside)
                            {
                                startAngle = (0.0f).Degrees();
                                endAngle = (90.0f).Degrees();
                                start = c;
                            }
                            else
                            {
                                startAngle = (90.0f).Degrees();
                                endAngle = (180.0f).Degrees();
                                start = a;
                            }
                        }
                        else
                        {
                            if (aperture.OpeningDirection == Shared.DataModel.Apertures.OpeningDirections.Inside)
                            {
                                startAngle = (270.0f).Degrees();
                                endAngle = (360.0f).Degrees();
                                start = d;
                            }
                            else
                            {
                                startAngle = (180.0f).Degrees();
                                endAngle = (270.0f).Degrees();
                                start = b;
                            }
                        }

                        Float2 fixedDoorEndPoint;
                        if (aperture.OpeningDirection == Shared.DataModel.Apertures.OpeningDirections.Inside)
                        {
                            // The leaf line runs perpendicular to the hinge edge,
                            // counter-clockwise for Inside and clockwise for Outside, with length
                            // equal to the door width.
                            fixedDoorEndPoint = doorHingesDirection.CcwOrt().Normalize().Scale(
                                                    bodyPositionInfo.Scale.X.ToMM()) +
                                                start;
                        }
                        else
                        {
                            fixedDoorEndPoint = doorHingesDirection.CwOrt().Normalize().Scale(
                                                    bodyPositionInfo.Scale.X.ToMM()) +
                                                start;
                        }

                        var fixedSide = new Path
                        {
                            Pen = new Pen(Settings.ApertureLineStrokeColor, Settings.ApertureLineStrokeThickness),
                            Points = new[] {start, fixedDoorEndPoint}
                        };

                        // The pie is a quarter circle centred on the pivot corner, with a radius
                        // equal to the door width on both axes. Its angles turn with the body: at
                        // a rotation of 30 degrees, the Inside, Left case spans 30 to 120 degrees.
                        var arc = new Pie
                        {
                            Brush = new Brush(Settings.ApertureEllipseFillColor),
                            Pen = new Pen(Settings.ApertureEllipseStrokeColor, Settings.ApertureArcStrokeThickness),
                            Location = start,
                            RadiusX = bodyPositionInfo.Scale.X.ToMM(),
                            RadiusY = bodyPositionInfo.Scale.X.ToMM(),
                            StartDegree = startAngle + bodyPositionInfo.Rotation,
                            EndDegree = endAngle + bodyPositionInfo.Rotation
                        };
                        container.Arc = arc;
                        container.Line = fixedSide;
                    }

                    // Each top-view container holds exactly one polygon, the body.
                    container.Polygons.Add(body);
                    return container;
                }
                if (aperture.Data.OpeningType == Shared.DataModel.Apertures.OpeningType.Window)
                {
                    var container = new ApertureDrawer.ApertureShapeContainer();

                    // Windows use the rotated top-view rectangle of the corrected position,
                    // converted to millimetres, and get no arc or line.
                    var body = new PolygonShape()
                    {
                        Pen = new Pen(Settings.ApertureBodyStrokeColor),
                        Brush = new Brush(Settings.ApertureBodyFillColor),
                        Path = BoxObjectPositionedItemDrawer.GetTopViewPolygon(bodyPositionInfo).ToMmArray()
                    };

                    container.Polygons.Add(body);
                    return container;
                }
                throw new InvalidOperationException("This aperture type is not supported!");
            }

            if (currentView is WallView.WallView)
            {
                // Uses the aperture's uncorrected position and no rotation: the width is Scale.X
                // and the height is Scale.Z.
                var shape = GetWallViewShape(aperture, currentView.GetCoordinateSpace()).ToMmArray();
                var polygon = new PolygonShape
                {
                    Pen = new Pen(Settings.ApertureBodyStrokeColor),
                    Brush = new Brush(Settings.ApertureBodyFillColor),
                    Path = shape
                };
                // Wall-view containers hold only the body polygon, so UpdateShapes and the tag
                // methods touch nothing else.
                return new ApertureDrawer.ApertureShapeContainer {Polygons = {polygon}};
            }

            throw new InvalidOperationException("This view type is not supported!");
        }

        /// <summary>
        /// Widens the depth (Scale.Y) of the cloned position to the mounting depth when it is not
        /// already larger, and shifts the centre by half the added depth.
        /// </summary>
        private static BoxObjectPositionInfo GetTopViewBodyPositionInfo(Aperture aperture)
        {
           var bodyPositionInfo = aperture.Position.Clone();
            // Adding a zero angle leaves the rotation as it is.
            var ap = Angle.Zero;
            bodyPositionInfo.Rotation += ap;
            // Only a depth strictly greater than the mounting depth returns early. An equal depth
            // continues with a correction of zero, which changes neither the scale nor the
            // location.
            if (bodyPositionInfo.Scale.Y > aperture.MountingDepth)
            {
                return bodyPositionInfo;
            }

            var correction = aperture.MountingDepth - bodyPositionInfo.Scale.Y;

            bodyPositionInfo.Scale = new Distance3(bodyPositionInfo.Scale.X,
                bodyPositionInfo.Scale.Y + correction, bodyPositionInfo.Scale.Z);

            var direction = bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.TopLeft).ToNativeUnits()
                .DirectionTo(bodyPositionInfo.Get2DKeyPointLocation(Shared.KeyPoint.BottomRight).ToNativeUnits()).CcwOrt();
            // The centre moves by half the correction, perpendicular to the TopLeft-BottomRight
            // diagonal. With a depth of 100 and a mounting depth of 250, the correction is 150 and
            // the shift is 75.
            var correctedDirection = direction.Normalize().Scale(correction.ToNativeUnits() / 2);
            bodyPositionInfo.Location =
                new Distance3(bodyPositionInfo.Location.XY() + Distance2.FromNativeUnits(correctedDirection),
                    bodyPositionInfo.Location.Z);
            
            return bodyPositionInfo;
        }

        /// <summary>
        /// A bound aperture takes the thickness of its parent Wall and throws if the binding's
        /// parent model is anything else; an unbound one falls back to its data's BaseThickness.
        /// </summary>
        public static Distance GetApertureThickness(Aperture aperture, Room room)
        {
            if (aperture.TryGetParentBinding(room, out var binding))
            {
                if (binding.Parent.DataModelParent is Wall wall)
                {
                    return wall.Thickness;
                }
                throw new NotImplementedException("This biding type is not supported!");
            }
            return aperture.Data.BaseThickness;
        }

        private static Distance2[] GetWallViewShape(Aperture aperture, CoordinateSpace2d space)
        {
            return GetWallViewShape(aperture.Position, space);
        }

        /// <summary>
        /// Projects the location into the view's space and builds a width-by-height rectangle there
        /// from Scale.X and Scale.Z; the depth and rotation play no part.
        /// </summary>
        public static Distance2[] GetWallViewShape(this BoxObjectPositionInfo aperturePositionInfo,
            CoordinateSpace2d space)
        {
            var pos = space.Project(aperturePositionInfo.Location);
            var polygon = PolygonBuilder.MakeRectangle(pos.ToNativeUnits(), aperturePositionInfo.Scale.X.ToNativeUnits(),
                aperturePositionInfo.Scale.Z.ToNativeUnits());
            return Distance2.FromNativeArray(polygon);
        }
    }
}
