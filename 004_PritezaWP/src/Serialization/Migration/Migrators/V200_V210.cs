/*
 * Upgrades a saved room from the format with the input GUID to the format with the output GUID by
 * editing the parsed JSON. Migrate makes three passes in order. First it gives every aperture
 * empty front and back half-apertures. Next it drops mural bindings and rewrites caret-delimited
 * string values as serialized multilingual containers, using a round trip through indented text.
 * Last, it adds default tiling metadata inside every embedded schema string and re-saves the room
 * under the output GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using Priteza.WP.DataModel;
using Priteza.WP.Shared.DataModel;


namespace Priteza.WP.Serialization.Migration.Migrators {
	public class V200_V210 : DocumentMigrator {
		public V200_V210()
		{

		}

		public override Guid InputDocumentGuid {
			get {
				return new Guid ("{AB29F78C-A8C5-4DCF-AEF7-BAEC5A7B32E8}");
			}
		}

		public override Guid OutputDocumentGuid {
			get {
				return new Guid ("{9DA2A8AC-D3E5-43BB-8D88-BE880A742746}");
			}
		}

		public override MigrationResult Migrate(byte[] inputData)
		{
			JObject loadedRoom = MigrationHelper.ReadRoomJSON (inputData, InputDocumentGuid);
			//migrat architecture
			JArray apertures = loadedRoom ["room"] ["apertures"].ToObject<JArray> ();
			// Each half-aperture gets two empty faces from CreateEmptyRegionAt and an empty
			// side-face list, overwriting any existing values under these keys.
			foreach (JToken aperture in apertures) {
				aperture ["frontHalfAperture"] = new JObject ();
				CreateEmptyRegionAt (aperture ["frontHalfAperture"], "FrontFace");
				CreateEmptyRegionAt (aperture ["frontHalfAperture"], "BackFace");
				aperture ["frontHalfAperture"] ["SideFaces"] = new JArray ();
				aperture ["backHalfAperture"] = new JObject ();
					CreateEmptyRegionAt (aperture ["backHalfAperture"], "FrontFace");
					CreateEmptyRegionAt (aperture ["backHalfAperture"], "BackFace");
				aperture ["backHalfAperture"] ["SideFaces"] = new JArray ();
			}

			//remove the binding on the mural child
			loadedRoom ["room"] ["apertures"] = apertures;
			JArray bindings = loadedRoom ["room"] ["bindings"].ToObject<JArray> ();
			JArray bingdigsToKeep = new JArray();
			foreach(JToken binding in bindings){
				// Bindings whose child type equals bindingsType are dropped, and the rest keep
				// their order.
				if((string)binding["child"]["type"] != bindingsType){
					bingdigsToKeep.Add(binding);
				}
			}

			loadedRoom ["room"] ["bindings"] = bingdigsToKeep;
			/* Finally change the string Splits */
			string exportedLoadedRoom = loadedRoom["room"].ToString (Formatting.Indented);
			// The separator string is split as separate characters, so a CRLF line break leaves an
			// empty entry between the two characters; these blank lines are kept and are only
			// whitespace when the text is reparsed.
			string[] lines = exportedLoadedRoom.Split ("\n\r".ToCharArray ());
			List<string> linesOut = new List<string> ();
			foreach (string line in lines) {
				if (line.Contains ("^^")) {
					// Splits only on the first key separator ": "; index 1 holds the whole value.
					string[] splitedLine = new Regex("\\:\\ ").Split(line, 2);
					// Assumes the value is a quoted string, optionally followed by a comma, which
					// is trimmed before dropping the enclosing quotes.
					string quotedValue = splitedLine [1].TrimEnd(',');
					string input = quotedValue.Substring(1,quotedValue.Length-2);
					// The converted value already has its quotes escaped, so it can go straight
					// back into the JSON string literal on this line.
					var output = ConverContainer(input);
					linesOut.Add(line.Replace(input,output));
				} else {
					linesOut.Add (line);
				}
			}

			StringBuilder sb = new StringBuilder ();
			foreach (string ol in linesOut) {
				sb.Append (ol+"\n\r" );
			}

			loadedRoom["room"] = JObject.Parse(sb.ToString());
			JToken roomObject = loadedRoom["room"];
			var items = MigrationHelper.FlattenJSONTree(roomObject);
			foreach (KeyValuePair<string, JToken> pair in items) {
				// Each entry whose key contains "Schema" is expected to hold a JSON document as a
				// string. It is parsed, its tiles get default metadata, and JToken.Replace writes
				// it back into the same tree as compact text.
				if (pair.Key.Contains ("Schema")) {
					string schema = pair.Value.Value<string> ();

					JObject jsonSchema = JObject.Parse (schema);
					JArray tiles = jsonSchema ["Tiles"].ToObject<JArray> ();
					JArray newTilesArray = new JArray();
					foreach (JToken tile in tiles) {
						// JObject.Add throws if the key already exists, so tiles must not already
						// have any of the three default keys.
						JObject metadata = AddMissingTilingMetadata ((JObject)tile["Metadata"]);
						tile ["Metadata"] = metadata;
						newTilesArray.Add (tile);
					}
					jsonSchema ["Tiles"] = newTilesArray;
					pair.Value.Replace (jsonSchema.ToString (Formatting.None));
				}
			}

			loadedRoom["room"] = roomObject;

			MigrationResult result = new MigrationResult (OutputDocumentGuid, MigrationHelper.RecreateSaveFile (loadedRoom, OutputDocumentGuid));
			return result;
		}

		private void CreateEmptyRegionAt(JToken targetObject, string at){
			targetObject [at] = new JObject ();
			targetObject [at] ["Background"] = CreateBackground();
			targetObject [at] ["Regions"] = new JArray ();
		}

		/// <summary>
		/// Builds the EmptyRegion background from an empty area serialized as an indexed shape, the
		/// identity matrix and a default starting point.
		/// </summary>
		private JObject CreateBackground(){
			JObject background = new JObject();
			JObject parameters = new JObject();
			parameters.Add("area", IndexedShape.FromShape(Priteza.Geom2D.Shapes.Area.Empty).ToString());
			parameters.Add("transform", (JArray.FromObject( AffineTransform.Identity.GetMatrix())) );
			JsonExtensions.WriteLength2(parameters, "startingPoint", default(Distance2));
			background.Add("type", new JValue("EmptyRegion"));
			background.Add("Parameters", parameters);
			return background;
		}

		#region collection
		/// <summary>
		/// Turns a caret-delimited list into a serialized MultilingualStringContainer. For example,
		/// "en^^Hi|fr^^" yields (en, Hi) and (fr, empty), because empty pieces are skipped and a
		/// lone key gets an empty value.
		/// </summary>
		private string ConverContainer (string serializedData)
		{
			var mlsc = new MultilingualStringContainer ();
			var tmp = serializedData.Split (new char[]{ '|' });
			foreach (var item in tmp) {
				if (string.IsNullOrEmpty (item))
					continue;

				// The separator is used as a character set, so every '^' splits, and the empty
				// piece between the two carets is removed.
				var tmp2 = item.Split ("^^".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);
				if (tmp2.Length == 1)
					mlsc.Add (new KeyValuePair<string, string> (tmp2 [0], string.Empty));
				else
					mlsc.Add (new KeyValuePair<string, string> (tmp2 [0], tmp2 [1]));
			}

			return mlsc.Serialize().Replace("\"", "\\\"");
		}
		private const string bindingsType = "Priteza.WP.Shared.DataModel.Bindings.MuralBindingChild";
		#endregion

		private JObject AddMissingTilingMetadata(JObject metadata){
			metadata.Add ("PriceUnit", new JValue ("2"));
			metadata.Add ("TileType", new JValue ("UNI"));
			metadata.Add ("Format", new JValue (string.Empty));
			return metadata;
		}
	}
}
