using System.IO;
using System.Linq;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using Priteza.Host;
using Priteza.WP.Shared.WebProtocol;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// The room's lifecycle (new room, templates, autosave, exit) and the local storage of rooms, done
    /// from the start.
    /// </summary>
    [Collection("Program")]
    public class RoomStorageJobTests
    {
        private static string RoomsFile(ProgramRun program, string name)
        {
            return Path.Combine(program.DataPath, "Rooms", name);
        }

        [Fact]
        public void NewRoomAsksToSaveTheCurrentOneFirst()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click NewDocumentButton", "click MessageboxConfirm", "type FileNameInput before",
                    "click SaveButton", "frames 30");

                Assert.True(File.Exists(RoomsFile(program, "before.vwp")));
                Assert.False(Session.Find("FullScreenBlocker").activeSelf);
                Assert.Empty(program.Proxy.Room.Walls);
            }
        }

        [Fact]
        public void WithoutTheBundledRoomTheSelectorOffersTheTShapedRoom()
        {
            // The bundled data less PredefinedRoom: the start leaves the empty default room and the
            // quick room selector shown.
            var resources = Path.Combine(Path.GetTempPath(), "priteza-resources-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(resources);
            foreach (var entry in Directory.GetFileSystemEntries(ProgramRun.BundledResources)
                .Where(e => !Path.GetFileName(e).StartsWith("PredefinedRoom")))
            {
                File.CreateSymbolicLink(Path.Combine(resources, Path.GetFileName(entry)), entry);
            }
            try
            {
                using (var program = new ProgramRun(resources))
                {
                    Assert.Empty(program.Proxy.Room.Walls);

                    program.Run("click TShapeRoomButton");
                    Assert.Equal(8, program.Proxy.Room.Walls.Count());
                    Assert.Contains("(0 mm, 0 mm) -> (4000 mm, 0 mm)", program.Run("room"));
                    Assert.False(Session.Find("RoomSelector").activeSelf);
                }
            }
            finally
            {
                Directory.Delete(resources, true);
            }
        }

        [Fact]
        public void RoomTemplateReplacesTheRoomAfterTheSavePrompt()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallTabButton", "dclick \"T-shaped room\"");
                Assert.Equal(4, program.Proxy.Room.Walls.Count());

                program.Run("click MessageboxDecline", "frames 5");
                Assert.Equal(8, program.Proxy.Room.Walls.Count());
            }
        }

        [Fact]
        public void BackAsksToSaveThenExitsUnlessAToolTookIt()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click PanToolButton", "key Escape");
                Assert.DoesNotContain("MessageboxDecline", program.Run("tree MessageBox"));
                Assert.False(Engine.QuitRequested);

                program.Run("key Escape", "click MessageboxDecline");
                Assert.True(Engine.QuitRequested);
            }
        }

        [Fact]
        public void AutosavedRoomIsOfferedAtTheNextStart()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallTabButton", "dclick \"T-shaped room\"", "click MessageboxDecline");
                // The scene's interval, cut so the test need not wait a minute for the save.
                GameObject.Find("AutoSaveMonitor").GetComponent<AutoSaveMonitor>().SaveIntervalSeconds = 0;
                program.Run("frames 3");

                Assert.True(Scenes.StartToEditor());
                Assert.Equal(4, program.Proxy.Room.Walls.Count());
                program.Run("click MessageboxConfirm", "frames 3");
                Assert.Equal(8, program.Proxy.Room.Walls.Count());
            }
        }

        [Fact]
        public void SaveDialogHasATabPerPage()
        {
            using (var program = new ProgramRun())
            {
                var tabs = program.Run("click SaveRoomButton", "tree TabButtonsGrid");
                Assert.Contains("\"This device\"", tabs);
                Assert.Contains("\"Export the project\"", tabs);
                Assert.Contains("LocalSavePage", program.Run("tree SaveOpenUI"));

                var shown = program.Run("click \"Export the project\"", "frames 2", "tree SaveOpenUI");
                Assert.Contains("FloorPlanSavePage", shown);
                Assert.DoesNotContain("LocalSavePage", shown);
            }
        }

        [Fact]
        public void LocalFilesAreRenamedAndDeleted()
        {
            using (var program = new ProgramRun())
            {
                // The name filter drops '/' and '*'.
                program.Run("click SaveRoomButton", "type FileNameInput my/room*", "click SaveButton", "frames 30");
                Assert.True(File.Exists(RoomsFile(program, "myroom.vwp")));

                program.Run("click SaveRoomButton", "frames 2", "click myroom", "click RenameButton",
                    "type RenameInput other", "click RenameConfirmButton");
                Assert.Equal(new[] { "other.png", "other.vwp" },
                    Directory.GetFiles(RoomsFile(program, "")).Select(Path.GetFileName).OrderBy(n => n));

                program.Run("click other", "click DeleteButton", "click MessageboxConfirm");
                Assert.Empty(Directory.GetFiles(RoomsFile(program, "")));
            }
        }

        [Fact]
        public void FileOfTheOldestFormatOpens()
        {
            using (var program = new ProgramRun())
            {
                const string oldDocument = @"{ 'format_id': '{996A329A-1A17-4251-9037-C33B5390ABCF}',
                    'author': 'me', 'guid': '{11111111-2222-3333-4444-555555555555}', 'name': 'old',
                    'room': { 'wall-height': '2500 mm', 'walls': { '0': { 'thickness': '100 mm' } },
                        'wall-knots': [
                            { 'order': 1, 'wallId': 0, 'isEndKnot': false, 'location': { 'x': '0 mm', 'y': '0 mm' } },
                            { 'order': 1, 'wallId': 0, 'isEndKnot': true, 'location': { 'x': '3000 mm', 'y': '0 mm' } } ],
                        'blocks': [], 'apertures': [], 'roomObjects': [], 'bindings': [] } }";
                Directory.CreateDirectory(RoomsFile(program, ""));
                File.WriteAllBytes(RoomsFile(program, "old.vwp"), StringCompressor.Compress(JObject.Parse(oldDocument).ToString()));

                program.Run("click OpenDocumentButton", "click MessageboxDecline", "click old", "click OpenButton", "frames 5");

                Assert.Contains("walls: 1, open\n  (0 mm, 0 mm) -> (3000 mm, 0 mm)", program.Run("room").Replace("\r", ""));
            }
        }
    }
}
