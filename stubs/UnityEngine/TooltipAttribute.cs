// Stands in for Unity's UnityEngine.TooltipAttribute: an editor tooltip for a field (no effect).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}

		public string tooltip { get; }
	}
}
