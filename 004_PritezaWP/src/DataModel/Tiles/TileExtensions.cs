/*
 * Converts a Tile to and from a Newtonsoft JSON object. The project's JSON writer stores the
 * metadata under "Metadata", and width and height are stored as lengths under "width" and
 * "height". DeserializeTile reads the same keys back and builds a new Tile from them.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.DataModel.Tiles
{
    public static class TileExtensions
    {
        public static JObject SerializeTile(this Tile tile)
        {
            var jObject = new JObject();

            jObject["Metadata"] = Serialization.Writers.JSONWriter.WriteTileMetadata(tile.Metadata);
            jObject.WriteLength("width", tile.Width);
            jObject.WriteLength("height", tile.Height);

            return jObject;
        }
        public static Tile DeserializeTile(this JObject jObject)
        {
            var tileMetadata = Serialization.Readers.JSONReader.ReadTileMetadata(jObject);

            var width = jObject.ReadLength("width");
            var height = jObject.ReadLength("height");

            return new Tile(tileMetadata, width, height);
        }
    }
}
