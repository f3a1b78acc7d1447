/*
 * Maps typed get and set calls onto an IniFile and stores values as invariant-culture strings.
 * Each setter and RemoveSection calls the subclass's Save right away, so every change is persisted
 * on its own. The generic helpers handle only string, bool, int and float and throw
 * InvalidOperationException for any other type.
 */
using System;
using System.Globalization;
using Priteza.WP.Shared;

namespace Priteza.WP.Serialization
{
	public abstract class IniPersistantConfigurationProviderBase : IPersitentConfigurationProvider
	{
		protected readonly IniFile IniFile;

		protected IniPersistantConfigurationProviderBase(IniFile iniFile)
		{
			IniFile = iniFile;
		}

		/// <summary>
		/// Should save all current changes!
		/// </summary>
		protected abstract void Save();

		public bool ContainsValue(string section, string key)
		{
			// An empty value counts as absent, so a stored empty string makes TryGetValue return
			// false.
			return !string.IsNullOrEmpty(IniFile.GetKeyValue(section, key));
		}

		public void RemoveSection(string section)
		{
			IniFile.RemoveSection(section);
			Save();
		}

		public bool GetBooleanValue(string section, string key)
		{
			// Throws on a missing or malformed value; TryGetValue checks presence first.
			// bool.Parse accepts the "True"/"False" text that the setter writes.
			return bool.Parse(IniFile.GetKeyValue(section, key));
		}

		public int GetIntegerValue(string section, string key)
		{
			return int.Parse(IniFile.GetKeyValue(section, key));
		}

		public float GetFloatValue(string section, string key)
		{
			// Parsed with the invariant culture, matching how SetFloatValue writes it, so "1.5"
			// reads back the same under any locale.
			return float.Parse(IniFile.GetKeyValue(section, key), CultureInfo.InvariantCulture);
		}

		public string GetStringValue(string section, string key)
		{
			return IniFile.GetKeyValue(section, key);
		}

		public void SetBooleanValue(string section, string key, bool value)
		{
			IniFile.SetKeyValue(section, key, value.ToString(CultureInfo.InvariantCulture));
			Save();
		}

		public void SetIntegerValue(string section, string key, int value)
		{
			IniFile.SetKeyValue(section, key, value.ToString(CultureInfo.InvariantCulture));
			Save();
		}

		public void SetFloatValue(string section, string key, float value)
		{
			IniFile.SetKeyValue(section, key, value.ToString(CultureInfo.InvariantCulture));
			Save();
		}

		public void SetStringValue(string section, string key, string value)
		{
			IniFile.SetKeyValue(section, key, value);
			Save();
		}

		public bool TryGetValue<T>(string section, string key, out T value)
		{
			// Returns false only when the key is absent; a present but unparseable value makes the
			// typed getter throw.
			if (!ContainsValue(section, key))
			{
				value = default(T);
				return false;
			}

			Type type = typeof(T);
			if (type == typeof(string))
			{
				value = GetValue<T, string>(GetStringValue(section, key));
				return true;
			}
			if (type == typeof(bool))
			{
				value = GetValue<T, bool>(GetBooleanValue(section, key));
				return true;
			}
			if (type == typeof(int))
			{
				value = GetValue<T, int>(GetIntegerValue(section, key));
				return true;
			}
			if (type == typeof(float))
			{
				value = GetValue<T, float>(GetFloatValue(section, key));
				return true;
			}
			throw new InvalidOperationException("This type is not implemented");
		}

		public bool GetValueOrSetDefault<T>(string section, string key, T defaultValue, out T value)
		{
			// On a miss, the default is both returned and written to the file, which triggers
			// Save. The return value of false tells the caller the default was used.
			if (TryGetValue(section, key, out value))
				return true;
			value = defaultValue;
			Type type = typeof(T);
			if (type == typeof(string))
			{
				SetStringValue(section, key, GetValue<string, T>(defaultValue));
				return false;
			}
			if (type == typeof(bool))
			{
				SetBooleanValue(section, key, GetValue<bool, T>(defaultValue));
				return false;
			}
			if (type == typeof(int))
			{
				SetIntegerValue(section, key, GetValue<int, T>(defaultValue));
				return false;
			}
			if (type == typeof(float))
			{
				SetFloatValue(section, key, GetValue<float, T>(defaultValue));
				return false;
			}
			throw new InvalidOperationException("This type is not implemented");
		}

		private static T GetValue<T, TIn>(TIn value)
		{
			// At each call site T and TIn are the same runtime type, so this only moves the value
			// between generic parameters.
			return (T)Convert.ChangeType(value, typeof(T));
		}
	}
}
