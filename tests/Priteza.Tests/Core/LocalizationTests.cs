using System.Linq;
using Priteza.WP;
using Xunit;

namespace Priteza.Tests.Core
{
    public class LocalizationTests
    {
        [Fact]
        public void LookupFollowsTheLanguageSwitch()
        {
            Assert.Equal(new[] { "English", "German" }, Localization.KnownLanguages);
            Assert.Equal(new[] { "English", "Deutsch" }, Localization.GetAllValues("LANGUAGE_NATIVE_NAME").ToArray());
            try
            {
                Localization.language = "English";
                Assert.Equal("Yes", Localization.Get("UI_MESSAGEBOX_BUTTON_YES"));

                Localization.language = "German";
                Assert.Equal("Ja", Localization.Get("UI_MESSAGEBOX_BUTTON_YES"));

                // An unknown language is ignored; an unknown key comes back as itself.
                Localization.language = "Klingon";
                Assert.Equal("German", Localization.language);
                Assert.Equal("NO_SUCH_KEY", Localization.Get("NO_SUCH_KEY"));
            }
            finally
            {
                Localization.language = "English";
            }
        }
    }
}
