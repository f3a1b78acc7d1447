/*
 * Converts bindings, each made of a parent end and a child end, to and from JSON, with the
 * data-model objects they point to replaced by integer ids from a shared map. Either constructor
 * takes that map in one direction and builds the inverse, then registers one processor per
 * supported parent or child type, keyed by the type's full name. Serializing writes "type" and
 * "dataModelId" for each end and lets that type's processor add its own fields. Deserializing
 * looks up the processor by the stored "type" string and rebuilds the end from the id map, so
 * stored type names must match the registered ones exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Serialization
{
	public class BindingSerializer
	{
		/// <summary>
		/// Values are BindingObjectProcessor&lt;T&gt; instances of differing T, stored as object
		/// and cast back in Find.
		/// </summary>
		private readonly Dictionary<string, object> _typeCollection = new Dictionary<string, object>();
		private readonly Dictionary<int, object> _idToObject;
		private readonly Dictionary<object, int> _objectToId;

		public BindingSerializer(Dictionary<object, int> objectIds)
		{
			_objectToId = objectIds;
			// The inverse map needs unique ids; ToDictionary throws ArgumentException if two
			// objects share an id.
			_idToObject = _objectToId.ToDictionary(t => t.Value, t => t.Key);
			RegisterTypes();
		}

		public BindingSerializer(Dictionary<int, object> objectIds)
		{
			_idToObject = objectIds;
			// Here the objects must be distinct, since each becomes a key of the inverse map.
			_objectToId = _idToObject.ToDictionary(t => t.Value, t => t.Key);
			RegisterTypes();
		}

		private void RegisterTypes()
		{
			RegisterChildType<ApertureBindingChild>((child, json) =>
				{
					JsonExtensions.WriteLength(json, "distanceToStart", child.DistanceToStart);
				},
				json => new ApertureBindingChild((Aperture)_idToObject[json["dataModelId"].ToObject<int>()])
				{
					DistanceToStart = JsonExtensions.ReadLength(json, "distanceToStart")
				});

			RegisterChildType<SanitaryMuralBindingChild>((child, json) =>
				{
					JsonExtensions.WriteLength3(json, "location", child.RelativeLocation);
					JsonExtensions.WriteAngle(json, "angle", child.RelativeAngle);
				},
				json =>
				{
					var dataModelId = json["dataModelId"].ToObject<int>();
					// The as cast yields null when the id maps to an object that is not a
					// SanitaryMural, whereas the other readers use direct casts that throw
					// InvalidCastException.
					var dataModelMural = _idToObject[dataModelId] as SanitaryMural;

					var mural = new SanitaryMuralBindingChild(dataModelMural);
					mural.RelativeLocation = JsonExtensions.ReadLength3(json, "location");
					mural.RelativeAngle = JsonExtensions.ReadAngle(json, "angle");
					return mural;
				});

			// A roof bevel child needs nothing beyond its type and dataModelId, so its writer adds
			// no fields.
			RegisterChildType<RoofBevelBindingChild>((child, json) =>
					{
					},
				json =>
				{
					var roofBevelBindingChild = new RoofBevelBindingChild((RoofBevel)_idToObject[json["dataModelId"].ToObject<int>()]);
					return roofBevelBindingChild;
				});

			RegisterChildType<RoomObjectBindingChild>((child, json) =>
				{
					JsonExtensions.WriteLength3(json, "location", child.RelativeLocation);
					JsonExtensions.WriteAngle(json, "angle", child.RelativeAngle);
				},
				json =>
				{
					var roomObject = new RoomObjectBindingChild((RoomObject) _idToObject[json["dataModelId"].ToObject<int>()])
					{
						RelativeLocation = JsonExtensions.ReadLength3(json, "location"),
						RelativeAngle = JsonExtensions.ReadAngle(json, "angle")
					};
					return roomObject;
				});

			RegisterChildType<RoomObjectPinBindingChild>((child, json) =>
				{
					// The pin is stored as its position in the item's Punkts list; IndexOf gives
					// -1 for a pin not in that list, and reading index -1 back throws.
					json.Add("punktIndex", child.Item.Data.Punkts.IndexOf(child.Pin));
					JsonExtensions.WriteLength3(json, "location", child.RelativeLocation);
					JsonExtensions.WriteAngle(json, "angle", child.RelativeAngle);
				},
				json =>
				{
					var roomObject = (RoomObject)_idToObject[json["dataModelId"].ToObject<int>()];
					// The index is resolved against the same object's Punkts list, so that list
					// must keep the same order between saving and loading.
					var pin = roomObject.Data.Punkts[json["punktIndex"].ToObject<int>()];
					var roomObjectPin = new RoomObjectPinBindingChild(roomObject, pin)
						{
							RelativeLocation = JsonExtensions.ReadLength3(json, "location"),
							RelativeAngle = JsonExtensions.ReadAngle(json, "angle")
						};
					return roomObjectPin;
				});

			RegisterParentType<WallBindingParent>((parent, json) =>
				{
				},
				json =>
				{
					var wallBinding = new WallBindingParent((Wall)_idToObject[json["dataModelId"].ToObject<int>()]);
					return wallBinding;
				});

			RegisterParentType<RoomObjectBindingParent>((parent, json) =>
				{
				},
				json =>
				{
					var roomObjectBinding = new RoomObjectBindingParent((RoomObject)_idToObject[json["dataModelId"].ToObject<int>()]);
					return roomObjectBinding;
				});

			RegisterParentType<RoomObjectSocketBindingParent>((parent, json) =>
				{
					// The socket is saved as an index into Punkts, the same way pins are, and is
					// resolved the same way on load.
					json.Add("punktIndex", parent.RoomObject.Data.Punkts.IndexOf(parent.Socket));
				},
				json =>
				{
					var roomObject = (RoomObject)_idToObject[json["dataModelId"].ToObject<int>()];
					var point = roomObject.Data.Punkts[json["punktIndex"].ToObject<int>()];
					var roomObjectSocketBinding = new RoomObjectSocketBindingParent(roomObject, point);
					return roomObjectSocketBinding;
				});
		}

		public JObject SerializeBinding(Binding binding)
		{
			var json = new JObject
				{
					{ "parent", SerializeParent(binding.Parent) },
					{ "child", SerializeChild(binding.Child) }
				};
			return json;
		}

		public Binding DeserializeBinding(JObject jObject)
		{
			// Find throws KeyNotFoundException for a type name with no registered processor.
			var parentProcessor = Find(jObject["parent"]["type"].ToObject<string>());
			var bindingParent = (BindingParent)parentProcessor.Deserialize(jObject["parent"].ToObject<JObject>());

			var childProcessor = Find(jObject["child"]["type"].ToObject<string>());
			var bindingChild = (BindingChild)childProcessor.Deserialize(jObject["child"].ToObject<JObject>());

			var binding = new Binding(bindingParent, bindingChild);
			return binding;
		}

		private JObject SerializeChild(BindingChild child)
		{
			var json = new JObject();

			var name = child.GetType().ToString();
			json["type"] = name;
			// The indexer throws KeyNotFoundException if the child's data-model object is not in
			// the id map.
			json["dataModelId"] = _objectToId[child.DataModelChild];

			var processor = Find(name);
			// The processor writes into the same JObject after type and id are set, so its extra
			// fields sit beside them.
			processor.Serialize(child, json);

			return json;
		}

		private JObject SerializeParent(BindingParent parent)
		{
			var json = new JObject();

			var name = parent.GetType().ToString();
			json["type"] = name;
			json["dataModelId"] = _objectToId[parent.DataModelParent];

			var processor = Find(name);
			processor.Serialize(parent, json);

			return json;
		}

		private interface IBindingObjectProcessor
		{
			void Serialize(object bindingObject, JObject jObject);
			object Deserialize(JObject jObject);
		}

		private class BindingObjectProcessor<T> : IBindingObjectProcessor
		{
			/// <summary>
			/// Kept as Delegate and called through DynamicInvoke, so a wrong runtime argument type
			/// shows up as an ArgumentException, and an exception thrown inside a delegate arrives
			/// wrapped in TargetInvocationException.
			/// </summary>
			private readonly Delegate _deserialize;
			private readonly Delegate _serialize;
			public readonly string TypeName;

			public BindingObjectProcessor(string name, Action<T, JObject> serialize, Func<JObject, T> deserialize)
			{
				TypeName = name;
				_serialize = serialize;
				_deserialize = deserialize;
			}

			public void Serialize(object bindingObject, JObject jObject)
			{
				_serialize.DynamicInvoke(bindingObject, jObject);
			}

			public object Deserialize(JObject jObject)
			{
				return _deserialize.DynamicInvoke(jObject);
			}
		}

		/// <summary>
		/// Both Register wrappers end in the same table; the constraints only limit which types
		/// each one accepts.
		/// </summary>
		private void RegisterParentType<T>(Action<T, JObject> serialize, Func<JObject, T> deserialize) where T : BindingParent
		{
			Register(serialize, deserialize);
		}

		private void RegisterChildType<T>(Action<T, JObject> serialize, Func<JObject, T> deserialize) where T : BindingChild
		{
			Register(serialize, deserialize);
		}

		private void Register<T>(Action<T, JObject> serialize, Func<JObject, T> deserialize)
		{
			var type = typeof(T);
			// Type.ToString gives the full type name, the same string SerializeChild and
			// SerializeParent write as "type".
			var file = type.ToString();
			// Add throws if a type is registered twice.
			_typeCollection.Add(file, new BindingObjectProcessor<T>(file, serialize, deserialize));
		}

		private IBindingObjectProcessor Find(string name)
		{
			return (IBindingObjectProcessor)_typeCollection[name];
		}
	}
}
