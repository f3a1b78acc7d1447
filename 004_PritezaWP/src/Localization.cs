using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Priteza.WP
{
    /// <summary>
    /// Looks up the program's texts by key in the current language. The table is the resource
    /// "Localization.txt": tab-separated lines, the first "KEY" and the language names, every
    /// other a key and its text in each language. It is read on first use.
    /// </summary>
    public static class Localization
    {
        private static string[] _languages;
        private static Dictionary<string, string[]> _texts;
        private static int _current;

        public static string[] KnownLanguages
        {
            get
            {
                EnsureLoaded();
                return _languages;
            }
        }

        /// <summary>
        /// The name of the current language, the first of KnownLanguages at start. Setting a name
        /// that is not known leaves the language as it is.
        /// </summary>
        public static string language
        {
            get
            {
                EnsureLoaded();
                return _languages[_current];
            }
            set
            {
                EnsureLoaded();
                int index = Array.IndexOf(_languages, value);
                if (index >= 0)
                {
                    _current = index;
                }
            }
        }

        /// <summary>
        /// Returns the key itself when it is not in the table, and the first language's text when
        /// the current language has none.
        /// </summary>
        public static string Get(string key)
        {
            EnsureLoaded();
            string[] values;
            if (key == null || !_texts.TryGetValue(key, out values))
            {
                return key;
            }
            return string.IsNullOrEmpty(values[_current]) ? values[0] : values[_current];
        }

        /// <summary>
        /// The key's text in every language, in the order of KnownLanguages.
        /// </summary>
        public static IEnumerable<string> GetAllValues(string key)
        {
            EnsureLoaded();
            string[] values;
            return _texts.TryGetValue(key, out values) ? values : Enumerable.Empty<string>();
        }

        private static void EnsureLoaded()
        {
            if (_texts != null)
            {
                return;
            }

            var stream = typeof(Localization).Assembly.GetManifestResourceStream("Localization.txt");
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                var header = reader.ReadLine().Split('\t');
                _languages = header.Skip(1).ToArray();

                var texts = new Dictionary<string, string[]>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    var cells = line.Split('\t');
                    var values = new string[_languages.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = i + 1 < cells.Length ? cells[i + 1] : string.Empty;
                    }
                    texts[cells[0]] = values;
                }
                _texts = texts;
            }
        }
    }
}
