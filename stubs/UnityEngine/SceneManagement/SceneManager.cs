// Stands in for Unity's UnityEngine.SceneManagement.SceneManager: scene loads asked for by the game.
// They run at the end of the current frame through the host's scene builder (StandIn.Engine).
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.RequestLoad(sceneBuildIndex);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(IndexOf(sceneName));
		}

		/// <summary>
		/// Loads at the end of a frame in which the operation's allowSceneActivation is true.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return Engine.RequestLoad(sceneBuildIndex);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(IndexOf(sceneName));
		}

		private static int IndexOf(string sceneName)
		{
			int index = Array.IndexOf(Engine.SceneNames, sceneName);
			if (index < 0)
			{
				throw new ArgumentException("Scene '" + sceneName + "' is not in Engine.SceneNames.");
			}
			return index;
		}
	}
}
