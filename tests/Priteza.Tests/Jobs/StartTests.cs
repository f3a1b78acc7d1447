using System.IO;
using System.Linq;
using Priteza.Host;
using Priteza.WP.Views.TwoD.FloorView;
using Xunit;

namespace Priteza.Tests.Jobs
{
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void StartsWithTheDefaultRoomInTheFloorView()
        {
            using (var program = new ProgramRun())
            {
                Assert.Equal(4, program.Proxy.Room.Walls.Count());
                Assert.Contains("walls: 4, closed", program.Run("room"));
                Assert.IsType<FloorView>(program.Proxy.CurrentView);
                // The first wall, (0, 3000) to (0, 0) mm, is selected: the wall page shows its length.
                Assert.Equal("300 cm", program.Run("show WallLengthInput").Trim());
            }
        }

        [Fact]
        public void DrawnRoomIsSavedAndOpenedAgain()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click NewDocumentButton", "click MessageboxDecline", "click WallTabButton", "click \"Draw walls\"",
                    "tap 400 200", "tap 800 200", "tap 800 500", "tap 400 500", "tap 400 200");
                var drawn = program.Run("room");
                Assert.Contains("walls: 4, closed", drawn);

                program.Run("click SaveRoomButton", "type FileNameInput myroom", "click SaveButton", "frames 30");
                Assert.True(File.Exists(Path.Combine(program.DataPath, "Rooms", "myroom.vwp")));
                Assert.False(Session.Find("FullScreenBlocker").activeSelf);
                // Its 384 x 384 plan thumbnail beside it (a PNG's width and height at bytes 16 to 23).
                var png = File.ReadAllBytes(Path.Combine(program.DataPath, "Rooms", "myroom.png"));
                Assert.Equal(new byte[] { 0, 0, 1, 128, 0, 0, 1, 128 }, png.Skip(16).Take(8));

                program.Run("click NewDocumentButton", "click MessageboxDecline");
                Assert.Empty(program.Proxy.Room.Walls);
                program.Run("click OpenDocumentButton", "click myroom", "click OpenButton", "frames 10");
                Assert.Equal(drawn, program.Run("room"));
            }
        }
    }
}
