using Alpha;
using GalmeRel.Measurements;
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.TopStrip;
using Priteza.WP.Views;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.CoreSettings
{
    /// <summary>
    /// Applies the settings dialog's values and stores them under the keys ULoadSettings reads, so
    /// the next start restores them. The quality level is left to the front end.
    /// </summary>
    public class USaveSettingsButtonClick : InteractionCommand
    {
        private ChangableSettings _settings;

        public USaveSettingsButtonClick() { }

        public USaveSettingsButtonClick(ChangableSettings settings)
        {
            _settings = settings;
        }

        public override void Run(UiCommandContext context)
        {
            var storage = context.UiState.PersitentConfigurationProvider;
            var section = Settings.SettingsPermanentStorageSectionName;

            Settings.Language = _settings.Language;
            storage.SetStringValue(section, "LANGUAGE", _settings.Language);

            // The unit switch resets the grid step, so the chosen step is applied after it.
            if (_settings.Units == Settings.Units.Imperial)
            {
                Settings.SetImperialSystem();
                storage.SetStringValue(section, "UNITS", "Imperial");
            }
            else
            {
                Settings.SetMetricSystem();
                storage.SetStringValue(section, "UNITS", "Metric");
            }
            Settings.SmallGridLineStep = _settings.GridStepping;
            storage.SetFloatValue(section, "GRID_STEP", _settings.GridStepping.ToMM());

            context.UiState.Misc.Active3DEnvironment = _settings.Environment;
            storage.SetStringValue(section, "ENVIRONMENT", _settings.Environment);
            context.UiState.Misc.ShowHelpTips = _settings.HelpTipsState;
            storage.SetBooleanValue(section, "ENABLE_HELP_TIPS", _settings.HelpTipsState);

            // Grid and snapping live only in the UI state; the current 2D view takes them at once.
            // A floor or wall view is opened again, as a view switch does, so that its grid,
            // snapping and texts follow the new settings and units.
            context.UiState.Misc.GridState = _settings.GridState;
            context.UiState.Misc.SnappingState = _settings.SnappingState;
            var view = context.CurrentView2D;
            if (view != null)
            {
                view.ShowGrid = _settings.GridState;
                view.GridStep = Settings.SmallGridLineStep;
                view.ToolManager2D.SetAllSnappingStates(_settings.SnappingState);
            }
            var viewType = context.UiState.ActiveViewType;
            var wallView = view as WallView;
            var regionView = view as RegionView;
            if (viewType.Has(UiState.ViewType.FloorView))
                UFloorViewButtonClick.SetFloorView(context);
            else if (wallView != null)
                UWallViewButtonClick.SetWallView(context, wallView.Wall);
            else if (regionView != null && regionView.FaceOwner is Wall wall)
            {
                UHelper.SetRegionView(context, regionView.Face, wall, new WallLining(context.Framework, wall, context.Framework.UpdatesManager), viewType);
                UHelper.SetRegionEditModeTool(context);
            }
        }

        protected override void Init(JObject dataObject)
        {
            _settings = new ChangableSettings(
                (string)dataObject["language"],
                (Settings.Units)(int)dataObject["units"],
                (bool)dataObject["gridState"],
                Distance.FromMM((float)dataObject["gridStep"]),
                (bool)dataObject["snappingState"],
                (int)dataObject["qualityLevel"],
                (string)dataObject["environment"],
                (bool)dataObject["helpTips"]);
        }

        protected override JObject SerializeData()
        {
            return new JObject
                   {
                       {"language", _settings.Language},
                       {"units", (int)_settings.Units},
                       {"gridState", _settings.GridState},
                       {"gridStep", _settings.GridStepping.ToMM()},
                       {"snappingState", _settings.SnappingState},
                       {"qualityLevel", _settings.QualityLevel},
                       {"environment", _settings.Environment},
                       {"helpTips", _settings.HelpTipsState}
                   };
        }
    }
}
