/*
 * Converts JSON text and Json.NET tokens into the program's data model: triangle-mesh geometry
 * with materials and texture maps, connection pins, metadata for tiles, grout, materials and
 * sanitary objects, sidebrowser list entries, sanitary mural data and construction faces with
 * their regions. Most string entry points call JObject.Parse and pass the result to a JObject
 * overload, so each field layout is read in one place. Vectors, sizes and colours often arrive as
 * semicolon-separated strings, which private helpers parse with the invariant culture. Geometry
 * nodes are read recursively into groups and mesh/material pairs. Most keys are required: a
 * missing key gives null from the indexer and the following ToObject call throws, while optional
 * keys are checked against null first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

using Priteza.Geom2D.Shapes;
using Priteza.WP.DataModel;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared.DataModel;
using static Priteza.WP.Shared.DataModel.Grout;
using static Priteza.WP.Shared.DataModel.Tile;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.DataModel.Sani;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Serialization.Readers
{
    /// <summary>
    /// Stateless static reader. Every method builds new objects from its input and keeps no data
    /// between calls, so calls can come in any order.
    /// </summary>
    public static class JSONReader
    {
        /// <summary>
        /// Builds the geometry tree from the JSON text, then rewrites every mesh so the bounding
        /// box of all points from all objects is centred on the origin, and scales it uniformly by
        /// scale. For example, a box from (0,0,0) to (2,4,6) has its centre at (1,2,3), and that
        /// point is moved to the origin.
        /// </summary>
        public static IGeometry ReadJSONGeometry(String data, float scale)
        {
            JObject mainObject = JObject.Parse(data);

            IGeometry geom = ProcessJSONGeometry(mainObject);

            // scale and center the geometry
            BoundingBoxN<Float3> bbox = BoundingBoxN.FromPoints(geom.GetObjects().SelectMany(t => t.Mesh.Points));
            Float3 center = bbox.GetCenter();

            // A scaling by (1,1,1) is an identity matrix, so this only gives the product chain a
            // starting value.
            Float4x4 transform = Float4x4.Scaling(new Float3(1, 1, 1));
            transform = transform.Multiply(Float4x4.Translation(-center));
            transform = transform.Multiply(Float4x4.Scaling(new Float3(scale, scale, scale)));

            // Each leaf is rebuilt with its transformed mesh and the same Material instance, so
            // materials are shared between the old and the new tree.
            geom = geom.Transform(o => new MaterialObject(o.Mesh.Transform(transform), o.Material));

            return geom;
        }

        /// <summary>
        /// Parses the text and reads the nested "material" object as a tile material.
        /// </summary>
        public static Material ReadTileMaterial(String manufacturerId, String objectID, String data)
        {
            JObject mainObject = JObject.Parse(data);
            return ReadTileMaterial(manufacturerId, objectID, mainObject);
        }

        /// <summary>
        /// Parses the text and reads the nested "material" object as a library material.
        /// </summary>
        public static Material ReadLibraryMaterial(String manufacturerId, String objectID, String data)
        {
            JObject mainObject = JObject.Parse(data);
            return ReadLibraryMaterial(manufacturerId, objectID, mainObject);
        }

        /// <summary>
        /// Reads the "material" child of items, then attaches its texture maps as tile descriptors
        /// that carry the manufacturer id, the object id and the map path.
        /// </summary>
        public static Material ReadTileMaterial(String manufacturerId, String objectID, JToken items)
        {
            JObject jMaterial = (JObject)items["material"];

            Material material = ProcessJSONMaterial(jMaterial);
            AddTextureDescriptors(jMaterial, material, s => new TileTextureDescriptor(manufacturerId, objectID, s));

            return material;
        }

        /// <summary>
        /// Same steps as ReadTileMaterial, except the texture descriptors carry only the
        /// manufacturer id and the map path, not the object id.
        /// </summary>
        public static Material ReadLibraryMaterial(String manufacturerId, String objectID, JToken items)
        {
            JObject jMaterial = (JObject)items["material"];

            Material material = ProcessJSONMaterial(jMaterial);
            AddTextureDescriptors(jMaterial, material, s => new MaterialLibraryTextureDescriptor(manufacturerId, s));

            return material;
        }

        /// <summary>
        /// The same text is parsed twice: once for the centred and scaled geometry, once for the
        /// pins. Only the first pin is used as the handle's pin; with an empty "Pins" array the
        /// handle gets null.
        /// </summary>
        public static HandleGeometry ReadHandleGeometry(String data, float scale)
        {
            IGeometry handleGeometry = ReadJSONGeometry(data, scale);
            Punkt[] pins = ReadJSONPins(data);

            return (pins.Length > 0) ? new HandleGeometry(handleGeometry, pins[0]) : new HandleGeometry(handleGeometry, null);
        }

        public static Punkt[] ReadJSONPins(String data)
        {
            return ReadJSONPins(JObject.Parse(data));
        }

        /// <summary>
        /// Each entry in the required "Pins" array has "x;y;z" strings for location, ortX and ortZ.
        /// Both enums are read with Enum.Parse, which takes a member name or a numeric string and
        /// throws on anything else. Pins come out in array order.
        /// </summary>
        public static Punkt[] ReadJSONPins(JObject mainObject)
        {
            // pins
            JArray jPins = mainObject["Pins"].ToObject<JArray>();

            var ret = new List<Punkt>();
            foreach (JToken jPin in jPins)
            {
                Float3 location = StringToFloat3(jPin["location"].ToObject<String>());
                Float3 ortX = StringToFloat3(jPin["ortX"].ToObject<String>());
                Float3 ortZ = StringToFloat3(jPin["ortZ"].ToObject<String>());

                Punkt.PunktType connectionType = (Punkt.PunktType)Enum.Parse(typeof(Punkt.PunktType), jPin["connectionPointType"].ToObject<String>());
                Int32 connectionCategoryID = jPin["connectionId"].ToObject<Int32>();
                Punkt.ConnectionType ctype = (Punkt.ConnectionType)Enum.Parse(typeof(Punkt.ConnectionType), jPin["type"].ToObject<String>());

                ret.Add(new Punkt(location, ortX, ortZ, connectionType, connectionCategoryID, ctype));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Holds the defaults read by ReadDefaultSaniParameters. DefaultDimensions is the only
        /// field that is not readonly, so code that holds an instance can replace it.
        /// </summary>
        public class ParsedSaniObjectParameters
        {
            public readonly Distance MountingHeight;
            /// <summary>
            /// Stored exactly as read from "PivotLocation", without unit conversion.
            /// </summary>
            public readonly float PivotLocationMultiplier;
            public Distance3 DefaultDimensions;
            public readonly Boolean IsSymmetric;


            public ParsedSaniObjectParameters(Distance mountingHeight, float pivotLocationMultiplier, Distance3 defaultDimensions, Boolean isSymmetric)
            {
                MountingHeight = mountingHeight;
                PivotLocationMultiplier = pivotLocationMultiplier;
                DefaultDimensions = defaultDimensions;
                IsSymmetric = isSymmetric;
            }
        }

        /// <summary>
        /// The "name" value is a serialized multilingual container; it is deserialized and stored
        /// as the string its ToString returns. "id" and "default" are required.
        /// </summary>
        public static SidebrowserSeriesItem ParseSidebrowserSeriesItem(JToken token)
        {
            return new SidebrowserSeriesItem(
                token["id"].ToObject<String>(),
                MultilingualStringContainer.Deserialize(token["name"].ToObject<String>()).ToString(),
                token["default"].ToObject<Boolean>());
        }

        /// <summary>
        /// Same as the other sidebrowser readers, plus a "description" field that is stored as a
        /// plain string and is not treated as multilingual.
        /// </summary>
        public static SidebrowserCategoryManufacturerItem ParseSidebrowserCategoryManufacturerItem(JToken token)
        {
            return new SidebrowserCategoryManufacturerItem(
                token["id"].ToObject<String>(),
                MultilingualStringContainer.Deserialize(token["name"].ToObject<String>()).ToString(),
                token["description"].ToObject<String>(),
                token["default"].ToObject<Boolean>());
        }

        public static SidebrowserManufacturerItem ParseSidebrowserManufacturerItem(JToken token)
        {
            return new SidebrowserManufacturerItem(
                token["id"].ToObject<String>(),
                MultilingualStringContainer.Deserialize(token["name"].ToObject<String>()).ToString(),
                token["default"].ToObject<Boolean>());
        }

        public static SidebrowserCategoryItem ParseSidebrowserCategoryItem(JToken token)
        {
            return new SidebrowserCategoryItem(
                token["id"].ToObject<String>(),
                MultilingualStringContainer.Deserialize(token["name"].ToObject<String>()).ToString(),
                token["default"].ToObject<Boolean>());
        }


        /// <summary>
        /// Reads room-object data that is stored directly in the token, not as a nested JSON
        /// string. Lengths, vectors and pins are read with JObject extension helpers, metadata
        /// comes from "Metadata" in the same object, and the sixth constructor argument is always
        /// false here. A token that is not a JObject becomes null through the "as" cast.
        /// </summary>
        public static RoomObjectData ReadRoomObjectData(JToken token)
        {
            var jObject = token as JObject;
            var dimensions = jObject.ReadLength3("dimensions");
            var mountingHeight = jObject.ReadLength("mountingHeight");
            var pivotLocation = jObject.ReadFloat("pivotLocation");
            var isSymmetric = jObject["isSymmetric"].ToObject<bool>();
            var metadata = ReadSaniMetadata(jObject);
            var pins = ReadJSONPinsNative(jObject);
            return new RoomObjectData(dimensions, pins, mountingHeight, pivotLocation, isSymmetric, false, metadata);
        }

        /// <summary>
        /// The "data" field holds a JSON document as a string. It is parsed separately for the
        /// defaults, for the pins, for the metadata and for "AutoAddSanitaryMural", so the same
        /// text is parsed four times.
        /// </summary>
        public static RoomObjectInfo ReadRoomObjectInfo(JToken token)
        {
            ParsedSaniObjectParameters parsedParameters = ReadDefaultSaniParameters(token["data"].ToObject<String>());
            Punkt[] pins = ReadJSONPins(token["data"].ToObject<String>());
            Shared.DataModel.RoomObjectData.SaniMetadata metadata = ReadSaniMetadata(token["data"].ToObject<String>());
            Boolean autoAddSanitaryMural = JObject.Parse(token["data"].ToObject<String>())["AutoAddSanitaryMural"].ToObject<Boolean>();

            return new RoomObjectInfo(metadata, parsedParameters.DefaultDimensions, parsedParameters.MountingHeight, parsedParameters.PivotLocationMultiplier, parsedParameters.IsSymmetric, pins, autoAddSanitaryMural);
        }

        /// <summary>
        /// Both paths are optional in content: if the shape string cannot be parsed,
        /// TryParseFromString gives null and an empty area is used. The keys themselves must be
        /// present, and the height is a number in millimetres.
        /// </summary>
        public static SaniMuralingData ReadSaniMuralingData(JObject token)
        {
            // areas
            var outerShape = IndexedShape.TryParseFromString(token["SanitaryMuralOuterPath"].ToObject<string>()) ?? IndexedShape.FromShape(Area.Empty);
            Area outerPath = outerShape.GetArea();
            var innerShape = IndexedShape.TryParseFromString(token["SanitaryMuralInnerCutoutPath"].ToObject<string>()) ?? IndexedShape.FromShape(Area.Empty);
            Area innerPath = innerShape.GetArea();
            
            // height
            Distance height = Distance.FromMM(token["SanitaryMuralHeight"].ToObject<float>());

            return new SaniMuralingData(height, outerPath, innerPath);
        }

        /// <summary>
        /// "dimensions" is a "width;height" string in native units; for example "300;600" becomes a
        /// Distance2 of 300 by 600 native units. Any parts after the second are ignored. The
        /// metadata comes from the JSON string nested in "data".
        /// </summary>
        public static RegionMaterialInfo ReadRegionMaterialData(JToken dataObject)
        {
            // dimensions
            String[] dimens = dataObject["dimensions"].ToObject<String>().Split(';');
            Distance2 dimensions = new Distance2(
                Distance.FromNativeUnits(float.Parse(dimens[0], CultureInfo.InvariantCulture)),
                Distance.FromNativeUnits(float.Parse(dimens[1], CultureInfo.InvariantCulture)));
            
            // metadata
            MaterialMetadata metadata = ReadMaterialMetadata(dataObject["data"].ToObject<String>());

            return new RegionMaterialInfo(dimensions, metadata);
        }

        /// <summary>
        /// Reads the "Metadata" child. "Name" is a serialized multilingual container, and "Brand"
        /// becomes the manufacturer. The constructor takes brandID before name, which differs from
        /// the order in which the fields are read.
        /// </summary>
        public static MaterialMetadata ReadMaterialMetadata(JObject dataObject)
        {
            // Metadata
            JObject jMeta = dataObject["Metadata"].ToObject<JObject>();

            String objectID = jMeta["ObjectID"].ToObject<String>();
            MultilingualStringContainer name = MultilingualStringContainer.Deserialize(jMeta["Name"].ToObject<String>());
            String brandID = jMeta["BrandID"].ToObject<String>();
            String manufacturer = jMeta["Brand"].ToObject<String>();
            String orderNumber = jMeta["OrderNumber"].ToObject<String>();
            String description = jMeta["Description"].ToObject<String>();
            String typeID = jMeta["TypeID"].ToObject<String>();
            return new MaterialMetadata(objectID, brandID, name, manufacturer, description, orderNumber, typeID);
        }

        /// <summary>
        /// "dimensions" is an "x;y;z" string in native units; the inner and outer distances are
        /// plain numbers in the same units. The metadata comes from the JSON string nested in
        /// "data".
        /// </summary>
        public static TileInfo ReadTileInfo(JToken data)
        {
            TileMetadata metadata = ReadTileMetadata(data["data"].ToObject<String>());
            Distance3 dimension = Distance3.FromNativeUnits(StringToFloat3(data["dimensions"].ToObject<String>()));
            Distance innerDistance = Distance.FromNativeUnits(data["innerDistance"].ToObject<float>());
            Distance outerDistance = Distance.FromNativeUnits(data["outerDistance"].ToObject<float>());
            return new TileInfo(metadata, dimension, innerDistance, outerDistance);
        }

        /// <summary>
        /// Unlike the material, grout and sanitary readers, "Name" is kept as a plain string here.
        /// "PriceUnit" is converted to the enum by Json.NET's default enum handling, and "Price"
        /// stays a string.
        /// </summary>
        public static TileMetadata ReadTileMetadata(JObject mainObject)
        {
            JObject jMeta = mainObject["Metadata"].ToObject<JObject>();

            String objectID = jMeta["ObjectID"].ToObject<String>();
            String name = jMeta["Name"].ToObject<String>();
            String brandID = jMeta["BrandID"].ToObject<String>();
            String manufacturer = jMeta["Brand"].ToObject<String>();
            String seriesID = jMeta["SeriesID"].ToObject<String>();
            String series = jMeta["Series"].ToObject<String>();
            String orderNumber = jMeta["OrderNumber"].ToObject<String>();
            String description = jMeta["Description"].ToObject<String>();
            int variantCount = jMeta["VariantCount"].ToObject<int>();
            String tileType = jMeta["TileType"].ToObject<String>();
            String price = jMeta["Price"].ToObject<String>();
            PriceUnits priceUnit = jMeta["PriceUnit"].ToObject<PriceUnits>();
            String format = jMeta["Format"].ToObject<String>();

            var metadata = new TileMetadata(objectID, name, description, brandID, manufacturer, seriesID, series, orderNumber, variantCount, tileType, price, priceUnit, format);

            return metadata;
        }
        /// <summary>
        /// "Name" is deserialized as a multilingual container. Description is not a constructor
        /// argument, so it is set in an object initializer after construction.
        /// </summary>
        public static GroutMetadata ReadGroutMetadata(JObject mainObject)
        {
            
                JObject jMeta = mainObject["Metadata"].ToObject<JObject>();

                String objectID = jMeta["ObjectID"].ToObject<String>();
                var name = MultilingualStringContainer.Deserialize(jMeta["Name"].ToObject<String>());
                String brandID = jMeta["BrandID"].ToObject<String>();
                String manufacturer = jMeta["Brand"].ToObject<String>();
                String orderNumber = jMeta["OrderNumber"].ToObject<String>();
                String description = jMeta["Description"].ToObject<String>();

            var metadata = new GroutMetadata(brandID, objectID,name,manufacturer,orderNumber)
            {
                
                Description = description
            };

            return metadata;
        }


        /// <summary>
        /// String form for callers in this class: it parses the text and delegates to the JObject
        /// overload.
        /// </summary>
        private static TileMetadata ReadTileMetadata(String data)
        {
            return ReadTileMetadata(JObject.Parse(data));
        }

        /// <summary>
        /// String form for callers in this class: it parses the text and delegates to the JObject
        /// overload.
        /// </summary>
        private static MaterialMetadata ReadMaterialMetadata(String data)
        {
            return ReadMaterialMetadata(JObject.Parse(data));
        }

        /// <summary>
        /// The face owns one background region, which is deserialized with the flag true. Every
        /// entry of "Regions" is deserialized with false and added in array order, each with -1 as
        /// the position argument.
        /// </summary>
        public static ConstructionFace ReadConstructionFace(Construction faceOwner, JToken data)
        {
            var constructionFace = new ConstructionFace(faceOwner, true);
            constructionFace.BackgroundRegion = RegionDeserializer.DeserializeRegion((JObject)data["Background"], true);

            JArray jRegions = data["Regions"].ToObject<JArray>();
            foreach (JToken jRegion in jRegions)
            {
                constructionFace.AddRegion(RegionDeserializer.DeserializeRegion((JObject)jRegion, false), -1);
            }


            return constructionFace;
        }

        /// <summary>
        /// An area string that cannot be parsed gives Area.Empty, not an exception. "transform" is
        /// a numeric array that is passed as a double[] to AffineTransform, so its length must be
        /// one that the constructor accepts.
        /// </summary>
        public static void ReadGenericRegionParameters(JObject jObject, out Area area, out AffineTransform transform, out Distance2 startingPoint)
        {
            var shape = IndexedShape.TryParseFromString(jObject["area"].ToObject<string>());
            
            if (shape == null)
                area = Area.Empty;
            else
                area = shape.GetArea();

            transform = new AffineTransform(jObject["transform"].ToObject<JArray>().ToObject<List<Double>>().ToArray());

            startingPoint = jObject.ReadLength2("startingPoint");
        }

        /// <summary>
        /// Parses the text and delegates to the JObject overload.
        /// </summary>
        public static Shared.DataModel.RoomObjectData.SaniMetadata ReadSaniMetadata(string data)
        {
            return ReadSaniMetadata(JObject.Parse(data));
        }

        /// <summary>
        /// "Description" is a serialized multilingual container, while "Name" and "TypeDescription"
        /// are kept as plain strings. "GlobalID" is read here and is not part of the tile or
        /// material metadata.
        /// </summary>
        public static Shared.DataModel.RoomObjectData.SaniMetadata ReadSaniMetadata(JObject mainObject)
        {
            // Metadata
            JObject jMeta = mainObject["Metadata"].ToObject<JObject>();

            String objectID = jMeta["ObjectID"].ToObject<String>();
            String globalID = jMeta["GlobalID"].ToObject<String>();
            String name = jMeta["Name"].ToObject<String>();
            MultilingualStringContainer description = MultilingualStringContainer.Deserialize(jMeta["Description"].ToObject<String>());
            String brandID = jMeta["BrandID"].ToObject<String>();
            String manufacturer = jMeta["Brand"].ToObject<String>();
            String orderNumber = jMeta["OrderNumber"].ToObject<String>();
            String series = jMeta["Series"].ToObject<String>();
            String seriesID = jMeta["SeriesID"].ToObject<String>();
            String typeDescription = jMeta["TypeDescription"].ToObject<String>();
            String price = jMeta["Price"].ToObject<String>();


            return new Shared.DataModel.RoomObjectData.SaniMetadata(objectID, globalID, name, description, brandID, manufacturer, seriesID, series, typeDescription, orderNumber, price);
        }

        /// <summary>
        /// Unlike the native-unit tile readers, the mounting height and the "x;y;z" dimensions are
        /// in millimetres. For example, "600;400;900" becomes 600 by 400 by 900 mm. "PivotLocation"
        /// is kept as a plain number.
        /// </summary>
        public static ParsedSaniObjectParameters ReadDefaultSaniParameters(String data)
        {
            JObject mainObject = JObject.Parse(data);

            Distance mountingHeight = Distance.FromMM(mainObject["MountingHeight"].ToObject<Single>());
            Single pivotLocationMultiplier = mainObject["PivotLocation"].ToObject<Single>();
            bool isSymmetric = mainObject["IsSymmetric"].ToObject<bool>();

            Distance3 defaultDimensions = Distance3.FromMM(StringToFloat3(mainObject["Dimensions"].ToObject<String>()));


            return new ParsedSaniObjectParameters(mountingHeight, pivotLocationMultiplier, defaultDimensions, isSymmetric);
        }

        #region HELPER METHODS

        /// <summary>
        /// Recursive node reader. A node with "geometries" becomes a group of its children, and any
        /// other keys on that node are ignored. Any other node is a leaf that needs "coords",
        /// "indexes" and "normals", and may have "texCoords" (an empty array if absent) and
        /// "material" (a null material if absent).
        /// </summary>
        private static IGeometry ProcessJSONGeometry(JToken token)
        {
            var geometries = token["geometries"];
            if (geometries != null)
            {
                var jGeometries = new List<IGeometry>();

                // The direct cast throws if "geometries" is present but is not an array.
                var ja = (JArray)geometries;
                foreach (JToken jGeometry in ja)
                {
                    jGeometries.Add(ProcessJSONGeometry(jGeometry));
                }

                var geom = new GeometryGroup(jGeometries);
                return geom;
            }

            // coordinates
            JArray jCoordinates = (JArray)token["coords"];
            var coordinates = new List<Float3>();
            foreach (JToken jCoordinate in jCoordinates)
            {
                var coordinateString = jCoordinate.ToObject<String>();
                coordinates.Add(StringToFloat3(coordinateString));
            }

            // indices
            JArray jIndices = (JArray)token["indexes"];
            var indices = new List<Int32>();
            foreach (JToken jIndex in jIndices)
            {
                int i = jIndex.ToObject<Int32>();
                indices.Add(i);
            }

            // normals
            JArray jNormals = (JArray)token["normals"];
            var normals = new List<Float3>();
            foreach (JToken jNortmal in jNormals)
            {
                var normalString = jNortmal.ToObject<String>();
                normals.Add(StringToFloat3(normalString));
            }

            // texCoords
            JArray jTexCoords = (JArray)token["texCoords"];
            var texcoords = new List<Float2>();
            if (jTexCoords != null)
            {
                foreach (JToken jTexCoord in jTexCoords)
                {
                    var texCoordsString = jTexCoord.ToObject<String>();
                    String[] texCoord = texCoordsString.Split(';');
                    // Each texture coordinate is a "u;v" string; for example "0.5;1" becomes (0.5,
                    // 1).
                    texcoords.Add(new Float2(Single.Parse(texCoord[0], CultureInfo.InvariantCulture), Single.Parse(texCoord[1], CultureInfo.InvariantCulture)));
                }
            }
            // Arrays are passed as read, with no check that the counts match between coordinates,
            // normals and texture coordinates, or that the indices are in range.
            var geometry = new TriangleMesh(coordinates.ToArray(), normals.ToArray(), texcoords.ToArray(), indices.ToArray(), false);

            JObject material = (JObject)token["material"];

            Material mat = ProcessJSONMaterial(material);

            // Texture maps are read only when the node has a "material", because
            // ProcessJSONMaterial otherwise returns null.
            if (material != null)
                AddTextureDescriptors(material, mat, mapPath => new SaniTextureDescriptor(mapPath));

            var materialObj = new MaterialObject(geometry, mat);

            return materialObj;
        }


        /// <summary>
        /// Returns null for a missing material. Otherwise "diffuse-color" is required, and each
        /// optional scalar key is copied only when present, so absent keys leave no entry in the
        /// material's dictionaries.
        /// </summary>
        private static Material ProcessJSONMaterial(JObject jMaterial)
        {
            if (jMaterial == null)
                return null;

            var mat = new Material();

            var diffuseColor =  ToColor(jMaterial["diffuse-color"].ToObject<String>());

            mat.Color["diffuse"] = diffuseColor;

            if (jMaterial["specular"] != null) mat.Float["specular"] = jMaterial["specular"].ToObject<Single>();
            if (jMaterial["preset"] != null) mat.String["preset"] = jMaterial["preset"].ToObject<String>();
            if (jMaterial["reflectivity"] != null) mat.Float["reflectivity"] = jMaterial["reflectivity"].ToObject<Single>();
            if (jMaterial["glossiness"] != null) mat.Float["glossiness"] = jMaterial["glossiness"].ToObject<Single>();
            if (jMaterial["transparency"] != null) mat.Float["transparency"] = jMaterial["transparency"].ToObject<Single>();

            return mat;
        }

        /// <summary>
        /// Maps JSON map keys to texture slots: diffuse, displacement, bump and reflection keep
        /// their names, while "glossiness-map" fills the "glossy" slot. The factory decides which
        /// descriptor type wraps each path, and only the maps that are present are set.
        /// </summary>
        private static void AddTextureDescriptors<T>(JObject jMaterial, Material material, Func<string, T> createDescriptior) where T : ITextureDescriptor
        {
            if (jMaterial["diffuse-map"] != null) material.Texture["diffuse"] = createDescriptior(jMaterial["diffuse-map"].ToObject<String>());
            if (jMaterial["displacement-map"] != null) material.Texture["displacement"] = createDescriptior(jMaterial["displacement-map"].ToObject<String>());
            if (jMaterial["glossiness-map"] != null) material.Texture["glossy"] = createDescriptior(jMaterial["glossiness-map"].ToObject<String>());
            if (jMaterial["bump-map"] != null) material.Texture["bump"] = createDescriptior(jMaterial["bump-map"].ToObject<String>());
            if (jMaterial["reflection-map"] != null) material.Texture["reflection"] = createDescriptior(jMaterial["reflection-map"].ToObject<String>());
        }

        /// <summary>
        /// Expects exactly four "r;g;b;a" parts on a 0–255 scale and divides each by 255. For
        /// example, "255;128;0;255" gives (1, 0.50196, 0, 1). Any other part count throws
        /// InvalidOperationException, and a part that is not a number makes Single.Parse throw.
        /// </summary>
        private static Float4 ToColor(String input)
        {
            String[] components = input.Split(';');

            if (components.Count() != 4)
            {
                throw new InvalidOperationException("This is not a color component");
            }

            float r = Single.Parse(components[0], CultureInfo.InvariantCulture) / 255;
            float g = Single.Parse(components[1], CultureInfo.InvariantCulture) / 255;
            float b = Single.Parse(components[2], CultureInfo.InvariantCulture) / 255;
            float a = Single.Parse(components[3], CultureInfo.InvariantCulture) / 255;

            return new Float4(r, g, b, a);
        }

        /// <summary>
        /// The invariant culture makes '.' the decimal separator whatever the machine's locale. For
        /// example, "1.5;2;-3" gives (1.5, 2, -3). Parts after the third are ignored, and fewer
        /// than three make the indexing throw.
        /// </summary>
        private static Float3 StringToFloat3(String input)
        {
            String[] components = input.Split(';');
            return new Float3(Single.Parse(components[0], CultureInfo.InvariantCulture),
                              Single.Parse(components[1], CultureInfo.InvariantCulture),
                              Single.Parse(components[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Same parsing as StringToFloat3 but with two parts; for example, "0.25;4" gives (0.25,
        /// 4).
        /// </summary>
        private static Float2 StringToFloat2(String input)
        {
            String[] components = input.Split(';');
            return new Float2(Single.Parse(components[0], CultureInfo.InvariantCulture),
                              Single.Parse(components[1], CultureInfo.InvariantCulture));
        }

        #endregion

        // pins
        private static Punkt[] ReadJSONPinsNative(JObject mainObject)
        {
            // pins
            JArray jPins = mainObject["Pins"].ToObject<JArray>();

            // Native form of ReadJSONPins: each vector is read with the ReadFloat3 extension
            // instead of an "x;y;z" string, and both enums go through Json.NET conversion instead
            // of Enum.Parse. Each entry must be a JSON object for the casts to succeed.
            var ret = new List<Punkt>();
            foreach (JToken jPin in jPins)
            {
                Float3 location = ((JObject)jPin).ReadFloat3("location");
                Float3 ortX = ((JObject)jPin).ReadFloat3("ortX");
                Float3 ortZ = ((JObject)jPin).ReadFloat3("ortZ");

                Punkt.PunktType connectionType = jPin["connectionPointType"].ToObject<Punkt.PunktType>();
                Int32 connectionCategoryID = jPin["connectionId"].ToObject<Int32>();
                Punkt.ConnectionType ctype = jPin["type"].ToObject<Punkt.ConnectionType>();
                ret.Add(new Punkt(location, ortX, ortZ, connectionType, connectionCategoryID, ctype));
            }
            return ret.ToArray();
        }

    }

}
