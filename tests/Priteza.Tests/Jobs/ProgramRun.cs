using System;
using System.IO;
using System.Runtime.CompilerServices;
using Priteza.Host;
using Priteza.WP.ViewModel;
using UnityEngine.StandIn;
using Xunit;

// The program runs in one static engine, Settings is static, and the core keeps some results in
// statics (the wall face outlines of the last room updated), as the single-threaded program may;
// so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Priteza.Tests.Jobs
{
    [CollectionDefinition("Program")]
    public class ProgramCollection
    {
    }

    /// <summary>
    /// Starts the program from scene 0 as the host does, in a fresh data folder, and runs typed
    /// host lines against it. What the program and the host print is kept in Log.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly Session _session;

        public ProgramRun(string resourcesPath = null)
        {
            Console.SetOut(_log);
            Scenes.Install();
            Engine.ResourcesPath = resourcesPath ?? BundledResources;
            DataPath = Path.Combine(Path.GetTempPath(), "priteza-tests-" + Guid.NewGuid().ToString("N"));
            Engine.PersistentDataPath = DataPath;
            Assert.True(Scenes.StartToEditor(), "The editor did not come up:\n" + _log);
            _session = new Session(_log);
        }

        public string DataPath { get; private set; }

        /// <summary>
        /// The program's bundled data, 003_FrontEndUnityGL/Resources.
        /// </summary>
        public static string BundledResources
        {
            get { return Path.Combine(RepositoryFolder(), "003_FrontEndUnityGL", "Resources"); }
        }

        public string Log
        {
            get { return _log.ToString(); }
        }

        public UiProxy Proxy
        {
            get { return Scenes.Frontend.Proxy; }
        }

        /// <summary>
        /// Runs the lines; fails on a line the host could not do or on a logged exception.
        /// Returns what these lines printed.
        /// </summary>
        public string Run(params string[] lines)
        {
            var start = _log.GetStringBuilder().Length;
            foreach (var line in lines)
            {
                _session.Execute(line);
            }
            var printed = _log.ToString().Substring(start);
            Assert.False(printed.Contains("Exception: ") || ("\n" + printed).Contains("\n! "), printed);
            return printed;
        }

        private static string RepositoryFolder([CallerFilePath] string thisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Engine.Reset();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
