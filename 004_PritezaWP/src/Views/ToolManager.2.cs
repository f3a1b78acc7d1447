/*
 * Typed tool manager that owns two sets of behaviors: the static ones, taken from the view on
 * activation, and the replaceable children. It wires both to the shared event bus and context and
 * activates them. After that it calls OnAfterActivate on all of them, and selection changes route
 * into the base class's OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Annotations;

namespace Priteza.WP.Views
{
	public abstract class ToolManager<TView> : ToolManager where TView : ViewBase<TView>
	{
		internal abstract void ReplaceBehaviors(params ToolBehaviorBase[] tools);
	}

	public class ToolManager<TView, TBehavior> : ToolManager<TView> where TView : ViewBase<TView> where TBehavior : ToolBehaviorBase<TView>
	{
		private ToolContext<TView> _context;
		/// <summary>
		/// Returns a fresh copy each time, so loops over it are not disturbed when _children
		/// changes.
		/// </summary>
		protected TBehavior[] Children { get { return _children.ToArray(); } }
		protected TBehavior[] StaticBehaviors { get { return _staticBehaviors.ToArray(); } }
		protected ToolContext<TView> Context
		{
			get
			{
				if (_context == null)
					throw new InvalidOperationException("Tool must be activated.");
				return _context;
			}
			// Every assignment subscribes to SelectionChanged again, through the manager's
			// weak-event Handle.
			private set
			{
				_context = value;
				_context.SelectionManager.SelectionChanged.SubscribeTo(this, OnSelectionChanged);
			}
		}

		private List<TBehavior> _staticBehaviors;
		private readonly List<TBehavior> _children;

		public ToolManager(params TBehavior[] children)
		{
			// Copies the array, so later changes to the caller's array do not affect the list.
			_children = new List<TBehavior>(children);
			for (int i = 0; i < _children.Count; i++)
			{
				ProcessAddedChild(i);
			}
		}

		/// <summary>
		/// Order: fetch the static behaviors, set Context (which subscribes to selection), give
		/// each static behavior the bus and activate it, activate the children, and then call
		/// OnAfterActivate on all behaviors, static ones first.
		/// </summary>
		public void OnActivate([NotNull] ToolContext<TView> context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			_staticBehaviors = GetStaticBehaviors(context).ToList();
			Context = context;
			foreach (var behavior in _staticBehaviors)
			{
				behavior.SetBus(EventBus);
				behavior.Activate(context);
			}

			foreach (var behavior in Children)
			{
				behavior.Activate(context);
			}

			foreach (var behavior in GetAllBehaviors())
			{
				behavior.OnAfterActivate();
			}
		}

		protected virtual void OnChildAdded(TBehavior child)
		{
		}

		protected virtual IEnumerable<TBehavior> GetStaticBehaviors(ToolContext<TView> context)
		{
			return context.View.GetStaticBehaviors().Cast<TBehavior>();
		}

		/// <summary>
		/// Deactivates the current children, swaps in the new ones, gives each the bus and context,
		/// and then calls OnAfterActivate on the new children only. Static behaviors are not
		/// touched.
		/// </summary>
		private void ToolChangeRequest(IEnumerable<TBehavior> newTools)
		{
			foreach (var child in Children)
			{
				child.OnDeactivate();
			}

			_children.Clear();
			_children.AddRange(newTools);

			for (int i = 0; i < _children.Count; i++)
			{
				ProcessAddedChild(i);
			}

			foreach (var behavior in _children)
			{
				behavior.OnAfterActivate();
			}
		}

		private void ProcessAddedChild(int childIndex)
		{
			TBehavior child = Children[childIndex];
			child.SetBus(EventBus);
			child.Activate(Context);
			OnChildAdded(child);
		}

		/// <summary>
		/// Static behaviors come before children. Until OnActivate sets _staticBehaviors it is
		/// null, and Concat throws ArgumentNullException.
		/// </summary>
		public override IEnumerable<ToolBehaviorBase> GetAllBehaviors()
		{
			return _staticBehaviors.Concat(Children).Cast<ToolBehaviorBase>();
		}
		protected override ToolContext ToolContext { get { return Context; } }

		internal override void ReplaceBehaviors(params ToolBehaviorBase[] tools)
		{
			// Cast runs lazily, so a tool of the wrong type throws InvalidCastException during
			// AddRange, after the old children are already deactivated and the list cleared.
			ToolChangeRequest(tools.Cast<TBehavior>());
		}
	}

}
