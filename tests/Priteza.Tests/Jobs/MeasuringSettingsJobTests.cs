using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using FrontEnd.UnityGL;
using FrontEnd.UnityGL.UI;
using GalmeRel.Measurements;
using Priteza.Host;
using Priteza.WP;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using UnityEngine;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 53 to 59: the ruler, dimensions typed on the plan, snapping and free placement, the
    /// settings dialog, settings loaded at start, the interface language and help tips.
    /// </summary>
    [Collection("Program")]
    public class MeasuringSettingsJobTests
    {
        [Fact]
        public void RulerShowsTheMeasuredLengthAndLeavesTheRoom()
        {
            using (var program = new ProgramRun())
            {
                program.Run("frames 1");
                var room = program.Run("room");
                program.Run("click RulerToolButton");
                Drag(program, 1000, 1000, 3000, 1000);

                Assert.Contains("\"200\"", program.Run("texts"));
                Assert.Equal(room, program.Run("room"));
            }
        }

        [Fact]
        public void LengthTypedOnAWallDimensionMovesTheWall()
        {
            using (var program = new ProgramRun())
            {
                program.Run("frames 1");
                program.Run("tap " + EditPoint(program, "400"), "type LengthInputWidget 500");

                Assert.Equal(5000f, Extent(program, true), 1);
                Assert.Contains("\"500\"", program.Run("texts"));
            }
        }

        [Fact]
        public void DistanceMeterReadingGoesIntoTheOpenLengthInput()
        {
            using (var program = new ProgramRun())
            {
                program.Run("frames 1");
                program.Run("tap " + EditPoint(program, "300"), "meter 3.5 m", "click ConfirmButton");

                Assert.Equal(3500f, Extent(program, false), 1);
            }
        }

        [Fact]
        public void LengthTypedOnADimensionThatIsGoneIsDropped()
        {
            var manager = new ShapeEditSubscriptionManager();
            var text = new UiAdapterShape<Priteza.WP.Drawing.Shapes.Text>(new Priteza.WP.Drawing.Shapes.Text(), ZIndexHint.Dimension);
            SubscribeDroppedDimension(manager, text);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            manager.Edit(text, Distance.FromMM(500));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeDroppedDimension(ShapeEditSubscriptionManager manager, UiAdapterShape<Priteza.WP.Drawing.Shapes.Text> text)
        {
            var edits = new int[1];
            manager.Subscribe(text, distance => edits[0]++);
        }

        [Fact]
        public void FreeMovementPlacesAnObjectOutsideTheRoom()
        {
            using (var program = new ProgramRun())
            {
                program.Run("frames 1", "click SaniTabButton", "wait 10 \"WC 100 (Toilet)\"", "dclick \"WC 100 (Toilet)\"", "click FreeMovementButton");
                program.Run("move " + Pixel(program, 2000, -500), "tap " + Pixel(program, 2000, -500));

                Assert.True(program.Proxy.Room.Objects.Single().Position.Location.Y.ToMM() < 0);
            }
        }

        [Fact]
        public void SnappingSwitchedOffInTheSettingsMeasuresWhereThePointerIs()
        {
            using (var program = new ProgramRun())
            using (new StoredSettingsReset())
            {
                program.Run("frames 1", "click RulerToolButton");
                Drag(program, 1000, 1000, 3030, 1000);
                Assert.Contains("\"200\"", program.Run("texts"));

                program.Run("click SettingsButton", "click SnappingCheckbox", "click SaveButton", "frames 20");
                Drag(program, 1000, 1000, 3030, 1000);
                Assert.Matches("\"20[1-9](\\.\\d)?\"", program.Run("texts"));
            }
        }

        [Fact]
        public void SettingsDialogAppliesAndStoresTheChoices()
        {
            using (var program = new ProgramRun())
            using (new StoredSettingsReset())
            {
                program.Run("frames 1", "click SettingsButton", "select UnitsDropdown Imperial", "select QualityDropdown High",
                    "select EnvironmentDropdown Outdoor", "click GridCheckbox", "click HelpTipsCheckbox", "type GridStepping 5", "click SaveButton", "frames 20");
                // The plan on screen shows them at once, and the dialog takes its blocker along.
                Assert.Contains("\"157 15/32\"\"", program.Run("texts"));
                Assert.Equal(50f, program.Proxy.CurrentView2D.GridStep.ToMM(), 1);
                Assert.False(Session.Find("FullScreenBlocker").activeSelf);

                // Without the grid the ruler does not snap to it.
                program.Run("click RulerToolButton");
                Drag(program, 1000, 1000, 3030, 1000);
                Assert.Contains("\"79 ", program.Run("texts"));
                Assert.False(program.Proxy.CurrentView2D.ShowGrid);
                Assert.Equal(2, QualityManager.Instance.Properties.CurLevel);
                var stored = PlayerPrefs.GetString("STORED_PREFS");
                Assert.Contains("UNITS=Imperial", stored);
                Assert.Contains("GRID_STEP=50\n", stored);
                Assert.Contains("ENABLE_HELP_TIPS=False", stored);
                Assert.Contains("ENVIRONMENT=Outdoor", stored);
            }
        }

        [Fact]
        public void FirstStartInTheUnitedStatesChoosesImperialUnits()
        {
            using (var program = new ProgramRun())
            using (new StoredSettingsReset())
            {
                StoredSettingsReset.Preferences.RemoveSection(Settings.SettingsPermanentStorageSectionName);
                var culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                CultureInfo.CurrentCulture.ClearCachedData();
                try
                {
                    Assert.True(Scenes.StartToEditor());
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                    culture.ClearCachedData();
                }

                Assert.Contains("157 15/32\"", program.Run("frames 1", "texts"));
                Assert.Contains("UNITS=Imperial", PlayerPrefs.GetString("STORED_PREFS"));
            }
        }

        [Fact]
        public void LanguageChosenInTheSettingsShowsTheTextsInIt()
        {
            using (var program = new ProgramRun())
            using (new StoredSettingsReset())
            {
                program.Run("click SaveRoomButton", "frames 20");
                Assert.Equal("Save project", program.Run("show StorageUITitle").Trim());
                // The title on screen takes the new language at once.
                program.Run("click SettingsButton", "select LanguageDropdown Deutsch", "click SettingsUI/SaveButton", "frames 20");

                Assert.Equal("Projekt speichern", program.Run("show StorageUITitle").Trim());
                Assert.Contains("LANGUAGE=German", PlayerPrefs.GetString("STORED_PREFS"));
            }
        }

        [Fact]
        public void HelpTipShowsOnceUntilTheTipsAreReset()
        {
            using (var program = new ProgramRun())
            using (new StoredSettingsReset())
            {
                StoredSettingsReset.Preferences.RemoveSection(Settings.ToolTipPermanentStorageSectionName);
                var helpTip = Session.Find("HelpTip");
                program.Run("frames 1", "click SaniTabButton", "wait 10 \"WC 100 (Toilet)\"", "dclick \"WC 100 (Toilet)\"");
                Assert.True(helpTip.activeSelf);
                Assert.Equal("Click in the room to place the object.", program.Run("show HelpTip").Trim());

                program.Run("key Escape", "click SaniTabButton", "dclick \"WC 100 (Toilet)\"");
                Assert.False(helpTip.activeSelf);

                program.Run("click SettingsButton", "click ResetHelpTipsButton", "click CancelButton", "frames 20",
                    "dclick \"WC 100 (Toilet)\"");
                Assert.True(helpTip.activeSelf);
            }
        }

        /// <summary>
        /// A left drag in the main view between two floor points in millimetres.
        /// </summary>
        private static void Drag(ProgramRun program, float x1, float y1, float x2, float y2)
        {
            program.Run("move " + Pixel(program, x1, y1), "press", "move " + Pixel(program, (x1 + x2) / 2, (y1 + y2) / 2),
                "move " + Pixel(program, x2, y2), "release");
        }

        /// <summary>
        /// The pixel of the main view showing a floor point in millimetres, as host line words.
        /// </summary>
        private static string Pixel(ProgramRun program, float x, float y)
        {
            var view = program.Proxy.CurrentView2D;
            var pixel = CoordinateSpaceConverter.WorldToPixel(Distance2.FromMM(x, y), view.Zoom, view.ViewOffset);
            return pixel.X.ToString(CultureInfo.InvariantCulture) + " " + pixel.Y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Where a click edits the first editable dimension showing that text, from the texts line.
        /// </summary>
        private static string EditPoint(ProgramRun program, string text)
        {
            var match = Regex.Match(program.Run("texts"), "\"" + Regex.Escape(text) + "\" at \\S+ \\S+ \\[edit: click (\\S+ \\S+)\\]");
            Assert.True(match.Success, "no editable dimension " + text);
            return match.Groups[1].Value;
        }

        /// <summary>
        /// The room's width (x) or depth (y) in millimetres.
        /// </summary>
        private static float Extent(ProgramRun program, bool x)
        {
            var values = program.Proxy.Room.Walls.Select(w => (x ? w.StartKnot.Location.X : w.StartKnot.Location.Y).ToMM()).ToList();
            return values.Max() - values.Min();
        }

        /// <summary>
        /// Settings, the language and the stored preferences outlive a program run in this process
        /// (a device starts afresh): puts them back to the defaults while the run's data folder is
        /// still there.
        /// </summary>
        private sealed class StoredSettingsReset : IDisposable
        {
            private readonly int _quality = QualityManager.Instance.Properties.CurLevel;

            public static IPersitentConfigurationProvider Preferences
            {
                get
                {
                    return (IPersitentConfigurationProvider)typeof(Frontend).Assembly
                        .GetType("FrontEnd.UnityGL.Interaction.Storage.PlayerPrefsPersistantStorageProvider")
                        .GetProperty("Instance").GetValue(null);
                }
            }

            public void Dispose()
            {
                Preferences.RemoveSection(Settings.SettingsPermanentStorageSectionName);
                Preferences.RemoveSection(Settings.ToolTipPermanentStorageSectionName);
                Settings.SetMetricSystem();
                Settings.Language = "English";
                Localization.language = "English";
                QualityManager.Instance.SetQualityLevel(_quality);
            }
        }
    }
}
