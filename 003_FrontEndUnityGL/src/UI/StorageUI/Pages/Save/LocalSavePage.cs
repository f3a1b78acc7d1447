/*
 * Saves rooms to a "Rooms" folder under Application.persistentDataPath through the shared
 * file-browser page base. Enabled shows the browser with an empty list, hides the error panel and
 * clears the name before RefreshFileList runs. GetProvider makes sure the folder exists and
 * returns a new provider for it on each call.
 */
using System.IO;
using FrontEnd.UnityGL.Interaction.Storage;
using UnityEngine;
using Priteza.WP;


namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Save
{
    public class LocalSavePage : AbstractFileBrowserPage
    {
        public GameObject LocalStorageUnavailableBanner;

        public override string PageIconSpriteName
        {
            get { return "SaveToDesktop"; }
        }

        public override string PageName
        {
            get { return Localization.Get("UI_SAVE_LOCAL_DEVICE"); }
        }

        protected override void Enabled()
        {
            FileBrowser.gameObject.SetActive(true);
            FileBrowser.DisplayFileList(new FileData[0]);
            
            GenericParameters.ErrorPanelObject.SetActive(false);
            FileBrowser.FileNameInput.value = string.Empty;
            RefreshFileList();
        }

        internal override IFileSaveProvider GetProvider()
        {

            // Creates the folder on first use, so the provider is never handed a missing
            // directory.
            string path = Application.persistentDataPath + "/Rooms/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return new LocalFileStorageSaveProvider(path);
        }
    }
}
