using FrontEnd.UnityGL.Interaction.Storage;
using Priteza.WP;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Save
{
    /// <summary>
    /// Save page of the browser build: the room goes to the hosting page, which offers it as a
    /// download under the typed name.
    /// </summary>
    public class WebPlayerSavePage : AbstractFileBrowserPage
    {
        public override string PageIconSpriteName
        {
            get { return "SaveToDesktop"; }
        }

        public override string PageName
        {
            get { return Localization.Get("UI_SAVE_WEB_BROWSER"); }
        }

        protected override void Enabled()
        {
            FileBrowser.gameObject.SetActive(true);
            FileBrowser.DisplayFileList(new FileData[0]);
            GenericParameters.ErrorPanelObject.SetActive(false);
            FileBrowser.FileNameInput.value = string.Empty;
        }

        internal override IFileSaveProvider GetProvider()
        {
            return new WebPlayerFileStorageSaveProvider();
        }
    }
}
