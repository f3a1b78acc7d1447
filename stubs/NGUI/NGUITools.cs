// Stands in for NGUI's NGUITools: adding a copy of a prefab under a parent, and destroying.
// Unity's copying of a prefab (Instantiate) is done here: the copy gets the same children and
// scripts, the scripts' fields copied as Unity copies serialized data (references into the
// prefab point into the copy, lists, arrays and the program's [Serializable] objects are copied), and its scripts wake
// only once the copy is complete and in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

public static class NGUITools
{
	private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>
	/// The engine's own base types, whose state a copy does not take over.
	/// </summary>
	private static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

	/// <summary>
	/// A copy of the prefab as the parent's last child, at the parent's origin, on its layer.
	/// The copy is active if the prefab is (a prefab kept under an inactive holder still is).
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var pairs = new List<KeyValuePair<Component, Component>>();
		GameObject go = CloneObject(prefab, map, pairs);
		go.name = prefab.name + "(Clone)";
		foreach (KeyValuePair<Component, Component> pair in pairs)
		{
			CopyFields(pair.Key, pair.Value, map);
		}
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.SetActive(prefab.activeSelf);
		return go;
	}

	/// <summary>
	/// Destroys an object; a GameObject leaves its parent at once, so a grid repositioned right
	/// after no longer counts it.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj is GameObject go)
		{
			go.transform.SetParent(null);
		}
		Object.Destroy(obj);
	}

	/// <summary>
	/// An inactive copy of the object and its children, with scripts of the same types (their
	/// fields not yet copied).
	/// </summary>
	private static GameObject CloneObject(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
	{
		var go = new GameObject(original.name);
		go.SetActive(false);
		go.layer = original.layer;
		go.tag = original.tag;
		map[original] = go;
		map[original.transform] = go.transform;
		var taken = new HashSet<Component>(ReferenceEqualityComparer.Instance) { go.transform };
		foreach (Component c in original.GetComponents<Component>())
		{
			if (c is Transform)
			{
				continue;
			}
			// A script added for another's [RequireComponent] may already be there.
			Component copy = go.GetComponents<Component>().FirstOrDefault(x => x.GetType() == c.GetType() && !taken.Contains(x))
				?? go.AddComponent(c.GetType());
			taken.Add(copy);
			map[c] = copy;
			pairs.Add(new KeyValuePair<Component, Component>(c, copy));
		}
		foreach (Transform child in original.transform)
		{
			GameObject childCopy = CloneObject(child.gameObject, map, pairs);
			childCopy.transform.SetParent(go.transform, false);
			childCopy.transform.localPosition = child.localPosition;
			childCopy.transform.localRotation = child.localRotation;
			childCopy.transform.localScale = child.localScale;
			childCopy.SetActive(child.gameObject.activeSelf);
		}
		return go;
	}

	private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
	{
		for (Type t = from.GetType(); t != null && !EngineBases.Contains(t); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(FieldFlags))
			{
				if (!f.IsInitOnly)
				{
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}
		if (from is Behaviour b)
		{
			((Behaviour)to).enabled = b.enabled;
		}
	}

	private static object CopyValue(object value, Dictionary<object, object> map)
	{
		if (value == null)
		{
			return null;
		}
		if (value is Object)
		{
			return map.TryGetValue(value, out object copy) ? copy : value;
		}
		if (value is EventDelegate del)
		{
			return del.CloneFor(o => o != null && map.TryGetValue(o, out object c) ? c : null);
		}
		Type type = value.GetType();
		if (type.IsArray)
		{
			var array = (Array)value;
			var arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
			}
			return arrayCopy;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			var list = (IList)Activator.CreateInstance(type);
			foreach (object item in (IList)value)
			{
				list.Add(CopyValue(item, map));
			}
			return list;
		}
		if (type.IsClass && type.IsSerializable && !(value is Delegate) && !(type.Namespace ?? "").StartsWith("System"))
		{
			object objCopy = RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FieldFlags))
				{
					f.SetValue(objCopy, CopyValue(f.GetValue(value), map));
				}
			}
			return objCopy;
		}
		return value;
	}
}
