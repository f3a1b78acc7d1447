/*
 * Computes the surface areas a room's walls, roof bevels and ceiling present, and builds triangle
 * and quad faces that join two outlines in 3D. Calculate fills every per-wall and per-bevel
 * dictionary and the ceiling area, and the getters only read them, so Calculate must run first.
 * Roof bevel front and back faces are derived per bound wall, and the ceiling is the outer floor
 * outline minus each bevel's back face, moved to ceiling height. BuildCapFaces and UpdateFace do
 * not touch the cached state; they build or reposition ConstructionFace geometry from the
 * arguments alone.
 */
using System;using System.Collections.Generic;using System.Linq;using Priteza.WP.Shared.DataModel.Helpers;using global::Priteza.WP.Shared.DataModel;using GalmeRel;using GalmeRel.Shapes2;using System.Collections;using global::Priteza.Geom2D;using global::Priteza.Geom2D.Shapes;using global::Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;

namespace Priteza.WP.DataModel.Helpers
{
	public class ConstructionFaceUpdateHelper
	{
		readonly Room _room;
		/// <summary>
		/// Calculate fills these with Dictionary.Add, so a second call on the same instance throws
		/// for keys already present.
		/// </summary>
		readonly Dictionary<RoofBevel, Area> _roofBevelBackFaceArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<RoofBevel, Area> _roofBevelBackLeftArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<RoofBevel, Area> _roofBevelBackRightArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<RoofBevel, Area> _roofBevelFrontFaceArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<RoofBevel, Area> _roofBevelFrontLeftArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<RoofBevel, Area> _roofBevelFrontRightArea=new Dictionary<RoofBevel, Area>();
		readonly Dictionary<Wall, Area> _wallBackFaceArea=new Dictionary<Wall, Area>();
		readonly Dictionary<Wall, Area> _wallBottomFaceArea=new Dictionary<Wall, Area>();
		readonly Dictionary<Wall, Area> _wallFrontFaceArea=new Dictionary<Wall, Area>();
		readonly Dictionary<Wall, Area> _wallTopFaceArea=new Dictionary<Wall, Area>();
		/// <summary>
		/// Stays null until Calculate runs, and becomes Area.Empty when the room has no outer floor
		/// polygon.
		/// </summary>
		Area _ceilingArea;

		public ConstructionFaceUpdateHelper(Room room)
		{
			_room=room;
		}

		public Area GetWallFrontArea(Wall wall)
		{
			// The getters index the dictionaries directly and throw KeyNotFoundException for a
			// wall or bevel Calculate has not recorded, or before Calculate has run.
			return _wallFrontFaceArea[wall];
		}

		public Area GetWallBackArea(Wall wall)
		{
			return _wallBackFaceArea[wall];
		}

		public Area GetRoofBevelFrontArea(RoofBevel roofBevel)
		{
			return _roofBevelFrontFaceArea[roofBevel];
		}

		public Area GetRoofBevelBackArea(RoofBevel roofBevel)
		{
			return _roofBevelBackFaceArea[roofBevel];
		}

		public Area GetRoofBevelLeftFrontArea(RoofBevel roofBevel)
		{
			// The left and right side dictionaries only hold bevels bound to at least one wall,
			// unlike the front and back dictionaries.
			return _roofBevelFrontLeftArea[roofBevel];
		}

		public Area GetRoofBevelLeftBackArea(RoofBevel roofBevel)
		{
			return _roofBevelBackLeftArea[roofBevel];
		}

		internal Area GetWallBottomArea(Wall wall)
		{
			return _wallBottomFaceArea[wall];
		}

		internal Area GetWallTopArea(Wall wall)
		{
			return _wallTopFaceArea[wall];
		}

		public Area GetRoofBevelRightFrontArea(RoofBevel roofBevel)
		{
			return _roofBevelFrontRightArea[roofBevel];
		}

		public Area GetRoofBevelRightBackArea(RoofBevel roofBevel)
		{
			return _roofBevelBackRightArea[roofBevel];
		}

