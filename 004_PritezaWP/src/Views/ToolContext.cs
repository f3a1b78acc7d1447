/*
 * Gives tools access to the framework's room, command acceptor, selection and update managers, and
 * to the UI adapter and view. The framework-backed properties are read through _framework on every
 * access, so they always reflect its current state. The generic subclass supplies the typed View
 * and exposes it as the untyped WeakView.
 */
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using GalmeRel;

namespace Priteza.WP.Views
{
	public abstract class ToolContext
	{
		private readonly Framework _framework;

		protected ToolContext(Framework framework, IUiAdapter uiAdapter)
		{
			_framework = framework;
			UiAdapter = uiAdapter;
		}

		public Framework Framework { get { return _framework; } }
		public Room Room
		{
			get { return _framework.Room; }
		}

		public ICommandsAcceptor CommandsAcceptor
		{
			get { return _framework.CommandsAcceptor; }
		}

		public ISelectionManager SelectionManager
		{
			get { return _framework.SelectionManager; }
		}

		public IUpdatesManager UpdatesManager
		{
			get { return _framework.UpdatesManager; }
		}

		public IUiAdapter UiAdapter { get; set; }

		public abstract IView WeakView { get; }

		public bool IsSelectionLocked { get; set; }

		public bool IsOneFingerOffsetLocked { get; set; }

		/// <summary>
		/// Virtual so contexts can intercept cursor changes. The default forwards to the current
		/// UiAdapter.
		/// </summary>
		public virtual void SetCursor(Cursor cursor)
		{
			UiAdapter.SetCursor(cursor);
		}
	}

	public class ToolContext<TView> : ToolContext where TView : ViewBase<TView>
	{
		public ToolContext(Framework framework, IUiAdapter uiAdapter, TView view)
			: base(framework, uiAdapter)
		{
			View = view;
		}

		public TView View { get; private set; }

		public override IView WeakView { get { return View; } }
	}
}
