using System.Collections.Generic;
using GalmeRel.Measurements;
using Newtonsoft.Json.Linq;
using Priteza.WP;
using Priteza.WP.ViewModel;
using Priteza.WP.ViewModel.Commands.CoreSettings;
using Xunit;

namespace Priteza.Tests.ViewModel
{
    public class InteractionCommandTests
    {
        [Fact]
        public void SavedCommandIsRebuiltWithItsData()
        {
            // Building the registry checks that every command class in the core is registered.
            var saved = new USaveSettingsButtonClick(
                new ChangableSettings("German", Settings.Units.Imperial, true, Distance.FromMM(25), false, 1, "Day", true)).Serialize();

            var rebuilt = InteractionCommand.Deserialize(saved);

            Assert.IsType<USaveSettingsButtonClick>(rebuilt);
            Assert.Equal(0x70, (int)saved["cmdType"]);
            Assert.True(JToken.DeepEquals(saved, rebuilt.Serialize()));
        }

        [Fact]
        public void UnknownCommandNumberIsRejected()
        {
            Assert.Throws<KeyNotFoundException>(() =>
                InteractionCommand.Deserialize(JObject.Parse("{\"cmdType\": 4095, \"data\": {}}")));
        }
    }
}
