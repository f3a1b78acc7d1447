// Stands in for Unity's UnityEngine.Application: the app's folders and its calls out to the page or
// the system, which are logged.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }

		public static bool isMobilePlatform { get { return Engine.MobilePlatform; } }

		public static bool isPlaying { get { return true; } }

		/// <summary>
		/// The program's folder.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>
		/// StandIn.Engine.PersistentDataPath.
		/// </summary>
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

		public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }

		/// <summary>
		/// A call to a function of the web page around a browser build: logged.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("ExternalCall " + functionName + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a is byte[] ? "byte[" + ((byte[])a).Length + "]" : Convert.ToString(a))) + ")");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		/// <summary>
		/// Logged, and StandIn.Engine.QuitRequested set; the host decides when to stop.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}
	}
}
