/*
 * Stores values keyed by language-name strings. It serialises them to a compact JSON array and
 * renders a single display string that prefers the English entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Shared.WebProtocol
{
	public class MultilingualContainer<T> where T : class
	{
		protected readonly Dictionary<string, T> Data = new Dictionary<string, T>();

		public MultilingualContainer()
		{
		}

		public MultilingualContainer(params KeyValuePair<string, T>[] pairs)
		{
			// Dictionary.Add throws on a duplicate key here, whereas the Add method below quietly
			// keeps the first value.
			foreach (var item in pairs)
				Data.Add(item.Key, item.Value);
		}

		public MultilingualContainer(IEnumerable<KeyValuePair<string, T>> pairs)
		{
			foreach (var item in pairs)
				Data.Add(item.Key, item.Value);
		}

		public MultilingualContainer(T singleValue)
		{
			// A lone value is stored under the English key, which ToString looks up first.
			Data.Add("English", singleValue);
		}

		public void Add(KeyValuePair<string, T> pair)
		{
			if (Data.ContainsKey(pair.Key))
				return;
			Data.Add(pair.Key, pair.Value);
		}

		/// <summary>
		/// For example, a single "Tile" value gives [{"l":"English","v":"Tile"}].
		/// </summary>
		public virtual string Serialize()
		{
			var result = new JArray();
			foreach (var keyValue in Data)
			{
				var obj = new JObject();
				obj["l"] = keyValue.Key;
				// A null value would throw here, because ToString is called on it.
				obj["v"] = keyValue.Value.ToString();
				result.Add(obj);
			}

			return result.ToString(Newtonsoft.Json.Formatting.None);
		}

		public override string ToString()
		{
			T value;
			if (Data.TryGetValue("English", out value) && value != null)
				return value.ToString();
			// The fallback order follows dictionary enumeration.
			foreach (var item in Data)
				if (item.Value != null)
					return item.Value.ToString();
			return string.Empty;
		}
	}
}
