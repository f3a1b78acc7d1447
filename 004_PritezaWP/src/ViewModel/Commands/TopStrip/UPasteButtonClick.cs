/*
 * Pastes the clipboard's current content, throwing InvalidOperationException first when
 * CanPasteCurrent is false.
 */
using System;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class UPasteButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (!context.Clipboard.CanPasteCurrent) { throw new InvalidOperationException("Can't paste object!"); }

			context.Clipboard.Paste();
		}
	}
}
