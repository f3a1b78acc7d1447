/*
 * Builds preset room layouts (an open C shape, a two-wall corner, a rectangle and a T shape) and
 * places murals into rooms. Each layout creates Wall objects and the knots at their ends, links
 * every knot to its walls, and appends the walls to room.Walls. Every layout then ends with
 * AssingRegions, which sets each wall to the default thickness. The overloads that return a Room
 * first create one at Settings.DefaultWallHeight and then fill it through the overload that takes
 * a room.
 */
using System.Collections.Generic;
using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.DataModel.Helpers
{
	public class RoomsMaker
	{
		public RoomsMaker()
		{
		}

		/// <summary>
		/// Appends a Block built from the metadata to the room's murals. The dimensions become the
		/// box Scale, so one position object fixes the block's size, location and rotation.
		/// </summary>
		public static void AddBlock(Room room, Distance3 dimensions, Distance3 location, Angle rotation, MuralMetadata metadata)
		{
			room.Murals.Add(new Block(metadata)
			{
				Position = new BoxObjectPositionInfo
				{
					Scale = dimensions,
					Location = location,
					Rotation = rotation,
				}
			});
		}

		/// <summary>
		/// Places the mural the same way as AddBlock, but the FreeMural also carries a 2D shape and
		/// the coordinate space that shape is given in.
		/// </summary>
		public static void AddFreeMural(Room room, Distance3 dimensions, Distance3 location, Angle rotation, MuralMetadata metadata, Area shape, CoordinateSpace2d space)
		{
			room.Murals.Add(new FreeMural(metadata, shape, space)
			{
				Position = new BoxObjectPositionInfo
				{
					Scale = dimensions,
					Location = location,
					Rotation = rotation,
				}
			});
		}

		public static Room MakeCShapeRoom()
		{
			var room = new Room(Settings.DefaultWallHeight);
			MakeCShapeRoom(room);
			return room;
		}

		/// <summary>
		/// Walls are appended, not replaced, so walls already in the passed room are kept and also
		/// end up with the default thickness.
		/// </summary>
		public static void MakeCShapeRoom(Room room)
		{
			var wall1 = new Wall();
			var wall2 = new Wall();
			var wall3 = new Wall();
			// knot1 and knot4 each hold a single Wall, while knot2 and knot3 each hold a previous
			// and a next wall. The path runs (100,100) → (200,100) → (200,200) → (100,200) cm and
			// leaves the side at x = 100 open.
			var knot1 = new WallKnot1 { Location = Distance2.FromCM(100,100) };
			var knot2 = new WallKnot2 { Location = Distance2.FromCM(200, 100) };
			var knot3 = new WallKnot2 { Location = Distance2.FromCM(200, 200) };
			var knot4 = new WallKnot1 { Location = Distance2.FromCM(100, 200) };

			knot1.Wall = wall1;
			wall1.StartKnot = knot1;
			wall1.EndKnot = knot2;

			// knot2 is linked by setting both sides directly, and knot3 through SetWalls with the
			// same previous-then-next order. The walls' own start and end knots are still assigned
			// separately.
			knot2.PreviousWall = wall1;
			knot2.NextWall = wall2;

			knot3.SetWalls(wall2, wall3);

			wall2.StartKnot = knot2;
			wall2.EndKnot = knot3;

			knot4.Wall = wall3;
			wall3.StartKnot = knot3;
			wall3.EndKnot = knot4;

			room.Walls.AddRange(new[] { wall1, wall2, wall3 });

			foreach(var wall in room.Walls)
			{
				wall.Thickness = Settings.DefaultWallThickness;
			}

			AssingRegions(room);
		}

		/// <summary>
		/// Only SetWalls ties the middle knot to the two walls. wall1's end knot and wall2's start
		/// knot are not assigned anywhere here.
		/// </summary>
		public static void MakeCorner(Room room, Distance2 start, Distance2 middle, Distance2 end)
		{
			var knot1 = new WallKnot1 { Location = start };
			var knot2 = new WallKnot2 { Location = middle };
			var knot3 = new WallKnot1 { Location = end };

			var wall1 = new Wall { StartKnot = knot1 };
			knot1.Wall = wall1;

			var wall2 = new Wall { EndKnot = knot3 };
			knot3.Wall = wall2;

			knot2.SetWalls(wall1, wall2);

			room.Walls.Add(wall1);
			room.Walls.Add(wall2);
			AssingRegions(room);
		}

		/// <summary>
		/// Builds the same corner as the other overload, but leaves all three knots at their
		/// default locations. It returns the walls so the caller can position them.
		/// </summary>
		public static Room MakeCorner(out Wall wall1, out Wall wall2)
		{
			var knot1 = new WallKnot1();
			var knot2 = new WallKnot2();
			var knot3 = new WallKnot1();

			wall1 = new Wall { StartKnot = knot1 };
			knot1.Wall = wall1;

			wall2 = new Wall { EndKnot = knot3 };
			knot3.Wall = wall2;

			knot2.SetWalls(wall1, wall2);

			var room = new Room(Settings.DefaultWallHeight);
			room.Walls.Add(wall1);
			room.Walls.Add(wall2);
			AssingRegions(room);
			return room;
		}

		/// <summary>
		/// Takes plain centimetre values and converts them with Distance.FromCM before delegating.
		/// </summary>
		public static Room MakeRectangleCm(float width, float height)
		{
			var room = new Room(Settings.DefaultWallHeight);
			MakeRectangle(room, Distance.FromCM(width), Distance.FromCM(height));
			return room;
		}

		/// <summary>
		/// The default rectangle is 400 × 300 cm, with one corner at the origin.
		/// </summary>
		public static void MakeRectangle(Room room)
		{
			MakeRectangle(room, Distance.FromCM(400), Distance.FromCM(300));
		}

		public static Room MakeRectangle()
		{
			return MakeRectangle(Distance.FromCM(400), Distance.FromCM(300));
		}

		public static void MakeRectangleCm(Room room, float width, float height)
		{
			MakeRectangle(room, Distance.FromCM(width), Distance.FromCM(height));
		}

		public static Room MakeRectangle(Distance width, Distance height)
		{
			var room = new Room(Settings.DefaultWallHeight);
			MakeRectangle(room, width, height);
			return room;
		}

		public static void MakeRectangle(Room room, Distance width, Distance height)
		{
			Wall wall1 = new Wall();
			Wall wall2 = new Wall();
			Wall wall3 = new Wall();
			Wall wall4 = new Wall();
			WallKnot2 knot1 = new WallKnot2 { Location = new Distance2(Distance.Zero, Distance.Zero) };
			WallKnot2 knot2 = new WallKnot2 { Location = new Distance2(width, Distance.Zero) };
			WallKnot2 knot3 = new WallKnot2 { Location = new Distance2(width, height) };
			WallKnot2 knot4 = new WallKnot2 { Location = new Distance2(Distance.Zero, height) };

			// The walls form a closed loop in which each knot joins the wall passed first to the
			// wall passed second. So wall2 runs from (0,0) to (width,0), and wall1 closes the loop
			// from (0,height) back to the origin.
			knot1.SetWalls(wall1, wall2);
			knot2.SetWalls(wall2, wall3);
			knot3.SetWalls(wall3, wall4);
			knot4.SetWalls(wall4, wall1);

			room.Walls.AddRange(new[] { wall1, wall2, wall3, wall4 });

			foreach (var wall in room.Walls)
			{
				wall.Thickness = Settings.DefaultWallThickness;
			}
			AssingRegions(room);
		}
		public static Room MakeTShapeRoom(Distance width, Distance thickness1, Distance width2, Distance thickness2, Distance width3)
		{
			var room = new Room(Settings.DefaultWallHeight);
			MakeTShapeRoom(room, width, thickness1, width2, thickness2, width3);
			return room;
		}
		/// <summary>
		/// Example: width 300, thickness1 100, width2 100, thickness2 100 and width3 100 give a 300
		/// × 100 bar along y = 0…100. A 100 × 100 stem hangs from x = 100…200 down to y = 200.
		/// width2 is the stem's left offset and width3 its width, so width2 + width3 must stay
		/// within width for a T shape.
		/// </summary>
		public static void MakeTShapeRoom(Room room, Distance width, Distance thickness1, Distance width2, Distance thickness2, Distance width3)
		{
			Wall wall1 = new Wall();
			Wall wall2 = new Wall();
			Wall wall3 = new Wall();
			Wall wall4 = new Wall();
			Wall wall5 = new Wall();
			Wall wall6 = new Wall();
			Wall wall7 = new Wall();
			Wall wall8 = new Wall();
			WallKnot2 knot1 = new WallKnot2 { Location = new Distance2(Distance.Zero, Distance.Zero) };
			WallKnot2 knot2 = new WallKnot2 { Location = new Distance2(width, Distance.Zero) };
			WallKnot2 knot3 = new WallKnot2 { Location = new Distance2(width, thickness1) };
			WallKnot2 knot4 = new WallKnot2 { Location = new Distance2(width2 + width3, thickness1) };
			WallKnot2 knot5 = new WallKnot2 { Location = new Distance2(width2 + width3, thickness1 + thickness2) };
			WallKnot2 knot6 = new WallKnot2 { Location = new Distance2(width2, thickness1 + thickness2) };
			WallKnot2 knot7 = new WallKnot2 { Location = new Distance2(width2, thickness1) };
			WallKnot2 knot8 = new WallKnot2 { Location = new Distance2(Distance.Zero, thickness1) };

			// knot k joins wall k−1 and wall k, with knot1 taking wall8, so the eight walls form
			// one closed ring in knot order.
			knot1.SetWalls(wall8, wall1);
			knot2.SetWalls(wall1, wall2);
			knot3.SetWalls(wall2, wall3);
			knot4.SetWalls(wall3, wall4);
			knot5.SetWalls(wall4, wall5);
			knot6.SetWalls(wall5, wall6);
			knot7.SetWalls(wall6, wall7);
			knot8.SetWalls(wall7, wall8);

			room.Walls.AddRange(new[] { wall1, wall2, wall3, wall4, wall5, wall6, wall7, wall8 });

			foreach (var wall in room.Walls)
			{
				wall.Thickness = Settings.DefaultWallThickness;
			}
			AssingRegions(room);
		}

		/// <summary>
		/// Gives every wall now in the room the default thickness, including walls that were added
		/// before this call. It then walks the room's knots through EnumerateKnots.
		/// </summary>
		private static void AssingRegions(Room room)
		{

			foreach(var wall in room.Walls)
			{
				wall.Thickness = Settings.DefaultWallThickness;
			}

			var regions = new List<Distance2>();

			foreach (var knot in room.EnumerateKnots())
			{
				regions.Add(knot.Location);
			}
		}
	}
}
