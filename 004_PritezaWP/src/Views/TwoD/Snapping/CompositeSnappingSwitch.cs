/*
 * Ties several snapping switches with the same name together, so one write to Enabled reaches
 * every child, while reading Enabled reports the first child's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class CompositeSnappingSwitch : ISnappingSwitch
	{
		private readonly List<ISnappingSwitch> _children = new();

		public CompositeSnappingSwitch(string name, IEnumerable<ISnappingSwitch> children)
		{
			// Name is set before the loop because Add checks each child against it; a child with a
			// different name throws ArgumentException during construction.
			Name = name;

			foreach (var child in children)
				Add(child);
		}

		private void Add(ISnappingSwitch snappingSwitch)
		{
			if (snappingSwitch.Name != Name)
			{
				throw new ArgumentException();
			}

			_children.Add(snappingSwitch);
		}

		public string Name { get; private set; }

		public bool Enabled
		{
			get
			{
				// With no children, First throws InvalidOperationException.
				return _children.First().Enabled;
			}
			set
			{
				foreach (var s in _children)
				{
					s.Enabled = value;
				}
			}
		}
	}
}
