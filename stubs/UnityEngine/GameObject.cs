// Stands in for Unity's UnityEngine.GameObject: a named node of the scene that holds components,
// always a Transform first, and an active flag that its children inherit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private readonly List<Component> _components = new List<Component>();
		private bool _activeSelf = true;

		public GameObject()
			: this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.Attach(this);
			_components.Add(transform);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components)
			: this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get; }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		internal IReadOnlyList<Component> Components { get { return _components; } }

		/// <summary>
		/// Set by DontDestroyOnLoad on a root object.
		/// </summary>
		internal bool KeepOnLoad { get; set; }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Activating runs Awake and OnEnable on the scripts of this object and of its active children
		/// that become active in the hierarchy; deactivating runs OnDisable and stops their coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActiveInHierarchyChanged(this, was);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		/// <summary>
		/// Finds an active GameObject by name, or by a path of names from a root object
		/// ("Parent/Child"; a leading '/' only allows roots).
		/// </summary>
		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			bool rootOnly = name.StartsWith("/");
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!rootOnly || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds a component and, first, the components its [RequireComponent] attributes ask for. On an
		/// object active in the hierarchy a script gets Awake and OnEnable at once (during a scene
		/// load they wait until the scene is built).
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
			{
				foreach (Type t in req.Types)
				{
					if (GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			_components.Remove(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>()
		{
			return _components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		/// <summary>
		/// The first T on this object or its descendants, depth first; inactive objects count only
		/// when asked for.
		/// </summary>
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			found.AddRange(go._components.OfType<T>());
			foreach (Transform child in go.transform)
			{
				CollectInChildren(child.gameObject, includeInactive, found);
			}
		}

		/// <summary>
		/// The first T on this object or its ancestors.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		/// <summary>
		/// Calls every method of that name on the scripts of this object (disabled ones too) that takes
		/// no argument or one the value fits. An inactive object receives nothing.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.IsDestroyed)
				{
					received |= Messages.Send(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// SendMessage to this object and all its active descendants.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
			{
				received |= Messages.Send(mb, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}
	}
}
