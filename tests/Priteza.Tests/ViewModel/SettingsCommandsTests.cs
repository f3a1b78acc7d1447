using GalmeRel.Measurements;
using Priteza.WP;
using Priteza.WP.ViewModel.Commands.CoreSettings;
using Xunit;

namespace Priteza.Tests.ViewModel
{
    [CollectionDefinition("Settings")]
    public class SettingsCollection { }

    /// <summary>
    /// Settings is static, so these tests restore the metric defaults after each run.
    /// </summary>
    [Collection("Settings")]
    public class SettingsCommandsTests : System.IDisposable
    {
        private readonly ProxyFixture.MemoryConfiguration _configuration = new ProxyFixture.MemoryConfiguration();

        public void Dispose()
        {
            Settings.SetMetricSystem();
            Settings.Language = "English";
        }

        [Fact]
        public void CountryCodeChoosesUnitsOnceAndTheStoredChoiceWins()
        {
            ProxyFixture.Create(_configuration).Actions.Misc.LoadSettings("US", "English");
            Assert.Equal(Settings.Units.Imperial, Settings.OutputUnits);
            Assert.Equal("Imperial", _configuration.GetStringValue(Settings.SettingsPermanentStorageSectionName, "UNITS"));

            var other = new ProxyFixture.MemoryConfiguration();
            Settings.SetMetricSystem();
            ProxyFixture.Create(other).Actions.Misc.LoadSettings("DE", "English");
            Assert.Equal(Settings.Units.Metric, Settings.OutputUnits);
            Assert.Equal("Metric", other.GetStringValue(Settings.SettingsPermanentStorageSectionName, "UNITS"));

            // The stored choice is kept even when the country would pick the other system.
            ProxyFixture.Create(other).Actions.Misc.LoadSettings("US", "English");
            Assert.Equal(Settings.Units.Metric, Settings.OutputUnits);
        }

        [Fact]
        public void SavedSettingsAreWhatTheNextLoadApplies()
        {
            var settings = new ChangableSettings("German", Settings.Units.Imperial, false, Distance.FromMM(50), false, 2, "Night", false);
            ProxyFixture.Create(_configuration).Actions.TopStrip.OnSaveSettingsButtonClick(settings);
            Settings.SetMetricSystem();
            Settings.Language = "English";

            var proxy = ProxyFixture.Create(_configuration);
            proxy.Actions.Misc.LoadSettings("DE", "English");

            Assert.Equal("German", Settings.Language);
            Assert.Equal(Settings.Units.Imperial, Settings.OutputUnits);
            Assert.Equal(50f, Settings.SmallGridLineStep.ToMM(), 3);
            Assert.Equal("Night", proxy.Properties.MiscProperties.ActiveEnvironment);
            Assert.False(proxy.Properties.MiscProperties.ShowHelpTips);
        }
    }
}
