/*
 * Stores the shapes a RegionView draws, grouped per surface region in _regionSubShapes, so that a
 * region's polygon, tiles and grid lines can be removed together. ConstructRegionPolygon or
 * SetSelectedRegion must run first for a region, since they create its list; ConstructTile and
 * ConstructLine only append to that list. RemoveRegionPolygon drops one region's group and
 * ClearLayer drops all of them. A nested visitor picks a region's fill colour according to its
 * concrete type.
 */
using System.Collections.Generic;
using GalmeRel;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;

namespace Priteza.WP.Views.TwoD.RegionView
{
    public class RegionViewDrawingLayer : SimpleDrawingLayer2D
    {
        /// <summary>
        /// One entry per drawn region. Constructing a region twice without removing it makes
        /// Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<SurfaceRegion, List<IUiAdapterShape>> _regionSubShapes;
        private readonly RegionView _owner;
        /// <summary>
        /// The region last passed to SetSelectedRegion; ClearLayer does not reset it.
        /// </summary>
        private SurfaceRegion _selectedRegion;
        private ToleranceSet _toleranceSet;

        public RegionViewDrawingLayer(RegionView owner, ToleranceSet toleranceSet, string name)
        {
            Name = name;
            _owner = owner;
            _toleranceSet = toleranceSet;
            _regionSubShapes = new Dictionary<SurfaceRegion, List<IUiAdapterShape>>();
        }

        /// <summary>
        /// The fill colour comes from the visitor. The pick tag uses the region tolerance and the
        /// owner's Z index for the region, so _owner.Face must be non-null.
        /// </summary>
        public void ConstructRegionPolygon(SurfaceRegion region)
        {
            _regionSubShapes.Add(region, new List<IUiAdapterShape>());
            var areaShape = new AreaShape();
            areaShape.Area = region.FinalArea;
            var fillColorVisitor = new RegionBrushColorVisitor();
            region.Accept(fillColorVisitor);
            areaShape.Brush = new Brush(fillColorVisitor.Result);
            areaShape.Pen = new Pen(Settings.RegionStrokeColor, 1f);
            var adapterShape = new UiAdapterShape<AreaShape>(areaShape, ZIndexHint.Region, new InteractiveItemTag<SurfaceRegion>(region));
            adapterShape.Tags.Add(new PickableShapeTag(region, _toleranceSet.RegionPickTolerance, _owner.Face.GetRegionZIndex(region)));
            adapterShape.Tags.Add(new RegionShapeTag(region));
            adapterShape.Tags.Add(new ColorTag(Settings.ConstructionFillColor));
            _regionSubShapes[region].Add(adapterShape);
            AddItem(adapterShape);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a region that is not currently drawn.
        /// </summary>
        public void RemoveRegionPolygon(SurfaceRegion region)
        {
             RemoveItems(_regionSubShapes[region]);
            _regionSubShapes.Remove(region);
        }

        public void SetSelectedRegion(SurfaceRegion region)
        {
            _selectedRegion = region;
            ConstructSelectedRegionPolygon();
        }

        /// <summary>
        /// Draws OriginalArea rather than FinalArea, with the highlight z-index and colours.
        /// </summary>
        private void ConstructSelectedRegionPolygon()
        {
            _regionSubShapes.Add(_selectedRegion, new List<IUiAdapterShape>());
            
            var areaShape = new AreaShape
                {
                    Area = _selectedRegion.OriginalArea,
                    Brush = new Brush(Settings.RegionSelectedFillColor),
                    Pen = new Pen(Settings.RegionSelectedStrokeColor, 1f)
                };
            var adapterShape = new UiAdapterShape<AreaShape>(areaShape, ZIndexHint.RegionHighlight, new InteractiveItemTag<SurfaceRegion>(_selectedRegion));
            adapterShape.Tags.Add(new PickableShapeTag(_selectedRegion, Settings.RegionPickTolerance, _owner.Face.GetRegionZIndex(_selectedRegion)));
            adapterShape.Tags.Add(new RegionShapeTag(_selectedRegion));
            adapterShape.Tags.Add(new ColorTag(Settings.RegionSelectedFillColor));
            _regionSubShapes[_selectedRegion].Add(adapterShape);
            AddItem(adapterShape);
        }

        /// <summary>
        /// Afterwards every region needs a new polygon before any tiles or lines can be added for
        /// it.
        /// </summary>
        public void ClearLayer()
        {
            foreach (var subShapes in _regionSubShapes)
            {
                RemoveItems(subShapes.Value);
            }
            _regionSubShapes.Clear();
        }

        public void ConstructLine(TiledSurfaceRegion region, Float2 p0, Float2 p1)
        {
            var path = new Path
                {
                    Points = new[] {p0, p1},
                    Pen = new Pen(Settings.TileGridColor),
                };
            var adapterShape = new UiAdapterShape<Path>(path, ZIndexHint.Region, new RegionGridView());
            _regionSubShapes[region].Add(adapterShape);
            AddItem(adapterShape);
        }

        /// <summary>
        /// The covering ratio is the polygon's area divided by one full tile's area. For a 300 by
        /// 200 tile (60000), a 45000 piece gives 0.75 and the half-tile colour; 59999 gives about
        /// 0.99998, which is above the threshold, so the full-tile colour is used.
        /// </summary>
        public void ConstructTile(TiledSurfaceRegion region, Area areaPolygon)
        {
            var areaShape = new AreaShape();
            areaShape.Area = areaPolygon;
            double areaCovered = areaShape.Area.CalculateArea();
            double areaToCover = region.TilingSchema.TileSize.X.ToNativeUnits() * region.TilingSchema.TileSize.Y.ToNativeUnits();
            areaShape.Pen = new Pen(Shared.Colors.Empty, 0);
            areaShape.Brush = new Brush(Shared.Colors.Empty);
            double coveringRatio = areaCovered / areaToCover;
            if (coveringRatio > 0.99989998340606689)
            {
                areaShape.Brush = new Brush(Settings.FullTileFillColor);
            }
            else if (coveringRatio >= 0.5)
            {
                areaShape.Brush = new Brush(Settings.HalfTileFillColor);
            }
            else
            {
                areaShape.Brush = new Brush(Settings.LessThenHalfTileFillColor);
            }
            var adapterShape = new UiAdapterShape<AreaShape>(areaShape, ZIndexHint.Tile, new TileShapeTag());
            _regionSubShapes[region].Add(adapterShape);
            AddItem(adapterShape);
        }


        /// <summary>
        /// Empty and tiled regions get the construction fill colour; textured regions get the
        /// textured fill colour.
        /// </summary>
        private class RegionBrushColorVisitor : ISurfaceRegionVisitor
        {
            public Float4 Result;

            public void Visit(EmptyRegion region)
            {
                Result = Settings.ConstructionFillColor;
            }
            public void Visit(TiledSurfaceRegion region)
            {
                 Result = Settings.ConstructionFillColor;
            }

            public void Visit(TexturedSurfaceRegion region)
            {
                Result = Settings.TexturedRegionFillColor;
            }
        }
    }
}
