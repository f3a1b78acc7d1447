/*
 * Applies stored user settings from the persistent configuration store to the global Settings and
 * to the UI state. Language is read with the constructor's default as fallback. Units come from a
 * stored value or, if none is stored, from the country code. Grid step, 3D environment and help
 * tips are applied only when a value is stored, and otherwise the current values stay.
 * ChangableSettings is an immutable bundle of the user-changeable settings.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel;

namespace Priteza.WP.ViewModel.Commands.CoreSettings
{
    public class ULoadSettings: InteractionCommand
    {
        private readonly string _countryCode;
        private readonly string _defaultLanguage;

        /// <summary>
        /// This form leaves the country code and default language null, so the language fallback is
        /// null and units are never detected from a country.
        /// </summary>
        public ULoadSettings() { }

        public ULoadSettings(string countryCode, string defaultLanguage)
        {
            _countryCode = countryCode;
            _defaultLanguage = defaultLanguage;
        }

        public override void Run(UiCommandContext context)
        {
            // Reads LANGUAGE through GetValueOrSetDefault, with the constructor's default language
            // as the fallback.
            Settings.Language = GetLocalizationName(context);
            AutoDetectUnitSystem(context, _countryCode);
            
            float gridStep;
            // The stored grid step is in millimetres, so a stored 10 becomes a 10 mm Distance.
            if(context.UiState.PersitentConfigurationProvider.TryGetValue<float>(Settings.SettingsPermanentStorageSectionName, "GRID_STEP", out gridStep))
            {
                Settings.SmallGridLineStep = Distance.FromMM(gridStep);
            }
            
            string environment;
            if(context.UiState.PersitentConfigurationProvider.TryGetValue<string>(Settings.SettingsPermanentStorageSectionName, "ENVIRONMENT", out environment))
            {
                context.UiState.Misc.Active3DEnvironment = environment;
            }

            bool helpTips;
            if(context.UiState.PersitentConfigurationProvider.TryGetValue<bool>(Settings.SettingsPermanentStorageSectionName, "ENABLE_HELP_TIPS", out helpTips))
            {
                context.UiState.Misc.ShowHelpTips = helpTips;
            }
        }

        private string GetLocalizationName(UiCommandContext context)
        {
            string result;
            context.UiState.PersitentConfigurationProvider
                 .GetValueOrSetDefault(Settings.SettingsPermanentStorageSectionName, "LANGUAGE", _defaultLanguage, out result);
            return result;
        }

        private void AutoDetectUnitSystem(UiCommandContext context, string possibleCountryCode)
        {
             string unitSystemName;
             // A stored UNITS value takes priority over the country code; any stored value other
             // than "Imperial" leaves the current unit system unchanged and is not rewritten.
             if(context.UiState.PersitentConfigurationProvider.TryGetValue(Settings.SettingsPermanentStorageSectionName, "UNITS", out unitSystemName))
             {
                if(unitSystemName == "Imperial")
                {
                    Settings.SetImperialSystem();
                }
                return;
             }

             // With no stored value and no country code nothing is stored, so detection runs again
             // on the next load.
             if(string.IsNullOrEmpty(possibleCountryCode)) return;
             // These three codes switch to imperial and store "Imperial"; any other code, such as
             // "GB", stores "Metric" without calling any Settings method.
             if(possibleCountryCode == "US" || possibleCountryCode == "LR" || possibleCountryCode == "MM")
             {
                 Settings.SetImperialSystem();
                 context.UiState.PersitentConfigurationProvider.SetStringValue(Settings.SettingsPermanentStorageSectionName, "UNITS", "Imperial");
             }
             else
             {
                 context.UiState.PersitentConfigurationProvider.SetStringValue(Settings.SettingsPermanentStorageSectionName, "UNITS", "Metric");
             }
         }
     }

     /// <summary>
     /// Constructor arguments are not in field order: gridState comes before gridStepping, so
     /// callers must follow the parameter list.
     /// </summary>
     public struct ChangableSettings
     {
         public readonly string Language;
         public readonly Settings.Units Units;
         public readonly Distance GridStepping;
         public readonly int QualityLevel;
         public readonly bool GridState;
         public readonly bool SnappingState;
         public readonly string Environment;
         public readonly bool HelpTipsState;

         public ChangableSettings(string language, Settings.Units units, bool gridState, Distance gridStepping, bool snappingState, int qualityLevel, string environment, bool helpTipsState)
         {
             Language = language;
             Units = units;
             GridStepping = gridStepping;
             QualityLevel = qualityLevel;
             GridState = gridState;
             SnappingState = snappingState;
             Environment = environment;
             HelpTipsState = helpTipsState;
         }
    }  
}
