using System.Linq;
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
    }
}
