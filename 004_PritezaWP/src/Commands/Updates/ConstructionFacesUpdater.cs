/*
 * Rebuilds the geometry of every construction face in a room and then trims the faces against each
 * other. CreateOrUpdateFaces runs first. It computes an area and a coordinate space for the walls,
 * roof bevels, murals, apertures, floor and ceiling, resets each face's background region to that
 * area, and builds cap faces for walls and bevels. ApplyFaces then merges joined faces into one
 * face per group, applies cutout and overlap indicators in priority order, and finally splits each
 * face's remaining area among its regions. The absorbed-face list that the joins fill is reset
 * only by CreateOrUpdateFaces, so that call must come before ApplyFaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Indicators;
using GalmeRel;

namespace Priteza.WP.Commands.Updates
{
	public class ConstructionFacesUpdater
	{
		/// <summary>
		/// Created anew by each CreateOrUpdateFaces call. UpdateMuralFaces reads this field rather
		/// than taking a parameter, so mural updates depend on the helper having been built and
		/// calculated first.
		/// </summary>
		private ConstructionFaceUpdateHelper _updateHelper;
		/// <summary>
		/// Faces whose area UpdateSurfaceJoins has merged into a larger face. CutRegions empties
		/// the final background and regions of every face listed here.
		/// </summary>
		private List<ConstructionFace> _absorbedFaces = new List<ConstructionFace>();

		public void CreateOrUpdateFaces(Room room)
		{
			_absorbedFaces = new List<ConstructionFace>();
			_updateHelper = new ConstructionFaceUpdateHelper(room);
			
			// Calculate must run before any of the area getters below, including the ceiling area
			// and the cap faces.
			_updateHelper.Calculate();

			foreach (var wall in room.Walls)
			{
				UpdateWallFaces(room, wall, _updateHelper);

				// Only the first roof bevel bound to each wall is updated.
				var roofBevel = wall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();
				if (roofBevel is null)
				{
					continue;
				}

				UpdateRoofBevelFaces(room, wall, roofBevel, _updateHelper);
			}

			foreach (var mural in room.Murals)
			{
				UpdateMuralFaces(mural);
			}

			foreach (var aperture in room.Apertures)
			{
				UpdateApertureFaces(room, aperture);
			}

			UpdateFloor(room);
			UpdateCeiling(room, _updateHelper.GetCeailingArea());

			// The final and original areas each get their own clone, so the in-place Subtract
			// calls in CutoutFaces and OverlapFaces never touch each other or the face's Area.
			// Overlap areas are cleared so they do not accumulate across updates.
			var faces = room.GetAllConstructions().GetAllFaces();
			foreach (var face in faces)
			{
				face.BackgroundRegion.FinalArea = face.Area.Clone();
				face.BackgroundRegion.OriginalArea = face.Area.Clone();

				face.OverlapArea = Area.Empty;
			}
			
			// Cap faces are built only after every front and back face has its new area and
			// coordinate space.
			foreach (var wall in room.Walls)
			{
				wall.AdditionalFaces.Clear();
				wall.AdditionalFaces.AddRange(_updateHelper.BuildCapFaces(wall.FrontFace, wall.BackFace));
			}

			foreach (var bevel in room.RoofBevels)
			{
				bevel.AdditionalFaces.Clear();
				bevel.AdditionalFaces.AddRange(_updateHelper.BuildCapFaces(bevel.FrontFace, bevel.BackFace));

				bevel.AdditionalFaces.AddRange(_updateHelper.BuildCapFaces(bevel.LeftFrontFace, bevel.LeftBackFace));
				bevel.AdditionalFaces.AddRange(_updateHelper.BuildCapFaces(bevel.RightFrontFace, bevel.RightBackFace));
			}
		}

		
		/// <summary>
		/// Sorts in ascending IndicatorPriority, so lower priorities are applied first. The list is
		/// cast to IIndicator to use the non-generic comparer and then cast back. List.Sort is not
		/// stable, so indicators with equal priority end up in no guaranteed order.
		/// </summary>
		private T[] SortIndicators<T>(List<T> unsortedIndicators) where T: IIndicator
		{
			var cutjoinSorter = new SurfacePriorityComparer();
			var sortedIndicators = unsortedIndicators.Cast<IIndicator>().ToList();
			sortedIndicators.Sort(cutjoinSorter);
			return sortedIndicators.Cast<T>().ToArray();

		}

		public void ApplyFaces(Room room)
		{
			// A room with no walls skips all of the steps below, including the region splits.
			if (room.Walls.Count < 1)
			{
				return;
			}

			// Joins run first, so an absorbed face's area is already part of the largest face when
			// cutouts, overlaps and region splits run.
			UpdateSurfaceJoins(room);

			var cutoffIndicators = new List<SurfaceCutoutIndicator>(room.Indicators.GetIndicatorsOfType<SurfaceCutoutIndicator>());
			var overlapIndicators = new List<SurfaceOverlapIndicator>(room.Indicators.GetIndicatorsOfType<SurfaceOverlapIndicator>());

			var cutjoinCutoffs = SortIndicators(cutoffIndicators);
			var cutjoinOverlaps = SortIndicators(overlapIndicators);
			
			// Cutouts run before overlaps. Cutouts shrink OriginalArea, and the overlaps later
			// reproject and intersect that already trimmed shape.
			foreach (var cutoff in cutjoinCutoffs)
			{
				CutoutFaces(cutoff);
			}

			foreach (var overlap in cutjoinOverlaps)
			{
				OverlapFaces(overlap);
			}
			
			// The region split runs last, on the final areas left after every join, cutout and
			// overlap.
			foreach (var face in room.GetAllConstructions().GetAllFaces())
			{
				CutRegions(face);
			}
		}

		private void UpdateWallFaces(Room room, Wall wall, ConstructionFaceUpdateHelper helper)
		{
			var frontSpace = wall.GetWallFrontFaceCoordinateSpace(room);
			var backSpace = wall.GetWallBackFaceCoordinateSpace(room);

			var frontArea = helper.GetWallFrontArea(wall);
			var backArea = helper.GetWallBackArea(wall);

			wall.FrontFace.CoordinateSpace = frontSpace;
			wall.BackFace.CoordinateSpace = backSpace;

			wall.FrontFace.Area = frontArea.Clone();
			wall.BackFace.Area = backArea.Clone();

			// The background transform is sized to the bounds of the front area and keeps its
			// existing angle. Only the front face's transform is refitted here.
			var bounds = wall.FrontFace.Area.GetBounds();
			wall.FrontFace.BackgroundRegion.Transform = AffineTransform.CreateTransform(
				bounds.Width
				, bounds.Height
				, wall.FrontFace.BackgroundRegion.Transform.Angle
				, new Vector2D(bounds.CenterX, bounds.CenterY));
		}

		private void UpdateApertureFaces(Room room, Aperture aperture)
		{
			// When the front half lacks any of its faces, both halves are given new front and back
			// faces plus four side faces. The side faces are indexed left, top, right and bottom,
			// as used below.
			if (
				aperture.FrontHalf.FrontFace == null
				|| aperture.FrontHalf.BackFace == null
				|| aperture.FrontHalf.SideFaces.Count == 0
				)
			{
				aperture.FrontHalf.FrontFace = new ConstructionFace(aperture.FrontHalf, true);
				aperture.FrontHalf.BackFace = new ConstructionFace(aperture.FrontHalf, true);
				for (var i = 0; i < 4; i++)
				{
					aperture.FrontHalf.SideFaces.Add(new ConstructionFace(aperture.FrontHalf, true));
				}

				aperture.BackHalf.FrontFace = new ConstructionFace(aperture.BackHalf, true);
				aperture.BackHalf.BackFace = new ConstructionFace(aperture.BackHalf, true);
				for (var i = 0; i < 4; i++)
				{
					aperture.BackHalf.SideFaces.Add(new ConstructionFace(aperture.BackHalf, true));
				}
			}

			var spaces = aperture.Position.GetSpacesInverted();
			var corners = aperture.Position.GetCorners();

			// Projects the 3D corners into the face's 2D space and builds a polygon area from
			// them. The background transform is fitted to the bounds with the angle reset to zero,
			// and height is passed before width.
			var updateFace = new Action<CoordinateSpace2d, Float3[], ConstructionFace>((coordinateSpace, points, face) =>
			{
				var area = coordinateSpace.Project(points).FromPolygonPoints();
				var bounds = area.GetBounds();

				face.CoordinateSpace = coordinateSpace;
				face.Area = area;
				face.BackgroundRegion.Transform = AffineTransform.CreateTransform(
					bounds.Height
					, bounds.Width
					, 0f
					, new Vector2D(bounds.CenterX, bounds.CenterY));
			});


			// Both halves receive the same geometry, computed from the same corners and spaces.
			foreach (var half in new[] { aperture.FrontHalf, aperture.BackHalf })
			{
				updateFace(spaces.Front, new[] { corners.LeftTopFront, corners.RightTopFront, corners.RightBottomFront, corners.LeftBottomFront }, half.FrontFace);
				updateFace(spaces.Back, new[] { corners.LeftTopBack, corners.RightTopBack, corners.RightBottomBack, corners.LeftBottomBack }, half.BackFace);
				updateFace(spaces.Left, new[] { corners.LeftTopFront, corners.LeftTopBack, corners.LeftBottomBack, corners.LeftBottomFront }, half.SideFaces[0]);
				updateFace(spaces.Top, new[] { corners.LeftTopFront, corners.LeftTopBack, corners.RightTopBack, corners.RightTopFront }, half.SideFaces[1]);
				updateFace(spaces.Right, new[] { corners.RightTopFront, corners.RightTopBack, corners.RightBottomBack, corners.RightBottomFront }, half.SideFaces[2]);
				updateFace(spaces.Bottom, new[] { corners.LeftBottomFront, corners.LeftBottomBack, corners.RightBottomBack, corners.RightBottomFront }, half.SideFaces[3]);
			}
		}

		/// <summary>
		/// Sets only the space and the area. The background transform is left alone here.
		/// </summary>
		private void UpdateRoofBevelFace(ConstructionFace constructionface, CoordinateSpace2d coordinateSpace2D, Area area)
		{
			constructionface.CoordinateSpace = coordinateSpace2D;
			constructionface.Area = area;
		}

		private void UpdateRoofBevelFaces(Room room, Wall wall, RoofBevel roofBevel, ConstructionFaceUpdateHelper helper)
		{
			UpdateRoofBevelFace(roofBevel.FrontFace, roofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, wall), helper.GetRoofBevelFrontArea(roofBevel));
			UpdateRoofBevelFace(roofBevel.BackFace, roofBevel.GetRoofBevelBackFaceCoordinateSpace(room, wall), helper.GetRoofBevelBackArea(roofBevel));

			UpdateRoofBevelFace(roofBevel.LeftFrontFace, roofBevel.GetRoofBevelLeftFrontFaceCoordinateSpace2D(room, wall), helper.GetRoofBevelLeftFrontArea(roofBevel));
			UpdateRoofBevelFace(roofBevel.LeftBackFace, roofBevel.GetRoofBevelLeftBackFaceCoordinateSpace2D(room, wall), helper.GetRoofBevelLeftBackArea(roofBevel));

			UpdateRoofBevelFace(roofBevel.RightFrontFace, roofBevel.GetRoofBevelRightFrontFaceCoordinateSpace2D(room, wall), helper.GetRoofBevelRightFrontArea(roofBevel));
			UpdateRoofBevelFace(roofBevel.RightBackFace, roofBevel.GetRoofBevelRightBackFaceCoordinateSpace2D(room, wall), helper.GetRoofBevelRightBackArea(roofBevel));


			// The back face's transform is also sized and centred from the front face's bounds;
			// each face keeps its own angle.
			var bounds = roofBevel.FrontFace.Area.GetBounds();
			roofBevel.FrontFace.BackgroundRegion.Transform = AffineTransform.CreateTransform(
				bounds.Width
				, bounds.Height
				, roofBevel.FrontFace.BackgroundRegion.Transform.Angle
				, new Vector2D(bounds.CenterX, bounds.CenterY));

			roofBevel.BackFace.BackgroundRegion.Transform = AffineTransform.CreateTransform(
				bounds.Width
				, bounds.Height
				, roofBevel.BackFace.BackgroundRegion.Transform.Angle
				, new Vector2D(bounds.CenterX, bounds.CenterY));
		}

		/// <summary>
		/// Each face's original area is reprojected into the other face's space. reprojectedFace1
		/// is face2's shape seen in face1's space. That shape is removed from face1's final area,
		/// and its intersection with face1's original area is added to OverlapArea; face2 is
		/// handled the same way. The original areas stay unchanged, so later overlaps still measure
		/// against the full shapes.
		/// </summary>
		private void OverlapFaces(SurfaceOverlapIndicator indicator)
		{
			var face1 = indicator.TypedObject1;
			var face2 = indicator.TypedObject2;
			var reprojectedFace1 = AreaTools.ReprojectAreaOnTarget(face2.BackgroundRegion.OriginalArea, face2.CoordinateSpace, face1.CoordinateSpace);
			var reprojectedFace2 = AreaTools.ReprojectAreaOnTarget(face1.BackgroundRegion.OriginalArea, face1.CoordinateSpace, face2.CoordinateSpace);

			face1.BackgroundRegion.FinalArea.Subtract(reprojectedFace1);
			face1.BackgroundRegion.FinalArea = CleanShape(face1.BackgroundRegion.FinalArea);

			var faceArea = face1.BackgroundRegion.OriginalArea.Clone();
			faceArea.Intersect(reprojectedFace1);
			face1.OverlapArea.Add(faceArea);

			face2.BackgroundRegion.FinalArea.Subtract(reprojectedFace2);
			face2.BackgroundRegion.FinalArea = CleanShape(face2.BackgroundRegion.FinalArea);


			var faceArea2 = face2.BackgroundRegion.OriginalArea.Clone();
			faceArea2.Intersect(reprojectedFace2);

			face2.OverlapArea.Add(faceArea2);
		}

		/// <summary>
		/// Both reprojections are taken before any subtraction, so each face is cut by the other's
		/// untrimmed shape. Unlike overlaps, cutouts also shrink OriginalArea, so later indicators
		/// and regions see the trimmed shape.
		/// </summary>
		private void CutoutFaces(SurfaceCutoutIndicator indicator)
		{
			var face1 = indicator.TypedObject1;
			var face1Area = face1.BackgroundRegion.OriginalArea;
			var face2 = indicator.TypedObject2;
			var face2Area = face2.BackgroundRegion.OriginalArea;
			 
			var reprojectedFace1 = AreaTools.ReprojectAreaOnTarget(face2Area, face2.CoordinateSpace, face1.CoordinateSpace);
			var reprojectedFace2 = AreaTools.ReprojectAreaOnTarget(face1Area, face1.CoordinateSpace, face2.CoordinateSpace);

			face1.BackgroundRegion.FinalArea.Subtract(reprojectedFace1);
			face1.BackgroundRegion.FinalArea = CleanShape(face1.BackgroundRegion.FinalArea);
			face1.BackgroundRegion.OriginalArea.Subtract(reprojectedFace1);
			face1.BackgroundRegion.OriginalArea = CleanShape(face1.BackgroundRegion.OriginalArea);

			face2.BackgroundRegion.FinalArea.Subtract(reprojectedFace2);
			face2.BackgroundRegion.FinalArea = CleanShape(face2.BackgroundRegion.FinalArea);
			face2.BackgroundRegion.OriginalArea.Subtract(reprojectedFace2);
			face2.BackgroundRegion.OriginalArea = CleanShape(face2.BackgroundRegion.OriginalArea);
		}

		/// <summary>
		/// mainArea aliases the background's final area, so the subtraction below trims it in
		/// place, while copy keeps the area as it was before. Each region's final area is its
		/// original area clipped to copy, minus every region after it, so later regions win where
		/// regions overlap. For example, with overlapping regions A then B, A gets (A∩copy)−B and B
		/// gets B∩copy.
		/// </summary>
		private void CutRegions(ConstructionFace face)
		{
			var copy = face.BackgroundRegion.FinalArea.Clone();
			var mainArea = face.BackgroundRegion.FinalArea;
			var regions = face.Regions;

			foreach (var region in regions)
			{
				mainArea.Subtract(region.OriginalArea);
			}

			for (var i = 0; i < regions.Length; i++)
			{
				var copyArea = regions[i].OriginalArea.Clone();
				copyArea.Intersect(copy);
				for (var j = i + 1; j < regions.Length; j++)
				{
					copyArea.Subtract(regions[j].OriginalArea);
				}
				// A face absorbed by a join gets empty regions, because its area now lives in the
				// largest face of its group.
				if (_absorbedFaces.Contains(face))
				{
					regions[i].FinalArea = Area.Empty;
				}
				else
				{
					regions[i].FinalArea = copyArea;
				}
			}

			if (_absorbedFaces.Contains(face))
			{
				face.BackgroundRegion.FinalArea = Area.Empty;
			}
		}

		/// <summary>
		/// Builds side, top and bottom faces for a mural, scaled from its shape to the size in its
		/// position.
		/// </summary>
		private void UpdateMuralFaces(Mural mural)
		{
			var positionInfo = mural.Position;

			var muralShape = mural.MuralShape.Clone();

			var bounds = muralShape.GetBounds();

			var scaleZ = mural.Position.Scale.Z.ToNativeUnits();

			// The inner shape is cut only from the top outline. The side and bottom faces come
			// from the unsubtracted shape.
			if (mural is SanitaryMural building)
			{
				muralShape.Subtract(building.InnerShape);
			}

			// normal is the extrusion vector: the space normal scaled by Scale.Y, with Scale.Z as
			// the outline height. For a mural lying flat (normal UnitZ) the two roles swap, so the
			// extrusion uses Z and the height uses Y.
			var normal = mural.Space.Normal * mural.Position.Scale.Y.ToNativeUnits();
			var normalHeight = positionInfo.Scale.Z.ToNativeUnits();
			if (mural.Space.Normal == Float3.UnitZ)
			{
				normal = Float3.UnitZ * scaleZ;
				normalHeight = positionInfo.Scale.Y.ToNativeUnits();
			}
	
			// Scales the outline so its bounds become Scale.X by normalHeight. For example, bounds
			// of 2×1 with Scale.X 4 and normalHeight 3 give factors 2 and 3. The bounds come from
			// the shape before the inner cut, so the top and the rectangle scale identically.
			var topArea = muralShape.TransformSingle(AffineTransform.GetScaleInstance(
				positionInfo.Scale.X.ToNativeUnits() / bounds.Width, normalHeight / bounds.Height));
		
			var rectangle = mural.MuralShape.TransformSingle(AffineTransform.GetScaleInstance(
				positionInfo.Scale.X.ToNativeUnits() / bounds.Width, normalHeight / bounds.Height));

			var sideSegments = MuralHelper.GetSideSegments(rectangle);
			// Faces are recreated whenever their count differs from the number of side segments,
			// so each segment gets exactly one face.
			if (mural.Faces.Count == 0 || sideSegments.Count != mural.Faces.Count)
			{
				mural.Faces.Clear();
				for (var i = 0; i < sideSegments.Count; i++)
				{
					mural.Faces.Add(new ConstructionFace(mural, true));
				}
			}

			for (var index = 0; index < sideSegments.Count; index++)
			{
				// Each side face is a rectangle as wide as its segment and as tall as the
				// extrusion length, laid along the segment's direction in global space.
				var size = new Float2( sideSegments[index].Length(), normal.Length());
				var direction = (mural.Space.ToGlobalSpace(sideSegments[index].End) - mural.Space.ToGlobalSpace(sideSegments[index].Start)).Normalize();

				var area = (PolygonBuilder.MakeRectangle(size / 2, size)).FromPolygonPoints();

				_updateHelper.UpdateFace(mural.Faces[index], area, sideSegments[index].Start,
					direction,
					-mural.Space.Normal, normal, positionInfo, mural.Space);
			}

			_updateHelper.UpdateFace(mural.TopFace, topArea.Clone(), Float2.Zero,
			 mural.Space.DirectionX,
			 mural.Space.DirectionY,
			 normal, positionInfo, mural.Space);
			// The bottom face is mirrored in X and paired with the negated X direction and normal,
			// so it faces opposite to the top.
			var bottom = rectangle.TransformSingle(AffineTransform.GetScaleInstance(-1, 1));
			_updateHelper.UpdateFace(mural.BottomFace, bottom, Float2.Zero,
				-mural.Space.DirectionX,
				mural.Space.DirectionY,
				-normal, positionInfo, mural.Space);
		}

		/// <summary>
		/// When there is no outer polygon, the floor and all of its region final areas are emptied,
		/// but the coordinate space is still set.
		/// </summary>
		private void UpdateFloor(Room room)
		{
			var floor = room.Floor.Face;
			var outerPolygon = room.GetOuterFloorPolygon();
			if (outerPolygon is null)
			{
				floor.Area = Area.Empty;
				floor.BackgroundRegion.OriginalArea = Area.Empty;
				floor.BackgroundRegion.FinalArea = Area.Empty;
				floor.CoordinateSpace = room.GetFloorCoordinateSpace();

				foreach (var surfaceRegion in floor.Regions)
				{
					surfaceRegion.FinalArea = Area.Empty;
				}
				return;
			}
			var outerPolygonFace = outerPolygon.FromPolygonPoints();
			var space = room.GetFloorCoordinateSpace();
			floor.CoordinateSpace = space;
			floor.Area = outerPolygonFace;
			var outerPolygonFaceCopy = outerPolygonFace.Clone();
			var bounds = outerPolygonFaceCopy.GetBounds();
			// The clone is used only to read bounds. The transform fits those bounds and keeps its
			// existing angle.
			floor.BackgroundRegion.Transform = AffineTransform.CreateTransform(bounds.Width, bounds.Height, floor.BackgroundRegion.Transform.Angle, new Vector2D( bounds.CenterX, bounds.CenterY));
		}

		/// <summary>
		/// The ceiling takes the helper's area as-is and gets no background transform update.
		/// </summary>
		private void UpdateCeiling(Room room, Area area)
		{
			var ceiling = room.Ceiling.Face;
			ceiling.Area = area;
			ceiling.IsReverseIn3D = false;
			ceiling.CoordinateSpace = room.GetCeilingCoordinateSpace();
		}
		/// <summary>
		/// In each group the face with the largest computed area keeps every other member's area,
		/// which is reprojected into its space and added to its area and both background areas. The
		/// other members are recorded as absorbed. For example, indicators (A,X) and (B,X) form
		/// group [A,B]; if A is larger, B is merged into A.
		/// </summary>
		private void UpdateSurfaceJoins(Room room)
		{
			var indicators = room.Indicators.GetIndicatorsOfType<SurfaceJoinIndicator>().ToList();
			var groups = GetAdjointGroups(indicators);
			foreach (var group in groups)
			{
				var largest = group.Max2(t => t.Area.CalculateArea());
				foreach (var face in group)
				{
					if (ReferenceEquals(face, largest))
					{
						continue;
					}

					var area = AreaTools.ReprojectAreaOnTarget(face.Area, face.CoordinateSpace, largest.CoordinateSpace);

					largest.Area.Add(area);

					largest.BackgroundRegion.OriginalArea.Add(area);
					largest.BackgroundRegion.FinalArea.Add(area);
					_absorbedFaces.Add(face);
				}
			}
		}

		/// <summary>
		/// Groups the first face of each join indicator by the Id of its second face. The face used
		/// as the key is not itself added to the group.
		/// </summary>
		private ConstructionFace[][] GetAdjointGroups(List<SurfaceJoinIndicator> indicators)
		{
			var map = new Dictionary<ulong, List<ConstructionFace>>();

			foreach (var indicator in indicators)
			{
				if (map.ContainsKey(indicator.TypedObject2.Id))
				{
					map[indicator.TypedObject2.Id].Add(indicator.TypedObject1);
				}
				else
				{
					map.Add(indicator.TypedObject2.Id, new List<ConstructionFace>());
					map[indicator.TypedObject2.Id].Add(indicator.TypedObject1);
				}
			}

			return map.Select(t => t.Value.ToArray()).ToArray();
		}
		
		/// <summary>
		/// Orders indicators by ascending IndicatorPriority.
		/// </summary>
		private class SurfacePriorityComparer : IComparer<IIndicator>
		{
			public int Compare(IIndicator x, IIndicator y)
			{
				return x.IndicatorPriority.CompareTo(y.IndicatorPriority);
			}
		}

		/// <summary>
		/// Runs AreaTools.CleanShape twice on a clone. The input is not modified, so callers must
		/// assign the result.
		/// </summary>
		private Area CleanShape(Area area)
		{
			var passes = 2;
			var clean = area.Clone();
			
			for (int i = 0; i < passes; i++)
			{
				clean = AreaTools.CleanShape(clean);
			}

			return clean;
		}
	}
}
