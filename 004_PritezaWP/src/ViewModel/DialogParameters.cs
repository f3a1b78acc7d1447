/*
 * Holds the settings passed to DisplayDialog: a DialogType, a title, text, three button captions
 * and three Action callbacks. Captions default to localized OK, Cancel and No at construction, and
 * callbacks stay null unless set.
 */
using System;

namespace Priteza.WP.ViewModel
{
	public class DialogParameters
	{
		public DialogType Type;
		public string DialogTitle;
		public string DialogText;

		public string DialogConfirmButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_OK");
		public string DialogCancelButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_CANCEL");
		public string DialogNoButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_NO");

		public Action DialogConfirmAction;
		public Action DialogCancelAction;
		public Action DialogNoAction;

		public enum DialogType
		{
			Message,
			Confirmation,
			YesNoCancel
		}
	}
}
