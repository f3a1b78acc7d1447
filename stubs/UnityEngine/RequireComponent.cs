// Stands in for Unity's UnityEngine.RequireComponent: AddComponent adds the named components first
// when the object lacks them.
using System;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
			: this(requiredComponent, null, null)
		{
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
			: this(requiredComponent, requiredComponent2, null)
		{
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			Types = new[] { requiredComponent, requiredComponent2, requiredComponent3 }.Where(t => t != null).ToArray();
		}

		internal Type[] Types { get; }
	}
}
