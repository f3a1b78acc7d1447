/*
 * Rebuilds surface regions from the JSON objects that RegionSerializationVisitor writes. It picks
 * a builder by the "type" string, then fills the region from its "Parameters" object and from keys
 * specific to that type. Each builder copies the stored area and transform only when the region is
 * not a background. The empty-region builder also drops the starting point for backgrounds, while
 * the tiled and textured builders keep it.
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol.Materials;

namespace Priteza.WP.Serialization.Readers
{
    public static class RegionDeserializer
    {
        /// <summary>
        /// The three accepted type strings are the ones the visitor in JSONWriter writes; any other
        /// value throws NotImplementedException instead of producing a fallback region.
        /// </summary>
        public static SurfaceRegion DeserializeRegion(JObject data, bool isBackground)
        {
            switch (data["type"].ToObject<string>()) {
                case "EmptyRegion":
                    return DeserializeEmptyRegion(data, isBackground);
                case "TiledSurfaceRegion":
                    return DeserializeTiledRegion(data, isBackground);
                case "TexturedSurfaceRegion":
                    return DeserializeTexturedRegion(data, isBackground);
                default:
                    throw new NotImplementedException("Region deserialization type is not implemented");
            }
        }

        private static SurfaceRegion DeserializeEmptyRegion(JObject data, bool isBackground)
        {
            Area area; AffineTransform transform; Distance2 startingPoint;
            // Parameters are read before the background check, so a background still needs a
            // readable "Parameters" object even though its values are then discarded in favour of
            // Area.Empty and a default transform.
            JSONReader.ReadGenericRegionParameters(data["Parameters"].ToObject<JObject>(), out area, out transform, out startingPoint);
            if (isBackground) return new EmptyRegion(Area.Empty, new AffineTransform());
            return new EmptyRegion(area, transform){ StartingPointOffset = startingPoint };
        }

        private static SurfaceRegion DeserializeTiledRegion(JObject data, bool isBackground)
        {
            ITilingSchema tilingSchema;
            // The schema is stored as a JSON string, not a nested object: it is parsed here only
            // to read "schemaType", and the same string is then passed whole to the schema's own
            // deserializer.
            switch (JObject.Parse(data["Schema"].ToObject<string>())["schemaType"].ToObject<string>()) {
                case "SimpleTilingSchema":
                    tilingSchema = Priteza.WP.DataModel.Tiles.SimpleTilingSchema.DeserializeFromJSONString(data["Schema"].ToObject<string>());
                    break;
                default:
                    throw new NotImplementedException("Tiling schema deserialization is not implemented");
            }
            // The region starts with Area.Empty and a default transform; the stored area and
            // transform replace these only when the region is not a background.
            TiledSurfaceRegion region = new TiledSurfaceRegion(Area.Empty, new AffineTransform(), tilingSchema);
            Float4 groutColor = data.ReadFloat4("groutColor");
            region.Grout = new Grout(JSONReader.ReadGroutMetadata(data), groutColor);
            Area area; AffineTransform transform; Distance2 startingPoint;
            JSONReader.ReadGenericRegionParameters(data["Parameters"].ToObject<JObject>(), out area, out transform, out startingPoint);
            // For a background the region keeps the empty area and default transform from its
            // constructor, but the starting point offset below is still applied.
            if (!isBackground) {
                region.OriginalArea = area;
                region.Transform = transform;
            }
            region.StartingPointOffset = startingPoint;
            return region;
        }

        private static SurfaceRegion DeserializeTexturedRegion(JObject data, bool isBackground)
        {
            Distance2 defaultSize = data.ReadLength2("defaultSize");
            // The default texture size travels with the material metadata inside
            // RegionMaterialInfo, matching how the writer takes "defaultSize" from MaterialInfo.
            RegionMaterialInfo materialInfo = new RegionMaterialInfo(defaultSize, JSONReader.ReadMaterialMetadata(data));
            TexturedSurfaceRegion region = new TexturedSurfaceRegion(Area.Empty, new AffineTransform(), materialInfo);
            Distance2 size = data.ReadLength2("size");
            Angle angle = data.ReadAngle("angle");
            Area area; AffineTransform transform; Distance2 startingPoint;
            JSONReader.ReadGenericRegionParameters(data["Parameters"].ToObject<JObject>(), out area, out transform, out startingPoint);
            if (!isBackground) {
                region.OriginalArea = area;
                region.Transform = transform;
            }
            region.StartingPointOffset = startingPoint;
            // "size" is the region's own world texture size and is kept apart from the default
            // size inside the material info.
            region.WorldTextureSize = size;
            region.TexturingAngle = angle;
            return region;
        }
    }
}
