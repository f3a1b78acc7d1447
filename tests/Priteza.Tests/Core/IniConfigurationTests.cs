using Priteza.WP.Serialization;
using Xunit;

namespace Priteza.Tests.Core
{
    public class IniConfigurationTests
    {
        private class TextConfiguration : IniPersistantConfigurationProviderBase
        {
            public string Saved;

            public TextConfiguration(IniFile iniFile) : base(iniFile) { }

            protected override void Save() { Saved = IniFile.Save(); }
        }

        private static TextConfiguration Reload(string text)
        {
            var iniFile = new IniFile();
            iniFile.Load(text);
            return new TextConfiguration(iniFile);
        }

        [Fact]
        public void TypedValuesSurviveSaveAndLoad()
        {
            var config = Reload(string.Empty);
            config.SetFloatValue("SETTINGS", "GRID_STEP", 12.5f);
            config.SetBooleanValue("SETTINGS", "ENABLE_HELP_TIPS", true);
            config.SetIntegerValue("OTHER", "COUNT", 7);
            string language;
            Assert.False(config.GetValueOrSetDefault("SETTINGS", "LANGUAGE", "German", out language));

            var reloaded = Reload(config.Saved);

            float step;
            Assert.True(reloaded.TryGetValue("SETTINGS", "GRID_STEP", out step));
            Assert.Equal(12.5f, step);
            Assert.True(reloaded.GetBooleanValue("SETTINGS", "ENABLE_HELP_TIPS"));
            Assert.Equal(7, reloaded.GetIntegerValue("OTHER", "COUNT"));
            Assert.True(reloaded.GetValueOrSetDefault("SETTINGS", "LANGUAGE", "English", out language));
            Assert.Equal("German", language);

            reloaded.RemoveSection("SETTINGS");
            Assert.False(Reload(reloaded.Saved).ContainsValue("SETTINGS", "LANGUAGE"));
            Assert.True(Reload(reloaded.Saved).ContainsValue("OTHER", "COUNT"));
        }

        [Fact]
        public void LoadSkipsCommentsAndKeepsTextAfterTheFirstEquals()
        {
            var iniFile = new IniFile();
            iniFile.Load("; comment\n[A]\n key = x=y \n\n[B]\nk=1\n[A]\nk2=2\n");

            Assert.Equal("x=y", iniFile.GetKeyValue("A", "key"));
            Assert.Equal("2", iniFile.GetKeyValue("A", "k2"));
            Assert.Null(iniFile.GetKeyValue("B", "missing"));
            Assert.Equal("[A]\nkey=x=y\nk2=2\n[B]\nk=1\n", iniFile.Save());
        }
    }
}
