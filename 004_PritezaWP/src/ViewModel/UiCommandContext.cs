/*
 * Gathers the framework, the shared UI state and a clipboard manager into one object that commands
 * receive. The view properties read the UI state on every access, so they always return whichever
 * views the state currently holds. The clipboard is created last because it is handed this
 * context, and the framework and state must already be set when that happens.
 */
using System;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.ViewModel
{
	public class UiCommandContext
	{
		private readonly Framework _framework;

		public Framework Framework => _framework;

		public UiState UiState { get; private set; }

		public ClipboardManager Clipboard { get; private set; }

		/// <summary>
		/// returns command input listner of the target view
		/// </summary>
		public IInputEventsListener GetInputEventsListener(IView view)
		{
			// Matches by reference identity, checking the main view before the navigation view;
			// any other view throws instead of returning null.
			if(ReferenceEquals(view, CurrentView))
				return CurrentView;
			if (ReferenceEquals(view, CurrentNavigationView))
				return CurrentNavigationView;
			throw new InvalidOperationException("Target view is not recognized!");
		}

		public IView2D CurrentView2D => UiState.ActiveView2D;

		public IView3D CurrentView3D => UiState.ActiveView3D;

		public IView CurrentView => UiState.ActiveView;

		public IView2D CurrentNavigationView => UiState.ActiveNavigationView;

		public WP.Commands.CommandsManager CommandsManager => (WP.Commands.CommandsManager)_framework.CommandsAcceptor;

		public UiCommandContext(Framework framework, UiState state)
		{
			_framework = framework;
			UiState = state;
			Clipboard = new ClipboardManager(framework, this);
		}
	}
}
