/*
 * Storage page contract: an icon sprite name, a page name, and Initialize taking a callback,
 * generic parameters and the file browser.
 */
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI.StorageUI
{
    internal interface IStoragePage
    {
        string PageIconSpriteName { get; }
        string PageName { get; }
        void Initialize(StorageCallbackBase callback, GenericParameters genericParameters, FileBrowserUI fileBrowser);
    }
}
