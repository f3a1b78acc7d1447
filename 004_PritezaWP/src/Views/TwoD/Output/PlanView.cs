using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Shapes.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Alpha;

namespace Priteza.WP.Views.TwoD.Output
{
    /// <summary>
    /// Read-only floor plan of the whole room: walls, openings, murals, furnishings, floor tiling,
    /// wall and opening dimensions and the floor area text. It has no highlight behavior and no
    /// tool behaviors.
    /// </summary>
    public class PlanView : View2DBase<PlanView>
    {
        private IUiAdapterShape<Text> _areaDimension;
        private PlanViewDimensionDrawingLayer _drawingLayer;
        private PlanViewDrawingLayer _floorViewDrawing;

        public PlanView(Framework framework, IUiAdapter uiAdapter)
            : base(framework, uiAdapter)
        {
            // Dimensions are built per wall through a callback, so the helper can rebuild them on
            // each Update without holding its own copy of the wall data.
            var planViewDimensionsLayerHelper = new DimensionsLayerHelper<Wall>(
                this,
                wall => LengthParameterModifier.ProcessDimensionParameters(GetDimensions(wall))
            );

            // _floorViewDrawing and _drawingLayer are already set here, because the base
            // constructor builds them through MakeViewDrawingLayer before this body runs.
            foreach (var wall in framework.Room.Walls)
            {
                _floorViewDrawing.AddWall(wall);
                planViewDimensionsLayerHelper.Add(wall);
            }

            foreach (var aperture in framework.Room.Apertures)
            {
                _floorViewDrawing.AddAperture(aperture);
            }

            foreach (var mural in framework.Room.Murals)
            {
                _floorViewDrawing.AddMural(mural);
            }

            foreach (var roomObject in framework.Room.Objects)
            {
                _floorViewDrawing.AddRoomObject(roomObject);
            }
            
            // Tiling is drawn after every wall, opening, mural and furnishing has been added.
            _floorViewDrawing.DrawTiling(framework.Room.Floor);
            
            AddAreaDimension(framework.Room);

            // The layer is placed in slot 0 before the first Update, so the dimensions computed
            // there land in a layer that is already part of the view.
            _drawingLayer.AddDimensionsLayer(planViewDimensionsLayerHelper.GetDrawingLayer());
            planViewDimensionsLayerHelper.Update();

            // Dimension layout depends on zoom, so it is recomputed on every zoom change. The
            // subscription uses the weak handle, so it does not keep the view alive.
            AddSubscription(
                ZoomChanged.Subscribe(
                    WeakEventHandle,
                    zoom => planViewDimensionsLayerHelper.Update()
                )
            );
        }

        /// <summary>
        /// Builds one angle dimension at a wall knot. The previous wall's direction is flipped so
        /// that both vectors point away from the knot. Each angle is shifted by 180 and reduced
        /// modulo 360. If the previous angle is smaller, 360 is added, so the label is always a
        /// value from 0 to under 360. Example: next 30 and previous 300 give 270; next 300 and
        /// previous 30 give 390 - 300 = 90.
        /// </summary>
        private IEnumerable<AngleDimensionParameters> GetAngleDimensionParameters(WallKnot2 wallKnot)
        {
            var nextWallDirection = WallTools.GetDirection(wallKnot.NextWall);
            var previousWallDirection = WallTools.GetDirection(wallKnot.PreviousWall) * -1f;
            
            var nextWallAngle = nextWallDirection.GetAngle(Float2.UnitY);
            var previousWallAngle = previousWallDirection.GetAngle(Float2.UnitY);

            float nextWallAngleNormalized = (nextWallAngle.ToDegrees() + 180f) % 360;
            float previousWallAngleNormalized = (previousWallAngle.ToDegrees() + 180f) % 360;

            if (previousWallAngleNormalized < nextWallAngleNormalized)
            {
                previousWallAngleNormalized += 360f;
            }

            // The label is rounded to whole degrees and formatted with the invariant culture, so
            // the decimal separator does not follow the device locale.
            var wallAngle = new AngleDimensionParameters(
                System.MathF.Round(previousWallAngleNormalized - nextWallAngleNormalized, 0)
                .ToString(CultureInfo.InvariantCulture),
                wallKnot.Location,
                nextWallDirection,
                previousWallDirection,
                Distance.Zero,
                true,
                Settings.DimensionsPlanViewColor,
                Settings.DimensionsPlanViewColor
            );
            return new[] {wallAngle};
        }