		public void Calculate()
		{
			foreach (RoofBevel rb in _room.RoofBevels)
			{
				// Null placeholders give every bevel a front and back entry, even when no wall
				// binds it.
				_roofBevelBackFaceArea.Add(rb, null);
				_roofBevelFrontFaceArea.Add(rb, null);
			}

			// The bevels and walls are cut before any face area is queried below.
			RoofBevelHelper.CalculateCuttedBevels(_room);

			WallHelper.CalculateCuttedWalls(_room);

			foreach (Wall wall in _room.Walls)
			{
				_wallFrontFaceArea.Add(wall, WallHelper.GetWallFrontFaceArea(wall));
				_wallBackFaceArea.Add(wall, WallHelper.GetWallBackFaceArea(wall));
				_wallBottomFaceArea.Add(wall, WallHelper.GetWallBotFaceArea(wall));
				_wallTopFaceArea.Add(wall, WallHelper.GetWallTopFaceArea(wall));

			}

			foreach (Wall wall in _room.Walls)
			{
				// Only the first bound bevel of each wall is used; when several walls bind the
				// same bevel, the later wall overwrites its entries.
				var rb = wall.GetBoundChildren<RoofBevel>(_room).FirstOrDefault();
				if (rb == null)
				{
// ReSharper disable once ContinueStatementInsteadOfNestedBlock
					continue;
				}
				// The third argument picks right (true) or left (false), and the fourth picks
				// front (true) or back (false), as the receiving dictionaries show.
				_roofBevelFrontLeftArea[rb] = RoofBevelHelper.GetRoofSideArea(rb, _room, false, true);
				_roofBevelFrontRightArea[rb] = RoofBevelHelper.GetRoofSideArea(rb, _room, true, true);

				_roofBevelBackLeftArea[rb] = RoofBevelHelper.GetRoofSideArea(rb, _room, false, false);
				_roofBevelBackRightArea[rb] = RoofBevelHelper.GetRoofSideArea(rb, _room, true, false);

				_roofBevelFrontFaceArea[rb] = RoofBevelHelper.GetRoofArea(rb, _room, wall, true);
				_roofBevelBackFaceArea[rb] = RoofBevelHelper.GetRoofArea(rb, _room, wall, false);
			}

			var roomPolygonPoints = _room.GetOuterFloorPolygon();
			// GetOuterFloorPolygon returns null for fewer than two walls, which leaves an empty
			// ceiling.
			if (roomPolygonPoints == null)
			{
				_ceilingArea=Area.Empty;
				return;
			}
			_ceilingArea = AreaTools.FromPolygonPoints(_room.GetOuterFloorPolygon());
			// Each bevel's back face is moved from its own coordinate space onto the floor plane
			// and cut from the outline, so the area under sloped roof is removed from the ceiling.
			foreach (var roofBevel in _roofBevelBackFaceArea)
			{
				Area roofArea = AreaTools.ReprojectAreaOnTarget(roofBevel.Value, roofBevel.Key.GetRoofBevelBackFaceCoordinateSpace(_room, roofBevel.Key.GetParentOfType<Wall>(_room)), _room.GetFloorCoordinateSpace());
				_ceilingArea.Subtract(roofArea);
				_ceilingArea = AreaTools.CleanShape(_ceilingArea);
			}
			// The result is computed in floor space and only then moved into ceiling space, which
			// sits at wall height with the Y axis negated.
			_ceilingArea=AreaTools.ReprojectAreaOnTarget(_ceilingArea, _room.GetFloorCoordinateSpace(), _room.GetCeilingCoordinateSpace());
			_ceilingArea = AreaTools.CleanShape(_ceilingArea);
		}

