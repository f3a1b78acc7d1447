using System.IO;
using System.Linq;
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

                program.Run("click NewDocumentButton", "click MessageboxDecline");
                Assert.Empty(program.Proxy.Room.Walls);
                program.Run("click OpenDocumentButton", "click myroom", "click OpenButton", "frames 10");
                Assert.Equal(drawn, program.Run("room"));
            }
        }
    }
}
