/*
 * Lays a rectangular tile pattern over a region and produces several results from it: joint lines
 * clipped to the region, one clipped area per tile with a seeded random variant and rotation and
 * optional texture coordinates, central snapping lines, and candidate starting offsets. All
 * position math maps the region bounds into a frame centred on the starting offset and aligned
 * with the tile angle, counts cells to each side, then maps points back by rotating and adding the
 * region position. Results are cached against the last area and offset. Changing Angle, either
 * distance or the tiles clears the grid and tile caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Newtonsoft.Json.Linq;
using GalmeRel._2d.Priteza.Geom2D;
using GalmeRel;
using Polygon = GalmeRel.ExtendedPolygonStructures.Polygon;
using GalmeRel.Measurements;
using Priteza.WP.Serialization;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using ShapeTools = Priteza.Geom2D.Shapes.Tools.ShapeTools;
using Area = Priteza.Geom2D.Shapes.Area;
using AffineTransform = Priteza.Geom2D.Shapes.AffineTransform;
using GeneralPath = Priteza.Geom2D.Shapes.GeneralPath;
using Line2D = Priteza.Geom2D.Shapes.Line2D;

namespace Priteza.WP.DataModel.Tiles
{
    public class SimpleTilingSchema : ITilingSchema, ICloneable<ITilingSchema>
    {
        /// <summary>
        /// Tile pattern rotation; every calculation reads it in radians and adds it to the region
        /// rotation when tiles are placed.
        /// </summary>
        private Angle _angle;
        /// <summary>
        /// Area of the last grid or tile calculation; each cache check compares against it.
        /// </summary>
        private Area _area;
        /// <summary>
        /// Cached clipped joint lines from CalculateGrid. They stay valid while _area and
        /// _offsetPoint match and the grid counter is not behind the tile counter.
        /// </summary>
        private List<LineSegment> _gridLines;
        private Distance _insideDistance;
        /// <summary>
        /// Grid and tile calculations each bump their own counter and lift it to at least the
        /// other's. A cache is served only when its counter has not fallen behind, so a fresh
        /// calculation of one kind can force the other to recompute. Example: after a grid run (1)
        /// and then tiles (1), repeating the grid is cached; tiles for a new area raise the tile
        /// counter to 2, and the next grid call recomputes because 1 is below 2.
        /// </summary>
        private long _lastGridCacheIteration;
        private long _lastTileCacheIteration;
        /// <summary>
        /// Starting offset of the last calculation; it is the second part of every cache key.
        /// </summary>
        private Distance2 _offsetPoint;
        private Distance _outsideDistance;
        /// <summary>
        /// Unclipped grid lines cached by GetSnappingLines; CalculateGrid clears it after a
        /// recompute.
        /// </summary>
        private List<LineSegment> _snappingLines;
        /// <summary>
        /// Whether _tileRegions were built with texture coordinates; a request with a different
        /// flag misses the cache.
        /// </summary>
        private bool _tileIterationHadTextureCoordinates;
        /// <summary>
        /// Cached SingleTile list from the last CalculateTiles run.
        /// </summary>
        private List<SingleTile> _tileRegions;
        /// <summary>
        /// Angle in radians used when _tileRegionKeyPoints were last built. Key-point parameters
        /// are reused only when the current angle is within 0.001 of it.
        /// </summary>
        private float _tilesAngle;
        /// <summary>
        /// Cached lines through tile centres, one list per direction; CalculateGrid clears both
        /// after a recompute.
        /// </summary>
        private List<LineN<Float2>> _tilesCentralHorizontalLines;
        private List<LineN<Float2>> _tilesCentralVerticalLines;
        /// <summary>
        /// Candidate starting offsets and their computed parameters. It starts as an empty store,
        /// so GetTilingKeyPointParameters can be called before any tile calculation.
        /// </summary>
        private TileRegionKeyPoints _tileRegionKeyPoints = new TileRegionKeyPoints();
        /// <summary>
        /// Area the key points belong to. It is compared separately from _area when deciding
        /// whether key-point parameters can be carried over.
        /// </summary>
        private Area _tilesKeyPointsArea;

        /// <summary>
        /// Starts with a single tile whose width and height become TileSize. The distances go
        /// through their setters, which here only clear caches that are still null.
        /// </summary>
        public SimpleTilingSchema(Tile tile, Distance insideDistance, Distance outsideDistance)
        {
            Tiles = new List<Tile>();
            Tiles.Add(tile);
            TileSize = new Distance2(tile.Width, tile.Height);
            InsideDistance = insideDistance;
            OutsideDistance = outsideDistance;

            _area = new Area();
            // Random.Next excludes the upper bound, so the seed falls between 0 and 65534;
            // DeserializeFromJSONString overwrites it with the stored seed.
            RandomizationSeed = new Random().Next(0, ushort.MaxValue);
        }

        /// <summary>
        /// ReplaceTiles swaps the whole list; TileSize is always read from the first entry.
        /// </summary>
        public List<Tile> Tiles { get; private set; }

        public Angle Angle
        {
            get { return _angle; }
            // The grid and tile caches both depend on the angle, so they are dropped; the
            // snapping-line caches are left as they are.
            set
            {
                _angle = value;
                _gridLines = null;
                _tileRegions = null;
            }
        }

        /// <summary>
        /// Tile dimensions without joints. The cell pitch used for positions is this size plus
        /// InsideDistance, while each tile outline keeps this size.
        /// </summary>
        public Distance2 TileSize { get; private set; }

        /// <summary>
        /// Joint width between tiles; it is added to both tile dimensions to get the spacing of
        /// cells and grid lines.
        /// </summary>
        public Distance InsideDistance
        {
            get { return _insideDistance; }
            set
            {
                _insideDistance = value;
                _gridLines = null;
                _tileRegions = null;
            }
        }

        /// <summary>
        /// Margin kept from the region outline. CalculateTiles offsets the region and its holes by
        /// its negation, and the key points are inset by it.
        /// </summary>
        public Distance OutsideDistance
        {
            get { return _outsideDistance; }
            set
            {
                _outsideDistance = value;
                _gridLines = null;
                _tileRegions = null;
            }
        }

        /// <summary>
        /// An empty sequence throws when Tiles[0] is read. With several tiles, only the first one
        /// sets TileSize.
        /// </summary>
        public void ReplaceTiles(IEnumerable<Tile> newTiles)
        {
            Tiles = newTiles.ToList();
            TileSize = new Distance2(Tiles[0].Width, Tiles[0].Height);
            _gridLines = null;
            _tileRegions = null;
        }

        /// <summary>
        /// Returns true only when the counts match and every given tile has an == match in Tiles.
        /// Duplicates are not paired off, so [A, A] against [A, B] yields true.
        /// </summary>
        public bool HasSameTiles(IEnumerable<Tile> tilesToCheck)
        {
            var set = tilesToCheck.ToList();
            if (set.Count != Tiles.Count)
            {
                return false;
            }

            return set.All(tile => Tiles.Any(tile1 => tile == tile1));
        }

        /// <summary>
        /// Seed for the per-tile random variant and rotation, so the same seed reproduces the same
        /// choices for the same position list.
        /// </summary>
        public int RandomizationSeed { get; private set; }

        /// <summary>
        /// Returns the grid's joint lines cut to the inside of each region ring, minus its holes.
        /// The cache is reused only when the area and starting offset match and no newer tile
        /// calculation has happened; areaRotation and regionPosition are not compared.
        /// </summary>
        public List<LineSegment> CalculateGrid(Area area, float areaRotation, Distance2 startingPointOffset,
            Distance2 regionPosition)
        {
            if (_gridLines != null && _area.Equals(area) && _offsetPoint == startingPointOffset &&
                _lastGridCacheIteration >= _lastTileCacheIteration)
            {
                return _gridLines;
            }

            _offsetPoint = startingPointOffset;
            _area = area;
            // Cell pitch is tile size plus one joint, in native units. Example: a 30 by 60 tile
            // with a 0.3 joint gives a pitch of 30.3 by 60.3.
            var tileWidth = TileSize.X.ToNativeUnits() + InsideDistance.ToNativeUnits();
            var tileHeight = TileSize.Y.ToNativeUnits() + InsideDistance.ToNativeUnits();

            var regionParts = new List<Area>();
            // Unclipped lines spanning the region bounds; CalculateParts then cuts them for each
            // ring.
            var snappingLines = CalculateGridImpl(tileWidth, tileHeight, area, Angle.ToRadians(), areaRotation,
                startingPointOffset.ToNativeUnits(), regionPosition.ToNativeUnits());
            // Splits the area into outer rings, each carrying nested inner rings that are treated
            // as holes.
            var ringCollection = RingTools.ShapeToRings(area, 5d);

            var linesToRender = new List<LineSegment>();
            foreach (var ring in ringCollection)
            {
                var regionPoints = ring.Points.ToWebPlannerPointCollection();
                var regionPointCollection = new Point2DCollection();
                foreach (var regionPoint in regionPoints)
                {
                    regionPointCollection.Add(new Point2D(regionPoint.X, regionPoint.Y));
                }

                var regionArea = new Geom2D.Shapes.Area();
                regionArea.Add(new GeneralPath(regionPointCollection));

                regionParts.Add(regionArea);

                // The outer ring becomes a polygon, and all of its nested inner rings are
                // flattened into holes. A ring inside a hole is therefore also excluded by
                // CalculateParts.
                var mainPolygon = new Polygon(regionPoints.Select(t => new Float2(t.X, t.Y)).ToArray());
                var holes = new List<Polygon>();
                foreach (var innerRing in ring.InnerRings)
                {
                    holes.AddRange(GetInnerPolygons(innerRing));
                }

                linesToRender.AddRange(CalculateParts(snappingLines, mainPolygon, holes));
            }

            // Advance the grid counter and lift it to the tile counter. The grid cache is then
            // valid, and the tile cache stays valid only if the counters are now equal.
            _lastGridCacheIteration++;
            if (_lastGridCacheIteration < _lastTileCacheIteration)
            {
                _lastGridCacheIteration = _lastTileCacheIteration;
            }

            // A new grid also clears the snapping and central-line caches. Those caches share
            // _area and _offsetPoint, which have just been overwritten, so they would otherwise
            // match the new values.
            _gridLines = linesToRender;
            _snappingLines = null;
            _tilesCentralHorizontalLines = null;
            _tilesCentralVerticalLines = null;
            return linesToRender;
        }

        /// <summary>
        /// Lines through tile centres that run parallel to the tile rows. The cache is checked
        /// against _area and _offsetPoint, but this method never sets them, so a hit depends on the
        /// last grid or tile calculation having used the same values.
        /// </summary>
        public List<LineN<Float2>> GetHorizontalCentralSnappingLines(Area area, float areaRotation,
            Distance2 startingPointOffset, Distance2 regionPosition)
        {
            if (_tilesCentralHorizontalLines != null && _area.Equals(area) && _offsetPoint == startingPointOffset)
            {
                return _tilesCentralHorizontalLines;
            }

            // Only the vertical pitch matters for horizontal lines: tile height plus joint.
            var tileHeight = TileSize.Y.ToNativeUnits() + InsideDistance.ToNativeUnits();
            _tilesCentralHorizontalLines = CalculateHorizontalLines(tileHeight, area, Angle.ToRadians(), areaRotation,
                startingPointOffset.ToNativeUnits(), regionPosition.ToNativeUnits());
            return _tilesCentralHorizontalLines;
        }

        /// <summary>
        /// Counterpart for lines through tile centres along the columns, spaced by tile width plus
        /// joint. Caching works as it does for the horizontal lines.
        /// </summary>
        public List<LineN<Float2>> GetVerticalCentralSnappingLines(Area area, float areaRotation,
            Distance2 startingPointOffset, Distance2 regionPosition)
        {
            if (_tilesCentralVerticalLines != null && _area.Equals(area) && _offsetPoint == startingPointOffset)
            {
                return _tilesCentralVerticalLines;
            }

            var tileWidth = TileSize.X.ToNativeUnits() + InsideDistance.ToNativeUnits();
            _tilesCentralVerticalLines = CalculateVerticalLines(tileWidth, area, Angle.ToRadians(), areaRotation,
                startingPointOffset.ToNativeUnits(), regionPosition.ToNativeUnits());
            return _tilesCentralVerticalLines;
        }

        /// <summary>
        /// Builds the clipped area of each tile position for the given tile. On a cache miss it
        /// first refreshes the candidate starting offsets (key points). It then runs a full tiling
        /// per offset unless earlier results can be reused. Finally it runs the tiling for the
        /// caller's starting offset and stores that as the cache.
        /// </summary>
        public List<SingleTile> CalculateTiles(Tile tile, Area area, float areaRotation,
            Distance2 startingPointOffset, Distance2 regionPosition, bool generateTextureCoordinates)
        {
            if (_tileRegions != null && _area.Equals(area) && _offsetPoint == startingPointOffset &&
                _lastTileCacheIteration >= _lastGridCacheIteration &&
                _tileIterationHadTextureCoordinates == generateTextureCoordinates)
            {
                return _tileRegions;
            }

            // This check runs only on a cache miss, so a cached result is returned without it.
            if (!Tiles.Contains(tile))
            {
                throw new InvalidOperationException("This tile does not exist in current schema");
            }

            // Key points are derived from the tile size without joints. That same size is passed
            // both as the size to rotate and as the unrotated default.
            var newKeyPoints = GenerateOffsetKeyPoints(area, TileSize.ToNativeUnits(), Angle.ToRadians(), areaRotation,
                TileSize.ToNativeUnits(), regionPosition.ToNativeUnits());

            bool calculationRequired = true;
            var parameters = _tileRegionKeyPoints.GetTilingRegionKeyPointParameters();
            // Key-point parameters from the previous run are carried into the new key points when
            // the angle differs by less than 0.001 radians and the area is equal. This skips the
            // per-offset tilings below.
            if (System.Math.Abs(_tilesAngle - Angle.ToRadians()) < 0.001f && parameters.Length > 0 &&
                _tilesKeyPointsArea != null && _tilesKeyPointsArea.Equals(area))
            {
                newKeyPoints.AddKeyPointsParameters(parameters);
                calculationRequired = false;
            }

            // Record the inputs of this run; _tilesKeyPointsArea and _tilesAngle feed the reuse
            // test next time.
            _tileRegionKeyPoints = newKeyPoints;
            _tilesKeyPointsArea = area;
            _area = area;
            _offsetPoint = startingPointOffset;
            _tilesAngle = Angle.ToRadians();
            var tileWidth = TileSize.X.ToNativeUnits() + InsideDistance.ToNativeUnits();
            var tileHeight = TileSize.Y.ToNativeUnits() + InsideDistance.ToNativeUnits();

            var ringCollection = RingTools.ShapeToRings(area, 5d);
            var regionParts = new List<Area>();
            var regionHoles = new List<Area>();
            foreach (var ring in ringCollection)
            {
                var regionPoints = ring.Points.ToWebPlannerPointCollection();
                // Each outer ring is offset by the negated OutsideDistance through ScalePolygon
                // before tiles are clipped to it.
                var offsetRegionArea = regionPoints.ScalePolygon(-OutsideDistance.ToNativeUnits());
                var regionPolygon = new Polygon(offsetRegionArea);
                // Optimize returns a collection of polygons, and each becomes its own region part.
                // A tile is clipped against every part its bounds touch.
                var polygons = regionPolygon.Optimize();
                foreach (var polygon in polygons)
                {
                    regionParts.Add(AreaTools.FromPolygonPoints(polygon.Points));
                }

                // Inner rings get the same offset and become holes that are subtracted from tiles.
                // Unlike outer rings, they are not passed through Optimize, and only the direct
                // inner rings are read here.
                foreach (var innerRing in ring.InnerRings)
                {
                    regionPoints = innerRing.Points.ToWebPlannerPointCollection();
                    var resultHoleArea = regionPoints.ScalePolygon(-OutsideDistance.ToNativeUnits());
                    var holeArea = AreaTools.FromPolygonPoints(resultHoleArea);
                    regionHoles.Add(holeArea);
                }
            }

            // Each candidate offset gets a full tiling, and the resulting non-empty tile areas are
            // handed to the key-point store together with TileSize.
            if (calculationRequired)
            {
                foreach (var offsetPoint in _tileRegionKeyPoints.GetOffsetPoints())
                {
                    var singleTilesAreas = GetSingleTilesAreas(
                        tileWidth,
                        tileHeight,
                        area,
                        regionParts,
                        regionHoles,
                        areaRotation,
                        offsetPoint.ToNativeUnits(),
                        regionPosition.ToNativeUnits());
                    _tileRegionKeyPoints.Update(offsetPoint, TileSize, singleTilesAreas);
                }
            }

            // The returned tiling uses the caller's starting offset, not a key point.
            var result = GetSingleTiles(tile, tileWidth, tileHeight, area, regionParts, regionHoles,
                areaRotation, startingPointOffset.ToNativeUnits(), regionPosition.ToNativeUnits(),
                generateTextureCoordinates);
            _tileIterationHadTextureCoordinates = generateTextureCoordinates;
            _tileRegions = result;
            // Same counter rule as in CalculateGrid: advance the tile counter and lift it to the
            // grid counter. The grid cache then survives only if its counter ends up equal to the
            // tile counter.
            _lastTileCacheIteration++;
            if (_lastTileCacheIteration < _lastGridCacheIteration)
            {
                _lastTileCacheIteration = _lastGridCacheIteration;
            }

            return result;
        }

        /// <summary>
        /// Raw grid lines over the region bounds, not clipped to the region as CalculateGrid's are;
        /// cached on area and offset.
        /// </summary>
        public List<LineSegment> GetSnappingLines(Area area, float areaRotation, Distance2 startingPointOffset,
            Distance2 regionPosition)
        {
            if (_snappingLines != null && _area.Equals(area) && _offsetPoint == startingPointOffset)
            {
                return _snappingLines;
            }

            var tileWidth = TileSize.X.ToNativeUnits() + InsideDistance.ToNativeUnits();
            var tileHeight = TileSize.Y.ToNativeUnits() + InsideDistance.ToNativeUnits();

            _snappingLines = CalculateGridImpl(tileWidth, tileHeight, area, Angle.ToRadians(), areaRotation,
                startingPointOffset.ToNativeUnits(),
                regionPosition.ToNativeUnits());
            return _snappingLines;
        }

        /// <summary>
        /// Looks up the stored offset for one of the nine named key points of the last
        /// CalculateTiles run.
        /// </summary>
        public Distance2 GetOffsetPoint(KeyPoint point) => _tileRegionKeyPoints.GetOffsetPointByKeyPoint(point);

        /// <summary>
        /// Writes the schema as compact JSON with a schemaType tag, both distances, the angle, the
        /// seed and a tiles array. More than one tile throws before any tile is written, which
        /// matches the one-tile limit in DeserializeFromJSONString.
        /// </summary>
        public string SerializeSchema()
        {
            var obj = new JObject {["schemaType"] = "SimpleTilingSchema"};

            obj.WriteLength("insideDistance", InsideDistance);
            obj.WriteLength("outsideDistance", OutsideDistance);
            obj.WriteAngle("angle", Angle);
            obj["randomizationSeed"] = RandomizationSeed;

            var tilesList = new JArray();
            if (Tiles.Count > 1)
            {
                throw new NotImplementedException("Deserialization will fail for multiple tiles on simple schema!");
            }

            foreach (var tile in Tiles)
            {
                tilesList.Add(tile.SerializeTile());
            }

            obj["Tiles"] = tilesList;

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Parameters held by the current key-point store. They are empty until CalculateTiles
        /// fills them and are carried into the next run when the angle and area are unchanged.
        /// </summary>
        public TilingRegionKeyPointParameters[] GetTilingKeyPointParameters()
        {
            return _tileRegionKeyPoints.GetTilingRegionKeyPointParameters();
        }

        /// <summary>
        /// Copies the first tile, both distances and the angle. The copy gets a fresh random seed
        /// and empty caches, so its random tile choices can differ.
        /// </summary>
        public ITilingSchema Clone()
        {
            return new SimpleTilingSchema(Tiles[0], InsideDistance, OutsideDistance)
            {
                Angle = _angle
            };
        }

        /// <summary>
        /// Lazily yields the clipped area of every tile position whose area is not empty. It is
        /// used to evaluate candidate offsets without building SingleTile objects.
        /// </summary>
        private IEnumerable<Area> GetSingleTilesAreas(float widthTile, float heightTile, Area area,
            IEnumerable<Area> regionParts, IEnumerable<Area> regionHoles,
            float areaRotation, Float2 startingPointOffset, Float2 regionPosition)
        {
            var tilesPositions = CalculateTilesPositionList(widthTile, heightTile, area, Angle.ToRadians(),
                areaRotation,
                startingPointOffset, regionPosition);
            foreach (var point in tilesPositions)
            {
                var finalTileArea = GetTileArea(areaRotation, point, regionParts, regionHoles);
                if (!finalTileArea.IsEmpty())
                {
                    yield return finalTileArea;
                }
            }
        }

        /// <summary>
        /// Turns each tile position into a SingleTile with a clipped area, optional texture
        /// coordinates, a random rotation and a random variant index. Random is seeded from
        /// RandomizationSeed, so the same inputs give the same choices.
        /// </summary>
        private List<SingleTile> GetSingleTiles(Tile tile, float widthTile, float heightTile, Area area,
            List<Area> regionParts, List<Area> regionHoles,
            float areaRotation, Float2 startingPointOffset, Float2 regionPosition, bool generateTextureCoordinates)
        {
            var result = new List<SingleTile>();
            var tilesPositions = CalculateTilesPositionList(widthTile, heightTile, area, Angle.ToRadians(),
                areaRotation,
                startingPointOffset, regionPosition);
            var r = new Random(RandomizationSeed);

            // With a single variant, every tile keeps zero rotation. Several variants allow
            // quarter turns for square cells and half turns otherwise. Example: a 30 by 30 tile
            // with a 0.3 joint gives a 30.3 by 30.3 pitch, so four angles are possible.
            var angles = new[] {Angle.Zero};
            if (tile.Metadata.TileVariantsCount > 1)
            {
                if (MathHelper.EpsilonEquals(widthTile, heightTile, float.Epsilon))
                {
                    angles = new[]
                        {Angle.Zero, Angle.FromDegrees(90), Angle.FromDegrees(180), Angle.FromDegrees(270)};
                }
                else
                {
                    angles = new[] {Angle.Zero, Angle.FromDegrees(180)};
                }
            }

            foreach (var point in tilesPositions)
            {
                var finalArea = GetTileArea(areaRotation, point, regionParts, regionHoles);

                var textureCoordinates = new List<Float2>();
                // The clipped area is triangulated and each triangulation vertex gets a texture
                // coordinate. The axes are unit X and Y turned by the negated total angle, which
                // undoes the tile rotation when points are projected.
                if (generateTextureCoordinates)
                {
                    var tileRingCollection = RingTools.ShapeToRings(finalArea, 5d);
                    var xAxis = Float2Extensions.Rotate(Float2.UnitX, -(Angle + Angle.FromRadians(areaRotation)));
                    var yAxis = Float2Extensions.Rotate(Float2.UnitY, -(Angle + Angle.FromRadians(areaRotation)));
                    var triangulation = Triangulation.Triangulate(tileRingCollection);
                    var pointArray = triangulation.Points.Select(t => new Float2((float) t.X, (float) t.Y)).ToArray();
                    var coords = GenerateTextureCoordinates(pointArray, xAxis, yAxis, point);
                    textureCoordinates.AddRange(coords);
                }

                // The upper bound of Random.Next is exclusive, so this yields 0 to count-1.
                var variant = r.Next(0, tile.Metadata.TileVariantsCount);
                // A variant is drawn for every position but a rotation only for kept tiles, so a
                // discarded empty position still advances the random sequence by one draw. Texture
                // coordinates are computed before this emptiness test.
                if (!finalArea.IsEmpty())
                {
                    result.Add(new SingleTile(finalArea, textureCoordinates, angles[r.Next(0, angles.Length)],
                        variant));
                }
            }

            return result;
        }

        /// <summary>
        /// Places a TileSize rectangle (without joint) centred on point, rotated by the pattern
        /// angle plus the region rotation. It intersects this rectangle with every region part
        /// whose bounds overlap, then removes overlapping holes. With no overlapping part, the
        /// empty area is returned and holes are skipped. Example: a 40 by 20 tile at (100, 50) with
        /// angle 0 has corners at (80, 40), (120, 40), (120, 60) and (80, 60).
        /// </summary>
        private Area GetTileArea(float areaRotation, Float2 point, IEnumerable<Area> regionParts,
            IEnumerable<Area> regionHoles)
        {
            var pointArray = new Float2[4];
            pointArray[0] = Float2Extensions.Rotate(new Float2(-TileSize.X.ToNativeUnits() / 2f,
                -TileSize.Y.ToNativeUnits() / 2f), Angle + Angle.FromRadians(areaRotation)) + point;
            pointArray[1] = Float2Extensions.Rotate(new Float2(TileSize.X.ToNativeUnits() / 2f,
                -TileSize.Y.ToNativeUnits() / 2f), Angle + Angle.FromRadians(areaRotation)) + point;
            pointArray[2] = Float2Extensions.Rotate(new Float2(TileSize.X.ToNativeUnits() / 2f,
                TileSize.Y.ToNativeUnits() / 2f), Angle + Angle.FromRadians(areaRotation)) + point;
            pointArray[3] = Float2Extensions.Rotate(new Float2(-TileSize.X.ToNativeUnits() / 2f,
                TileSize.Y.ToNativeUnits() / 2f), Angle + Angle.FromRadians(areaRotation)) + point;
            var points = pointArray;
            var tileArea = AreaTools.FromPolygonPoints(points);
            var tileBounds = BoundingBoxN.FromPoints(points);
            bool intersectsRegionPart = false;
            var finalArea = new Area();
            // Bounding-box overlap is only a prefilter; the Area intersection does the exact clip,
            // and the clipped pieces are unioned into finalArea.
            foreach (var regionPart in regionParts)
            {
                var regionRect = Geom2D.Convert.ToBoundingBox(regionPart.GetBounds());
                if (tileBounds.Intersects(regionRect, float.Epsilon))
                {
                    // Intersect changes tileClone in place (its result is not assigned), so the
                    // untouched rectangle stays available for the next part.
                    var tileClone = tileArea.Clone();
                    tileClone.Intersect(regionPart);
                    finalArea.Add(tileClone);
                    intersectsRegionPart = true;
                }
            }

            if (!intersectsRegionPart)
            {
                return finalArea;
            }

            foreach (var regionHole in regionHoles)
            {
                var regionRect = Geom2D.Convert.ToBoundingBox(regionHole.GetBounds());
                if (tileBounds.Intersects(regionRect, float.Epsilon))
                {
                    finalArea.Subtract(regionHole);
                }
            }

            return finalArea;
        }

        /// <summary>
        /// Returns grid joint lines in region coordinates, keeping only those that cross the area.
        /// The region bounds corners are mapped into the tile frame to find how far the region
        /// extends from the starting offset on each side. Lines sit half a pitch off the tile
        /// centres, so they fall on cell borders, and each spans twice the distance to the region's
        /// extent.
        /// </summary>
        private List<LineSegment> CalculateGridImpl(float width, float height, Area area, float tileAngle,
            float regionAngle,
            Float2 tilesOffset, Float2 regionPosition)
        {
            var halfWidth = width / 2;
            var halfHeight = height / 2;
            //Rotation center is tilesOffset
            var regionBounds = area.GetBounds();
            var topPoint = Float2.NaN;
            var botPoint = Float2.NaN;
            var leftPoint = Float2.NaN;
            var rightPoint = Float2.NaN;
            // Inverse of the transform used below to place lines: remove the region position, undo
            // the region rotation, then undo the tile rotation about the offset. The resulting
            // axes follow the tile rows; the NaN start lets the first corner seed all four
            // extremes.
            regionBounds.GetBoundPoints().ForEach(t =>
            {
                var rotatedPoint = (new Float2((float) t.X, (float) t.Y) - regionPosition).Rotate(-regionAngle)
                    .RotateAround(tilesOffset, -tileAngle);
                if (Float2Extensions.IsNaN(topPoint))
                {
                    topPoint = rotatedPoint;
                }
                else if (topPoint.Y < rotatedPoint.Y)
                {
                    topPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(botPoint))
                {
                    botPoint = rotatedPoint;
                }
                else if (botPoint.Y > rotatedPoint.Y)
                {
                    botPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(leftPoint))
                {
                    leftPoint = rotatedPoint;
                }
                else if (leftPoint.X > rotatedPoint.X)
                {
                    leftPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(rightPoint))
                {
                    rightPoint = rotatedPoint;
                }
                else if (rightPoint.X < rotatedPoint.X)
                {
                    rightPoint = rotatedPoint;
                }
            });

            var renderLineSegments = new List<LineSegment>();
            var distanceBelowOffsetPoint = MathF.Abs(tilesOffset.Y - botPoint.Y);
            var distanceLeftToOffsetPoint = MathF.Abs(tilesOffset.X - leftPoint.X);
            var distanceAboveOffsetPoint = MathF.Abs(tilesOffset.Y - topPoint.Y);
            var distanceToTheRightOfOffsetPoint = MathF.Abs(tilesOffset.X - rightPoint.X);
            // Integer division of truncated values; a width below 1 truncates to a zero divisor
            // and throws DivideByZeroException. Example: a left distance of 250 and a pitch of
            // 60.3 give 250 / 60 = 4, so i runs from 0 to 5. The lines then land at x = 30.15,
            // -30.15, ..., -271.35 from the offset, past the 250 extent.
            var numOfVerticalLines = (int) distanceLeftToOffsetPoint / (int) width;
            // i starts at 0 here and at 1 in the right-hand loop, so the border half a pitch right
            // of the offset is drawn only once.
            for (int i = 0; i <= numOfVerticalLines + 1; i++)
            {
                var leftVerticalLineStart = tilesOffset +
                                            (new Float2(-width * i + halfWidth, -distanceBelowOffsetPoint * 2))
                                            .Rotate(tileAngle);
                var leftVerticalLineEnd = tilesOffset +
                                          (new Float2(-width * i + halfWidth, distanceAboveOffsetPoint * 2))
                                          .Rotate(tileAngle);

                // Map back to region coordinates: rotate by the region angle about the origin,
                // then add regionPosition.
                var leftVerticalLineStartr = leftVerticalLineStart.Rotate(regionAngle);
                var leftVerticalLineEndr = leftVerticalLineEnd.Rotate(regionAngle);

                var leftVerticalLineStartTransformed = leftVerticalLineStartr + regionPosition;
                var leftVerticalLineEndTransfored = leftVerticalLineEndr + regionPosition;

                var tempLine = new LineSegment(leftVerticalLineStartTransformed, leftVerticalLineEndTransfored);

                if (area.Intersects(tempLine))
                {
                    renderLineSegments.Add(tempLine);
                }
            }

            // Lines below the offset. At i = 0 this gives the border half a pitch above the
            // offset, and each step moves one pitch down; the top loop starts at i = 1.
            var numOfHorizontalLines = (int) distanceBelowOffsetPoint / (int) height;
            for (int i = 0; i <= numOfHorizontalLines + 1; i++)
            {
                var topHorizontalLineStart = tilesOffset +
                                             (new Float2(-distanceLeftToOffsetPoint * 2, -height * i + halfHeight))
                                             .Rotate(tileAngle);
                var topHorizontalLineEnd = tilesOffset +
                                           (new Float2(distanceToTheRightOfOffsetPoint * 2, -height * i + halfHeight))
                                           .Rotate(tileAngle);

                var topHorizontalLineStartr = topHorizontalLineStart.Rotate(regionAngle);
                var topHorizontalLineEndr = topHorizontalLineEnd.Rotate(regionAngle);

                var topHorizontalLineStartTransformed = topHorizontalLineStartr + regionPosition;
                var topHorizontalLineEndTransformed = topHorizontalLineEndr + regionPosition;
                var tempLine = new LineSegment(topHorizontalLineStartTransformed, topHorizontalLineEndTransformed);
                if (area.Intersects(tempLine))
                {
                    renderLineSegments.Add(tempLine);
                }
            }

            // Lines to the right of the offset, continuing from width plus half a pitch; the same
            // truncating division and zero-divisor case apply.
            var numOfVerticalLinesRight = (int) distanceToTheRightOfOffsetPoint / (int) width;
            for (int i = 1; i <= numOfVerticalLinesRight + 1; i++)
            {
                var rightVerticalLineStart = tilesOffset +
                                             (new Float2(width * i + halfWidth, -distanceBelowOffsetPoint * 2))
                                             .Rotate(tileAngle);
                var rightVerticalLineEnd = tilesOffset +
                                           (new Float2(width * i + halfWidth, distanceAboveOffsetPoint * 2))
                                           .Rotate(tileAngle);

                var rightVerticalLineStartr = rightVerticalLineStart.Rotate(regionAngle);
                var rightVerticalLineEndr = rightVerticalLineEnd.Rotate(regionAngle);

                var rightVerticalLineStartTransformed = rightVerticalLineStartr + regionPosition;
                var rightVerticalLineEndTransfored = rightVerticalLineEndr + regionPosition;

                var tempLine = new LineSegment(rightVerticalLineStartTransformed, rightVerticalLineEndTransfored);
                if (area.Intersects(tempLine))
                {
                    renderLineSegments.Add(tempLine);
                }
            }

            // Lines above the offset, continuing from height plus half a pitch.
            var numOfHorizontalLinesTop = (int) distanceAboveOffsetPoint / (int) height;
            for (int i = 1; i <= numOfHorizontalLinesTop + 1; i++)
            {
                var topHorizontalLineStart = tilesOffset +
                                             (new Float2(-distanceLeftToOffsetPoint * 2, height * i + halfHeight))
                                             .Rotate(tileAngle);
                var topHorizontalLineEnd = tilesOffset +
                                           (new Float2(distanceToTheRightOfOffsetPoint * 2, height * i + halfHeight))
                                           .Rotate(tileAngle);

                var topHorizontalLineStartr = topHorizontalLineStart.Rotate(regionAngle);
                var topHorizontalLineEndr = topHorizontalLineEnd.Rotate(regionAngle);

                var topHorizontalLineStartTransformed = topHorizontalLineStartr + regionPosition;
                var topHorizontalLineEndTransformed = topHorizontalLineEndr + regionPosition;
                var tempLine = new LineSegment(topHorizontalLineStartTransformed, topHorizontalLineEndTransformed);

                if (area.Intersects(tempLine))
                {
                    renderLineSegments.Add(tempLine);
                }
            }

            return renderLineSegments;
        }

        /// <summary>
        /// Returns the centres of every cell that may touch the region, in region coordinates.
        /// Centres sit at whole pitches from the starting offset, half a pitch from the grid lines
        /// of CalculateGridImpl. Columns run left of and including the offset (i from 0) and right
        /// of it (i from 1). Each column is split into rows at and below the offset (j from 0) and
        /// above it (j from 1), so every cell appears once.
        /// </summary>
        private List<Float2> CalculateTilesPositionList(float width, float height, Area area, float tileAngle,
            float regionAngle,
            Float2 tilesOffset, Float2 regionPosition)
        {
            //Rotation center is tilesOffset
            var regionBounds = area.GetBounds();
            var topPoint = Float2.NaN;
            var botPoint = Float2.NaN;
            var leftPoint = Float2.NaN;
            var rightPoint = Float2.NaN;
            regionBounds.GetBoundPoints().ForEach(t =>
            {
                var rotatedPoint = (new Float2((float) t.X, (float) t.Y) - regionPosition).Rotate(-regionAngle)
                    .RotateAround(tilesOffset, -tileAngle);
                if (Float2Extensions.IsNaN(topPoint))
                {
                    topPoint = rotatedPoint;
                }
                else if (topPoint.Y < rotatedPoint.Y)
                {
                    topPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(botPoint))
                {
                    botPoint = rotatedPoint;
                }
                else if (botPoint.Y > rotatedPoint.Y)
                {
                    botPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(leftPoint))
                {
                    leftPoint = rotatedPoint;
                }
                else if (leftPoint.X > rotatedPoint.X)
                {
                    leftPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(rightPoint))
                {
                    rightPoint = rotatedPoint;
                }
                else if (rightPoint.X < rotatedPoint.X)
                {
                    rightPoint = rotatedPoint;
                }
            });

            var finalTilesOffsetsList = new List<Float2>();
            // Float bounds, so nothing is truncated here; one extra step past the extent covers a
            // partial cell. Example: an extent of 250 and a pitch of 60.3 give 5.15, so i runs
            // from 0 to 5.
            for (var i = 0; i <= MathF.Abs(tilesOffset.X - leftPoint.X) / width + 1; i++)
            {
                for (var j = 0; j <= MathF.Abs(tilesOffset.Y - botPoint.Y) / height + 1; j++)
                {
                    var tileOffsetRotated = tilesOffset + (new Float2(-width * i, -height * j)).Rotate(tileAngle);
                    var tileOffserRotatedByRegionRotation = tileOffsetRotated.Rotate(regionAngle);
                    finalTilesOffsetsList.Add(tileOffserRotatedByRegionRotation + regionPosition);
                }

                for (var j = 1; j <= MathF.Abs(topPoint.Y - tilesOffset.Y) / height + 1; j++)
                {
                    var tileOffsetRotated = tilesOffset + (new Float2(-width * i, height * j)).Rotate(tileAngle);

                    finalTilesOffsetsList.Add(tileOffsetRotated.Rotate(regionAngle) + regionPosition);
                }
            }

            for (var i = 1; i <= MathF.Abs(rightPoint.X - tilesOffset.X) / width + 1; i++)
            {
                for (var j = 0; j <= MathF.Abs(tilesOffset.Y - botPoint.Y) / height + 1; j++)
                {
                    var tileOffsetRotated = tilesOffset + (new Float2(width * i, -height * j)).Rotate(tileAngle);

                    finalTilesOffsetsList.Add(tileOffsetRotated.Rotate(regionAngle) + regionPosition);
                }

                for (var j = 1; j <= MathF.Abs(topPoint.Y - tilesOffset.Y) / height + 1; j++)
                {
                    var tileOffsetRotated = tilesOffset + (new Float2(width * i, height * j)).Rotate(tileAngle);

                    finalTilesOffsetsList.Add(tileOffsetRotated.Rotate(regionAngle) + regionPosition);
                }
            }

            return finalTilesOffsetsList;
        }

        /// <summary>
        /// Lines through tile centres along the columns, each given as a start point and a unit
        /// direction in region coordinates. Positions are whole pitches from the offset, with no
        /// half-pitch shift. Lines on the left, including the one through the offset, are all kept;
        /// lines on the right are kept only when they cross the area.
        /// </summary>
        private List<LineN<Float2>> CalculateVerticalLines(float width, Area area, float tileAngle, float regionAngle,
            Float2 tilesOffset, Float2 regionPosition)
        {
            //Rotation center is tilesOffset
            var regionBounds = area.GetBounds();
            var topPoint = Float2.NaN;
            var botPoint = Float2.NaN;
            var leftPoint = Float2.NaN;
            var rightPoint = Float2.NaN;
            regionBounds.GetBoundPoints().ForEach(t =>
            {
                var rotatedPoint = (new Float2((float) t.X, (float) t.Y) - regionPosition).Rotate(-regionAngle)
                    .RotateAround(tilesOffset, -tileAngle);
                if (Float2Extensions.IsNaN(topPoint))
                {
                    topPoint = rotatedPoint;
                }
                else if (topPoint.Y < rotatedPoint.Y)
                {
                    topPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(botPoint))
                {
                    botPoint = rotatedPoint;
                }
                else if (botPoint.Y > rotatedPoint.Y)
                {
                    botPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(leftPoint))
                {
                    leftPoint = rotatedPoint;
                }
                else if (leftPoint.X > rotatedPoint.X)
                {
                    leftPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(rightPoint))
                {
                    rightPoint = rotatedPoint;
                }
                else if (rightPoint.X < rotatedPoint.X)
                {
                    rightPoint = rotatedPoint;
                }
            });

            var finalLines = new List<LineN<Float2>>();
            //left
            var distanceBelowOffsetPoint = MathF.Abs(tilesOffset.Y - botPoint.Y);
            var distanceLeftToOffsetPoint = MathF.Abs(tilesOffset.X - leftPoint.X);
            var distanceAboveOffsetPoint = MathF.Abs(tilesOffset.Y - topPoint.Y);
            var distanceToTheRightOfOffsetPoint = MathF.Abs(tilesOffset.X - rightPoint.X);
            // Float count, so i runs up to the floor of distance / width + 1. Example: 250 / 60.3
            // + 1 = 5.15 gives i = 0 to 5.
            var numOfVerticalLines = distanceLeftToOffsetPoint / width + 1;
            for (int i = 0; i <= numOfVerticalLines; i++)
            {
                var leftVerticalLineStart = tilesOffset +
                                            (new Float2(-width * i, -distanceBelowOffsetPoint * 2)).Rotate(tileAngle);
                var leftVerticalLineEnd = tilesOffset +
                                          (new Float2(-width * i, distanceAboveOffsetPoint * 2)).Rotate(tileAngle);

                var leftVerticalLineStartr = leftVerticalLineStart.Rotate(regionAngle);
                var leftVerticalLineEndr = leftVerticalLineEnd.Rotate(regionAngle);

                var leftVerticalLineStartTransformed = leftVerticalLineStartr + regionPosition;
                var leftVerticalLineEndTransfored = leftVerticalLineEndr + regionPosition;

                // The direction runs from the lower end to the upper end and is normalized; the
                // end point only serves to fix the direction.
                var tempLine = new LineN<Float2>(leftVerticalLineStartTransformed, (leftVerticalLineEndTransfored - leftVerticalLineStartTransformed).Normalize());
                finalLines.Add(tempLine);
            }

            var numOfVerticalLinesRight = distanceToTheRightOfOffsetPoint / width + 1;
            for (int i = 1; i <= numOfVerticalLinesRight; i++)
            {
                var rightVerticalLineStart = tilesOffset +
                                             (new Float2(width * i, -distanceBelowOffsetPoint * 2)).Rotate(tileAngle);
                var rightVerticalLineEnd = tilesOffset +
                                           (new Float2(width * i, distanceAboveOffsetPoint * 2)).Rotate(tileAngle);

                var rightVerticalLineStartr = rightVerticalLineStart.Rotate(regionAngle);
                var rightVerticalLineEndr = rightVerticalLineEnd.Rotate(regionAngle);

                var rightVerticalLineStartTransformed = rightVerticalLineStartr + regionPosition;
                var rightVerticalLineEndTransfored = rightVerticalLineEndr + regionPosition;

                var tempLine = new LineN<Float2>(rightVerticalLineStartTransformed, (rightVerticalLineEndTransfored - rightVerticalLineStartTransformed).Normalize());
                if (area.Intersects(tempLine))
                {
                    finalLines.Add(tempLine);
                }
            }

            return finalLines;
        }

        /// <summary>
        /// Lines through tile centres along the rows. The bottom side runs from i = 0 and the top
        /// side from i = 1, and each line is kept only when it crosses the area.
        /// </summary>
        private List<LineN<Float2>> CalculateHorizontalLines(float height, Area area, float tileAngle,
            float regionAngle, Float2 tilesOffset, Float2 regionPosition)
        {
            //Rotation center is tilesOffset
            var regionBounds = area.GetBounds();
            var topPoint = Float2.NaN;
            var botPoint = Float2.NaN;
            var leftPoint = Float2.NaN;
            var rightPoint = Float2.NaN;
            regionBounds.GetBoundPoints().ForEach(t =>
            {
                var rotatedPoint = (new Float2((float) t.X, (float) t.Y) - regionPosition).Rotate(-regionAngle)
                    .RotateAround(tilesOffset, -tileAngle);
                if (Float2Extensions.IsNaN(topPoint))
                {
                    topPoint = rotatedPoint;
                }
                else if (topPoint.Y < rotatedPoint.Y)
                {
                    topPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(botPoint))
                {
                    botPoint = rotatedPoint;
                }
                else if (botPoint.Y > rotatedPoint.Y)
                {
                    botPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(leftPoint))
                {
                    leftPoint = rotatedPoint;
                }
                else if (leftPoint.X > rotatedPoint.X)
                {
                    leftPoint = rotatedPoint;
                }

                if (Float2Extensions.IsNaN(rightPoint))
                {
                    rightPoint = rotatedPoint;
                }
                else if (rightPoint.X < rotatedPoint.X)
                {
                    rightPoint = rotatedPoint;
                }
            });

            var finalLines = new List<LineN<Float2>>();
            //bot
            var distanceBelowOffsetPoint = MathF.Abs(tilesOffset.Y - botPoint.Y);
            var distanceLeftToOffsetPoint = MathF.Abs(tilesOffset.X - leftPoint.X);
            var distanceAboveOffsetPoint = MathF.Abs(tilesOffset.Y - topPoint.Y);
            var distanceToTheRightOfOffsetPoint = MathF.Abs(tilesOffset.X - rightPoint.X);
            var numOfHorizontalLines = distanceBelowOffsetPoint / height + 1;
            for (int i = 0; i <= numOfHorizontalLines; i++)
            {
                var topHorizontalLineStart = tilesOffset +
                                             (new Float2(-distanceLeftToOffsetPoint * 2, -height * i)).Rotate(
                                                 tileAngle);
                var topHorizontalLineEnd = tilesOffset +
                                           (new Float2(distanceToTheRightOfOffsetPoint * 2, -height * i)).Rotate(
                                               tileAngle);

                var topHorizontalLineStartr = topHorizontalLineStart.Rotate(regionAngle);
                var topHorizontalLineEndr = topHorizontalLineEnd.Rotate(regionAngle);

                var topHorizontalLineStartTransformed = topHorizontalLineStartr + regionPosition;
                var topHorizontalLineEndTransformed = topHorizontalLineEndr + regionPosition;
                var tempLine = new LineN<Float2>(topHorizontalLineStartTransformed, (topHorizontalLineEndTransformed - topHorizontalLineStartTransformed).Normalize());
                if (area.Intersects(tempLine))
                {
                    finalLines.Add(tempLine);
                }
            }

            //top
            var numOfHorizontalLinesTop = distanceAboveOffsetPoint / height + 1;
            for (int i = 1; i <= numOfHorizontalLinesTop; i++)
            {
                var topHorizontalLineStart = tilesOffset +
                                             (new Float2(-distanceLeftToOffsetPoint * 2, height * i))
                                             .Rotate(tileAngle);
                var topHorizontalLineEnd = tilesOffset +
                                           (new Float2(distanceToTheRightOfOffsetPoint * 2, height * i))
                                           .Rotate(tileAngle);

                var topHorizontalLineStartr = topHorizontalLineStart.Rotate(regionAngle);
                var topHorizontalLineEndr = topHorizontalLineEnd.Rotate(regionAngle);

                var topHorizontalLineStartTransformed = topHorizontalLineStartr + regionPosition;
                var topHorizontalLineEndTransformed = topHorizontalLineEndr + regionPosition;
                var tempLine = new LineN<Float2>(topHorizontalLineStartTransformed, (topHorizontalLineEndTransformed - topHorizontalLineStartTransformed).Normalize());

                if (area.Intersects(tempLine))
                {
                    finalLines.Add(tempLine);
                }
            }

            return finalLines;
        }

        /// <summary>
        /// Rebuilds a schema from SerializeSchema output. More than one tile throws
        /// InvalidOperationException, and an empty tiles array fails on tilesList[0]. The
        /// initializer applies the stored angle through the setter and replaces the constructor's
        /// random seed with the stored one.
        /// </summary>
        public static SimpleTilingSchema DeserializeFromJSONString(string inputData)
        {
            var tilingData = JObject.Parse(inputData);

            var insideDistance = tilingData.ReadLength("insideDistance");
            var outsideDistance = tilingData.ReadLength("outsideDistance");
            var angle = tilingData.ReadAngle("angle");
            var seed = tilingData["randomizationSeed"].ToObject<int>();

            var tilesList = new List<Tile>();
            foreach (var tile in tilingData["Tiles"].ToObject<JArray>())
            {
                tilesList.Add(((JObject) tile).DeserializeTile());
            }

            if (tilesList.Count > 1)
            {
                throw new InvalidOperationException("Simple tiling schema can only contain 1 tile");
            }

            return new SimpleTilingSchema(tilesList[0], insideDistance, outsideDistance)
            {
                Angle = angle,
                RandomizationSeed = seed,
            };
        }

        /// <summary>
        /// Maps world points into tile UV space. Subtracting the tile centre and combining the
        /// rotated axes undoes the tile rotation. Adding the half size moves the origin to the tile
        /// corner, and dividing by the size scales to 0..1 with V flipped. Example: on a 60 by 30
        /// tile, local (30, 15) gives u = 60 / 60 = 1 and v = 1 - 30 / 30 = 0, while the centre
        /// gives (0.5, 0.5).
        /// </summary>
        private Float2[] GenerateTextureCoordinates(Float2[] points, Float2 xAxis, Float2 yAxis, Float2 position)
        {
            var zeroCoordinates = points.Select(t =>
            {
                var point = t - position;
                return point.X * xAxis + point.Y * yAxis;
            }).ToArray();
            var finalCoords = new Float2[zeroCoordinates.Length];
            for (var i = 0; i < zeroCoordinates.Length; i++)
            {
                var x = zeroCoordinates[i].X + TileSize.X.ToNativeUnits() / 2f;
                var y = zeroCoordinates[i].Y + TileSize.Y.ToNativeUnits() / 2f;
                finalCoords[i] = new Float2(x / TileSize.X.ToNativeUnits(),
                    1 - y / TileSize.Y.ToNativeUnits());
            }

            return finalCoords;
        }

        /// <summary>
        /// Yields the ring's own polygon first, then recursively every nested inner ring,
        /// depth-first, so all nesting levels end up in one flat list.
        /// </summary>
        private IEnumerable<Polygon> GetInnerPolygons(Ring ring)
        {
            var holePoints = ring.Points.ToWebPlannerPointCollection();
            var holePointCollection = new Point2DCollection();
            foreach (var holePoint in holePoints)
            {
                holePointCollection.Add(new Point2D(holePoint.X, holePoint.Y));
            }

            var holePoly = new Polygon(holePointCollection.Select(t => new Float2((float) t.X, (float) t.Y)).ToArray());
            yield return holePoly;

            foreach (var innerRing in ring.InnerRings)
            {
                var subPolygons = GetInnerPolygons(innerRing);
                foreach (var subPolygon in subPolygons)
                {
                    yield return subPolygon;
                }
            }
        }

        /// <summary>
        /// Cuts each line into the pieces that lie inside the main polygon and outside every hole.
        /// Crossing points with all edges are gathered in order of distance from the line start.
        /// Each gap between neighbours is kept when its midpoint passes both tests. Example:
        /// crossings at 10 and 50 on the outline and at 20 and 30 on a hole give midpoints 15
        /// (kept), 25 (inside the hole, dropped) and 40 (kept).
        /// </summary>
        private List<LineSegment> CalculateParts(List<LineSegment> lines, Polygon mainPolygon,
            IList<Polygon> holes)
        {
            var resultLines = new List<LineSegment>();
            for (var s = 0; s < lines.Count; s++)
            {
                var points = new List<Float2>();
                foreach (var edge in mainPolygon.Edges)
                {
                    var point = default(Float2);
                    if (!edge.TryGetLineSegmentIntersection(new LineSegment(lines[s].Start, lines[s].End),
                            out point))
                    {
                        continue;
                    }

                    // A crossing exactly at the line start is skipped for outline edges; hole
                    // edges have no such skip.
                    if (point.Equals(lines[s].Start))
                    {
                        continue;
                    }

                    var inserted = false;
                    // Insertion sort by distance from the line start; a point as far as an
                    // existing one goes after it.
                    for (var i = 0; i < points.Count; i++)
                    {
                        if (!(lines[s].Start.DistanceTo(point) < lines[s].Start.DistanceTo(points[i])))
                        {
                            continue;
                        }

                        points.Insert(i, point);
                        inserted = true;
                        break;
                    }

                    if (!inserted)
                    {
                        points.Add(point);
                    }

                    if (points.Count == 0)
                    {
                        points.Add(point);
                    }
                }

                foreach (var hole in holes)
                {
                    foreach (var edge in hole.Edges)
                    {
                        var point = default(Float2);
                        if (!edge.TryGetLineSegmentIntersection(new LineSegment(lines[s].Start, lines[s].End),
                                out point))
                        {
                            continue;
                        }

                        var inserted = false;
                        for (var i = 0; i < points.Count; i++)
                        {
                            if (!(lines[s].Start.DistanceTo(point) < lines[s].Start.DistanceTo(points[i])))
                            {
                                continue;
                            }

                            points.Insert(i, point);
                            inserted = true;
                            break;
                        }

                        if (!inserted)
                        {
                            points.Add(point);
                        }

                        if (points.Count == 0)
                        {
                            points.Add(point);
                        }
                    }
                }

                // Gaps of 0.1 or less, such as a crossing found twice at a shared vertex, are
                // skipped.
                for (var pointIndex = 1; pointIndex < points.Count; pointIndex++)
                {
                    if (points[pointIndex - 1].DistanceTo(points[pointIndex]) <= 0.1f)
                    {
                        continue;
                    }

                    var diffV = points[pointIndex] - points[pointIndex - 1];
                    // Midpoint of the gap: half the difference vector added to its start.
                    var point = points[pointIndex - 1] + diffV.Normalize() * diffV.Length() / 2;
                    if (!mainPolygon.ContainsPoint(point))
                    {
                        continue;
                    }

                    var isNotInHoles = holes.All(hole => !hole.ContainsPoint(point));
                    if (!isNotInHoles)
                    {
                        continue;
                    }

                    resultLines.Add(new LineSegment(points[pointIndex - 1], points[pointIndex]));
                }
            }

            return resultLines;
        }

        /// <summary>
        /// Produces the candidate starting offsets for the region. The tile's bounding box after
        /// rotation by the tile angle gives the inset for nine named points at the corners, edge
        /// middles and centre of the area bounds, each relative to regionPosition.
        /// GetAreaOffsetPoints adds further candidates, and the result also carries the bounds
        /// centre.
        /// </summary>
        private TileRegionKeyPoints GenerateOffsetKeyPoints(Area area, Float2 tileSize, float tileAngle,
            float regionAngle,
            Float2 defaultTileSize, Float2 regionPosition)
        {
            //Calculate boundaries
            var bounds = area.GetBounds();
            var points = new Dictionary<KeyPoint, Distance2>();

            //Rotate, check if rotated tile is larger. 
            //If so, set allowed tile size to rotated tile size
            var rect = BoundingBoxN.FromStartAndDimensions(Float2.Zero, tileSize);
            // Bounding box of the rotated tile. Example: a 60 by 30 tile at 90 degrees becomes 30
            // by 60.
            var tileSizeList = BoundingBoxN.FromPoints(
                GalmeRel.Shapes2.VectorExtensions.RotateAround(rect.GetPolygon(), Float2.Zero, tileAngle));
            tileSize = tileSizeList.GetDimensions();

            //Offset from the bounds
            var previewOffsetByX = (float) bounds.MinX + (tileSize.X / 2 + OutsideDistance.ToNativeUnits());
            var nextOffsetByX = (float) bounds.MaxX - (tileSize.X / 2 + OutsideDistance.ToNativeUnits());
            var previewOffsetByY = (float) bounds.MinY + (tileSize.Y / 2 + OutsideDistance.ToNativeUnits());
            var nextOffsetByY = (float) bounds.MaxY - (tileSize.Y / 2 + OutsideDistance.ToNativeUnits());
            var centerByX = (float) bounds.CenterX;
            var centerByY = (float) bounds.CenterY;

            //Left up corner. 
            //Center is our rotation center. The region center.
            points.Add(KeyPoint.TopLeft,
                Distance2.FromNativeUnits(new Float2(previewOffsetByX, nextOffsetByY) - regionPosition));

            //Upper Middle Point
            points.Add(KeyPoint.TopMiddle,
                Distance2.FromNativeUnits(new Float2(centerByX, nextOffsetByY) - regionPosition));

            //Upper right corner
            points.Add(KeyPoint.TopRight,
                Distance2.FromNativeUnits(new Float2(nextOffsetByX, nextOffsetByY) - regionPosition));

            //Lower Middle Point
            points.Add(KeyPoint.BottomMiddle,
                Distance2.FromNativeUnits(new Float2(centerByX, previewOffsetByY) - regionPosition));

            //Lower left corner
            points.Add(KeyPoint.BottomLeft,
                Distance2.FromNativeUnits(new Float2(previewOffsetByX, previewOffsetByY) - regionPosition));

            //Lower right corner
            points.Add(KeyPoint.BottomRight,
                Distance2.FromNativeUnits(new Float2(nextOffsetByX, previewOffsetByY) - regionPosition));

            //Middle left point
            points.Add(KeyPoint.MiddleLeft,
                Distance2.FromNativeUnits(new Float2(previewOffsetByX, centerByY) - regionPosition));

            //Middle right point
            points.Add(KeyPoint.MiddleRight,
                Distance2.FromNativeUnits(new Float2(nextOffsetByX, centerByY) - regionPosition));

            //Middle point
            points.Add(KeyPoint.Middle,
                Distance2.FromNativeUnits(new Float2(centerByX, centerByY) - regionPosition));

            var regionOffsetPoints = Distance2.FromNativeArray(GetAreaOffsetPoints(area, tileSize, tileAngle,
                regionAngle,
                defaultTileSize, OutsideDistance.ToNativeUnits()));
            return new TileRegionKeyPoints(Distance2.FromNativeUnits(bounds.Center.ToWebPlannerPoint()),
                regionOffsetPoints, points);
        }

        /// <summary>
        /// Width and height of the bounding box of a w by h rectangle rotated by angle: w|cos| +
        /// h|sin| and h|cos| + w|sin|. Example: 60 by 30 at 90 degrees gives 30 by 60; at 45
        /// degrees both are about 63.64.
        /// </summary>
        private static Float2 GetSizeOfRotatedTileWithoutJoints(Float2 tileSize, float angle)
        {
            var imageAspectRatio =
                MathF.Abs(tileSize.X * MathF.Cos(angle)) +
                MathF.Abs(tileSize.Y * MathF.Sin(angle));
            var realAspectRatio =
                MathF.Abs(tileSize.Y * MathF.Cos(angle)) +
                MathF.Abs(tileSize.X * MathF.Sin(angle));

            return new Float2(imageAspectRatio, realAspectRatio);
        }

        /// <summary>
        /// Builds extra candidate offsets: points around the bounds centre, points inset from each
        /// bounds side, and one point near every outline corner. Points outside the area are
        /// dropped, as are points where a tile centred there loses more than 15 square units when
        /// clipped to the area. The rest are returned relative to the bounds centre.
        /// </summary>
        private static List<Float2> GetAreaOffsetPoints(Area area, Float2 tileSize, float tileAngle,
            float regionAngle,
            Float2 defaultTileSize, float outsideDistance)
        {
            // Extents of the unjointed tile under the combined tile and region rotation.
            var lerpedValues = GetSizeOfRotatedTileWithoutJoints(defaultTileSize, tileAngle + regionAngle);
            var imageAspectRatio = lerpedValues.X;
            var realAspectRation = lerpedValues.Y;
            // Extra shift for the centre variants. With a zero region angle, the rotated extent
            // equals tileSize, so the shift is just the default tile size and the points move half
            // a tile off centre.
            var additionalOffsetX = imageAspectRatio + defaultTileSize.X - tileSize.X;
            var additionalOffsetY = realAspectRation + defaultTileSize.Y - tileSize.Y;
            var bounds = Geom2D.Convert.ToBoundingBox(area.GetBounds());
            var points = new List<Float2>();
            var center = bounds.GetCenter();
            points.Add(center);
            points.Add(new Float2(center.X + additionalOffsetX / 2, center.Y));
            points.Add(new Float2(center.X, center.Y + additionalOffsetY / 2));
            points.Add(new Float2(center.X + additionalOffsetX / 2, center.Y + additionalOffsetY / 2));
            points.Add(new Float2(center.X, bounds.Minimum.Y + realAspectRation / 2 + outsideDistance));
            points.Add(new Float2(center.X + additionalOffsetX / 2, bounds.Minimum.Y + realAspectRation / 2 + outsideDistance));
            points.Add(new Float2(center.X, bounds.Maximum.Y - realAspectRation / 2 - outsideDistance));
            points.Add(new Float2(center.X + additionalOffsetX / 2, bounds.Maximum.Y - realAspectRation / 2 - outsideDistance));
            points.Add(new Float2(bounds.Minimum.X + imageAspectRatio / 2 + outsideDistance, center.Y));
            points.Add(new Float2(bounds.Minimum.X + imageAspectRatio / 2 + outsideDistance, center.Y + additionalOffsetY / 2));
            points.Add(new Float2(bounds.Maximum.X - imageAspectRatio / 2 - outsideDistance, center.Y));
            points.Add(new Float2(bounds.Maximum.X - imageAspectRatio / 2 - outsideDistance, center.Y + additionalOffsetY / 2));

            // Each separate piece of the area gives its own closed outline of line segments.
            var areas = area.GetSplitCopy();
            var areaLines = new List<Line2DCollection>();
            foreach (var parts in areas)
            {
                areaLines.Add(ShapeTools.CreateLinesFromShape(parts, (AffineTransform) null, double.NaN));
            }

            foreach (var lines in areaLines)
            {
                for (var lineIndex = 0; lineIndex < lines.Count; lineIndex++)
                {
                    //Delta of closed line
                    var activeLine = lines[lineIndex];
                    // The last segment pairs with the first, so the outline is treated as closed.
                    var nextLine = lineIndex < lines.Count - 1
                        ? lines[lineIndex + 1]
                        : lines[0];

                    // Corner candidates are inserted at the front of the list.
                    points.Insert(0, GetOffsetPointsForCorners(activeLine, nextLine, lerpedValues,
                        defaultTileSize, tileAngle + regionAngle,
                        outsideDistance));
                }
            }

            var tileRect = new Geom2D.Shapes.Rectangle2D(-tileSize.X / 2, -tileSize.Y / 2, tileSize.X, tileSize.Y);
            var tileTransform = new AffineTransform();
            tileTransform.Rotate(tileAngle + regionAngle, 0d, 0d);
            var resultTileArea = tileTransform.CreateTransformedArea(new Geom2D.Shapes.Area(tileRect));
            // Walks backwards so that RemoveAt leaves the indices still to be visited unchanged.
            for (var i = points.Count - 1; i >= 0; i--)
            {
                if (!area.Contains(points[i].X, points[i].Y))
                {
                    points.RemoveAt(i);
                    continue;
                }

                // The tile rectangle is built once at the origin, and each candidate gets a
                // translated copy. Comparing the copy's clipped and unclipped areas measures how
                // much of it falls outside the area.
                var checkTileArea = resultTileArea.Copy();
                checkTileArea = checkTileArea.Translate(points[i].X, points[i].Y);

                var tileAreaClone = checkTileArea.Copy();
                checkTileArea.Intersect(area);
                var checkTileAreaValue = checkTileArea.CalculateArea();
                var tileAreaCloneValue = tileAreaClone.CalculateArea();

                //Filter bad option. 
                if (System.Math.Abs(checkTileAreaValue - tileAreaCloneValue) > 15)
                {
                    // A loss above 15 square units means the tile would stick out of the area.
                    points.RemoveAt(i);
                }
            }

            // Returned relative to the bounds centre.
            return points.Select(p => p - center).ToList();
        }

        /// <summary>
        /// Places a point near the corner between curLine and nextLine. Starting from curLine's
        /// second endpoint, it moves back along curLine and along nextLine's direction, each by
        /// half a tile extent plus outsideDistance. Which extent goes along which edge depends on
        /// whether curLine is near horizontal.
        /// </summary>
        private static Float2 GetOffsetPointsForCorners(Line2D curLine, Line2D nextLine, Float2 tileSizeRotated,
            Float2 tileSizeInit, float angle, float outsideDistance)
        {
            var curPointA = new Float2((float) curLine.GetP1().X, (float) curLine.GetP1().Y);
            var curPointB = new Float2((float) curLine.GetP2().X, (float) curLine.GetP2().Y);
            var nextPointA = new Float2((float) nextLine.GetP1().X, (float) nextLine.GetP1().Y);
            var nextPointB = new Float2((float) nextLine.GetP2().X, (float) nextLine.GetP2().Y);
            var lineAToB = curPointA - curPointB;
            var linePrevToNext = nextPointB - nextPointA;
            lineAToB = lineAToB.Normalize();
            linePrevToNext = linePrevToNext.Normalize();
            // GetAngle's result against the unit X vector, made non-negative. A sine below 0.4
            // (about 23.6 degrees) marks curLine as near horizontal, so the tile width lies along
            // it.
            var angleToZeroLine = MathF.Abs(new Float2(1, 0).GetAngle(lineAToB).ToRadians());
            var sinAngle = MathF.Abs(MathF.Sin(angleToZeroLine));

            var useWidth = sinAngle < 0.4;
            // Radians to degrees after the remainder by pi, evaluated as ((angle % pi) * 180) /
            // pi, giving a value below 180 in magnitude.
            angle = angle % (float) System.Math.PI * 180 / (float) System.Math.PI;
            // Applies only to angles more than 2 degrees off a multiple of 90. When the edge runs
            // within 2 degrees of the tile axis, the unrotated size replaces the rotated extents.
            if (MathF.Abs(angle % 90) > 2)
            {
                angleToZeroLine = angleToZeroLine % (float) System.Math.PI * 180 / (float) System.Math.PI;
                if (useWidth)
                {
                    if (MathF.Abs(angle - angleToZeroLine) < 2)
                    {
                        tileSizeRotated = tileSizeInit;
                    }
                }
                else
                {
                    if (MathF.Abs(MathF.Abs(90 - angleToZeroLine) - angle) < 2)
                    {
                        tileSizeRotated = tileSizeInit;
                    }
                }
            }

            // RelativeCCW of nextLine's end point against curLine; any result other than 1 flips
            // both directions, so the offset goes to the other side.
            var curveOrientation = Line2D.RelativeCCW(curLine.X1, curLine.Y1, curLine.X2, curLine.Y2, nextLine.X2,
                                       nextLine.Y2) == 1;
            if (!curveOrientation)
            {
                lineAToB = -lineAToB;
                linePrevToNext = -linePrevToNext;
            }

            var resultPoint = curPointB;
            // Example: a 60 by 30 tile with no rotation, a near-horizontal edge and a margin of 0
            // moves the point 30 back along curLine and 15 along nextLine.
            var xOffset = useWidth ? tileSizeRotated.X / 2 : tileSizeRotated.Y / 2;
            var yOffset = useWidth ? tileSizeRotated.Y / 2 : tileSizeRotated.X / 2;

            resultPoint += lineAToB * (xOffset + outsideDistance);
            resultPoint += linePrevToNext * (yOffset + outsideDistance);

            return resultPoint;
        }
    }
}
