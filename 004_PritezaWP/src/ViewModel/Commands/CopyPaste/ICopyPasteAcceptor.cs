/*
 * Copy turns a source object from a view and room into ClipboardData; Paste applies that data in a
 * command context; CanAcceptCurrent tests an object against a UI state.
 */
using Priteza.WP.Annotations;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;

namespace Priteza.WP.ViewModel.Commands.CopyPaste
{
    public interface ICopyPasteAcceptor
    {
        void Paste(UiCommandContext activeContext, ClipboardData copiedObject);

        ClipboardData Copy(IView view, Room room, UiState activeContext, object sourceObject, object copiedObject);

        bool CanAcceptCurrent(object @object, UiState state);
    }
}
