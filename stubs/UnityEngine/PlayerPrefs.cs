// Stands in for Unity's UnityEngine.PlayerPrefs: small named settings, kept in the file
// PlayerPrefs.txt in Application.persistentDataPath and written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;
		private static string _file;

		/// <summary>
		/// The values of the file in the current persistent folder, read when the folder changes. Each
		/// line is the key and the value, base64 coded, with a tab between.
		/// </summary>
		private static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt");
				if (_values == null || file != _file)
				{
					_file = file;
					_values = new Dictionary<string, string>();
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file).Where(l => l.Length > 0))
						{
							string[] parts = line.Split('\t');
							_values[Decode(parts[0])] = Decode(parts[1]);
						}
					}
				}
				return _values;
			}
		}

		private static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

		private static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

		public static void Save()
		{
			string[] lines = Values.Select(kv => Encode(kv.Key) + "\t" + Encode(kv.Value)).ToArray();
			File.WriteAllLines(_file, lines);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}
	}
}
