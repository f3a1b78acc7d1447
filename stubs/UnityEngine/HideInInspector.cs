// Stands in for Unity's UnityEngine.HideInInspector: hides a field in the editor (no effect).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute
	{
	}
}
