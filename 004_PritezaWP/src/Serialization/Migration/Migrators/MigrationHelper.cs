/*
 * Shared read, write and inspection helpers for migrators that work on the zipped document layout.
 * That layout has two entries: package.data holding the format GUID bytes and room.data holding
 * UTF-8 JSON. ReadRoomJSON unpacks and checks it, RecreateSaveFile packs a JObject back into it,
 * and FlattenJSONTree lists every value of a JSON tree under a dotted path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Serialization.Migration.Migrators {

    public static class MigrationHelper {

        public static JObject ReadRoomJSON(Byte[] inputData, Guid formatGuid) {
            var ms = new MemoryStream(inputData);
            var file = new ZipFile(ms);
            var entry = file.GetEntry("package.data");
            var data = new byte[entry.Size];
            if (entry.IsFile) {
                ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(file.GetInputStream(entry), data);
            }
            // A document whose stored GUID differs from the expected input format is rejected
            // before its room data is parsed.
            var g = new Guid(data);
            if (g != formatGuid) {
                throw new InvalidOperationException("wrong file format");
            }
            entry = file.GetEntry("room.data");
            data = new byte[entry.Size];
            if (entry.IsFile) {
                ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(file.GetInputStream(entry), data);
            }
            string json = Encoding.UTF8.GetString(data);
            var o = JObject.Parse(json);
            return o;
        }

        public static Byte[] RecreateSaveFile(JObject documentObject, Guid formatGuid) {
            var ms = new MemoryStream();
            var stream = new ZipOutputStream(ms);

            var entry = new ZipEntry("package.data");
            entry.DateTime = DateTime.Now;
            stream.PutNextEntry(entry);
            stream.Write(formatGuid.ToByteArray(), 0, formatGuid.ToByteArray().Length);
            stream.CloseEntry();

            var data = Encoding.UTF8.GetBytes(documentObject.ToString(Formatting.Indented));
            entry = new ZipEntry("room.data");
            entry.DateTime = DateTime.Now;
            stream.PutNextEntry(entry);
            stream.Write(data, 0, data.Length);
            stream.CloseEntry();

            // Finish writes the zip central directory; the buffer is read only after that, from
            // position zero, so the returned bytes form a complete archive.
            stream.Finish();
            stream.Flush();

            ms.Position = 0;
            var sourceData = new byte[ms.Length];
            ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(ms, sourceData);
            stream.Close();
            stream.Dispose();
            ms.Dispose();

            return sourceData;
        }

        /// <summary>
        /// Example: {"a":{"b":[1,2]}} gives the keys "", "a", "a.b.0" and "a.b.1"; objects get
        /// their own entry but arrays do not, so an empty array leaves no key at all.
        /// </summary>
        public static Dictionary<string, JToken> FlattenJSONTree(JToken token) {
            var result = new Dictionary<string, JToken>();
            // The root is stored under the empty-string key.
            FillDictionaryFromJToken(result, token, String.Empty);
            return result;
        }

        private static void FillDictionaryFromJToken(Dictionary<string, JToken> dict, JToken token, string prefix) {
            switch (token.Type) {
                case JTokenType.Object:
                    // Dictionary.Add throws on a repeated path, which happens when a property name
                    // itself contains a dot, as with a sibling key "a.b" next to an object "a"
                    // holding "b".
                    dict.Add(prefix, token);
                    foreach (var property in token.Children<JProperty>()) {
                        FillDictionaryFromJToken(dict, property.Value, Join(prefix, property.Name));
                    }
                    break;

                case JTokenType.Array:
                    int index = 0;
                    foreach (var value in token.Children()) {
                        FillDictionaryFromJToken(dict, value, Join(prefix, index.ToString()));
                        index++;
                    }
                    break;

                default:
                    dict.Add(prefix, token);
                    break;
            }
        }

        private static string Join(string prefix, string name) {
            // No leading dot is added for top-level names, because the root prefix is empty.
            return string.IsNullOrEmpty(prefix) ? name : prefix + "." + name;
        }
    }
}
