// Stands in for NGUI's NGUIDebug: an on-screen debug log, here the Unity log.
using System.Linq;
using UnityEngine;

public static class NGUIDebug
{
	public static void Log(params object[] objs)
	{
		Debug.Log(string.Join(", ", objs.Select(o => o == null ? "null" : o.ToString())));
	}

	/// <summary>
	/// Clears the on-screen lines; the log stays.
	/// </summary>
	public static void Clear()
	{
	}
}
