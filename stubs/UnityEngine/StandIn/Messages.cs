// Part of the Unity stand-in (not a Unity type): calls a script's message methods by name, as Unity
// does, whatever their access; an exception is logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>
		/// The methods of that name declared by the most derived class (below MonoBehaviour) that has any.
		/// </summary>
		private static MethodInfo[] Find(Type type, string name)
		{
			if (!_cache.TryGetValue((type, name), out MethodInfo[] methods))
			{
				methods = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					methods = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
					if (methods.Length > 0)
					{
						break;
					}
				}
				_cache[(type, name)] = methods;
			}
			return methods;
		}

		/// <summary>
		/// Calls the parameterless message method if the script has one; one returning an IEnumerator
		/// (such as IEnumerator Start) runs as a coroutine.
		/// </summary>
		public static bool Invoke(MonoBehaviour mb, string name)
		{
			MethodInfo method = Find(mb.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null)
			{
				return false;
			}
			Call(mb, method, null);
			return true;
		}

		/// <summary>
		/// SendMessage: a one-parameter overload that takes the value, else a parameterless one, else
		/// a one-parameter overload given null.
		/// </summary>
		public static bool Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			MethodInfo withValue = methods.FirstOrDefault(m => m.GetParameters().Length == 1
				&& value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			MethodInfo without = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (withValue != null)
			{
				Call(mb, withValue, new[] { value });
				return true;
			}
			if (without != null)
			{
				Call(mb, without, null);
				return true;
			}
			MethodInfo any = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
			if (any != null && value == null)
			{
				Type p = any.GetParameters()[0].ParameterType;
				Call(mb, any, new[] { p.IsValueType ? Activator.CreateInstance(p) : null });
				return true;
			}
			return false;
		}

		private static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
