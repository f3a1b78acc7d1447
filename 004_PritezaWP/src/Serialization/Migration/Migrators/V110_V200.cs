/*
 * Upgrades the first zipped format to the next by adding empty surface-covering data wherever the
 * newer format expects it. Each wall gets front and back faces, the floor a face, and each block
 * top, bottom and four side faces, each holding an EmptyRegion background and no regions. It also
 * adds empty mural and roof-bevel lists, renames block binding children to mural binding children,
 * then repacks the document with the output GUID.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel.Measurements;

namespace Priteza.WP.Serialization.Migration.Migrators {

    public class V110_V200 : DocumentMigrator {
        public override Guid InputDocumentGuid {
            get { return new Guid("{A5748D3F-9CE0-42D6-8A77-7599271E3D17}"); }
        }

        public override Guid OutputDocumentGuid {
            get { return new Guid("{AB29F78C-A8C5-4DCF-AEF7-BAEC5A7B32E8}"); }
        }

        public override MigrationResult Migrate(Byte[] inputData) {
            var room = MigrationHelper.ReadRoomJSON(inputData, InputDocumentGuid);

            // Walls are stored as a JSON object whose properties are the individual walls, so each
            // is read as a JProperty and its value is edited in place.
            var walls = room["room"]["walls"].Children();
            foreach (JProperty wall in walls) {
                var wallObject = wall.Value;
                CreateEmptyRegionAt((JObject)wallObject, "FrontFace");
                CreateEmptyRegionAt((JObject)wallObject, "BackFace");
            }

            // Any earlier floor content is replaced by a fresh object.
            room["room"]["floor"] = new JObject();
            CreateEmptyRegionAt((JObject)room["room"]["floor"], "Face");

            var blocks = new JArray();
            foreach (JObject block in room["room"]["blocks"].ToObject<JArray>()) {
                CreateEmptyRegionAt(block, "TopFace");
                CreateEmptyRegionAt(block, "BottomFace");

                var faces = new JArray();
                // Four side faces per block, in addition to TopFace and BottomFace.
                faces.Add(CreateEmptyRegion());
                faces.Add(CreateEmptyRegion());
                faces.Add(CreateEmptyRegion());
                faces.Add(CreateEmptyRegion());

                block["Faces"] = faces;
                blocks.Add(block);
            }
            room["room"]["blocks"] = blocks;

            room["room"]["sanitaryMurals"] = new JArray();
            room["room"]["freeMurals"] = new JArray();
            room["room"]["roofBevels"] = new JArray();

            var oldBindings = room["room"]["bindings"].ToObject<JArray>();
            var newBindings = new JArray();
            foreach (JToken binding in oldBindings) {
                // Only the child's type string changes: "BlockBindingChild" becomes
                // "MuralBindingChild", and other type names pass through unchanged.
                binding["child"]["type"] = binding["child"]["type"].ToObject<string>().Replace("BlockBindingChild", "MuralBindingChild");

                newBindings.Add(binding);
            }
            room["room"]["bindings"] = newBindings;
            var content = MigrationHelper.RecreateSaveFile(room, OutputDocumentGuid);

            return new MigrationResult(OutputDocumentGuid, content);
        }

        private void CreateEmptyRegionAt(JObject targetObject, string at) {
            targetObject[at] = new JObject();
            targetObject[at]["Background"] = CreateBackground();
            targetObject[at]["Regions"] = new JArray();
        }

        private JObject CreateEmptyRegion() {
            var region = new JObject();
            region["Background"] = CreateBackground();
            region["Regions"] = new JArray();
            return region;
        }

        /// <summary>
        /// The parameters are an empty area, the identity transform matrix and a default Distance2
        /// starting point written as an x/y child in the form ReadLength2 reads.
        /// </summary>
        private JObject CreateBackground() {
            var background = new JObject();
            var empty = new JObject();
            empty["area"] = IndexedShape.FromShape(Area.Empty).ToString();
            empty["transform"] = JArray.FromObject(AffineTransform.Identity.GetMatrix());
            empty.WriteLength2("startingPoint", default(Distance2));
            background["type"] = "EmptyRegion";
            background["Parameters"] = empty;
            return background;
        }
    }
}
