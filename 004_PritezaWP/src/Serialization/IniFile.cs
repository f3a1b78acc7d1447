using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Priteza.WP.Serialization
{
    /// <summary>
    /// An INI document held in memory: "[section]" lines followed by "key=value" lines. Lines
    /// starting with ';' or '#' are comments and are not kept. Sections and keys keep the order in
    /// which they were first seen.
    /// </summary>
    public class IniFile
    {
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> _sections =
            new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        /// <summary>
        /// Replaces the contents with the parsed text. Keys before the first section header go to
        /// the section with the empty name.
        /// </summary>
        public void Load(string text)
        {
            _sections.Clear();
            string section = string.Empty;
            using (var reader = new StringReader(text ?? string.Empty))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int separator = line.IndexOf('=');
                    if (separator < 0)
                    {
                        continue;
                    }
                    SetKeyValue(section, line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                }
            }
        }

        /// <summary>
        /// Returns the whole document as INI text.
        /// </summary>
        public string Save()
        {
            var builder = new StringBuilder();
            foreach (var section in _sections)
            {
                builder.Append('[').Append(section.Key).Append(']').Append('\n');
                foreach (var pair in section.Value)
                {
                    builder.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns null when the section or key is missing.
        /// </summary>
        public string GetKeyValue(string section, string key)
        {
            var entries = FindSection(section);
            if (entries == null)
            {
                return null;
            }
            int index = entries.FindIndex(t => t.Key == key);
            return index < 0 ? null : entries[index].Value;
        }

        /// <summary>
        /// Adds the section and the key when missing.
        /// </summary>
        public void SetKeyValue(string section, string key, string value)
        {
            var entries = FindSection(section);
            if (entries == null)
            {
                entries = new List<KeyValuePair<string, string>>();
                _sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(section, entries));
            }
            int index = entries.FindIndex(t => t.Key == key);
            var pair = new KeyValuePair<string, string>(key, value);
            if (index < 0)
            {
                entries.Add(pair);
            }
            else
            {
                entries[index] = pair;
            }
        }

        public void RemoveSection(string section)
        {
            _sections.RemoveAll(t => t.Key == section);
        }

        private List<KeyValuePair<string, string>> FindSection(string section)
        {
            foreach (var pair in _sections)
            {
                if (pair.Key == section)
                {
                    return pair.Value;
                }
            }
            return null;
        }
    }
}
