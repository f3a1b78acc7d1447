using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Shapes.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Indicators;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using System.Linq.Expressions;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;

namespace Priteza.WP.Views.TwoD.Output
{
    /// <summary>
    /// Lays every wall of the room side by side on one sheet, each with the furnishings that are
    /// close to it.
    /// </summary>
    public class WallMultiView : View2DBase<WallMultiView>
    {
        private readonly Wall _wall;
        private WallMultiViewDrawingLayer _wallMultiViewDrawing;
        public Room Room;
        /// <summary>
        /// The gap between stacked dimension lines, in the same millimetre space as the wall
        /// lengths. The drawing layer gets the same value.
        /// </summary>
        private readonly int _distanceBetweenDimensionLine = 150;

        public WallMultiView(Framework framework, IUiAdapter uiAdapter, ItemsTableHelper helper)
            : base(framework, uiAdapter)
        {
            Room = framework.Room;
            _wallMultiViewDrawing.SetRoom(Room);

            var translateDiff = 0f;
            foreach (var wall in framework.Room.Walls)
            {
                // After the loop this holds the last wall, which is the wall GetCoordinateSpace
                // uses. With no walls it stays null.
                _wall = wall;

                // Returns the number of dimension lines drawn for this wall, which sets how much
                // horizontal room the next wall needs.
                var number = _wallMultiViewDrawing.DrawWallWithObjects(
                    framework.Room.Objects.Where(
                        t => Room.Indicators.IsObjectInProximityWith(t, wall)),
                    translateDiff, wall, helper);

                // Each wall is offset by the previous wall's length, plus one gap per dimension
                // line, plus 1.5 gaps of margin. Example: a 3000 wall with 2 lines advances the
                // next one by 3000 + 300 + 225 = 3525.
                translateDiff += (float)(wall.Length().ToMM() + number * _distanceBetweenDimensionLine + _distanceBetweenDimensionLine * 1.5f);
            }
        }

        /// <summary>
        /// Builds the same chain of dimensions as the plan view, except that the segments get zero
        /// offset instead of 2 mm. Points are ordered from the end knot back to the start.
        /// </summary>
        private IEnumerable<DimensionParameters> GetDimensions(Wall wall)
        {
            var loc = wall.GetInternalLineNative();
            var cs = wall.GetBoundChildren<Aperture>(Framework.Room);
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

                    if (aperture.TryGetParentBinding(Framework.Room, out binding))
                    {
                        var apertureBinding = binding.Child as ApertureBindingChild;

                        if (apertureBinding == null)
                        {
                            // A parent binding here must be an aperture binding. Any other child
                            // type stops the build.
                            throw new InvalidOperationException("Wait, what?!");
                        }

                        var start = apertureBinding.DistanceToStart;
                        var end = apertureBinding.DistanceToStart + aperture.Position.Scale.X;

                        var p1 = loc.CalculatePoint(start.ToNativeUnits());
                        var p2 = loc.CalculatePoint(end.ToNativeUnits());

                        orderedKnots.Add(Distance2.FromNativeUnits(p1));
                        orderedKnots.Add(Distance2.FromNativeUnits(p2));
                    }
                }

                orderedKnots.Add(wall.StartKnot.Location);
                orderedKnots.Add(wall.EndKnot.Location);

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
                            Distance.Zero,
                            Settings.DimensionsPlanViewColor,
                            Settings.DimensionsPlanViewColor
                        )
                    );
                }
            }

            return list;
        }
        
        public override EntityHighlightBehaviorBase<WallMultiView> GetHighlightBehavior()
        {
            return null;
        }

        public override CoordinateSpace2d GetCoordinateSpace()
        {
            // Uses the main face of the last wall placed in the constructor.
            return _wall.MainFace.CoordinateSpace;
        }

        #region 2d stuff

        protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer()
        {
            _wallMultiViewDrawing = new WallMultiViewDrawingLayer(
                this,
                new ToleranceSet(
                    Settings.RoofBevelPickTolerance,
                    Settings.WallPickTolerance,
                    Settings.BlockPickTolerance,
                    Settings.AperturePickTolerance,
                    Settings.SaniPickTolerance,
                    Settings.RegionPickTolerance
                ),
                "Plan floor drawing layer",
                _distanceBetweenDimensionLine
            );

            var viewLayer = new CompositeDrawingLayer2D("Plan view layer");
            viewLayer.AddChildNode(_wallMultiViewDrawing);

            return viewLayer;
        }

        #endregion

        #region Input handling

        public override IEnumerable<ToolBehaviorBase<WallMultiView>> GetStaticBehaviors()
        {
            return Enumerable.Empty<ToolBehaviorBase<WallMultiView>>();
        }

        #endregion
    }
}
