using System;
using System.Linq;
using Priteza.WP.Shared.DataModel;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 45 to 52: regions, tiles, grout, materials and browsing the catalogs, on the floor of
    /// the default 4 m x 3 m room (0 mm at pixel 240, 60; 5 mm a pixel).
    /// </summary>
    [Collection("Program")]
    public class SurfacesJobTests
    {
        private static readonly string[] DrawRectangle =
        {
            "click RegionTabButton", "click \"Rectangular region\"", "move 500 300", "press", "move 700 450", "release",
        };

        private static SurfaceRegion[] FloorRegions(ProgramRun program)
        {
            return program.Proxy.Room.Floor.Face.Regions;
        }

        private static string TileId(SurfaceRegion region)
        {
            return ((TiledSurfaceRegion)region).TilingSchema.Tiles[0].Metadata.GetInfo().Id;
        }

        private static ProgramRun WithTiledRectangle()
        {
            var program = new ProgramRun();
            program.Run(DrawRectangle);
            program.Run("click TileTabButton", "wait 10 \"Bianco (30x60)\"", "click \"Bianco (30x60)\"");
            return program;
        }

        [Fact]
        public void RectangularAndRoundRegionsAreDrawnOnTheFloor()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawRectangle);
                program.Run("click \"Round region\"", "move 900 200", "press", "move 1000 300", "release");
                var regions = FloorRegions(program);
                // The sizes follow the drag (200 x 150 and 100 x 100 pixels), snapped to the grid.
                Assert.Equal(2, regions.Length);
                Assert.InRange(regions[0].FinalArea.GetBounds().Width, 900, 1100);
                Assert.InRange(regions[1].FinalArea.GetBounds().Height, 400, 600);
            }
        }

        [Fact]
        public void RegionIsSizedCentredAndBroughtToFront()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawRectangle);
                program.Run("click \"Round region\"", "move 650 400", "press", "move 750 500", "release");
                var first = FloorRegions(program)[0];
                program.Run("tap 520 320", "type RegionWidthInput \"50 cm\"", "click CenterHorizontallyButton", "click BringToFrontButton");
                var bounds = first.FinalArea.GetBounds();
                Assert.Equal(500, bounds.Width, 0);
                Assert.Equal(2000, bounds.X + bounds.Width / 2, 0);
                Assert.Same(first, FloorRegions(program).Last());
            }
        }

        [Fact]
        public void TileIsDroppedOnARegionAndClickedOntoTheSelectedOne()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawRectangle);
                program.Run("click TileTabButton", "wait 10 \"Blu (20x20)\"", "drag \"Blu (20x20)\" DropCollider 600 400", "move 610 400", "release");
                Assert.Equal("tile_blue_20x20", TileId(FloorRegions(program).Single()));

                program.Run("click \"Bianco (30x60)\"");
                Assert.Equal("tile_white_30x60", TileId(FloorRegions(program).Single()));
                program.Run("key ctrl+z");
                Assert.Equal("tile_blue_20x20", TileId(FloorRegions(program).Single()));

                // The dropped item stays in the sidebrowser: it is dragged again, onto the floor.
                program.Run("drag \"Blu (20x20)\" DropCollider 900 250", "move 910 250", "release");
                Assert.Equal("tile_blue_20x20", TileId(program.Proxy.Room.Floor.Face.BackgroundRegion));
            }
        }

        [Fact]
        public void TilingAngleKeyPointAndStepMoveTheLayout()
        {
            using (var program = WithTiledRectangle())
            {
                program.Run("type TilingAngleInput 45");
                var region = (TiledSurfaceRegion)FloorRegions(program).Single();
                Assert.Equal(45, region.TilingSchema.Angle.ToDegrees(), 1);

                program.Run("click TopLeftPoint");
                var keyPoint = region.StartingPointOffset;
                program.Run("click StepUpButton");
                Assert.NotEqual(keyPoint, region.StartingPointOffset);
            }
        }

        [Fact]
        public void PastedTiledRegionKeepsItsLayout()
        {
            using (var program = WithTiledRectangle())
            {
                program.Run("click TopLeftPoint", "click StepUpButton");
                var offset = FloorRegions(program).Single().StartingPointOffset;
                program.Run("click RegionTabButton", "tap 520 320", "key ctrl+c", "key ctrl+v", "move 900 300", "tap 900 300");
                Assert.Equal(2, FloorRegions(program).Length);
                Assert.Equal(offset, FloorRegions(program)[1].StartingPointOffset);
            }
        }

        [Fact]
        public void TileDroppedOnAWallIsAppliedToAllWallsInOneUndoStep()
        {
            using (var program = new ProgramRun())
            {
                // The yes button is shown only by the hint that follows the drop on the wall.
                program.Run("click WallViewButton", "click TileTabButton", "wait 10 \"Bianco (30x60)\"",
                    "drag \"Bianco (30x60)\" DropCollider 640 320", "move 645 320", "release", "click ApplyToAllWallsYesButton");
                var walls = program.Proxy.Room.Walls;
                Assert.All(walls, wall => Assert.Equal("tile_white_30x60", TileId(wall.FrontFace.BackgroundRegion)));

                program.Run("key ctrl+z");
                Assert.Single(walls, wall => wall.FrontFace.BackgroundRegion is TiledSurfaceRegion);
            }
        }

        [Fact]
        public void DeletedTilesComeBackOnUndo()
        {
            using (var program = WithTiledRectangle())
            {
                program.Run("tap 600 375", "click DeleteSelectionButton", "key ctrl+z");
                Assert.Equal("tile_white_30x60", TileId(FloorRegions(program).Single()));

                program.Run("tap 300 100", "click \"Bianco (30x60)\"", "tap 300 100", "click DeleteSelectionButton", "key ctrl+z");
                Assert.Equal("tile_white_30x60", TileId(program.Proxy.Room.Floor.Face.BackgroundRegion));
            }
        }

        [Fact]
        public void TypedRegionWidthIsUndone()
        {
            using (var program = WithTiledRectangle())
            {
                var bounds = FloorRegions(program).Single().FinalArea.GetBounds();
                program.Run("tap 600 375", "type RegionWidthInput \"50 cm\"", "key ctrl+z");
                var undone = FloorRegions(program).Single().FinalArea.GetBounds();
                Assert.Equal(bounds.X, undone.X, 0);
                Assert.Equal(bounds.Width, undone.Width, 0);
            }
        }

        [Fact]
        public void GroutIsClickedOntoTheTilesAndTheJointWidened()
        {
            using (var program = WithTiledRectangle())
            {
                program.Run("click JointTabButton", "wait 10 Grey", "click Grey", "type TilingInsideDistanceInput \"5 mm\"");
                var region = (TiledSurfaceRegion)FloorRegions(program).Single();
                Assert.Equal("grout_grey", region.Grout.Metadata.GetInfo().Id);
                Assert.Equal(5, region.TilingSchema.InsideDistance.ToMM(), 1);
            }
        }

        [Fact]
        public void MaterialIsClickedOntoARegionAndSized()
        {
            using (var program = new ProgramRun())
            {
                program.Run(DrawRectangle);
                program.Run("click MaterialTabButton", "wait 10 Walnut", "click Walnut", "type TextureWidth \"50 cm\"");
                var region = (TexturedSurfaceRegion)FloorRegions(program).Single();
                Assert.Equal("walnut", region.MaterialInfo.Metadata.GetInfo().Id);
                Assert.Equal(500, region.WorldTextureSize.X.ToMM(), 0);
            }
        }

        [Fact]
        public void CatalogIsBrowsedByCategoryAndVendor()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click MaterialTabButton", "frames 20", "click VendorName", "click Stone", "wait 10 Slate");
                Assert.Contains("Stone", program.Run("show VendorName"));
                Assert.Contains("Slate", program.Run("tree Table"));
                Assert.Contains("Stoneworks", program.Run("click SeriesName", "tree SidebrowserSeriesManufacturerItemList"));
            }
        }
    }
}