        /// <summary>
        /// Produces the overall wall-length dimension plus, when openings are bound to the wall, a
        /// chain of segments split at each opening's edges. Example: a 4000 wall with one 900-wide
        /// opening starting at 1000 gives the points 0, 1000, 1900 and 4000, which make the
        /// segments 1000, 900 and 2100.
        /// </summary>
        private IEnumerable<DimensionParameters> GetDimensions(Wall wall)
        {
            var loc = wall.GetInternalLineNative();
            var cs = wall.GetBoundChildren<Aperture>(Framework.Room);
            // Materialises the children once, so the sequence is not enumerated twice.
            var apertures = cs as Aperture[] ?? cs.ToArray();

            var list = new List<DimensionParameters>();
            list.Add(
                new DimensionParameters(
                    DimensionType.Default,
                    (wall.StartKnot.Location.DistanceTo(wall.EndKnot.Location)).GetCurrentUnitsDimensionString(false),
                    wall.StartKnot.Location,
                    wall.EndKnot.Location,
                    wall.Thickness,
                    Settings.DimensionsPlanViewColor,
                    Settings.DimensionsPlanViewColor
                )
            );

            if (apertures.Length > 0)
            {
                var orderedKnots = new List<Distance2>();

                foreach (var aperture in apertures)
                {
                    Binding binding;

                    // An opening with no parent binding adds no split points, but it still counts
                    // toward the apertures.Length check.
                    if (aperture.TryGetParentBinding(Framework.Room, out binding))
                    {
                        var apertureBinding = binding.Child as ApertureBindingChild;

                        if (apertureBinding == null)
                        {
                            throw new InvalidOperationException("Wait, what?!");
                        }

                        var start = apertureBinding.DistanceToStart;
                        // The opening's width along the wall is its X scale, measured from the
                        // wall start along the internal line.
                        var end = apertureBinding.DistanceToStart + aperture.Position.Scale.X;

                        var p1 = loc.CalculatePoint(start.ToNativeUnits());
                        var p2 = loc.CalculatePoint(end.ToNativeUnits());
                        
                        orderedKnots.Add(Distance2.FromNativeUnits(p1));
                        orderedKnots.Add(Distance2.FromNativeUnits(p2));
                    }
                }

                orderedKnots.Add(wall.StartKnot.Location);
                orderedKnots.Add(wall.EndKnot.Location);

                // Points are sorted by distance from the start knot and then reversed, so the
                // chain runs from the end knot back to the start. Points at equal distance make
                // zero-length segments.
                orderedKnots.Sort(
                    new Alpha.LambdaComparer<Distance2>(
                        (tuple, tuple1) =>
                            wall.StartKnot.Location.DistanceTo(tuple)
                                .CompareTo(wall.StartKnot.Location.DistanceTo(tuple1))
                    )
                );
                orderedKnots.Reverse();

                for (int i = 0; i < orderedKnots.Count - 1; i++)
                {
                    list.Add(
                        new DimensionParameters(
                            DimensionType.Default,
                            (orderedKnots[i].DistanceTo(orderedKnots[i + 1])).GetCurrentUnitsDimensionString(false),
                            orderedKnots[i],
                            orderedKnots[i + 1],
                            Distance.FromMM(2),
                            Settings.DimensionsPlanViewColor,
                            Settings.DimensionsPlanViewColor
                        )
                    );
                }
            }

            return list;
        }

        /// <summary>
        /// Places the floor area text at the centroid of the inner floor polygon. A room with no
        /// such polygon gets no area label.
        /// </summary>
        private void AddAreaDimension(Room room)
        {
            var areaPolygon = room.GetInnerFloorPolygon();

            if (areaPolygon == null)
            {
                return;
            }

            // The polygon area is wrapped with Distance.FromMM and then formatted as an area in
            // the current units.
            var area = Distance.FromMM(areaPolygon.GetArea());

            var text = new Text
                       {
                           BasePointPosition = BasePointPosition.Middle,
                           Brush = new Brush(Settings.DimensionsPlanViewColor),
                           Size = Settings.AreaDimensionTextSize
                       };

            _areaDimension = new UiAdapterShape<Text>(
                text,
                ZIndexHint.Gizmo,
                new RoomAreaTextTag()
            );

            _areaDimension.Shape.BasePoint =
                room.GetInnerFloorPolygon()
                    .ComputeCentroid();
            _areaDimension.Shape.TheText = DistanceFormatter.GetCurrentUnitsAreaString(area, true);

            _floorViewDrawing.AddItem(_areaDimension);
        }

        public override EntityHighlightBehaviorBase<PlanView> GetHighlightBehavior()
        {
            return null;
        }

        public override CoordinateSpace2d GetCoordinateSpace()
        {
            return CoordinateSpace2d.XYSpace;
        }

        #region 2d stuff

        protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer()
        {
            _floorViewDrawing = new PlanViewDrawingLayer(
                this,
                new ToleranceSet(
                    Settings.RoofBevelPickTolerance,
                    Settings.WallPickTolerance,
                    Settings.BlockPickTolerance,
                    Settings.AperturePickTolerance,
                    Settings.SaniPickTolerance,
                    Settings.RegionPickTolerance
                ),
                "Plan floor drawing layer"
            );
            _drawingLayer = new PlanViewDimensionDrawingLayer();

            var viewLayer = new CompositeDrawingLayer2D("Plan view layer");
            viewLayer.AddChildNode(_floorViewDrawing);
            viewLayer.AddChildNode(_drawingLayer);

            return viewLayer;
        }

        #endregion

        #region Input handling

        public override IEnumerable<ToolBehaviorBase<PlanView>> GetStaticBehaviors()
        {
            return Enumerable.Empty<ToolBehaviorBase<PlanView>>();
        }

        #endregion
        
        /// <summary>
        /// Slot 0 holds the length dimensions and slot 1 the angle dimensions. Each setter replaces
        /// whatever layer was in its slot.
        /// </summary>
        private class PlanViewDimensionDrawingLayer : CompositeDrawingLayer2D
        {
            public PlanViewDimensionDrawingLayer()
            {
            }

            public void AddDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[0] = layer;
            }

            public void AddAngleDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[1] = layer;
            }
        }
    }
}
