/*
 * Writes a Document to a stream as an encrypted zip archive with two entries: "package.data" holds
 * only the raw bytes of the format GUID, and "room.data" holds indented UTF-8 JSON with the
 * document metadata and the serialized room. SerializeRoom gives every wall, the floor and each
 * mural, aperture, room object and roof bevel an integer id. It collects them in one map that
 * BindingSerializer then uses to refer to bound objects by id. The archive is built in a
 * MemoryStream, rewound, passed to SaveEncryption, and the encrypted result is copied to the
 * caller's stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Utils.Encryption;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Serialization
{
	public static class DocumentSerializer
	{
		/// <summary>
		/// The same GUID is written twice: as raw bytes in package.data and as a string under
		/// "format_id" in room.data.
		/// </summary>
		public static readonly Guid DocumentFormatId = new Guid("{5402E4D8-D3F2-4F29-8E7E-F0DF74DA006C}");
		static readonly byte[] DocumentFormatIdBytes = DocumentFormatId.ToByteArray();

		public static void SerializeDocument(Document document, Stream outputStream)
		{
			if (document == null) { throw new ArgumentNullException("document"); }
			if (outputStream == null) { throw new ArgumentNullException("outputStream"); }

			// The caller's document is changed here: its format version is forced to 1.0, and an
			// empty GUID is replaced, so later saves of the same object reuse that GUID.
			document.FormatVersion = new Version(1, 0);
			if (document.DocumentGuid == Guid.Empty) { document.DocumentGuid = Guid.NewGuid(); }

			var ms = new MemoryStream();
			var zipStream = new ZipOutputStream(ms);
			var zipEntry = new ZipEntry("package.data");
			zipEntry.DateTime = DateTime.Now;

			zipStream.PutNextEntry(zipEntry);
			// Guid.ToByteArray yields 16 bytes, so this entry is exactly 16 bytes long.
			zipStream.Write(DocumentFormatIdBytes, 0, DocumentFormatIdBytes.Length);
			zipStream.CloseEntry();

			JObject globalSettingsJObject = new JObject();
			globalSettingsJObject["format_id"] = DocumentFormatId.ToString();
			globalSettingsJObject["author"] = document.AuthorName;
			globalSettingsJObject["guid"] = document.DocumentGuid.ToString();
			globalSettingsJObject["name"] = document.DocumentName;
            globalSettingsJObject["room"] = SerializeRoom(document.Room);

			var jsonByteArray = Encoding.UTF8.GetBytes(globalSettingsJObject.ToString(Formatting.Indented));

			zipEntry = new ZipEntry("room.data") { DateTime = DateTime.Now };
			zipStream.PutNextEntry(zipEntry);

			zipStream.Write(jsonByteArray, 0, jsonByteArray.Length);

			zipStream.CloseEntry();
			// Finish writes the zip central directory without closing the MemoryStream, so the
			// buffer holds a complete archive that can still be read.
			zipStream.Finish();
			zipStream.Flush();

			// Encrypt is handed the MemoryStream itself, so it must start reading from the
			// beginning.
			ms.Position = 0;

			var encrypted = new SaveEncryption().Encrypt(ms);

			StreamUtils.Copy(encrypted,outputStream,new byte[4096]);

			// The zip stream and the buffer are disposed only after the encrypted data has been
			// copied to the output.
			zipStream.Close();
			zipStream.Dispose();
			ms.Dispose();
		}

		public static JObject SerializeRoom(Room room)
		{
			// Walls are keyed by reference, not Equals, to their index in direct order.
			// ToDictionary throws if the same wall instance is enumerated twice.
			var wallIds = room.EnumerateWallsInDirectOrder()
				.WithIndices()
				.ToDictionary(t => t.Item, t => t.Index,ReferenceEqualityComparer<Wall>.Instance);

			// The map is widened to object keys so the floor, murals, apertures, objects and
			// bevels can join it. Add throws on a duplicate key.
			Dictionary<object, int> idMap = wallIds.ToDictionary(t => (object)t.Key, t => t.Value);

			var wallsJObject = new JObject();
			// Each wall's id is the property name of its JSON entry, written in invariant culture.
			foreach (var wall in room.EnumerateWallsInDirectOrder().Select(t => new { Index = wallIds[t], Wall = SerializeWall(t) }))
			{
				wallsJObject[wall.Index.ToString(CultureInfo.InvariantCulture)] = wall.Wall;
			}

			var wallKnotsJArray = new JArray();
			foreach (var wallKnot in room.EnumerateKnots())
			{
				// Any knot that is not a WallKnot1 is given order 2 and cast to WallKnot2 below.
				int type = (wallKnot is WallKnot1) ? 1 : 2;
				JObject o = SerializeWallKnot(wallKnot);
				o["order"] = type;

				if (type == 1)
				{
					var realKnot = (WallKnot1)wallKnot;
					// Records, by reference comparison, whether this knot is its wall's EndKnot
					// rather than its other end.
					bool isEndKnot = ReferenceEquals(realKnot, realKnot.Wall.EndKnot);
					int wallId = wallIds[realKnot.Wall];

					o["isEndKnot"] = isEndKnot;
					o["wallId"] = wallId;
				}
				else if (type == 2)
				{
					var realKnot = (WallKnot2)wallKnot;
					// Both neighbouring walls must be among the enumerated walls, or the lookup
					// throws KeyNotFoundException.
					var prevWallId = wallIds[realKnot.PreviousWall];
					var nextWallId = wallIds[realKnot.NextWall];
					o["previousWallId"] = prevWallId;
					o["nextWallId"] = nextWallId;
				}
				else
				{
					throw new NotSupportedException();
				}

				wallKnotsJArray.Add(o);
			}

			// Ids after the walls continue from the last wall id. With walls numbered 0 to 3, the
			// floor gets 4 and the first mural 5. With no walls, the floor gets 0.
			int idGenerator = 0;

			if (wallIds.Count > 0)
			{
				idGenerator = wallIds.Last().Value;
				idGenerator++;
			}

			idMap.Add(room.Floor, idGenerator);
			JObject floorJObject = SerializeFloor(room.Floor, idGenerator);

			var blocksJObject = new JArray();
			var freeMuralsJObject = new JArray();
			var sanitaryMuralsJObject = new JArray();

			// A mural that is none of the three handled types still uses up an id and enters
			// idMap, but no JSON is written for it.
			foreach (var mural in room.Murals)
			{
				idGenerator++;
				idMap.Add(mural, idGenerator);

				var block = mural as Block;
				if (block != null)
				{
					blocksJObject.Add(SerializeBlock(block, idGenerator));
					continue;
				}

				var sanitaryMural = mural as SanitaryMural;
				if (sanitaryMural != null)
				{
					sanitaryMuralsJObject.Add(SerializeSanitaryMural(sanitaryMural, idGenerator));
					continue;
				}

				var freeMural = mural as FreeMural;
				if (freeMural != null)
				{
					freeMuralsJObject.Add(SerializeFreeMural(freeMural, idGenerator));
					continue;
				}
			}

			var apertures = new JArray();
			foreach (var aperture in room.Apertures)
			{
				idGenerator ++;
				idMap.Add(aperture, idGenerator);
				apertures.Add(SerializeAperture(aperture, idGenerator));
			}

			var roomObjects = new JArray();

			foreach (var roomObject in room.Objects)
			{
				idGenerator ++;
				idMap.Add(roomObject, idGenerator);
				roomObjects.Add(SerializeRoomObject(roomObject, idGenerator));
			}

			var roofBevels = new JArray();

			foreach (var roofBevel in room.RoofBevels)
			{
				idGenerator ++;
				idMap.Add(roofBevel, idGenerator);
				roofBevels.Add(SerializeRoofBevel(roofBevel, idGenerator));
			}

			// Bindings are serialized last, once every object they may reference has an id in
			// idMap.
			var bindingSerializer = new BindingSerializer(idMap);
			var bindings = new JArray();
			foreach (var binding in room.Bindings)
			{
				bindings.Add(bindingSerializer.SerializeBinding(binding));
			}

			JObject roomData = new JObject
			{
				["wall-height"] = room.WallHeight.ToString(),
				["walls"] = wallsJObject,
				["floor"] = floorJObject,
				["wall-knots"] = wallKnotsJArray,
				["blocks"] = blocksJObject,
				["sanitaryMurals"] = sanitaryMuralsJObject,
				["freeMurals"] = freeMuralsJObject,
				["apertures"] = apertures,
				["roomObjects"] = roomObjects,
				["roofBevels"] = roofBevels,
				["bindings"] = bindings
			};

			return roomData;
		}

		private static JObject SerializeAperture(Aperture aperture, int id)
		{
			var jApertureData = new JObject();
            
			jApertureData["id"] = id;
			// Only the catalog identifiers of the aperture's data are stored here, not the data
			// itself.
			jApertureData["db_objectId"] = aperture.Data.Metadata.OrderNumber;
			jApertureData["db_vendorId"] = aperture.Data.Metadata.ManufacturerId;
			jApertureData.WriteLength("mountingDepth", aperture.MountingDepth);
			jApertureData["openingDirection"] = JToken.FromObject(aperture.OpeningDirection);
			jApertureData["hingesDirection"] = JToken.FromObject(aperture.HingesDirection);
			jApertureData["position"] = SerializeBoxObjectPositionInfo(aperture.Position);

			// The front and back halves use the same layout: FrontFace, BackFace and an array of
			// SideFaces.
			var sideFacesJArray = new JArray();
			foreach (var face in aperture.FrontHalf.SideFaces)
			{
				sideFacesJArray.Add(Writers.JSONWriter.WriteConstructionFace(face));
			}
			jApertureData["frontHalfAperture"] = new JObject();
			jApertureData["frontHalfAperture"]["FrontFace"] = Writers.JSONWriter.WriteConstructionFace(aperture.FrontHalf.FrontFace);
			jApertureData["frontHalfAperture"]["BackFace"] = Writers.JSONWriter.WriteConstructionFace(aperture.FrontHalf.BackFace);
			jApertureData["frontHalfAperture"]["SideFaces"] = sideFacesJArray;

			sideFacesJArray = new JArray();
			foreach (var face in aperture.BackHalf.SideFaces)
			{
				sideFacesJArray.Add(Writers.JSONWriter.WriteConstructionFace(face));
			}
			jApertureData["backHalfAperture"] = new JObject();
			jApertureData["backHalfAperture"]["FrontFace"] = Writers.JSONWriter.WriteConstructionFace(aperture.BackHalf.FrontFace);
			jApertureData["backHalfAperture"]["BackFace"] = Writers.JSONWriter.WriteConstructionFace(aperture.BackHalf.BackFace);
			jApertureData["backHalfAperture"]["SideFaces"] = sideFacesJArray;

			return jApertureData;

		}

		/// <summary>
		/// Unlike apertures, room objects store their full Data through JSONWriter.
		/// </summary>
		private static JObject SerializeRoomObject(RoomObject roomObject, int id)
		{
			JObject data = new JObject
			{
				["id"] = id,
				["Data"] = Writers.JSONWriter.WriteRoomObjectData(roomObject.Data),
				["position"] = SerializeBoxObjectPositionInfo(roomObject.Position)
			};

			return data;
		}

		private static JObject SerializeRoofBevel(RoofBevel roofBevel, int id)
		{
			JObject o = new JObject();
			o["id"] = id;

			o.WriteLength("distanceFromWallTop", roofBevel.DistanceFromWallTop);
			o.WriteAngle("angle", roofBevel.Angle);

			o["BackFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.BackFace);
			o["FrontFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.FrontFace);
			o["LeftBackFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.LeftBackFace);
			o["LeftFrontFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.LeftFrontFace);
			o["RightBackFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.RightBackFace);
			o["RightFrontFace"] = Writers.JSONWriter.WriteConstructionFace(roofBevel.RightFrontFace);

			return o;
		}

		/// <summary>
		/// Holds the fields shared by every mural kind; Block adds nothing to them.
		/// </summary>
		private static JObject SerializeGenericMuralParameters(Mural mural, int id)
		{
			JObject data = new JObject
			{
				["id"] = id,
				["position"] = SerializeBoxObjectPositionInfo(mural.Position),
				["name"] = mural.Metadata.Name,
				["orderNumber"] = mural.Metadata.OrderNumber,
				["TopFace"] = Writers.JSONWriter.WriteConstructionFace(mural.TopFace),
				["BottomFace"] = Writers.JSONWriter.WriteConstructionFace(mural.BottomFace)
			};

			var facesJArray = new JArray();
			foreach (var face in mural.Faces)
			{
				facesJArray.Add(Writers.JSONWriter.WriteConstructionFace(face));
			}
			data["Faces"] = facesJArray;

			return data;
		}

		private static JObject SerializeBlock(Block mural, int id)
		{
			return SerializeGenericMuralParameters(mural, id);
		}

		private static JObject SerializeFreeMural(FreeMural mural, int id)
		{
			JObject data = SerializeGenericMuralParameters(mural, id);
			// The mural outline is stored as the string form of an IndexedShape.
			data["Area"] = IndexedShape.FromShape(mural.MuralShape).ToString();
			return data;
		}

		/// <summary>
		/// On top of the shared fields and outline, a sanitary mural stores its inner shape, its
		/// size values and its corner-cut flag.
		/// </summary>
		private static JObject SerializeSanitaryMural(SanitaryMural mural, int id)
		{
			JObject data = SerializeGenericMuralParameters(mural, id);
			data["Area"] = IndexedShape.FromShape(mural.MuralShape).ToString();
			data["InnerArea"] = IndexedShape.FromShape(mural.InnerShape).ToString();
			data.WriteFloat("MuralSize", mural.MuralSize);
			data.WriteFloat("SegmentLength", mural.SegmentLength);
			data.WriteFloat("Height", mural.Height);
			data["CutCorners"] = mural.CutCorners;
			return data;
		}

		private static JObject SerializeBoxObjectPositionInfo(BoxObjectPositionInfo info)
		{
			JObject data = new JObject();

			data.WriteAngle("rotation", info.Rotation);
			data.WriteLength3("location", info.Location);
			data.WriteLength3("scale", info.Scale);

			return data;
		}

		/// <summary>
		/// A wall gets no "id" field; its id is the key it is stored under in the "walls" object.
		/// </summary>
		private static JObject SerializeWall(Wall wall)
		{
			JObject wallData = new JObject();
			wallData.WriteLength("thickness", wall.Thickness);
			wallData["FrontFace"] = Writers.JSONWriter.WriteConstructionFace(wall.FrontFace);
			wallData["BackFace"] = Writers.JSONWriter.WriteConstructionFace(wall.BackFace);
			return wallData;
		}

		private static JObject SerializeFloor(Floor floor, int id)
		{
			JObject data = new JObject
			{
				["id"] = id,
				["Face"] = Writers.JSONWriter.WriteConstructionFace(floor.Face)
			};

			return data;
		}

		/// <summary>
		/// Only the location is written here; SerializeRoom adds the order and the links to walls.
		/// </summary>
		private static JObject SerializeWallKnot(WallKnot knot)
		{
			JObject knotData = new JObject();
			knotData.WriteLength2("location", knot.Location);
			return knotData;
		}
	}
}