		public Area GetCeailingArea()
		{
			return _ceilingArea;
		}
		/// <summary>
		/// Stitches the outline of face0 to the outline of face1 with a strip of new faces, ring by
		/// ring, all parented to face0's parent. If the two areas yield different ring counts, it
		/// returns an empty list. Empty rings would fail at the direct [0] indexing below.
		/// </summary>
		public IEnumerable<ConstructionFace> BuildCapFaces(ConstructionFace face0, ConstructionFace face1)
		{
			List<ConstructionFace> faces=new List<ConstructionFace>();
			var rings0 = face0.Area.ShapeToRings(5d);
			var rings1 = face1.Area.ShapeToRings(5d);

			if (rings0.Count==rings1.Count)
			{
				for (int r = 0; r < rings0.Count; r++)
				{
					List<Float3> currentSegments=new List<Float3>();
					List<Float3> lastSegments=new List<Float3>();
					currentSegments.AddRange(face0.CoordinateSpace.ToGlobalSpace(rings0[r].Points.ToWebPlannerPointCollection()));
					lastSegments.AddRange(face1.CoordinateSpace.ToGlobalSpace(rings1[r].Points.ToWebPlannerPointCollection()));
					// Reversing face1's ring and starting it at the point nearest face0's first
					// point lets the two rings be walked side by side.
					lastSegments.Reverse();

					int nn = 0;
					float near = currentSegments[0].DistanceTo(lastSegments[0]);
					for (int i = 1; i < lastSegments.Count; i++)
					{
						float rating = currentSegments[0].DistanceTo(lastSegments[i]);
						if (rating<near)
						{
							nn = i;
							near=rating;
						}
					}

					// Rotates the ring to start at index nn. For example, [A,B,C,D] with nn=2
					// becomes [C,D,A,B].
					List<Float3> newlist1=lastSegments.GetRange(nn, lastSegments.Count-nn);
					List<Float3> newlist2=lastSegments.GetRange(0, nn);
					lastSegments=new List<Float3>();
					lastSegments.AddRange(newlist1);
					lastSegments.AddRange(newlist2);
					// Repeating the first point closes each ring, so the final edge back to the
					// start is also walked.
					lastSegments.Add(lastSegments[0]);
					currentSegments.Add(currentSegments[0]);



					int x = 0, y = 0;

					// Walks both rings at once, zipper style. Each step emits one face and
					// advances x, y or both, so the loop ends once either ring is exhausted.
					while (x < currentSegments.Count - 1 && y < lastSegments.Count-1)
					{
						Float3 Xl1 = currentSegments[x];
						Float3 Xl2 = currentSegments[x + 1];
						Float3 Yl1 = lastSegments[y];
						Float3 Yl2 = lastSegments[y + 1];

						float distanceY1X2 = Yl1.DistanceTo(Xl2);
						float distanceX1Y2 = Yl2.DistanceTo(Xl1);

						//Normals
						Float3 n1 = (Xl2 - Xl1).Normalize();
						// n3 is the normal of triangle Yl1,Xl1,Xl2 and n6 that of Yl1,Yl2,Xl2.
						// When they match within 0.1, the four points are treated as one planar
						// quad.
						Float3 n2 = (Xl1 - Yl1).Normalize();
						Float3 n3 = n1.Cross(n2).Normalize();

						Float3 n4 = (Yl1 - Yl2).Normalize();
						Float3 n5 = (Yl2 - Xl2).Normalize();
						Float3 n6 = n4.Cross(n5).Normalize();

						if (n3.EpsilonEquals(n6, 0.1f))
						{
							ConstructionFace newFace = new ConstructionFace(face0.Parent, false);
							// The space has its origin at Xl1 and its x axis along the current
							// edge, with the y axis perpendicular to that edge in the face plane.
							Float3 bbVector = n3.Cross(n1);
							CoordinateSpace2d space = new CoordinateSpace2d(Xl1, n1, bbVector);
							newFace.Area = AreaTools.FromPolygonPoints(space.Project(new[] { Yl1, Xl1, Xl2, Yl2 }));
							newFace.CoordinateSpace = space;
							newFace.BackgroundRegion.OriginalArea=newFace.Area.Clone();
							newFace.BackgroundRegion.FinalArea=newFace.Area.Clone();
							faces.Add(newFace);
							x++;
							y++;
						}
						else if (distanceY1X2 <= distanceX1Y2)
						{
							// Otherwise a triangle is cut along the shorter diagonal. When Yl1 to
							// Xl2 is no longer than Yl2 to Xl1, it advances along face0's ring.
							ConstructionFace newFace = new ConstructionFace(face0.Parent, false);
							Float3 bbVector = n3.Cross(n1);
							CoordinateSpace2d space = new CoordinateSpace2d(Xl1, n1, bbVector);
							newFace.Area = AreaTools.FromPolygonPoints(space.Project(new[] { Yl1, Xl1, Xl2 }));
							newFace.CoordinateSpace = space;
							newFace.BackgroundRegion.OriginalArea=newFace.Area.Clone();
							newFace.BackgroundRegion.FinalArea=newFace.Area.Clone();
							faces.Add(newFace);
							x++;
						}
						else
						{
							ConstructionFace newFace = new ConstructionFace(face0.Parent, false);
							// This triangle advances along face1's ring. Its space is built from
							// Yl1 with its x axis toward Xl1, because n3 belongs to a triangle not
							// emitted here.
							Float3 bbVector = n2.Cross(n4).Normalize();
							Float3 cc = bbVector.Cross(n2);
							CoordinateSpace2d space = new CoordinateSpace2d(Yl1, n2, cc);
							newFace.Area = AreaTools.FromPolygonPoints(space.Project(new[] { Yl2, Yl1, Xl1 }));
							newFace.CoordinateSpace = space;
							newFace.BackgroundRegion.OriginalArea=newFace.Area.Clone();
							newFace.BackgroundRegion.FinalArea=newFace.Area.Clone();
							faces.Add(newFace);
							y++;
						}
					}

					// Edges left over on face0's ring are fanned to the first point of face1's
					// ring.
					while (x < currentSegments.Count - 1)
					{
						Float3 Xl1 = currentSegments[x];
						Float3 Xl2 = currentSegments[x + 1];

						Float3 n1 = (Xl2 - Xl1).Normalize();

						Plane plane0 = new Plane(Xl1, lastSegments[0], Xl2);
						Float3 aa = plane0.Normal.Cross(n1);
						CoordinateSpace2d space1 = new CoordinateSpace2d(Xl1, n1, aa);
						ConstructionFace newFace = new ConstructionFace(face0.Parent, false)
						{
							Area = AreaTools.FromPolygonPoints(space1.Project(new[] { Xl1, Xl2, lastSegments[0] })),
							CoordinateSpace = space1
						};
						x++;
						newFace.BackgroundRegion.OriginalArea=newFace.Area.Clone();
						newFace.BackgroundRegion.FinalArea=newFace.Area.Clone();
						faces.Add(newFace);
					}

					// Edges left over on face1's ring are fanned to face0's first point, with
					// point order Xl2,Xl1 so the winding matches the other faces.
					while (y < lastSegments.Count - 1)
					{
						Float3 Xl1 = lastSegments[y];
						Float3 Xl2 = lastSegments[y + 1];

						Float3 n1 = (Xl2 - Xl1).Normalize();

						Plane plane0 = new Plane(currentSegments[0], Xl1, Xl2);
						Float3 aa = plane0.Normal.Cross(n1);
						CoordinateSpace2d space1 = new CoordinateSpace2d(Xl1, n1, aa);
						ConstructionFace newFace = new ConstructionFace(face0.Parent, false)
						{
							Area = AreaTools.FromPolygonPoints(space1.Project(new[] { currentSegments[0], Xl2, Xl1 })),
							CoordinateSpace = space1
						};
						y++;
						newFace.BackgroundRegion.OriginalArea=newFace.Area.Clone();
						newFace.BackgroundRegion.FinalArea=newFace.Area.Clone();
						faces.Add(newFace);
					}
				}

			}
			return faces;

		}

