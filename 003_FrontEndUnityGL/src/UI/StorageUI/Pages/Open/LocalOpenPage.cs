/*
 * Browses room files in local device storage. Enabled shows the browser with an empty list and a
 * cleared name, hides the shared error panel and then requests the real list. GetProvider roots
 * storage in a Rooms folder under persistentDataPath and creates that folder when it is missing.
 */
using System.IO;
using FrontEnd.UnityGL.Interaction.Storage;
using Priteza.WP;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Open
{
    public class LocalOpenPage : AbstractFileBrowserPage
    {
        public UnityEngine.GameObject LocalStorageUnavailableBanner;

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
            // Clearing first keeps rows from an earlier visit from showing while the asynchronous
            // refresh runs.
            FileBrowser.DisplayFileList(new FileData[] {});
            FileBrowser.FileNameInput.value = string.Empty;
            FileBrowser.DisableBrowserButton(FileBrowser.OpenButton);
            GenericParameters.ErrorPanelObject.SetActive(false);
            RefreshFileList();
        }

        internal override IFileSaveProvider GetProvider()
        {
            var roomsPath = UnityEngine.Application.persistentDataPath + "/Rooms/";
            if (!Directory.Exists(roomsPath))
            {
                Directory.CreateDirectory(roomsPath);
            }
            return new LocalFileStorageSaveProvider(roomsPath);
        }
    }
}
