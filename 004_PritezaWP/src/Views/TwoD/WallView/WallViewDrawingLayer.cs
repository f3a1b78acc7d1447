/*
 * Builds and keeps the 2D shapes of a wall view: the wall outline with its length dimension,
 * apertures, roof bevels, murals, room objects and tile grids. Each model object is mapped to its
 * UI shape or shapes in a dictionary, so later refresh and remove calls can find that same shape
 * and change or detach it. Most shapes go into the base layer's items. The wall and its dimension
 * live in a nested layer, aperture shapes exist only in their dictionary, and Items joins all
 * three sources. Add and Recreate methods build shapes, Refresh methods change geometry in place
 * on the existing shape, and Remove methods detach them.
 */
using Alpha.HierarchicalContainer;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using DimensionFormatter = Priteza.WP.Views.TwoD.Dimensions.DistanceFormatter;
using WpBrush = Priteza.WP.Drawing.Brush;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using static Priteza.WP.Views.TwoD.Helpers.ApertureDrawer;
using Priteza.WP.Shared;

namespace Priteza.WP.Views.TwoD.WallView
{
    /// <summary>
    /// A drawing layer whose item set is assembled from several per-kind stores rather than held in
    /// one list.
    /// </summary>
    internal class WallViewDrawingLayer : SimpleDrawingLayer2D
    {
        #region Fields

        /// <summary>
        /// Aperture containers are never passed to AddItem, so they reach the drawn items only
        /// through the Items override below.
        /// </summary>
        readonly Dictionary<Aperture, ApertureUIAdapterShapeContainer> _apertureShapes;
        readonly Dictionary<Mural, IUiAdapterShape<AreaShape>> _muralPolygons;
        readonly WallView _owner;
        /// <summary>
        /// Each tiled region maps to its outline shape followed by one shape per grid line, so
        /// removing a region removes all of them together.
        /// </summary>
        readonly Dictionary<SurfaceRegion, List<IUiAdapterShape>> _regionSubShapes;
        readonly Dictionary<RoofBevel, IUiAdapterShape<AreaShape>> _roofBevelShapes;
        readonly Dictionary<RoomObject, IUiAdapterShape<PolygonShape>> _roomObjectImages;
        /// <summary>
        /// Kept as a separate layer so RemoveWall can clear the wall outline and its dimension
        /// without touching any other shape.
        /// </summary>
        readonly SimpleDrawingLayer2D _wallShapes;

        #endregion

        #region Constructors

        public WallViewDrawingLayer(WallView owner, string name) {
            this._owner = owner;
            this.Name = name;
            this._wallShapes = new SimpleDrawingLayer2D();
            this._regionSubShapes = new Dictionary<SurfaceRegion, List<IUiAdapterShape>>();
            this._muralPolygons = new Dictionary<Mural, IUiAdapterShape<AreaShape>>();
            this._roomObjectImages = new Dictionary<RoomObject, IUiAdapterShape<PolygonShape>>();
            this._apertureShapes = new Dictionary<Aperture, ApertureUIAdapterShapeContainer>();
            this._roofBevelShapes = new Dictionary<RoofBevel, IUiAdapterShape<AreaShape>>();
        }

        #endregion

        #region  Properties

        public override IEnumerable<IUiAdapterShape> Items {
            get {
                // Flattens every container into its individual shapes, so each primary or
                // secondary aperture shape is drawn and picked on its own.
                IEnumerable<IUiAdapterShape> apertureShapes =
                         this._apertureShapes.Values.SelectMany(t => t.GetAllShapes());

                // Base items come first, then wall shapes, then apertures, which gives the
                // enumeration order but not the draw order; the ZIndexHint values set that.
                return base.Items.Concat(this._wallShapes.Items).Concat(apertureShapes);
            }
        }

        #endregion

        #region  Methods

