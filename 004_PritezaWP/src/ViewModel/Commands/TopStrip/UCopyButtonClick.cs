/*
 * Copies the current selection through the clipboard, throwing InvalidOperationException first if
 * CanCopySelection is false.
 */
using System;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class UCopyButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (!context.Clipboard.CanCopySelection) { throw new InvalidOperationException("Copy is now allowed!"); }

			context.Clipboard.Copy();
		}
	}
}
