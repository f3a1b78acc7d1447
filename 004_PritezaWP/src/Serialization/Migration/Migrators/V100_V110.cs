/*
 * Upgrades documents from the compressed-JSON format to the first zipped format, rewriting blocks
 * and apertures along the way. It decompresses the text, checks its format_id, gives every block a
 * fixed name and order number, maps each aperture's old name to a catalogue object id with hinge
 * and opening directions, and writes the result into a new package.data and room.data archive
 * tagged with the output GUID. That archive layout matches what MigrationHelper.ReadRoomJSON
 * expects in the next step.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Serialization.Migration.Migrators {
    
    public class V100_V110 : DocumentMigrator {
        public override Guid InputDocumentGuid {
            get { return new Guid("{996A329A-1A17-4251-9037-C33B5390ABCF}"); }
        }

        public override Guid OutputDocumentGuid {
            get { return new Guid("{A5748D3F-9CE0-42D6-8A77-7599271E3D17}"); }
        }

        public override MigrationResult Migrate(Byte[] content) {
            string fileString = StringCompressor.Decompress(content);
            var o = JObject.Parse(fileString);
            var formatId = new Guid((string)o["format_id"]);
            var room = o["room"];

            if (formatId != InputDocumentGuid) {
                throw new InvalidOperationException("wrong file format for this migration");
            }

            // The array is edited as a separate token and then assigned back to room["blocks"], so
            // the edits reach the saved JSON.
            var blocks = room["blocks"].ToObject<JArray>();
            foreach (JToken block in blocks) {
                block["name"] = "Block";
                block["orderNumber"] = "3";
            }
            room["blocks"] = blocks;

            var doors = room["apertures"].ToObject<JArray>();
            foreach (JToken door in doors) {
                // Example: "Window Left" becomes "Window" with Left hinges, and each of the two
                // standard door names becomes "DIN_DOOR" with the matching hinge side.
                var name = door["name"].ToObject<string>();

                if(name == "STANDARD_DOOR_LEFT") { // migration from old door to DinDoor
                    name = "DIN_DOOR";
                    door["hingesDirection"] = JToken.FromObject(HingesDirections.Left);
                }else if(name == "STANDARD_DOOR_RIGHT") { // same as above
                    name = "DIN_DOOR";
                    door["hingesDirection"] = JToken.FromObject(HingesDirections.Right);
                }else { // every apertures which has Left and right migration
                    // A name containing "Left" without a space before it still gets Left hinges
                    // but keeps its text, since only " Left" and " left" are removed.
                    if (name.Contains("Left") || name.Contains("left")) {
                        name = name.Replace(" Left", string.Empty);
                        name = name.Replace(" left", string.Empty);

                        door["hingesDirection"] = JToken.FromObject(HingesDirections.Left);
                    } else if (name.Contains("Right") || name.Contains("right")) {
                        name = name.Replace(" Right", string.Empty);
                        name = name.Replace(" right", string.Empty);

                        door["hingesDirection"] = JToken.FromObject(HingesDirections.Right);
                    }
                    // These three rail names are checked after the side suffix is removed, and
                    // their hinge side is set to Left, overriding any side just set.
                    if(name == "Glass Single Rail" || name == "Double Wall Rail" || name == "Glass Double Rail") { // migration from categories 1.0.0.0 door to 1.1
                        name = "Single Sliding Built-in";
                        door["hingesDirection"] = JToken.FromObject(HingesDirections.Left);
                    }else if(door.SelectToken("hingesDirection", false) == null) {
                        door["hingesDirection"] = JToken.FromObject(HingesDirections.none);
                    }
                    name = name.Replace("Verical", "Vertical");
                }

                // The computed name goes only into db_objectId; the aperture's "name" field keeps
                // its old value.
                door["db_objectId"] = name;
                door["db_vendorId"] = "Priteza apertures";
                door["openingDirection"] = JToken.FromObject(OpeningDirections.Inside);
            }

            room["apertures"] = doors;

            var ms = new MemoryStream();
            var stream = new ZipOutputStream(ms);

            var entry = new ZipEntry("package.data");
            entry.DateTime = DateTime.Now;
            stream.PutNextEntry(entry);
            stream.Write(OutputDocumentGuid.ToByteArray(), 0, OutputDocumentGuid.ToByteArray().Length);
            stream.CloseEntry();

            // The whole root object, still holding the old format_id, is written to room.data, so
            // later migrators find the data under its "room" key.
            o["room"] = room;
            byte[] data = System.Text.Encoding.UTF8.GetBytes(o.ToString(Formatting.Indented));

            entry = new ZipEntry("room.data");
            entry.DateTime = DateTime.Now;
            stream.PutNextEntry(entry);
            stream.Write(data, 0, data.Length);
            stream.CloseEntry();

            stream.Finish();
            stream.Flush();

            ms.Position = 0;
            var sourceData = new byte[ms.Length];
            ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(ms, sourceData);
            stream.Close();
            stream.Dispose();
            ms.Dispose();

            return new MigrationResult(OutputDocumentGuid, sourceData);
        }
    }
}
