using FrontEnd.UnityGL.Interaction.Storage;
using Priteza.WP;
using Priteza.WP.ViewModel;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Open
{
    /// <summary>
    /// Open page of the browser build: the hosting page shows its upload dialog and sends the
    /// chosen file back in pieces; there is no file list to browse.
    /// </summary>
    public class WebPlayerOpenPage : MonoBehaviour, IStoragePage
    {
        private OpenRoomUICallbacks _callbacks;
        private GenericParameters _genericParameters;
        private readonly WebPlayerFileStorageSaveProvider _provider = new WebPlayerFileStorageSaveProvider();

        public string PageIconSpriteName
        {
            get { return "SaveToDesktop"; }
        }

        public string PageName
        {
            get { return Localization.Get("UI_SAVE_WEB_BROWSER"); }
        }

        public void Initialize(StorageCallbackBase callback, GenericParameters genericParameters, FileBrowserUI fileBrowser)
        {
            fileBrowser.gameObject.SetActive(false);
            _callbacks = (OpenRoomUICallbacks) callback;
            _genericParameters = genericParameters;
        }

        public void OnEnable()
        {
            _genericParameters.ErrorPanelObject.SetActive(false);
        }

        public void OnUploadButtonClick()
        {
            _provider.OpenFile(string.Empty, bytes => _callbacks.OpenCallback(bytes));
        }
    }
}
