// The host: does Unity's part for the planner. It sets up scene 0 and scene 1 as the scene files
// would (Scenes), runs frames, and turns the lines typed on standard input into what a user at
// the window does (Session). The log (Debug.Log) goes to standard output.
//   dotnet run --project host
// Folders: UNITY_PERSISTENT_DATA_PATH (persistent data and PlayerPrefs; default a "priteza-host"
// folder in the temp folder) and UNITY_RESOURCES_PATH (default 003_FrontEndUnityGL/Resources).
// UNITY_MOBILE_PLATFORM=1 starts it as on a handheld device, which takes touches.
using System;
using UnityEngine.StandIn;

namespace Priteza.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Install();
            Engine.MobilePlatform = Environment.GetEnvironmentVariable("UNITY_MOBILE_PLATFORM") == "1";
            Console.WriteLine("Persistent data: " + Engine.PersistentDataPath);
            Console.WriteLine("Resources: " + Engine.ResourcesPath);
            if (!Scenes.StartToEditor())
            {
                Console.WriteLine("! The editor did not come up.");
                return 1;
            }
            Console.WriteLine("Editor ready. Type help for the commands.");

            var session = new Session(Console.Out);
            string line;
            while (!session.QuitRequested && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                session.Execute(line);
            }
            return 0;
        }
    }
}
