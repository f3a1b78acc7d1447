/*
 * Upgrades a room document whose input GUID is the output GUID of V200_V210, adding prices to room
 * objects and tiles. Migrate first sets Data.Metadata.Price to "0 €" on every room object. It then
 * parses each embedded schema string found in the flattened room tree and adds a Price to every
 * tile's metadata. Finally it writes each schema back as compact text and re-saves the room under
 * the output GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Serialization.Migration.Migrators
{
	public class V210_V220 : DocumentMigrator
	{
		public V210_V220()
		{

		}

		public override Guid InputDocumentGuid {
			get {
				return new Guid ("{9DA2A8AC-D3E5-43BB-8D88-BE880A742746}");
			}
		}

		public override Guid OutputDocumentGuid {
			get {
				return new Guid ("{5402E4D8-D3F2-4F29-8E7E-F0DF74DA006C}");
			}
		}

		public override MigrationResult Migrate(byte[] inputData)
		{
			JObject loadedRoom = MigrationHelper.ReadRoomJSON (inputData, InputDocumentGuid);
			/* changes in Room Objects where didn't excist the Price */
			JArray roomObjects = loadedRoom ["room"] ["roomObjects"].ToObject<JArray>();
			foreach (JToken roomObject in roomObjects) {
				//FROM THIS /room/roomObjects/metadata
				roomObject ["Data"] ["Metadata"] ["Price"] = "0 €";
			}
			loadedRoom ["room"] ["roomObjects"] = roomObjects;

			JToken roomObjectRooms = loadedRoom["room"];
			var items = MigrationHelper.FlattenJSONTree(roomObjectRooms);
			foreach (KeyValuePair<string, JToken> pair in items) {
				// Each matching value holds a schema as a JSON string, which is parsed, changed
				// and then written back into the tree with JToken.Replace.
				if (pair.Key.Contains ("Schema")) {
					string schema = pair.Value.Value<string> ();

					JObject jsonSchema = JObject.Parse (schema);
					JArray tiles = jsonSchema ["Tiles"].ToObject<JArray> ();
					JArray newTilesArray = new JArray();
					foreach (JToken tile in tiles) {
						JObject metadata = AddMissingTilingMetadata ((JObject)tile["Metadata"]);
						tile ["Metadata"] = metadata;
						newTilesArray.Add (tile);
					}
					jsonSchema ["Tiles"] = newTilesArray;
					pair.Value.Replace (jsonSchema.ToString (Formatting.None));
				}
			}
			loadedRoom["room"] = roomObjectRooms;

			MigrationResult result = new MigrationResult (OutputDocumentGuid, MigrationHelper.RecreateSaveFile (loadedRoom, OutputDocumentGuid));
			return result;
		}

		private JObject AddMissingTilingMetadata(JObject metadata){
			// Add throws if the tile's metadata already has a Price key.
			metadata.Add ("Price", new JValue ("0 €"));
			return metadata;
		}
	}
}
