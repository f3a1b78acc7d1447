/*
 * Declares a settings store addressed by section and key. It offers typed getters and setters for
 * booleans, integers, floats and strings, a presence check, and removal of a whole section.
 */
namespace Priteza.WP.Shared
{
    public interface IPersitentConfigurationProvider
    {
        void RemoveSection(string section);

        bool ContainsValue(string section, string key);

        bool GetBooleanValue(string section, string key);

        int GetIntegerValue(string section, string key);

        float GetFloatValue(string section, string key);

        string GetStringValue(string section, string key);

        /// <summary>
        /// Unlike the typed getters, the generic lookups return a bool with the value in an out
        /// parameter; GetValueOrSetDefault also takes a default value.
        /// </summary>
        bool TryGetValue<T>(string section, string key, out T value);

        bool GetValueOrSetDefault<T>(string section, string key, T defaultValue, out T value);

        void SetBooleanValue(string section, string key, bool value);

        void SetIntegerValue(string section, string key, int value);

        void SetFloatValue(string section, string key, float value);

        void SetStringValue(string section, string key, string value);
    }

}
