// Stands in for Unity's UnityEngine.Resources: assets read from the resources folder
// (StandIn.Engine.ResourcesPath). A path names a file without its extension, with '/' between
// folders; images (.png, .jpg, .jpeg) load as Texture2D, any other file as TextAsset. Loads are kept
// until UnloadUnusedAssets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>
		/// The asset of that path and type, or null when no such file exists.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path, systemTypeInstance);
			if (file == null)
			{
				return null;
			}
			if (!_cache.TryGetValue(file, out Object asset) || asset == null)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				byte[] bytes = File.ReadAllBytes(file);
				if (ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
				{
					var texture = new Texture2D(2, 2);
					texture.LoadImage(bytes);
					texture.name = name;
					asset = texture;
				}
				else
				{
					asset = new TextAsset(name, bytes);
				}
				_cache[file] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>
		/// A file whose path without extension is the one asked for, preferring one of the wanted kind.
		/// </summary>
		private static string FindFile(string path, Type type)
		{
			string full = Path.Combine(Engine.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*")
				.Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)).OrderBy(f => f).ToArray();
			bool wantsImage = typeof(Texture).IsAssignableFrom(type);
			bool wantsText = typeof(TextAsset).IsAssignableFrom(type);
			return files.FirstOrDefault(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) ? !wantsText : !wantsImage)
				?? (File.Exists(full) ? full : null);
		}

		/// <summary>
		/// Forgets the loaded assets; done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			ClearCache();
			return new AsyncOperation { isDone = true, progress = 1f };
		}

		internal static void ClearCache()
		{
			_cache.Clear();
		}
	}
}
