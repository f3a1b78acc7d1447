/*
 * Holds one string per language key, parsed from a JSON array of objects whose "l" field is the
 * key and whose "v" field is the text. ToString resolves the display text by trying the current
 * language, then English, then the first entry.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.DataModel
{
    public class MultilingualStringContainer : MultilingualContainer<string>
    {
        public static MultilingualStringContainer Deserialize(string serializedData)
        {
            var jarr = JArray.Parse(serializedData);
            var result = new MultilingualStringContainer();
            foreach (var jval in jarr)
            {
                result.Data.Add(jval["l"].ToObject<string>(), jval["v"].ToObject<string>());
            }
            return result;
        }

        public IEnumerable<KeyValuePair<string, string>> GetAllValues()
        {
            return Data;
        }

        public override string ToString()
        {
            // Falls back from Settings.Language to "English" to the first stored value, and
            // returns LOCALIZATION_MISSING when nothing is stored.
            if (Data.ContainsKey(Settings.Language))
            {
                return Data[Settings.Language];
            }
            if (Data.ContainsKey("English"))
            {
                return Data["English"];
            }
            if (Data.Count > 0)
            {
                return Data.First().Value;
            }
            return "LOCALIZATION_MISSING";
        }
    }
}
