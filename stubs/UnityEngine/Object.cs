// Stands in for Unity's UnityEngine.Object: the base of everything the engine owns. As in Unity, an
// object that was destroyed compares equal to null.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";

		internal bool IsDestroyed { get; set; }

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// Destroys the object after the current Update loop: a GameObject with its children and
		/// components, a component alone, or an asset.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// Keeps a root GameObject (or a component's GameObject) alive when another scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.KeepOnLoad = true;
			}
		}

		/// <summary>
		/// The first enabled component of type T on an active GameObject, or null.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.Components)
				{
					if (c is T t && (!(c is Behaviour b) || b.enabled))
					{
						return t;
					}
				}
			}
			return null;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.IsDestroyed;
			bool bNull = b is null || b.IsDestroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
