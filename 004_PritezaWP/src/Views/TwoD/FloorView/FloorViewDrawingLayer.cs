namespace Priteza.WP.Views.TwoD.FloorView {
	using System.Collections.Generic;
	using System.Linq;
	
	using Geom2D.Shapes.Tools;
	
	using Priteza.Geom2D.Shapes;
	
	using Priteza.WP.DataModel;
	using Priteza.WP.DataModel.Helpers;
	using Priteza.WP.Drawing;
	using Priteza.WP.Drawing.Shapes;
	using Priteza.WP.Shared;
	using Priteza.WP.Shared.DataModel;
	using Priteza.WP.Views.TwoD.Dimensions;
	using Priteza.WP.Views.TwoD.Helpers;
	
	using GalmeRel;
	using GalmeRel.Measurements;
	
	
	
	using Path = Drawing.Shapes.Path;
	using ApertureUIAdapterShapeContainer = Priteza.WP.Views.TwoD.Helpers.ApertureDrawer.ApertureUIAdapterShapeContainer;
	using ApertureShapeContainer = Priteza.WP.Views.TwoD.Helpers.ApertureDrawer.ApertureShapeContainer;
	
	/// <summary>
	/// Generic class for drawing elements in floor view
	/// </summary>
	/// <typeparam name="T">Type of owner view</typeparam>
	internal class FloorViewDrawingLayer<T> : SimpleDrawingLayer2D where T : IView2D
	{
		#region Data members

		/// <summary>
		/// Cache containing pairs consisting of aperture and collection of corresponding UI shapes
		/// </summary>
		protected readonly Dictionary<Aperture, ApertureUIAdapterShapeContainer> ApertureShapes;

		/// <summary>
		/// Cache containing mural's polygons
		/// </summary>
		private readonly Dictionary<Mural, IUiAdapterShape<AreaShape>> _murals;

		/// <summary>
		/// Owner view
		/// </summary>
		protected readonly T Owner;

		/// <summary>
		/// Cache containing pairs consisting of a region and collection of corresponding drawable items
		/// </summary>
		private readonly Dictionary<SurfaceRegion, List<IUiAdapterShape>> _regionSubShapes;

		/// <summary>
		/// Cache containing roof bevels
		/// </summary>
		private readonly Dictionary<RoofBevel, IUiAdapterShape<AreaShape>> _roofBevels;

		/// <summary>
		/// Flag which determines whether to show roof tiles or not
		/// </summary>
		private bool _isRoofingVisible = true;

		/// <summary>
		/// Cache containing room objects' background images
		/// </summary>
		protected readonly Dictionary<RoomObject, IUiAdapterShape<Image>> RoomObjectImages;

		/// <summary>
		/// Cache containing shapes containing pickable area of a room object
		/// </summary>
		private readonly Dictionary<RoomObject, IUiAdapterShape<PolygonShape>> _roomObjectPolygons;

		/// <summary>
		/// ToleranceSet to be used in tagging
		/// </summary>
		protected readonly ToleranceSet ToleranceSet;

		/// <summary>
		/// Represents dimension of the room area
		/// </summary>
		private IUiAdapterShape<Text> _areaDimension;

		/// <summary>
		/// Cache containing wall polygons references
		/// </summary>
		protected readonly Dictionary<Wall, IUiAdapterShape<PolygonShape>> WallPolygons;

		#endregion

		#region Constructor

		/// <summary>
		/// Initialize drawing layer
		/// </summary>
		/// <param name="owner">Owner view</param>
		/// <param name="toleranceSet">Tolerance set</param>
		/// <param name="name">Name of the drawing layer</param>
		public FloorViewDrawingLayer(T owner, ToleranceSet toleranceSet, string name) {
			Name = name;

			Owner = owner;
			ToleranceSet = toleranceSet;

			//init caches
			WallPolygons = new Dictionary<Wall, IUiAdapterShape<PolygonShape>>();
			_regionSubShapes = new Dictionary<SurfaceRegion, List<IUiAdapterShape>>();
			_murals = new Dictionary<Mural, IUiAdapterShape<AreaShape>>();
			RoomObjectImages = new Dictionary<RoomObject, IUiAdapterShape<Image>>();
			_roomObjectPolygons = new Dictionary<RoomObject, IUiAdapterShape<PolygonShape>>();
			ApertureShapes = new Dictionary<Aperture, ApertureUIAdapterShapeContainer>();
			_roofBevels = new Dictionary<RoofBevel, IUiAdapterShape<AreaShape>>();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Adds aperture to the drawing layer and to internal caches
		/// </summary>
		/// <param name="aperture">Aperture to be added</param>
		public virtual void AddAperture(Aperture aperture) {
			// The model container is built for the owner view and converted to UI shapes; the
			// primary shapes carry the interaction and pick tags, and the secondary shapes carry
			// only a secondary tag.
			var apertureContainer =
					aperture.GetApertureShapeContainer(Owner).ToUIShapeContainer();

			apertureContainer.AddPrimaryShapeTags(
					new InteractiveItemTag<Aperture>(
							aperture));
			apertureContainer.AddPrimaryShapeTags(
					new PickableShapeTag(
							aperture,
							ToleranceSet.AperturePickTolerance,
							(aperture.Position.Location.Z +aperture.Position.Scale.Z/2).ToNativeUnits()));
			apertureContainer.AddSecondaryShapeTags(
					new SecondaryItemTag<Aperture>(
							aperture));

			base.AddItems(
					apertureContainer.GetAllShapes());

			// Dictionary.Add throws on a duplicate key, so an aperture must be removed or
			// recreated before it is added again; the other Add methods follow the same rule.
			ApertureShapes.Add(aperture,
					apertureContainer);
		}

		/// <summary>
		/// Adds mural to the drawing layer
		/// </summary>
		/// <param name="mural">Mural</param>
		public void AddMural(Mural mural) {
			// Each face's background region is projected from the face's own coordinate space into
			// the owner's space, so murals on differently oriented walls share one floor-plan
			// area.
			var areas = mural.AllFaces.Select(t => {
				Area area = t.BackgroundRegion.OriginalArea;
				return area.ReprojectAreaOnTarget(t.CoordinateSpace, Owner.GetCoordinateSpace());
			}).ToList();
			var area2 = new Area();

			foreach(Area area in areas) {
				// Faces whose projected area is 1 or less are dropped, so faces seen edge-on from
				// the floor view add no degenerate polygons; the units are those CalculateArea
				// returns.
				if(area.CalculateArea() >1) {
					area2.Add(area);
				}
			}

			var shape = new UiAdapterShape<AreaShape>(
					new AreaShape {
							Area =area2,
							Brush =new Brush(Settings.ConstructionFillColor),
							Pen = new Pen(Colors.Black),
					},
					ZIndexHint.Mural,
					new InteractiveItemTag<Mural>(
							mural));
			shape.Tags.Add(
					new PickableShapeTag(
							mural,
							ToleranceSet.MuralPickTolerance,
							(mural.Position.Location.Z +mural.Position.Scale.Z/2).ToNativeUnits()));

			_murals.Add(
					mural,
					shape);
			base.AddItem(
					shape);
		}

		/// <summary>
		/// Adds room object to the floor view
		/// </summary>
		/// <param name="roomObject">Room object</param>
		public virtual void AddRoomObject(RoomObject roomObject) {
			var image = new Image();

			image.Texture =roomObject.Data.TopPreviewDescriptor;
			// Only X and Y of size and location are used, and they are converted to millimetres to
			// match the wall and object polygons.
			image.Scale =roomObject.GetDimensions().XY().ToMM();
			image.Location =roomObject.Position.Location.XY().ToMM();
			image.Rotation =roomObject.Position.Rotation;

			var shape = new UiAdapterShape<Image>(
					image,
					ZIndexHint.RoomObject,
					new InteractiveItemTag<RoomObject>(
							roomObject));
			shape.Tags.Add(new PickableShapeTag(
					roomObject,
					ToleranceSet.RoomObjectPickTolerance,
					(roomObject.Position.Location.Z + roomObject.Position.Scale.Z / 2).ToNativeUnits()));

			RoomObjectImages.Add(
					roomObject,
					shape);
			base.AddItem(
					shape);

			// The polygon goes under the same z-index hint as the image and shows the object's
			// footprint with a fill colour; it has no pick tag, so only the image takes part in
			// picking.
			var polygonShape = new UiAdapterShape<PolygonShape>(
					new PolygonShape {
							Path =GetRectangularObjectPolygon(
									roomObject.Position),
							Brush =new Brush(
									Settings.FloorViewRoomObjectFillColor),
							Pen =new Pen(Colors.Black),
					},
					ZIndexHint.RoomObject,
					new SecondaryItemTag<RoomObject>(
							roomObject));

			_roomObjectPolygons.Add(
					roomObject,
					polygonShape);
			base.AddItem(
					polygonShape);
		}

		/// <summary>
		/// Adds the specified room bevel to the drawing and caches
		/// </summary>
		/// <param name="roofBevel">Room bevel to be added</param>
		/// <param name="room">Parent room</param>
		public void AddRoofBevel(RoofBevel roofBevel, Room room) {
			var pen = new Pen(Colors.Black);
			var container = new AreaShape {
					Brush =new Brush(
							Settings.RoofBevelFillColor),
					Pen =pen,
			};
			var shape = new UiAdapterShape<AreaShape>(
					container,
					ZIndexHint.RoofBevel,
					new InteractiveItemTag<RoofBevel>(
							roofBevel));
			shape.Tags.Add(new PickableShapeTag(
					roofBevel,
					ToleranceSet.RoofBevelPickTolerance,
					0f));

			// The bevel must be cached before RefreshRoofBevel, which looks it up in _roofBevels
			// and would throw KeyNotFoundException otherwise.
			_roofBevels.Add(
					roofBevel,
					shape);
			RefreshRoofBevel(
					roofBevel,
					room);
			// A bevel added while roofing is hidden is still cached and refreshed, so ShowRoofing
			// can put it on the layer later with a current area.
			if(_isRoofingVisible) {
				base.AddItem(
						shape);
			}
		}

		/// <summary>
		/// Adds wall polygon to the drawing layer
		/// </summary>
		/// <param name="wall">Wall to create its polygon</param>
		public virtual void AddWall(Wall wall) {
			var polygonContainer = new Priteza.WP.Drawing.Shapes.PolygonShape
					                       {
							                       Path = GetWallPolygon(wall),
							                       Brush = new Brush(Settings.ConstructionFillColor),
							                       Pen = new Pen(Settings.ConstructionFillColor, 0f)
					                       };
			var shape = new Priteza.WP.Drawing.Shapes.UiAdapterShape<Priteza.WP.Drawing.Shapes.PolygonShape>(
					polygonContainer,
					Priteza.WP.Drawing.Shapes.ZIndexHint.Wall,
					new Priteza.WP.Drawing.Shapes.InteractiveItemTag<Priteza.WP.Shared.DataModel.Wall>(
							wall));
			shape.Tags.Add(
					new Priteza.WP.Drawing.Shapes.PickableShapeTag(
							wall,
							ToleranceSet.WallPickTolerance,
							0f));

			WallPolygons.Add(
					wall,
					shape);
			base.AddItem(
					shape);
		}

		/// <summary>
		/// Recreates all apertures
		/// </summary>
		/// <param name="apertures">Apertures to be recreated</param>
		public void RecreateApertures(IEnumerable<Aperture> apertures) {
			foreach(KeyValuePair<Aperture, ApertureUIAdapterShapeContainer> kvp in ApertureShapes) {
				base.RemoveItems(
						kvp.Value.GetAllShapes());
			}

			// The shapes leave the layer before the cache is cleared; if it were cleared first,
			// they would stay drawn with nothing tracking them.
			ApertureShapes.Clear();
			foreach(Aperture aperture in apertures) {
				AddAperture(aperture);
			}
		}

		/// <summary>
		/// Recreates roof bevels
		/// </summary>
		/// <param name="room">Room which contains roof bevels</param>
		public void RecreateRoofBevels(Room room) {
			// Hidden bevel shapes were already taken off the layer by HideRoofing, so they are
			// removed only while roofing is visible; removing them again would remove items that
			// are not on the layer.
			if(_isRoofingVisible) {
				foreach(KeyValuePair<RoofBevel, IUiAdapterShape<AreaShape>> kvp in _roofBevels) {
					base.RemoveItem(kvp.Value);
				}
			}

			// The cache is cleared even while roofing is hidden, so the recreated bevels are the
			// only ones ShowRoofing will add back.
			_roofBevels.Clear();
			foreach(RoofBevel roofBevel in room.RoofBevels) {
				AddRoofBevel(
						roofBevel,
						room);
			}
		}

		/// <summary>
		/// Hide roofing
		/// </summary>
		public void HideRoofing() {
			// Repeated calls return early; removing the bevels twice would be the same error that
			// RecreateRoofBevels avoids.
			if(!_isRoofingVisible) {
				return;
			}

			_isRoofingVisible = false;
			foreach(KeyValuePair<RoofBevel, IUiAdapterShape<AreaShape>> kvp in _roofBevels) {
				base.RemoveItem(kvp.Value);
			}
		}

		/// <summary>
		/// Show roofing
		/// </summary>
		public void ShowRoofing() {
			// Repeated calls return early so the bevel shapes are never added to the layer twice.
			if(_isRoofingVisible) {
				return;
			}

			_isRoofingVisible = true;
			foreach(KeyValuePair<RoofBevel, IUiAdapterShape<AreaShape>> kvp in _roofBevels) {
				base.AddItem(kvp.Value);
			}
		}

		/// <summary>
		/// Refreshes roof bevels in the drawing layer
		/// </summary>
		/// <param name="room">Room which contains roof bevels</param>
		public void RefreshRoofBevels(Room room) {
			foreach(RoofBevel roofBevel in room.RoofBevels) {
				RefreshRoofBevel(
						roofBevel,
						room);
			}
		}

		/// <summary>
		/// Recreates mural polygons
		/// </summary>
		/// <param name="murals">Murals to recreate polygons for</param>
		public void RecreateMuralPolygons(IEnumerable<Mural> murals) {
			foreach(KeyValuePair<Mural, IUiAdapterShape<AreaShape>> kvp in _murals) {
				base.RemoveItem(
						kvp.Value);
			}

			_murals.Clear();
			foreach(Mural mural in murals) {
				AddMural(
						mural);
			}
		}

		/// <summary>
		/// Recreate room object images and tags
		/// </summary>
		/// <param name="objects">Objects to be recreated</param>
		public void RecreateRoomObjects(IEnumerable<RoomObject> objects) {
			foreach(KeyValuePair<RoomObject, IUiAdapterShape<Image>> kvp in RoomObjectImages) {
				base.RemoveItem(
						kvp.Value);
			}

			// Both room object caches, the images and the polygons, have to be emptied, because
			// AddRoomObject adds to each of them.
			RoomObjectImages.Clear();
			foreach(KeyValuePair<RoomObject, IUiAdapterShape<PolygonShape>> kvp in _roomObjectPolygons) {
				base.RemoveItem(
						kvp.Value);
			}

			_roomObjectPolygons.Clear();
			foreach(RoomObject roomObject in objects) {
				AddRoomObject(roomObject);
			}
		}

		/// <summary>
		/// Recreates wall polygons
		/// </summary>
		/// <param name="walls">Walls to be recreated polygons for</param>
		public void RecreateWallPolygons(IEnumerable<Wall> walls) {
			foreach(KeyValuePair<Wall, IUiAdapterShape<PolygonShape>> kvp in WallPolygons) {
				base.RemoveItem(
						kvp.Value);
			}

			WallPolygons.Clear();
			foreach(Wall wall in walls) {
				AddWall(wall);
			}
		}

		/// <summary>
		/// Updates room area dimension
		/// </summary>
		/// <param name="room">Room to get area for</param>
		public void UpdateAreaDimension(Room room) {
			var area = room.GetInnerFloorPolygon();
			if(area ==null) {
				RemoveAreaDimension();
				return;
			}

			// The polygon's GetArea result goes through Distance.FromMM so that ToSquareM and the
			// area formatter can convert it; its units come from GetInnerFloorPolygon.
			var areaValue = Distance.FromMM(area.GetArea());

			// Rooms under 2 square metres get no area label, and an existing label is removed
			// rather than left showing an old value.
			if(areaValue.ToSquareM() <2) {
				RemoveAreaDimension();
				return;
			}

			// The label is created lazily on the first room that qualifies and reused after that;
			// RemoveAreaDimension nulls the field, so a room that shrinks and grows again gets a
			// new label.
			if(_areaDimension ==null) {
				RecreateAreaDimension();
			}

			if(_areaDimension !=null) {
				// GetInnerFloorPolygon is called a second time here instead of reusing the polygon
				// computed above, so both calls must agree on the same room state.
				_areaDimension.Shape.BasePoint = room.GetInnerFloorPolygon().ComputeCentroid();
				_areaDimension.Shape.TheText = DistanceFormatter.GetCurrentUnitsAreaString(
						areaValue,
						true);
			}
		}

		/// <summary>
		/// Replaces the aperture in the drawing and caches
		/// </summary>
		/// <param name="aperture">Aperture to be replaced</param>
		public void RefreshAperture(Aperture aperture) {
			// The indexer throws KeyNotFoundException if the aperture was never added; the other
			// Refresh and Remove methods have the same precondition.
			ApertureUIAdapterShapeContainer cachedUIContainer = ApertureShapes[aperture];
			ApertureShapeContainer modelContainer = aperture.GetApertureShapeContainer(Owner);

			foreach(IUiAdapterShape<PolygonShape> polygonUiAdapterShape in cachedUIContainer.Polygons) {
				var pickableTag = new PickableShapeTag(
						aperture,
						ToleranceSet.AperturePickTolerance,
						(aperture.Position.Location.Z +aperture.Position.Scale.Z/2).ToNativeUnits());
				// Only the pick tag is replaced, because its depth depends on the aperture's
				// current position; the interactive tags added in AddAperture stay in place.
				polygonUiAdapterShape.Tags.ReplaceTag(pickableTag.GetType(), pickableTag);
			}

			// The cached UI shapes are updated in place from a new model container, so the layer
			// keeps the same shape instances and only their geometry changes.
			cachedUIContainer.UpdateShapes(modelContainer);
		}

		/// <summary>
		/// Replaces the mural in the drawing and caches
		/// </summary>
		/// <param name="mural">Mural to be replaced</param>
		public void RefreshMural(Mural mural) {
			IUiAdapterShape<AreaShape> shape = _murals[mural];
			var areas = mural.AllFaces.Select(t => {
				Area area = t.BackgroundRegion.OriginalArea;
				return area.ReprojectAreaOnTarget(t.CoordinateSpace, Owner.GetCoordinateSpace());
			}).ToList();
			var area2 = new Area();

			// This filter must stay the same as the one in AddMural, or a refreshed mural would
			// look different from a newly added one.
			foreach(Area area in areas) {
				if(area.CalculateArea() >1) {
					area2.Add(area);
				}
			}

			shape.Shape.Area =area2;
			var pickableTag = new PickableShapeTag(
					mural,
					ToleranceSet.MuralPickTolerance,
					(mural.Position.Location.Z +mural.Position.Scale.Z/2).ToNativeUnits());
			shape.Tags.ReplaceTag(pickableTag.GetType(), pickableTag);
		}

		/// <summary>
		/// Refreshes room object
		/// </summary>
		/// <param name="roomObject">Object to be refreshed</param>
		public void RefreshRoomObject(RoomObject roomObject) {
			IUiAdapterShape<Image> shape = RoomObjectImages[roomObject];

			shape.Shape.Scale =roomObject.GetDimensions().XY().ToMM();
			shape.Shape.Location =roomObject.Position.Location.XY().ToMM();
			shape.Shape.Rotation =roomObject.Position.Rotation;

			IUiAdapterShape<PolygonShape> shapePolygon = _roomObjectPolygons[roomObject];
			shapePolygon.Shape.Path =GetRectangularObjectPolygon(
					roomObject.Position);
			var pickableTag = new PickableShapeTag(
					roomObject,
					ToleranceSet.RoomObjectPickTolerance,
					(roomObject.Position.Location.Z + roomObject.Position.Scale.Z / 2).ToNativeUnits());
			// The pick tag is replaced only on the image shape; the polygon shape has only a
			// secondary tag, so only its path is updated.
			shape.Tags.ReplaceTag(pickableTag.GetType(), pickableTag);
		}

		/// <summary>
		/// Refreshes wall in the drawing layer
		/// </summary>
		/// <param name="wall">Wall to be refreshed</param>
		public void RefreshWall(Wall wall) {
			IUiAdapterShape<PolygonShape> shape = WallPolygons[wall];
			PolygonShape path = shape.Shape;

			path.Path =GetWallPolygon(
					wall);
		}

		/// <summary>
		/// Refreshes room bevel
		/// </summary>
		/// <param name="roofBevel">Roof bevel to be refreshed</param>
		/// <param name="room">Parent room</param>
		public void RefreshRoofBevel(RoofBevel roofBevel, Room room) {
			IUiAdapterShape<AreaShape> adapterShape = _roofBevels[roofBevel];
			AreaShape shape = adapterShape.Shape;
			var parentWall = roofBevel.GetParentOfType<Wall>(room);

			// The bevel's front face is projected from its own space, which comes from the room
			// and the parent wall, into the room's floor coordinate space.
			shape.Area = roofBevel.FrontFace.Area.ReprojectAreaOnTarget(roofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, parentWall),
			                                                            room.GetFloorCoordinateSpace());
		}

		/// <summary>
		/// Remove aperture shape(s) from the drawing layer and cache
		/// </summary>
		/// <param name="aperture">Aperture to be removed</param>
		public void RemoveAperture(Aperture aperture) {
			base.RemoveItems(
					ApertureShapes[aperture].GetAllShapes());
			ApertureShapes.Remove(aperture);
		}

		/// <summary>
		/// Remove mural shape from the drawing layer and cache
		/// </summary>
		/// <param name="mural">Mural to be removed</param>
		public void RemoveMural(Mural mural) {
			base.RemoveItem(
					_murals[mural]);
			_murals.Remove(mural);
		}

		/// <summary>
		/// Remove room object from drawing and cache
		/// </summary>
		/// <param name="roomObject">Room object to be removed</param>
		public void RemoveRoomObject(RoomObject roomObject) {
			base.RemoveItem(
					RoomObjectImages[roomObject]);
			RoomObjectImages.Remove(
					roomObject);
			base.RemoveItem(
					_roomObjectPolygons[roomObject]);
			_roomObjectPolygons.Remove(
					roomObject);
		}

		/// <summary>
		/// Removes wall polygon from the drawing and cache
		/// </summary>
		/// <param name="wall">Wall to remove polygon for</param>
		public void RemoveWallPolygon(Wall wall) {
			base.RemoveItem(WallPolygons[wall]);
			WallPolygons.Remove(wall);
		}

		/// <summary>
		/// Draws floor grid, adds shapes to canvas and caches
		/// </summary>
		/// <param name="floor">Floor to be drawn</param>
		public void DrawTiling(Floor floor) {
			// The background region and every tiled sub-region each get their own grid, while
			// untiled regions are skipped.
			if(floor.Face.BackgroundRegion is TiledSurfaceRegion) {
				AddRegion((TiledSurfaceRegion) floor.Face.BackgroundRegion);
			}

			foreach(SurfaceRegion region in floor.Face.Regions) {
				if(region is TiledSurfaceRegion) {
					AddRegion((TiledSurfaceRegion) region);
				}
			}
		}

		/// <summary>
		/// Removes floor grid from the drawing and cache
		/// </summary>
		public void RemoveTiling() {
			// Each region's sub-shapes are removed from the layer first, and the cache is cleared
			// only after the loop, because the dictionary must not change while it is being
			// enumerated.
			foreach(KeyValuePair<SurfaceRegion, List<IUiAdapterShape>> kvp in _regionSubShapes) {
				RemoveRegionPolygon(kvp.Key);
			}

			_regionSubShapes.Clear();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Add region shape and all of its sub-shapes to the drawing layer and caches
		/// </summary>
		/// <param name="region">Region to add</param>
		private void AddRegion(TiledSurfaceRegion region) {
			// The region's list must exist before ConstructLine is called, because ConstructLine
			// looks the region up in _regionSubShapes.
			_regionSubShapes.Add(region, new List<IUiAdapterShape>());

			var areaShape = new UiAdapterShape<AreaShape>(
					new AreaShape {
							Area =region.FinalArea,
							Brush =new Brush(Colors.Empty),
							Pen =new Pen(Settings.ConstructionStrokeColor),
					},
					ZIndexHint.FloorWallTiling,
					new RegionGridView());
			_regionSubShapes[region].Add(
					areaShape);
			base.AddItem(
					areaShape);

			// The grid is computed inside FinalArea, using the region's rotation angle, starting
			// point offset and translation offset in millimetres.
			var lines = region.TilingSchema.CalculateGrid(
					region.FinalArea,
					(float) region.Transform.Angle,
					region.StartingPointOffset,
					Distance2.FromMM((float) region.Transform.OffsetX, (float) region.Transform.OffsetY));

			foreach(LineSegment line in lines) {
				ConstructLine(
						region,
						line.Start,
						line.End);
			}
		}

		/// <summary>
		/// Construct line
		/// </summary>
		/// <param name="region">Region</param>
		/// <param name="p0">Start of the line</param>
		/// <param name="p1">End of the line</param>
		private void ConstructLine(TiledSurfaceRegion region, Float2 p0, Float2 p1) {
			var path = new Path {
					Points =new[] {
									p0,
									p1,
							},
					Pen =new Pen(Settings.TileGridColor),
			};
			var line = new UiAdapterShape<Path>(
					path,
					ZIndexHint.FloorWallTiling,
					new RegionGridView());

			_regionSubShapes[region].Add(
					line);
			base.AddItem(
					line);
		}

		/// <summary>
		/// Remove region polygon and all of its sub-shape from the drawing layer and caches
		/// </summary>
		/// <param name="region">Region to remove</param>
		private void RemoveRegionPolygon(SurfaceRegion region) {
			base.RemoveItems(
					_regionSubShapes[region]);
		}

		/// <summary>
		/// Returns rectangular room object polygon, height is neglected
		/// </summary>
		/// <param name="position">Position of a room object</param>
		/// <returns>Rectangular polygon in mm, height is neglected</returns>
		private static Float2[] GetRectangularObjectPolygon(BoxObjectPositionInfo position) {
			return BoxObjectPositionedItemDrawer.GetTopViewPolygon(
					position).ToMmArray();
		}

		/// <summary>
		/// Returns a polygon corresponding to wall's shape
		/// </summary>
		/// <param name="wall">Wall to create polygon from</param>
		/// <returns>Polygon representing wall's shape</returns>
		protected static Float2[] GetWallPolygon(Wall wall) {
			return Helpers.WallDrawer.GetTopViewWallPolygon(
					wall).ToMmArray();
		}

		/// <summary>
		/// Recreates area dimension item
		/// </summary>
		private void RecreateAreaDimension() {
			// An existing label is taken off the layer before it is replaced, so two area labels
			// never show at once.
			if(_areaDimension !=null) {
				base.RemoveItem(_areaDimension);
			}

			var textShape = new Text{
					BasePointPosition =BasePointPosition.Middle,
					Brush =new Brush(
							Colors.Gray(0.6f)),
					Size =Settings.AreaDimensionTextSize,
			};

			_areaDimension = new UiAdapterShape<Text>(
					textShape,
					ZIndexHint.Gizmo,
					new RoomAreaTextTag());

			base.AddItem(
					_areaDimension);
		}

		/// <summary>
		/// Removes area dimension item
		/// </summary>
		private void RemoveAreaDimension() {
			if(_areaDimension !=null) {
				base.RemoveItem(
						_areaDimension);
				// The field is nulled so that UpdateAreaDimension creates a new label the next
				// time the room qualifies.
				_areaDimension =null;
			}
		}

		#endregion
	}
}