		/// <summary>
		/// Replaces the face's area and places it in world space from an object's current position
		/// and rotation. The rotation is applied about the global Z axis.
		/// </summary>
		internal void UpdateFace(ConstructionFace face, Area area, Float2 origin, Float3 xAxis, Float3 yAxis, Float3 offsetVector, BoxObjectPositionInfo position, CoordinateSpace2d objectSpace)
		{

			face.Area = area;
			Float3 nativeLocation = position.Location.ToNativeUnits();
			Float3 deltaDragStart0 = nativeLocation - objectSpace.Origin.ToNativeUnits();
			// The origin goes to global space, is shifted by half of offsetVector, and is rotated
			// about the object-space origin. It is then moved by the offset between the object's
			// current location and that origin.
			Float3 pos0=(objectSpace.ToGlobalSpace(origin)+offsetVector*0.5f).RotateAround(objectSpace.OriginNative, Float3.UnitZ, position.Rotation) + deltaDragStart0;
			face.CoordinateSpace=new CoordinateSpace2d(pos0, xAxis.RotateAround(Float3.UnitZ, position.Rotation), yAxis.RotateAround(Float3.UnitZ, position.Rotation));
			var bounds=face.Area.GetBounds();
			// The background transform spans the area's bounding box and is centred on its centre.
			face.BackgroundRegion.Transform=AffineTransform.CreateTransform(bounds.Width, bounds.Height, 0.0, new Vector2D(bounds.CenterX, bounds.CenterY));

		}
	}
}
