/*
 * Turns room objects, catalogue metadata and construction faces into Newtonsoft JSON tokens.
 * Metadata writers map model properties onto fixed key names, which in places differ from the
 * property names, such as GlobalObjectID becoming "GlobalID" and ManufacturerId becoming
 * "BrandID". WriteConstructionFace drives a RegionSerializationVisitor over the background and
 * each region. Each Visit builds one JObject with a "type" tag and shared "Parameters" from
 * WriteGenericRegionParameters, the shape RegionDeserializer reads back.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol.Materials;

namespace Priteza.WP.Serialization.Writers
{
    public static class JSONWriter
    {
        public static JToken WriteRoomObjectData(RoomObjectData data)
        {
            JObject result = new JObject();
            result.WriteLength3("dimensions", data.Dimensions);
            result.WriteLength("mountingHeight", data.MountingHeight);
            result.WriteFloat("pivotLocation", data.MountingPivotLocation);
            result["isSymmetric"] = data.IsSymmetric;
            result["Metadata"] = WriteSaniMetadata(data.Metadata);
            // Pins come from the Punkts array via WritePinsArray, one JSON object per element in
            // array order.
            result["Pins"] = WritePinsArray(data.Punkts);
            return result;
        }

        public static JObject WriteSaniMetadata(RoomObjectData.SaniMetadata metadata)
        {
            return new JObject {
                {"ObjectID", metadata.ObjectID},
                {"GlobalID", metadata.GlobalObjectID},
                {"Name", metadata.Name},
                {"Description", metadata.Description.Serialize()},
                {"BrandID", metadata.BrandID},
                {"Brand", metadata.BrandName},
                {"OrderNumber", metadata.OrderNumber},
                {"Series", metadata.SeriesName},
                {"SeriesID", metadata.SeriesID},
                {"TypeDescription", metadata.TypeDescription},
                {"Price", metadata.Price}
            };
        }

        public static JObject WriteTileMetadata(Tile.TileMetadata metadata)
        {
            return new JObject {
                {"ObjectID", metadata.ObjectID },
                {"Name", metadata.Name },
                {"BrandID", metadata.BrandID },
                {"Brand", metadata.BrandName },
                {"SeriesID", metadata.SeriesID },
                {"Series", metadata.SeriesName },
                {"OrderNumber", metadata.OrderNumber },
                {"Description", metadata.Description },
                {"TileType", metadata.TileType },
                {"PriceUnit", (int)metadata.PriceUnit },
                {"Format", metadata.Format },
                {"VariantCount", metadata.TileVariantsCount },
                {"Price", metadata.Price }
            };
        }

        public static JObject WriteGroutMetadata(Grout.GroutMetadata metadata)
        {
            return new JObject {
                {"ObjectID", metadata.ObjectID },
                {"Name", metadata.Name.Serialize() },
                {"BrandID", metadata.ManufacturerId },
                {"Brand", metadata.ManufacturerName },
                {"OrderNumber", metadata.OrderNumber },
                {"Description", metadata.Description },
            };
        }

        public static JObject WriteMaterialMetadata(MaterialMetadata metadata)
        {
            return new JObject {
                {"ObjectID", metadata.MaterialID },
                {"Name", metadata.Name.Serialize() },
                {"BrandID", metadata.BrandID },
                {"Brand", metadata.ManufacturerName },
                {"OrderNumber", metadata.OrderNumber },
                {"Description", metadata.Description },
                {"TypeID", metadata.TypeID }
            };
        }

        public static JObject WriteConstructionFace(ConstructionFace face)
        {
            // One visitor is reused for the background and every region; Accept overwrites its
            // Result field each time, so Result must be read right after each Accept and before
            // the next one.
            RegionSerializationVisitor visitor = new RegionSerializationVisitor(face);
            JObject result = new JObject();
            face.BackgroundRegion.Accept(visitor);
            // The background sits under its own key and is not part of the "Regions" array, which
            // follows the enumeration order of face.Regions.
            result["Background"] = visitor.Result;
            JArray regions = new JArray();
            foreach (var region in face.Regions) {
                region.Accept(visitor);
                regions.Add(visitor.Result);
            }
            result["Regions"] = regions;
            return result;
        }

        public static JToken WriteGenericRegionParameters(SurfaceRegion region)
        {
            JObject parameters = new JObject();
            // The area is stored as the string form of an IndexedShape and the transform as the
            // array from GetMatrix; RegionDeserializer hands this object to
            // JSONReader.ReadGenericRegionParameters to recover area, transform and starting
            // point.
            parameters["area"] = IndexedShape.FromShape(region.OriginalArea).ToString();
            parameters["transform"] = JArray.FromObject(region.Transform.GetMatrix());
            parameters.WriteLength2("startingPoint", region.StartingPointOffset);
            return parameters;
        }

        public static JArray WritePinsArray(Punkt[] pins)
        {
            var array = new JArray();
            // Each pin stores its location and its ortX and ortZ vectors as Float3 values plus its
            // connection point type, connection id and type; an empty pins array yields an empty
            // JArray.
            foreach (var pin in pins) {
                JObject entry = new JObject();
                entry.WriteFloat3("location", pin.Location);
                entry.WriteFloat3("ortX", pin.OrtX);
                entry.WriteFloat3("ortZ", pin.OrtZ);
                entry.Add("connectionPointType", JToken.FromObject(pin.ConnectionPointType));
                entry.Add("connectionId", pin.ConnectionId);
                entry.Add("type", JToken.FromObject(pin.Type));
                array.Add(entry);
            }
            return array;
        }
    }

    /// <summary>
    /// Serializes one region per Accept call into the public Result field; the "type" strings it
    /// writes are exactly the cases RegionDeserializer switches on.
    /// </summary>
    public class RegionSerializationVisitor : ISurfaceRegionVisitor
    {
        private readonly ConstructionFace _owner;
        /// <summary>
        /// Holds only the token from the most recent Visit; earlier results are not kept.
        /// </summary>
        public JToken Result;
        public RegionSerializationVisitor(ConstructionFace owner)
        {
            _owner = owner;
        }

        public void Visit(EmptyRegion region)
        {
            JObject result = new JObject();
            result["type"] = "EmptyRegion";
            result["Parameters"] = JSONWriter.WriteGenericRegionParameters(region);
            Result = result;
        }

        public void Visit(TiledSurfaceRegion region)
        {
            JObject result = new JObject();
            result["type"] = "TiledSurfaceRegion";
            result["Parameters"] = JSONWriter.WriteGenericRegionParameters(region);
            // The reader expects a JSON string under "Schema" that carries a "schemaType" key,
            // which it parses before handing the string to the matching schema type.
            result["Schema"] = region.TilingSchema.SerializeSchema();
            result["Metadata"] = JSONWriter.WriteGroutMetadata(region.Grout.Metadata);
            // The grout color is written beside the metadata rather than inside it; the reader
            // combines the two into a new Grout.
            result.WriteFloat4("groutColor", region.Grout.Color);
            Result = result;
        }

        public void Visit(TexturedSurfaceRegion region)
        {
            JObject result = new JObject();
            result["type"] = "TexturedSurfaceRegion";
            result["Parameters"] = JSONWriter.WriteGenericRegionParameters(region);
            result["Metadata"] = JSONWriter.WriteMaterialMetadata(region.MaterialInfo.Metadata);
            result.WriteAngle("angle", region.TexturingAngle);
            result.WriteLength2("size", region.WorldTextureSize);
            // Both the default texture size and the region's own "size" are written, so the reader
            // can restore each separately.
            result.WriteLength2("defaultSize", region.MaterialInfo.DefaultTextureSize);
            Result = result;
        }
    }
}