        /// <summary>
        /// Only the primary shapes get the interactive and pickable tags. Adding an aperture that
        /// is already present throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        public void AddAperture(Aperture aperture) {
            ApertureUIAdapterShapeContainer apertureShapes = ApertureDrawer.GetApertureShapeContainer(aperture, this._owner).ToUIShapeContainer();
            apertureShapes.AddPrimaryShapeTags(new InteractiveItemTag<Aperture>(aperture));
            apertureShapes.AddPrimaryShapeTags(new PickableShapeTag(aperture, Settings.AperturePickTolerance));
            this._apertureShapes.Add(aperture, apertureShapes);
        }

        public void AddRoofBevel(RoofBevel roof) {
            // The bevel's front face area is defined in the face's own coordinate space, so it is
            // reprojected into the view's space before drawing.
            Area projectedArea = AreaTools.ReprojectAreaOnTarget(roof.FrontFace.Area, roof.FrontFace.CoordinateSpace, this._owner.GetCoordinateSpace());

            IUiAdapterShape<AreaShape> uiAdapterShape = new UiAdapterShape<AreaShape>(
                new AreaShape
                {
                    Area = projectedArea,
                    Brush = new WpBrush(Settings.RoofBevelFillColor),
                    Pen = new Pen(Settings.ConstructionStrokeColor)
                },
                ZIndexHint.RoofBevel,
                new SecondaryItemTag<RoofBevel>(roof));

            this._roofBevelShapes.Add(roof, uiAdapterShape);
            this.AddItem(uiAdapterShape);
        }

        /// <summary>
        /// Lets callers skip tracking whether a mural is already shown: a known mural keeps its
        /// shape and tags and only has its area replaced.
        /// </summary>
        public void AddOrUpdateMural(Mural mural) {
            if (this._muralPolygons.ContainsKey(mural)) {
                this.RefreshMural(mural);
            } else {
                this.AddMural(mural);
            }
        }
        
        void AddMural(Mural mural) {
            // Every face of the mural is reprojected from its own coordinate space into the view's
            // space, so all faces share one drawing plane.
            List<Area> faceAreas = mural.AllFaces.Select(t => AreaTools.ReprojectAreaOnTarget(t.BackgroundRegion.OriginalArea, t.CoordinateSpace, this._owner.GetCoordinateSpace())).ToList();

            Area area = new Area();
            foreach (Area faceArea in faceAreas) {
                // Faces whose area is 1 or less are left out, so near-degenerate projections, such
                // as a face seen edge-on, add nothing to the union.
                if (faceArea.CalculateArea() > 1) {
                    area.Add(faceArea);
                }
            }

            IUiAdapterShape<AreaShape> uiAdapterShape = new UiAdapterShape<AreaShape>(
                new AreaShape {
                    Area = area,
                    Brush               = new WpBrush(Settings.ConstructionFillColor),
                    Pen                 = new Pen(Settings.ConstructionStrokeColor)
                },
                ZIndexHint.Mural,
                new InteractiveItemTag<Mural>(mural));

            // The pick depth lets picking prefer the mural that sits nearer the wall plane where
            // shapes overlap.
            uiAdapterShape.Tags.Add(new PickableShapeTag(mural, Settings.BlockPickTolerance, pickDepth: this.GetPickDepth(mural.Position)));
            
            this._muralPolygons.Add(mural, uiAdapterShape);
            this.AddItem(uiAdapterShape);
        }

        public void AddOrUpdateRoomObject(RoomObject roomObject) {
            if (this._roomObjectImages.ContainsKey(roomObject)) {
                this.RefreshRoomObject(roomObject);
            } else {
                this.AddRoomObject(roomObject);
            }
        }

