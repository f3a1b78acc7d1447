/*
 * Loads a saved room document from bytes. It first tries to decrypt the input and falls back to
 * the raw bytes, then runs the result through a migration path and opens it as a zip archive. It
 * checks a format GUID in the package.data entry and parses the UTF-8 JSON in room.data. ParseRoom
 * builds the walls first, links them through wall knots, and then reads the floor, murals,
 * apertures, room objects and roof bevels, recording each wall, mural, aperture, room object and
 * roof bevel by its id in the shared _idToObjects map. Bindings are read last so that
 * BindingSerializer can resolve those ids; because the map is an instance field, one instance
 * should not parse two documents at the same time.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using GalmeRel;
using Priteza.Geom2D.Shapes;
using Priteza.WP.DataModel.Apertures;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using static Priteza.WP.Shared.DataModel.Construction;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Utils.Encryption;

namespace Priteza.WP.Serialization
{
    public class DocumentDeserializer
    {
        /// <summary>
        /// Format marker that the 16 bytes of the package.data entry must equal; any other value
        /// makes DeserializeDocument throw before room.data is read.
        /// </summary>
        private static readonly Guid DocumentFormatId = new Guid("{5402E4D8-D3F2-4F29-8E7E-F0DF74DA006C}");

        /// <summary>
        /// Maps stored ids to the objects built from them, so that bindings can refer to walls,
        /// murals, apertures, room objects and roof bevels. ParseRoom replaces it with a map seeded
        /// from the walls, and later parsers add to it.
        /// </summary>
        private Dictionary<int, object> _idToObjects;
        
        /// <summary>
        /// Returns a fully linked Document or throws. It throws InvalidOperationException on a
        /// wrong format marker, and the zip, GUID or JSON code throws on malformed content.
        /// </summary>
        public Document DeserializeDocument(byte[] data)
        {
            _idToObjects = new Dictionary<int, object>();
            byte[] cipherData = data;

            // Input that does not decrypt is treated as already plain: any exception from Decrypt
            // is swallowed and cipherData keeps the original bytes, so unencrypted files load
            // through the same path.
            try
            {
                cipherData = new SaveEncryption().Decrypt(new MemoryStream(data));
            }
            catch (Exception)  { }

            Priteza.WP.Serialization.Migration.MigrationFactory migrationFactory = new Priteza.WP.Serialization.Migration.MigrationFactory();

            // The migration path is chosen from the decrypted bytes, and its output replaces data.
            // Everything after this point therefore reads bytes that have already been brought to
            // the layout this reader expects.
            Priteza.WP.Serialization.Migration.MigrationPath migrationPath = migrationFactory.CreateMigrationPath(cipherData);

            data = migrationPath.ExecutePath();

            var stream = new MemoryStream(data);
            var archiveFile = new ZipFile(stream);

            var zipEntry = archiveFile.GetEntry("package.data");
            data = ReadEntryData(archiveFile, zipEntry);
            // The Guid constructor needs exactly 16 bytes, so an entry that is not a file (read as
            // an empty array) or has another length throws here, before the marker comparison.
            var guid = new Guid(data);
            if(guid != DocumentFormatId)
            {
                throw new InvalidOperationException("wrong file format");
            }

            zipEntry = archiveFile.GetEntry("room.data");
            data = ReadEntryData(archiveFile, zipEntry);

            // room.data holds the JSON text of the document, decoded as UTF-8 and handed to the
            // public ReadDocument, which can also be called directly with JSON that was never
            // zipped.
            var roomData = Encoding.UTF8.GetString(data);

            return ReadDocument(roomData);
        }

        /// <summary>
        /// Returns the whole content of one archive entry. A directory or other non-file entry
        /// gives an empty array instead of a stream read.
        /// </summary>
        private static byte[] ReadEntryData(ZipFile archiveFile, ZipEntry zipEntry)
        {
            if (!zipEntry.IsFile)
            {
                return new byte[0];
            }

            var input = archiveFile.GetInputStream(zipEntry);
            using (var output = new MemoryStream())
            {
                // The entry stream is copied in 4096-byte chunks into memory, so the caller gets a
                // standalone array independent of the archive stream.
                StreamUtils.Copy(input, output, new byte[4096]);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Reads the top-level fields; a missing or malformed "guid" string makes the Guid
        /// constructor throw, while missing "author" or "name" leave those properties null.
        /// </summary>
        public Document ReadDocument(string content)
        {
            Document doc = new Document();

            JObject jsonDoc = JObject.Parse(content);

            doc.AuthorName = (string)jsonDoc["author"];
            doc.DocumentGuid = new Guid((string)jsonDoc["guid"]);
            doc.DocumentName = (string)jsonDoc["name"];
            doc.Room = ParseRoom((JObject)jsonDoc["room"]);

            return doc;
        }

        /// <summary>
        /// Order matters here. Walls must exist before knots can attach to them, and every
        /// id-bearing object must be in _idToObjects before ParseBindings resolves references.
        /// Moving bindings earlier would leave references unresolved.
        /// </summary>
        public Room ParseRoom(JObject o)
        {
            // The default wall height only serves the constructor; it is overwritten right away by
            // the stored "wall-height" string, read with the invariant culture so the same text
            // parses alike on any machine locale.
            var room = new Room(Settings.DefaultWallHeight);
            var jwalls = (JObject)o["walls"];
            room.WallHeight = o["wall-height"].ToObject<string>().ParseDistance(CultureInfo.InvariantCulture);
            // Walls are stored as a JSON object whose property names are their ids, e.g. {"3":
            // {...}} yields key 3. int.Parse throws FormatException on a non-numeric name.
            var walls = jwalls.ToDictionary<KeyValuePair<string, JToken>, int, Wall>(t => int.Parse(t.Key), t => ParseWall((JObject)t.Value));

            // Seeds the id map with the walls. Every later Add to it throws ArgumentException if a
            // mural, aperture, room object or roof bevel reuses an id already taken by a wall or
            // by each other.
            _idToObjects = walls.ToDictionary(wall => wall.Key, wall => (object)wall.Value);

            var jWallKnots = (JArray)o["wall-knots"];
            for (int i = 0; i < jWallKnots.Count; i++)
            {
                var knot = (JObject)jWallKnots[i];
                ParseAndAttachWallKnot(knot, walls);
            }

            // Walls are added to the room only after every knot has been attached, so the room
            // receives them already linked; their order follows the dictionary's enumeration.
            room.Walls.AddRange(walls.Values);
            room.Floor = ParseFloor((JObject)o["floor"]);
            
            // Blocks, sanitary murals and free murals all go into the same room.Murals list, in
            // that order, and each is registered under its own "id".
            var jBlocks = (JArray)o["blocks"];
            for (int i = 0; i < jBlocks.Count; i++)
            {
                var obj = (JObject)jBlocks[i];
                var mural = ParseBlock(obj);
                _idToObjects.Add(obj["id"].ToObject<int>(), mural);
                room.Murals.Add(mural);
            }

            var jSanitaryMurals = (JArray)o["sanitaryMurals"];
            for (int i = 0; i < jSanitaryMurals.Count; i++)
            {
                var obj = (JObject)jSanitaryMurals[i];
                var mural = ParseSanitaryMural(obj);
                _idToObjects.Add(obj["id"].ToObject<int>(), mural);
                room.Murals.Add(mural);
            }

            var jFreeMurals = (JArray)o["freeMurals"];
            for (int i = 0; i < jFreeMurals.Count; i++)
            {
                var obj = (JObject)jFreeMurals[i];
                var mural = ParseFreeMural(obj);
                _idToObjects.Add(obj["id"].ToObject<int>(), mural);
                room.Murals.Add(mural);
            }

            // ParseAperture, ParseRoomObject and ParseRoofBevel register their ids themselves,
            // unlike murals, whose ids are added in the loops above.
            var apertures = ParseAperturesArray((JArray)o["apertures"]);
            room.Apertures.AddRange(apertures);

            var roomObjects = ParseRoomObjectsArray((JArray)o["roomObjects"]);
            room.Objects.AddRange(roomObjects);

            var roofBevels = ParseRoofBevelsArray((JArray)o["roofBevels"]);
            room.RoofBevels.AddRange(roofBevels);

            ParseBindings((JArray)o["bindings"], room);

            return room;
        }

        /// <summary>
        /// Each binding token is turned into a JObject and decoded by a BindingSerializer that
        /// shares the current id map, so it can only resolve ids registered before this call.
        /// </summary>
        private void ParseBindings(JArray bindings, Room room)
        {
            BindingSerializer bindingSerializer = new BindingSerializer(_idToObjects);

            foreach (JToken bindingToken in bindings) {
                JObject bindingJson = bindingToken.ToObject<JObject>();
                room.Bindings.Add(bindingSerializer.DeserializeBinding(bindingJson));
            }
        }

        /// <summary>
        /// A knot of order 1 sits at one end of a single wall: "isEndKnot" picks EndKnot or
        /// StartKnot, and the knot points back at its wall. Order 2 joins two walls, so one knot
        /// object becomes both the previous wall's EndKnot and the next wall's StartKnot. Any other
        /// order throws NotSupportedException. An unknown wall id throws KeyNotFoundException.
        /// </summary>
        private void ParseAndAttachWallKnot(JObject knotJson, Dictionary<int, Wall> walls)
        {
            // The order is read through ToString and int.Parse, so it is accepted whether it is
            // stored as a JSON number or as a numeric string.
            var order = int.Parse(knotJson["order"].ToString());
            if (order == 1)
            {
                bool isEndKnot = knotJson.Value<bool>("isEndKnot");
                int wallId = knotJson.Value<int>("wallId");

                var wall = walls[wallId];
                var knot = ParseWallKnot1(knotJson);
                knot.Wall = wall;
                if (isEndKnot)
                {
                    wall.EndKnot = knot;
                }
                else
                {
                    wall.StartKnot = knot;
                }
            }
            else if (order == 2)
            {
                int prevWallId = knotJson.Value<int>("previousWallId");
                int nextWallId = knotJson.Value<int>("nextWallId");

                var previousWall = walls[prevWallId];
                var nextWall = walls[nextWallId];

                var knot = ParseWallKnot2(knotJson);

                previousWall.EndKnot = knot;
                nextWall.StartKnot = knot;

                knot.NextWall = nextWall;
                knot.PreviousWall = previousWall;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private RoomObject[] ParseRoomObjectsArray(JArray roomObjects)
        {
            var list = new List<RoomObject>();

            foreach (var object1 in roomObjects)
            {
                list.Add(ParseRoomObject((JObject)object1));
            }

            return list.ToArray();
        }

        private RoofBevel[] ParseRoofBevelsArray(JArray roofBevels)
        {
            var list = new List<RoofBevel>();

            foreach (var object1 in roofBevels)
            {
                list.Add(ParseRoofBevel((JObject)object1));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Keeps the stored order of the apertures; each element must be a JSON object, or the cast
        /// throws InvalidCastException.
        /// </summary>
        private Aperture[] ParseAperturesArray(JArray apertures)
        {
            var list = new List<Aperture>();

            foreach (var object1 in apertures)
            {
                list.Add(ParseAperture((JObject)object1));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Builds a block from its name and order number, then its position and the top, bottom and
        /// side faces, each created with the block as owner.
        /// </summary>
        private Block ParseBlock(JObject jObject)
        {
            var name = jObject["name"].ToObject<string>();
            var orderNumber = jObject["orderNumber"].ToObject<string>();

            var position = ParseBoxObjectPositionInfo((JObject)jObject["position"]);

            var block = new Block(new MuralMetadata(name, orderNumber));
            block.Position = position;

            block.TopFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(block, jObject["TopFace"]);
            block.BottomFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(block, jObject["BottomFace"]);

            var jFaces = jObject["Faces"].ToObject<JArray>();

            // Any faces present after construction are dropped, so the list holds exactly the
            // stored faces in stored order.
            block.Faces.Clear();
            foreach (var face in jFaces)
            {
                block.Faces.Add(Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(block, face));
            }

            return block;
        }

        private FreeMural ParseFreeMural(JObject jObject)
        {
            var name = jObject["name"].ToObject<string>();
            var orderNumber = jObject["orderNumber"].ToObject<string>();

            var position = ParseBoxObjectPositionInfo((JObject)jObject["position"]);

            // An "Area" string that does not parse gives null, and the mural then gets Area.Empty
            // instead of failing. The coordinate space is always the XY space, since none is read
            // from the JSON.
            var areaIndex = IndexedShape.TryParseFromString(jObject["Area"].ToObject<string>());
            var area = Area.Empty;
            if (areaIndex != null)
                area = areaIndex.GetArea();

            CoordinateSpace2d space = CoordinateSpace2d.XYSpace;

            var freeMural = new FreeMural(new MuralMetadata(name, orderNumber), area, space);
            freeMural.Position = position;

            freeMural.TopFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(freeMural, jObject["TopFace"]);
            freeMural.BottomFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(freeMural, jObject["BottomFace"]);

            var jFaces = jObject["Faces"].ToObject<JArray>();         
            freeMural.Faces.Clear();
            foreach (var face in jFaces)
            {
                freeMural.Faces.Add(Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(freeMural, face));
            }

            return freeMural;
        }

        private SanitaryMural ParseSanitaryMural(JObject jObject)
        {
            var name = jObject["name"].ToObject<string>();
            var orderNumber = jObject["orderNumber"].ToObject<string>();
            var position = ParseBoxObjectPositionInfo((JObject)jObject["position"]);
                        
            // Both the outer "Area" and the "InnerArea" fall back to Area.Empty when their strings
            // do not parse; the float sizes and the CutCorners flag go straight to the
            // constructor.
            var areaIndex = IndexedShape.TryParseFromString(jObject["Area"].ToObject<string>());
            var area = Area.Empty;
            if (areaIndex != null)
                area = areaIndex.GetArea();

            var innerAreaIndex = IndexedShape.TryParseFromString(jObject["InnerArea"].ToObject<string>());
            var innerArea = Area.Empty;
            if (innerAreaIndex != null)
                innerArea = innerAreaIndex.GetArea();

            var muralSize = jObject.ReadFloat("MuralSize");
            var segmentLength = jObject.ReadFloat("SegmentLength");
            var height = jObject.ReadFloat("Height");
            var cutCorners = jObject["CutCorners"].ToObject<bool>();

            var sanitaryMural = new SanitaryMural(new MuralMetadata(name, orderNumber), area, innerArea, muralSize, segmentLength, height, cutCorners);
            sanitaryMural.Position = position;

            sanitaryMural.TopFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(sanitaryMural, jObject["TopFace"]);
            sanitaryMural.BottomFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(sanitaryMural, jObject["BottomFace"]);

            var jFaces = jObject["Faces"].ToObject<JArray>();
            sanitaryMural.Faces.Clear();
            foreach (var face in jFaces)
            {
                sanitaryMural.Faces.Add(Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(sanitaryMural, face));
            }

            return sanitaryMural;
        }

        /// <summary>
        /// The aperture's geometry does not come from the document: "db_vendorId" and "db_objectId"
        /// select an entry in the shared apertures database, whose Cap is loaded as the
        /// constructive aperture. Only position, directions, mounting depth and the surface faces
        /// come from the JSON.
        /// </summary>
        private Aperture ParseAperture(JObject json)
        {
            var objectId = json["db_objectId"].ToObject<string>();
            var vendorId = json["db_vendorId"].ToObject<string>();

            ApertureInfo ai = AperturesDatabase.Instance.GetItem(vendorId, objectId);

            ConstructiveAperture hai = ApertureSerializer.LoadAperture(ai.Cap);

            var aperture = new Aperture(hai);

            aperture.Position = ParseBoxObjectPositionInfo((JObject)json["position"]);
            aperture.OpeningDirection = json["openingDirection"].ToObject<OpeningDirections>();
            aperture.HingesDirection = json["hingesDirection"].ToObject<HingesDirections>();
            aperture.MountingDepth = json.ReadLength("mountingDepth");
            
            // The front and back halves each get their own front, back and side faces, and each
            // face is owned by its half rather than by the aperture. Side faces are appended to
            // whatever the halves already hold.
            aperture.FrontHalf.FrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.FrontHalf, json["frontHalfAperture"]["FrontFace"]);
            aperture.FrontHalf.BackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.FrontHalf, json["frontHalfAperture"]["BackFace"]);
            foreach (var item in json["frontHalfAperture"]["SideFaces"].ToObject<JArray>())
            {
                aperture.FrontHalf.SideFaces.Add(Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.FrontHalf, item));
            }

            aperture.BackHalf.FrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.BackHalf, json["backHalfAperture"]["FrontFace"]);
            aperture.BackHalf.BackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.BackHalf, json["backHalfAperture"]["BackFace"]);
            foreach (var item in json["backHalfAperture"]["SideFaces"].ToObject<JArray>())
            {
                aperture.BackHalf.SideFaces.Add(Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(aperture.BackHalf, item));
            }

            // The id is registered only after all faces have been read, so an exception above
            // leaves no entry in the map.
            _idToObjects.Add(json["id"].ToObject<int>(), aperture);

            return aperture;
        }

        private RoomObject ParseRoomObject(JObject json)
        {
            var roomObject = new RoomObject(Priteza.WP.Serialization.Readers.JSONReader.ReadRoomObjectData(json["Data"]));
            roomObject.Position = ParseBoxObjectPositionInfo((JObject)json["position"]);

            _idToObjects.Add(json["id"].ToObject<int>(), roomObject);

            return roomObject;
        }

        /// <summary>
        /// Reads the distance below the wall top and the angle, then six faces, all owned by the
        /// bevel, before registering its id.
        /// </summary>
        private RoofBevel ParseRoofBevel(JObject json)
        {
            var roofBevel = new RoofBevel();
            roofBevel.DistanceFromWallTop = json.ReadLength("distanceFromWallTop");
            roofBevel.Angle = json.ReadAngle("angle");

            roofBevel.BackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["BackFace"]);
            roofBevel.FrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["FrontFace"]);
            roofBevel.LeftBackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["LeftBackFace"]);
            roofBevel.LeftFrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["LeftFrontFace"]);
            roofBevel.RightBackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["RightBackFace"]);
            roofBevel.RightFrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(roofBevel, json["RightFrontFace"]);

            _idToObjects.Add(json["id"].ToObject<int>(), roofBevel);

            return roofBevel;
        }

        /// <summary>
        /// Location and scale are read as three-component lengths and rotation as an angle; this
        /// shared reader is used for murals, apertures and room objects.
        /// </summary>
        private BoxObjectPositionInfo ParseBoxObjectPositionInfo(JObject json)
        {
            var posInfo = new BoxObjectPositionInfo()
            {
                Location = json.ReadLength3("location"),
                Rotation = json.ReadAngle("rotation"),
                Scale = json.ReadLength3("scale")
            };

            return posInfo;
        }

        /// <summary>
        /// Only thickness and the two faces are stored per wall. Its ends come later from the knots
        /// that ParseAndAttachWallKnot attaches.
        /// </summary>
        private Wall ParseWall(JObject json)
        {
            Wall wall = new Wall();

            wall.Thickness = json.ReadLength("thickness");
            wall.FrontFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(wall, json["FrontFace"]);
            wall.BackFace = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(wall, json["BackFace"]);

            return wall;
        }

        private Floor ParseFloor(JObject json)
        {
            Floor f = new Floor();

            f.Face = Priteza.WP.Serialization.Readers.JSONReader.ReadConstructionFace(f, json["Face"]);

            return f;
        }

        /// <summary>
        /// Reads only the two-component location; linking the knot to its wall is left to
        /// ParseAndAttachWallKnot.
        /// </summary>
        private WallKnot1 ParseWallKnot1(JObject json)
        {
            var knot = new WallKnot1();

            knot.Location = json.ReadLength2("location");

            return knot;
        }

        /// <summary>
        /// Like ParseWallKnot1, it reads only the location; ParseAndAttachWallKnot sets
        /// PreviousWall and NextWall afterwards.
        /// </summary>
        private WallKnot2 ParseWallKnot2(JObject json)
        {
            var knot = new WallKnot2();

            knot.Location = json.ReadLength2("location");

            return knot;
        }
    }
}
