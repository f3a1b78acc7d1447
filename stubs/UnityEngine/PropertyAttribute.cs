// Stands in for Unity's UnityEngine.PropertyAttribute: the base of attributes that change how the
// editor shows a field (no effect).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