        void AddRoomObject(RoomObject roomObject) {
            IUiAdapterShape<PolygonShape> shape = new UiAdapterShape<PolygonShape>(
                new PolygonShape {
                    Path = BoundingBoxExtensions.GetPolygon(BoundingBoxN.FromPoints(GetBlockPolygon(roomObject, this._owner.Room.GetFloorCoordinateSpace(), this._owner.GetCoordinateSpace()))),
                    Brush = new WpBrush(Settings.WallViewRoomObjectFillColor),
                    Pen   = new Pen(Settings.WallViewRoomObjectStrokeColor)
                },
                ZIndexHint.RoomObject,
                new InteractiveItemTag<RoomObject>(roomObject));

            shape.Tags.Add(new PickableShapeTag(roomObject, Settings.SaniPickTolerance, pickDepth: this.GetPickDepth(roomObject.Position)));
            // The object carries both an interactive tag and a secondary tag, unlike murals, which
            // carry only the interactive one.
            shape.Tags.Add(new SecondaryItemTag<RoomObject>(roomObject));

            this._roomObjectImages.Add(roomObject, shape);
            this.AddItem(shape);
        }

        float GetPickDepth(BoxObjectPositionInfo position) {
            List<Distance3> points = BoxObjectPositionedItemDrawer.GetPoints3D(position);
            Plane polygonPlane = this._owner.GetCoordinateSpace().ToPlane();

            // The extra 0 keeps Max from throwing on an empty point list and stops the result from
            // going negative. For example, distances of -5 and 20 give 20, and distances of -5 and
            // -3 give 0.
            return points.Select(t => polygonPlane.Distance(t.ToNativeUnits())).Concat(new float[] { 0 }).Max();
        }

        /// <summary>
        /// No RemoveItem is needed here because aperture shapes are not in the base items; clearing
        /// the dictionary is enough to stop drawing them.
        /// </summary>
        public void RecreateApertures(IEnumerable<Aperture> apertures) {
            this._apertureShapes.Clear();
            foreach (Aperture aperture in apertures)
                this.AddAperture(aperture);
        }
        
        public void RecreateRoofs(IEnumerable<RoofBevel> roofBevels) {
            // Old shapes must be detached from the layer before the dictionary is cleared.
            // Otherwise they would stay drawn with no key left to find them.
            foreach (KeyValuePair<RoofBevel,IUiAdapterShape<AreaShape>> pair in this._roofBevelShapes) {
                this.RemoveItem(pair.Value);
            }

            this._roofBevelShapes.Clear();

            foreach (RoofBevel roof in roofBevels)
                this.AddRoofBevel(roof);
        }

        public void RecreateMuralPolygons(IEnumerable<Mural> murals) {
            foreach (KeyValuePair<Mural, IUiAdapterShape<AreaShape>> pair in this._muralPolygons)
                this.RemoveItem(pair.Value);

            this._muralPolygons.Clear();
            
            foreach (Mural mural in murals)
                this.AddMural(mural);
        }

        public void RecreateRoomObjects(IEnumerable<RoomObject> objects) {
            foreach (KeyValuePair<RoomObject, IUiAdapterShape<PolygonShape>> pair in this._roomObjectImages)
                this.RemoveItem(pair.Value);

            this._roomObjectImages.Clear();

            foreach (RoomObject roomObject in objects)
                this.AddRoomObject(roomObject);
        }

        public void RefreshAperture(Aperture aperture) {
            // The indexer throws KeyNotFoundException if the aperture was never added. Updating
            // the existing container keeps the tags that were attached when it was added.
            ApertureUIAdapterShapeContainer shapes = this._apertureShapes[aperture];

            shapes.UpdateShapes(ApertureDrawer.GetApertureShapeContainer(aperture, this._owner));
        }

        /// <summary>
        /// Rebuilds the area the same way AddMural does but assigns it to the existing shape; the
        /// pick depth computed at creation is not recalculated.
        /// </summary>
        void RefreshMural(Mural mural) {
            IUiAdapterShape<AreaShape> uiAdapterShape = this._muralPolygons[mural];
            AreaShape wpShape = uiAdapterShape.Shape;

            List<Area> faceAreas = mural.AllFaces.Select(t => AreaTools.ReprojectAreaOnTarget(t.BackgroundRegion.OriginalArea, t.CoordinateSpace, this._owner.GetCoordinateSpace())).ToList();

            Area area = new Area();
            foreach (Area faceArea in faceAreas) {
                if (faceArea.CalculateArea() > 1) {
                    area.Add(faceArea);
                }
            }

            wpShape.Area = area;
        }

