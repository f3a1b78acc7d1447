using System;
using System.Linq;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Views.TwoD.Helpers;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 33 to 44: walls, roof bevels, blocks, doors and windows, sanitary objects. The
    /// default room (4 m x 3 m, walls from (0, 0) to (4000, 3000) mm) lies in the floor view from
    /// pixel (264, 78) to (1016, 642); a new document's drawing view puts pixel (400, 200) at
    /// (700, 600) mm.
    /// </summary>
    [Collection("Program")]
    public class WallsObjectsJobTests
    {
        private static readonly string[] DrawWalls =
        {
            "click NewDocumentButton", "click MessageboxDecline", "click WallTabButton", "click \"Draw walls\"",
        };

        private static readonly string[] PlaceToilet =
        {
            "click SaniTabButton", "wait 10 \"WC 100 (Toilet)\"", "dclick \"WC 100 (Toilet)\"", "wait 1", "move 640 120", "tap 640 120", "wait 1",
        };

        private static float Length(Wall wall)
        {
            return wall.StartKnot.Location.DistanceTo(wall.EndKnot.Location).ToMM();
        }

        /// <summary>A coordinate of both ends of a wall in whole millimetres.</summary>
        private static float[] Ends(Wall wall, Func<Distance2, Distance> coordinate)
        {
            return new[] { wall.StartKnot, wall.EndKnot }.Select(k => MathF.Round(coordinate(k.Location).ToMM())).ToArray();
        }

        [Fact]
        public void DrawsWallsWithTypedLengthsAndShiftForAFreeAngleAndClosesRoomsDrawnEitherWayRound()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawWalls);
                program.Run("tap 400 200", "move 700 210", "key 3", "key 0", "key 0", "key Return",
                    "keydown shift", "move 600 520", "tap 600 520", "keyup shift");

                var walls = program.Proxy.Room.Walls;
                Assert.Equal(2, walls.Count);
                Assert.Equal(3000f, Length(walls[0]), 1);
                var second = walls[1].EndKnot.Location - walls[1].StartKnot.Location;
                Assert.True(Math.Abs(second.X.ToMM()) > 100 && Math.Abs(second.Y.ToMM()) > 100, "Shift drew a right angle");

                // A length typed in the wall page sets the wall that follows the pointer.
                program.Run("move 900 560", "type WallLengthInput 250");
                Assert.Equal(3, walls.Count);
                Assert.Equal(2500f, Length(walls[2]), 1);

                // A rectangle drawn counter-clockwise, and an L-shaped room with its inner corner.
                program.Run(DrawWalls);
                program.Run("tap 400 500", "tap 800 500", "tap 800 200", "tap 400 200", "tap 400 500");
                Assert.Contains("walls: 4, closed", program.Run("room"));
                program.Run(DrawWalls);
                program.Run("tap 400 200", "tap 800 200", "tap 800 350", "tap 600 350", "tap 600 500", "tap 400 500", "tap 400 200");
                Assert.Contains("walls: 6, closed", program.Run("room"));
            }
        }

        [Fact]
        public void EditsWallsByDraggingAndThroughTheWallPage()
        {
            using (var program = new ProgramRun())
            {
                // The right wall is selected, hovered, then dragged 75 pixels to the right.
                program.Run("click WallTabButton", "tap 1016 360", "move 1016 361", "press", "move 1040 360", "move 1091 360", "release");
                var room = program.Proxy.Room;
                Assert.Equal(4400f, room.Walls[2].StartKnot.Location.X.ToMM(), 1);

                program.Run("tap 640 78");
                Assert.Equal("440 cm", program.Run("show WallLengthInput").Trim());
                program.Run("type WallLengthInput 500", "type WallThicknessInput 30", "type WallHeightInput 280");

                Assert.Equal(5000f, Length(room.Walls[1]), 1);
                Assert.Equal(300f, room.Walls[1].Thickness.ToMM(), 1);
                Assert.Equal(2800f, room.WallHeight.ToMM(), 1);
            }
        }

        [Fact]
        public void DragsACornerAtRightAnglesAndThenFreely()
        {
            using (var program = new ProgramRun())
            {
                // With the right wall selected its corners show gizmos; the corner (4000, 3000) mm
                // sits at pixel (1001, 631). Right-angle mode (on by default) moves both its walls.
                program.Run("click WallTabButton", "tap 1016 360", "move 1001 631", "press", "move 1015 645", "move 1039 670", "release");
                var walls = program.Proxy.Room.Walls;
                Assert.Equal(new[] { 4200f, 4200f }, Ends(walls[2], l => l.X));
                Assert.Equal(new[] { 3200f, 3200f }, Ends(walls[3], l => l.Y));

                // Without it only the corner moves (now at pixel (1037, 667)), so the right wall slants.
                program.Run("click OrthoModeButton", "move 1037 667", "press", "move 1020 667", "move 999 667", "release");
                Assert.Equal(new[] { 4200f, 4000f }, Ends(walls[2], l => l.X));
                Assert.Equal(3200f, walls[3].EndKnot.Location.Y.ToMM(), 1);
            }
        }

        [Fact]
        public void OrthoModeButtonLetsWallsRunAtAnyAngle()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawWalls);
                program.Run("click OrthoModeButton", "tap 400 200", "tap 800 200", "tap 700 500");

                Assert.False(program.Proxy.Properties.WallProperties.WallOrthogonalModeState);
                var second = program.Proxy.Room.Walls[1];
                Assert.NotEqual(second.StartKnot.Location.X.ToMM(), second.EndKnot.Location.X.ToMM(), 0);
            }
        }

        [Fact]
        public void CloseRoomButtonAddsTheClosingWall()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawWalls);
                program.Run("tap 400 200", "tap 800 200", "tap 800 500", "tap 400 500", "click CloseRoomButton");

                Assert.Contains("walls: 4, closed", program.Run("room"));
            }
        }

        [Fact]
        public void CloseRoomWithOneWallOnlyTellsSo()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawWalls);
                program.Run("tap 400 200", "tap 800 200", "click CloseRoomButton");

                Assert.Single(program.Proxy.Room.Walls);
                Assert.Equal("Close room", program.Run("show MessageboxTitle").Trim());
            }
        }

        [Fact]
        public void PlacesAndEditsARoofBevel()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallTabButton", "dclick \"Roof bevel\"", "move 640 150", "tap 640 150");
                program.Run("type AngleInput 30", "type MountingHeightInput 200");

                var bevel = Assert.Single(program.Proxy.Room.RoofBevels);
                Assert.Equal(30f, bevel.Angle.ToDegrees(), 1);
                Assert.Equal(500f, bevel.DistanceFromWallTop.ToMM(), 1);
            }
        }

        [Fact]
        public void PlacesABlockAndADivider()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallTabButton", "dclick Block", "move 640 100", "tap 640 100",
                    "dclick Divider", "move 1000 360", "tap 1000 360");

                var murals = program.Proxy.Room.Murals;
                Assert.Equal(2, murals.Count);
                Assert.Equal(new[] { "Block", "Divider" }, murals.Select(m => m.Metadata.Name));
                Assert.Equal(1000f, murals[0].Position.Scale.X.ToMM(), 1);
                Assert.Equal(1000f, murals[1].Position.Scale.Y.ToMM(), 1);
            }
        }

        [Fact]
        public void EditsABlockThroughTheBlockPage()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallTabButton", "dclick Block", "move 640 100", "tap 640 100");
                program.Run("type BlockContainerObject/PositionX 50", "type LengthUi 150");

                var block = Assert.Single(program.Proxy.Room.Murals);
                Assert.Equal(1500f, block.Position.Scale.X.ToMM(), 1);
                Assert.Equal(1250f, block.Position.Location.X.ToMM(), 1);
                // The page shows the corner it takes back.
                Assert.Equal("50 cm", program.Run("show BlockContainerObject/PositionX").Trim());

                // The centre button puts it in the middle of its 4 m wall.
                program.Run("click BlockContainerObject/CenterButtonToggle", "wait 1");
                Assert.Equal("125 cm", program.Run("show BlockContainerObject/PositionX").Trim());
            }
        }

        [Fact]
        public void PlacesAWindowFromTheApertureCatalog()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click AperturesTabButton", "wait 10 \"Window 100x120\"", "dclick \"Window 100x120\"", "move 640 78", "tap 640 78");

                var window = Assert.Single(program.Proxy.Room.Apertures);
                Assert.Equal(2000f, window.Position.Location.X.ToMM(), 1);
                Assert.Equal(1000f, window.Position.Scale.X.ToMM(), 1);
                Assert.Equal("150 cm", program.Run("show AperturesContainerObject/DistanceInput").Trim());
            }
        }

        [Fact]
        public void EditsADoorThroughTheAperturePage()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click AperturesTabButton", "wait 10 \"Door 80x200\"", "dclick \"Door 80x200\"", "move 1016 400", "tap 1016 400");
                program.Run("type AperturesContainerObject/DistanceInput 50", "click OpeningDirectionButtonOutside",
                    "click HingesDirectionButtonLeft");

                var door = Assert.Single(program.Proxy.Room.Apertures);
                // The right wall runs from (4000, 0) to (4000, 3000): 500 from its start to the
                // 800 wide door's edge.
                Assert.Equal(900f, door.Position.Location.Y.ToMM(), 1);
                Assert.Equal(OpeningDirections.Outside, door.OpeningDirection);
                Assert.Equal(HingesDirections.Left, door.HingesDirection);
                // A rotating door's swing arc has the leaf's length, the door's width, as its radius.
                door.Data = new ConstructiveAperture(door.Data.Metadata, OpeningType.Door, door.Data.BaseWidth, door.Data.BaseHeight, null, true, true,
                    door.Data.BaseThickness, door.Data.DefaultMountingDepth, HingesDirections.Left, DoorTransformationType.Rotate);
                var arc = door.GetApertureShapeContainer(program.Proxy.CurrentView2D).Arc;
                Assert.Equal(800f, arc.RadiusX, 1);
            }
        }

        [Fact]
        public void PlacesASanitaryObjectFromTheCatalog()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceToilet);

                var toilet = Assert.Single(program.Proxy.Room.Objects);
                Assert.Equal(380f, toilet.Position.Scale.X.ToMM(), 1);
                Assert.InRange(toilet.Position.Location.X.ToMM(), 1980f, 2020f);
                Assert.Equal("Toilet", program.Run("show ObjectName").Trim());
            }
        }

        [Fact]
        public void EditsARoomObjectAndResetsItsSize()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceToilet);
                program.Run("type WidthInputContainer 50", "type RotationInputContainer 90");
                var toilet = program.Proxy.Room.Objects.Single();
                Assert.Equal(500f, toilet.Position.Scale.X.ToMM(), 1);
                Assert.Equal(90f, toilet.Position.Rotation.ToDegrees(), 1);

                program.Run("click ResetSizeButton");
                Assert.Equal(380f, toilet.Position.Scale.X.ToMM(), 1);
            }
        }

        [Fact]
        public void BoxesInAFixtureWithASanitaryMural()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceToilet);
                program.Run("click AddSanitaryButtonToggle", "wait 1");

                var room = program.Proxy.Room;
                var mural = Assert.IsType<SanitaryMural>(Assert.Single(room.Murals));
                var toilet = room.Objects.Single();
                Assert.Equal(toilet.Position.Location.X.ToMM(), mural.Position.Location.X.ToMM(), 1);
                Assert.True(mural.Position.Scale.X > toilet.Position.Scale.X);
                Assert.Contains(room.Bindings, b => b.Child is SanitaryMuralBindingChild);
            }
        }

        [Fact]
        public void RotatedBlockIsCoveredByItsBoundingBox()
        {
            // The box that a new sanitary mural tests the existing murals against.
            var box = new BoxObjectPositionInfo { Rotation = Angle.FromDegrees(45) }.GetBoundingBox();

            Assert.Equal(141.4f, box.Maximum.X - box.Minimum.X, 1);
            Assert.Equal(141.4f, box.Maximum.Y - box.Minimum.Y, 1);
        }
    }
}
