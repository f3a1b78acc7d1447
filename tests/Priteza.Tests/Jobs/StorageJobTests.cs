using System;
using System.IO;
using System.Linq;
using System.Text;
using Priteza.WP.Plugins;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 12 to 16 and 62 to 64: the cloud storage and its e-mail (against the storage stand-in
    /// on a free local port), the PDF export, the browser build, the help link, the plug-in
    /// manager and the interaction log.
    /// </summary>
    [Collection("Program")]
    public class StorageJobTests
    {
        /// <summary>
        /// The cloud server with one user, speaking that protocol version; the program is pointed
        /// at it through PRITEZA360_URL while it starts.
        /// </summary>
        private sealed class Cloud : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "priteza360-tests-" + Guid.NewGuid().ToString("N"));
            public readonly StorageServer.StorageServer Server;
            public readonly ProgramRun Program;

            public Cloud(string protocol = "1", params (string Name, string Value)[] environment)
            {
                Directory.CreateDirectory(Folder);
                var config = Path.Combine(Folder, "users.json");
                File.WriteAllText(config, "{ \"protocol\": \"" + protocol + "\", \"users\": [ { \"login\": \"demo@priteza.example\", \"password\": \"demo1234\" } ] }");
                Server = new StorageServer.StorageServer(config, Path.Combine(Folder, "data"));
                Server.Start();
                var settings = environment.Append((Name: "PRITEZA360_URL", Value: Server.Url))
                    .Append((Name: "ETCETERA_DEVICE_PATH", Value: Path.Combine(Folder, "device"))).ToArray();
                foreach (var s in settings)
                {
                    Environment.SetEnvironmentVariable(s.Name, s.Value);
                }
                try
                {
                    Program = new ProgramRun();
                }
                finally
                {
                    foreach (var s in settings.Where(s => s.Name != "ETCETERA_DEVICE_PATH"))
                    {
                        Environment.SetEnvironmentVariable(s.Name, null);
                    }
                }
            }

            public string Outbox(string file)
            {
                return Path.Combine(Server.OutboxFolder, "0001", file);
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("ETCETERA_DEVICE_PATH", null);
                Program.Dispose();
                Server.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        private static readonly string[] Login =
        {
            "type Priteza360LoginInput demo@priteza.example", "type Priteza360PasswordInput demo1234", "click LoginButton",
            "wait 5 LogoutButton", "wait 0.2"
        };

        [Fact]
        public void CloudSaveAndOpenNeedTheRightPassword()
        {
            using (var cloud = new Cloud())
            {
                var program = cloud.Program;
                program.Run("click SaveRoomButton", "click \"PriteZa 360\"", "wait 5 LoginButton",
                    "type Priteza360LoginInput demo@priteza.example", "type Priteza360PasswordInput wrong", "click LoginButton",
                    "wait 5 InvalidPasswordPanel");
                Assert.False(Priteza.Host.Session.Find("FileBrowser").activeInHierarchy);

                program.Run(Login);
                program.Run("type FileNameInput cloudroom", "click SaveButton", "wait 1", "frames 30");
                Assert.True(File.Exists(Path.Combine(cloud.Server.UserFolder("demo@priteza.example"), "cloudroom.vwp")));

                program.Run("click NewDocumentButton", "click MessageboxDecline", "frames 30", "click OpenDocumentButton",
                    "click \"PriteZa 360\"", "wait 5 LogoutButton", "wait 0.3",
                    "type FileNameInput cloudroom", "click OpenButton", "wait 1");
                Assert.Contains("walls: 4, closed", program.Run("room"));
            }
        }

        [Fact]
        public void CloudLogoutEndsTheTokenAndAnotherProtocolIsRefused()
        {
            using (var cloud = new Cloud())
            {
                var program = cloud.Program;
                // A token the server does not know (an earlier session's) is refused.
                UnityEngine.PlayerPrefs.SetString("PriteZa360Token", "stale");
                program.Run("click SaveRoomButton", "click \"PriteZa 360\"", "wait 5 LoginButton");
                program.Run(Login);
                program.Run("click LogoutButton", "wait 5 LoginButton");
                Assert.False(Priteza.Host.Session.Find("FileBrowser").activeInHierarchy);
            }
            using (var cloud = new Cloud("2"))
            {
                cloud.Program.Run("click SaveRoomButton", "click \"PriteZa 360\"", "wait 5 Priteza360InvalidProtocolPanel");
                Assert.False(Priteza.Host.Session.Find("FileBrowser").activeInHierarchy);
            }
        }

        [Fact]
        public void ProjectIsSentByMailWithRoomAndPdf()
        {
            using (var cloud = new Cloud())
            {
                cloud.Program.Run("click SaveRoomButton", "click \"Send by e-mail\"", "wait 0.3", "type ProjectNameInput Bad1",
                    "type EmailInput kunde@example.org", "click SendEmailButton", "wait 1.5");
                Assert.Contains("To: kunde@example.org\nSubject: Bad1", File.ReadAllText(cloud.Outbox("mail.txt")));
                Assert.Contains("ViPlan Project: Bad1", File.ReadAllText(cloud.Outbox("body.html")));
                Assert.True(File.Exists(cloud.Outbox("project.vwp")));
                Assert.StartsWith("%PDF", File.ReadAllText(cloud.Outbox("plan.pdf")));
            }
        }

        [Fact]
        public void ProjectIsSentToTheChosenShowroom()
        {
            using (var cloud = new Cloud())
            {
                cloud.Program.Run("click SaveRoomButton", "click \"Send by e-mail#2\"", "wait 0.3", "type LastNameInput Muster",
                    "type EmailInput kunde@example.org", "type CommentsInput \"Wanne <1,70 m> & Dusche\"",
                    "select BranchSelection \"telbelix Ahaus\"", "click SubmitButton", "wait 5 MessageBox");
                Assert.Contains("To: ahaus@showroom.example", File.ReadAllText(cloud.Outbox("mail.txt")));
                Assert.Contains("Muster has submitted a new project", File.ReadAllText(cloud.Outbox("body.html")));
                Assert.Contains("Comments: Wanne &lt;1,70 m&gt; &amp; Dusche", File.ReadAllText(cloud.Outbox("body.html")));
                Assert.False(File.Exists(cloud.Outbox("plan.pdf")));
                Assert.Contains("Vielen Dank", cloud.Program.Run("show MessageBox/ContentWithoutIcon/Label"));
            }
        }

        [Fact]
        public void FloorPlanIsExportedAsPdfToTheDocuments()
        {
            using (var cloud = new Cloud())
            {
                // Right after the tap that closes a drawn room, whose closing wall then has its faces.
                cloud.Program.Run("click NewDocumentButton", "click MessageboxDecline", "click WallTabButton", "click \"Draw walls\"",
                    "tap 400 200", "tap 800 200", "tap 800 500", "tap 400 500", "tap 400 200");
                cloud.Program.Run("click SaveRoomButton", "click \"Export the project\"", "frames 3", "type ProjectNameInput plan1",
                    "click ExportButton", "frames 3");
                var pdf = File.ReadAllText(Path.Combine(cloud.Folder, "device", "Documents", "plan1.pdf"), Encoding.Latin1);
                Assert.StartsWith("%PDF", pdf);
                Assert.EndsWith("%%EOF", pdf.TrimEnd());
                // The plan, the wall views and the part list: more than one page.
                Assert.True(pdf.Split("/Type/Page").Count(p => !p.StartsWith("s")) > 2, "pages");
            }
        }

        [Fact]
        public void BrowserBuildDownloadsAndUploadsThroughThePage()
        {
            using (var cloud = new Cloud("1", ("UNITY_WEBGL", "1")))
            {
                var program = cloud.Program;
                program.Run("click SaveRoomButton", "click \"This browser\"", "frames 3", "type FileNameInput webroom");
                Assert.Matches("ExternalCall SaveFile\\(byte\\[\\d+\\], \"webroom.vwp\"\\)", program.Run("click SaveButton", "frames 30"));

                program.Run("click SaveRoomButton", "type FileNameInput localroom", "click SaveButton", "frames 30",
                    "click NewDocumentButton", "click MessageboxDecline", "frames 30", "click OpenDocumentButton",
                    "click \"This browser\"", "frames 3");
                Assert.Contains("ExternalCall ShowUploadSavedRoomDialog()", program.Run("click UploadButton"));
                var bytes = File.ReadAllBytes(Path.Combine(program.DataPath, "Rooms", "localroom.vwp"));
                program.Run("page FileRecieverTarget StartFilePacket " + bytes.Length,
                    "page FileRecieverTarget ReceiveFilePacket " + Convert.ToBase64String(bytes.Take(300).ToArray()),
                    "page FileRecieverTarget ReceiveFilePacket " + Convert.ToBase64String(bytes.Skip(300).ToArray()),
                    "page FileRecieverTarget EndFilePacket");
                Assert.Contains("walls: 4, closed", program.Run("room"));
            }
        }

        [Fact]
        public void HelpLinkOpensInANewWindowOfThePage()
        {
            using (var program = new ProgramRun())
            {
                Assert.Contains("ExternalCall OpenNewWindow(\"https://priteza.example/help\")", program.Run("click HelpText"));
            }
        }

        private sealed class NamedPlugin : IPlugin
        {
            private readonly string _name;

            public NamedPlugin(string name)
            {
                _name = name;
            }

            public string GetPluginName() => _name;
            public object[] Invoke(string methodName, object[] parameters) => null;
            public void SubscribeToEvent<T>(string eventName, T invocation) { }
            public void UnsubscribeFromEvent<T>(string eventName, T invocation) { }
            public void PluginStart() { }
            public void PluginUpdate() { }
        }

        [Fact]
        public void ThePluginManagerFindsARegisteredPluginByItsName()
        {
            using (var program = new ProgramRun())
            {
                // The manager the program hands the core; nothing public leads to it.
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                var framework = typeof(Priteza.WP.ViewModel.UiProxy).GetField("_framework", flags).GetValue(program.Proxy);
                var plugins = (IPluginManager)typeof(Priteza.WP.Framework).GetField("_pluginManager", flags).GetValue(framework);
                Assert.False(plugins.PluginLoadedAndAvailable("Meter"));
                Assert.Null(plugins.GetPlugin("Meter"));

                var plugin = new NamedPlugin("Meter");
                plugins.RegisterPlugin(plugin);
                Assert.True(plugins.PluginLoadedAndAvailable("Meter"));
                Assert.Same(plugin, plugins.GetPlugin("Meter"));
                Assert.Null(plugins.GetPlugin("Other"));
            }
        }

        [Fact]
        public void ExecutedCommandsAreLoggedInOrder()
        {
            using (var program = new ProgramRun())
            {
                var before = program.Proxy.GetExecutedEvents().Count();
                program.Run("click SaveRoomButton", "type FileNameInput r1", "click SaveButton", "frames 30");
                var names = program.Proxy.GetExecutedEvents().Skip(before).Select(e => e.Command.GetType().Name).ToList();
                Assert.Equal(new[] { "USaveRoomButtonClick", "USaveButtonClick" }, names.Where(n => n.StartsWith("USave")));
            }
        }
    }
}