        public void RefreshRoofBevel(RoofBevel roof) {
            IUiAdapterShape<AreaShape> uiAdapterShape = this._roofBevelShapes[roof];
            AreaShape wpShape = uiAdapterShape.Shape;

            // Only the area is replaced; the brush, pen and secondary tag from AddRoofBevel stay
            // as they were.
            wpShape.Area = AreaTools.ReprojectAreaOnTarget(roof.FrontFace.Area, roof.FrontFace.CoordinateSpace, this._owner.GetCoordinateSpace());
        }


        void RefreshRoomObject(RoomObject roomObject) {
            IUiAdapterShape<PolygonShape> shape = this._roomObjectImages[roomObject];

            shape.Shape.Path = BoundingBoxExtensions.GetPolygon(BoundingBoxN.FromPoints(GetBlockPolygon(roomObject, this._owner.Room.GetFloorCoordinateSpace(), this._owner.GetCoordinateSpace())));
        }

        public void RefreshWall(Wall wall) {
            // Clearing first means repeated calls never stack outlines or dimensions, and passing
            // null simply leaves the wall empty.
            this.RemoveWall();

            if (wall == null)
                return;

            IUiAdapterShape<AreaShape> uiAdapterShape = new UiAdapterShape<AreaShape>(
                new AreaShape {
                    Area = wall.FrontFace.Area,
                    Brush = new WpBrush(Settings.ConstructionFillColor),
                    Pen = new Pen(Colors.Black)
                },
                ZIndexHint.Wall,
                new InteractiveItemTag<Wall>(wall));

            uiAdapterShape.Tags.Add(new PickableShapeTag(wall, Settings.WallPickTolerance));

            this._wallShapes.AddItem(uiAdapterShape);

            // The label shows the wall length in the current units. The two points span the top
            // edge of the wall, from x = 0 to x = wall length, at the room's wall height, and the
            // current zoom is passed in.
            Dimension2D dimension = new Dimension2D(DimensionType.Default, DimensionFormatter.GetCurrentUnitsDimensionString(wall.Length(), false), new Distance2(wall.Length(), this._owner.Room.WallHeight),
                                                    new Distance2(Distance.Zero, this._owner.Room.WallHeight), Distance.Zero,
                                                    Settings.DimensionsColor, Settings.DimensionsColor,
                                                    this._owner.Zoom);

            // Only the dimension's items are copied into the wall layer, so RemoveWall clears them
            // together with the outline.
            this._wallShapes.AddItems(dimension.GetDrawingLayer().Items);
        }

        public void RemoveAperture(Aperture aperture) {
            if (!this._apertureShapes.ContainsKey(aperture))
                return;
            
            // Removing the dictionary entry is all it takes to hide the aperture, since Items
            // reads apertures only from this dictionary.
            this._apertureShapes.Remove(aperture);
        }

        public void RemoveMural(Mural mural) {
            if (!this._muralPolygons.ContainsKey(mural))
                return;

            // The shape is detached from the layer before its key is dropped, because afterwards
            // the shape could no longer be looked up.
            this.RemoveItem(this._muralPolygons[mural]);
            this._muralPolygons.Remove(mural);
        }

        public void RemoveRoofBevel(RoofBevel roof) {
            if (!this._roofBevelShapes.ContainsKey(roof))
                return;

            this.RemoveItem(this._roofBevelShapes[roof]);
            this._roofBevelShapes.Remove(roof);
        }

