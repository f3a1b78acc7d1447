// Stands in for NGUI's EventDelegate: one entry of a widget's callback list (onClick, onChange,
// onSubmit, onFinished), either a C# callback or a method of a script named as a string.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly MonoBehaviour _target;
	private readonly string _methodName;
	private readonly Callback _callback;

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	/// <summary>
	/// Calls the target's method of that name (whatever its access) when executed.
	/// </summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		_target = target;
		_methodName = methodName;
	}

	public MonoBehaviour target { get { return _target; } }

	public string methodName { get { return _methodName; } }

	/// <summary>
	/// Removed from its list once it has run.
	/// </summary>
	public bool oneShot { get; set; }

	/// <summary>
	/// Runs the callback, or the named method (parameters it takes get their default values).
	/// Returns false if there is nothing to call: no callback, or a destroyed target or missing method.
	/// </summary>
	public bool Execute()
	{
		if (_callback != null)
		{
			_callback();
			return true;
		}
		if (_target == null || string.IsNullOrEmpty(_methodName))
		{
			return false;
		}
		MethodInfo method = FindMethod(_target.GetType(), _methodName);
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + _target.GetType().Name + " has no method " + _methodName);
			return false;
		}
		object[] args = method.GetParameters()
			.Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
			.ToArray();
		method.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, args, null);
		return true;
	}

	/// <summary>
	/// A parameterless method is preferred; the most derived class declaring the name wins.
	/// </summary>
	internal static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo[] methods = t.GetMethods(MethodFlags | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
			if (methods.Length > 0)
			{
				return methods.FirstOrDefault(m => m.GetParameters().Length == 0) ?? methods[0];
			}
		}
		return null;
	}

	/// <summary>
	/// A copy for a cloned object: a named method moves to the clone's script that stands for
	/// the original target.
	/// </summary>
	internal EventDelegate CloneFor(Func<object, object> remap)
	{
		EventDelegate copy = _callback != null
			? new EventDelegate(_callback)
			: new EventDelegate(remap(_target) as MonoBehaviour ?? _target, _methodName);
		copy.oneShot = oneShot;
		return copy;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate del)
	{
		return list.Remove(del);
	}

	/// <summary>
	/// Runs every entry in order. An entry may change the list while it runs (clear it, add to
	/// it): the walk goes on from the entry after the one that ran, as long as that one is still
	/// in its place; one-shot entries are dropped after running.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		int i = 0;
		while (i < list.Count)
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				i++;
				continue;
			}
			del.Execute();
			if (i >= list.Count)
			{
				break;
			}
			if (list[i] != del)
			{
				continue;
			}
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			i++;
		}
	}

	public override string ToString()
	{
		return _callback != null ? _callback.Method.Name : (_target != null ? _target.GetType().Name : "null") + "/" + _methodName;
	}
}