        public void RemoveRoomObject(RoomObject roomObject) {
            if (this._roomObjectImages.ContainsKey(roomObject)) {
                this.RemoveItem(this._roomObjectImages[roomObject]);
                this._roomObjectImages.Remove(roomObject);
            }
        }

        public void RemoveWall() {
            this._wallShapes.Clear();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the grid for the background region and for each extra region on the front face,
        /// but only for those that are TiledSurfaceRegion. Calling it twice without RemoveTiling
        /// throws, because AddRegion adds a key that is already present.
        /// </summary>
        public void DrawTiling(Wall wall) {
            TiledSurfaceRegion tiledSurfaceRegion = wall.FrontFace.BackgroundRegion as TiledSurfaceRegion;
            
            if (tiledSurfaceRegion != null)
                this.AddRegion(tiledSurfaceRegion);

            foreach (SurfaceRegion surfaceRegion in wall.FrontFace.Regions) {
                TiledSurfaceRegion sr = surfaceRegion as TiledSurfaceRegion;

                if (sr != null)
                    this.AddRegion(sr);
            }
        }

        public void RemoveTiling() {
            // The keys are only read inside the loop; the dictionary is cleared afterwards,
            // because changing it while enumerating would throw.
            foreach (KeyValuePair<SurfaceRegion, List<IUiAdapterShape>> kvp in this._regionSubShapes) {
                this.RemoveRegionPolygon(kvp.Key);
            }

            this._regionSubShapes.Clear();

        }

        void AddRegion(TiledSurfaceRegion region) {
            // The list is created first because ConstructLine appends to it through the indexer.
            this._regionSubShapes.Add(region, new List<IUiAdapterShape>());

            IUiAdapterShape<AreaShape> uiAdapterShape = new UiAdapterShape<AreaShape>(
                new AreaShape {
                    Area = region.FinalArea,
                    Brush = new WpBrush(Colors.Empty),
                    Pen = new Pen(Settings.ConstructionStrokeColor)
                },
                ZIndexHint.FloorWallTiling,
                new RegionGridView());

            this._regionSubShapes[region].Add(uiAdapterShape);
            this.AddItem(uiAdapterShape);

            // The grid is computed over the region's final area using the transform's angle, the
            // starting-point offset and the transform's X/Y offset, the last read as millimetres.
            List<LineSegment> tileLines = region.TilingSchema.CalculateGrid(region.FinalArea, (float)region.Transform.Angle, region.StartingPointOffset, Distance2.FromMM((float)region.Transform.OffsetX, (float)region.Transform.OffsetY));

            foreach (LineSegment tileLine in tileLines) {
                this.ConstructLine(region, tileLine.Start, tileLine.End);
            }
        }

        /// <summary>
        /// Requires the region to have been registered by AddRegion first; otherwise the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        void ConstructLine(TiledSurfaceRegion region, Float2 p0, Float2 p1) {
            Path basePath = new Path {
                Points = new [] {p0, p1},
                Pen = new Pen(Settings.TileGridColor)
            };

            IUiAdapterShape<Path> uiAdapterShape = new UiAdapterShape<Path>(
                basePath,
                ZIndexHint.FloorWallTiling,
                new RegionGridView()
            );

            this._regionSubShapes[region].Add(uiAdapterShape);
            this.AddItem(uiAdapterShape);
        }

        void RemoveRegionPolygon(SurfaceRegion region) {
            // Only detaches the shapes from the layer; RemoveTiling is responsible for dropping
            // the dictionary entries.
            this.RemoveItems(this._regionSubShapes[region]);
        }

        /// <summary>
        /// Projects the item's box position into the target space and returns the polygon as a
        /// millimetre array.
        /// </summary>
        static Float2[] GetBlockPolygon(IBoxPositionedItem block, CoordinateSpace2d sourceSpace, CoordinateSpace2d targetSpace)
        {
            return
                BoxObjectPositionedItemDrawer.GetWallViewPolygon(block.Position, targetSpace).ToMmArray();
        }
        #endregion
    }
}
