/*
 * Exports the current floor plan as a PDF into the device documents folder and shows a preview of
 * it. The host calls Initialize first, which hides the shared file browser and stores the save
 * callback that the export needs. OnEnable clears the project name field and asks the frontend for
 * a preview texture of size 1024, shown when it arrives. OnExportButtonClick renders the plan at
 * 297 by 210 millimetres, writes the bytes as the project name plus ".pdf", reports the resulting
 * path in a toast and then calls the save callback.
 */
using System;
using System.IO;
using FrontEnd.UnityGL.Interaction.Core;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.ViewModel;
using GalmeRel.Measurements;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Save
{
    public class FloorPlanSavePage : MonoBehaviour, IStoragePage
    {
        public UITexture PreviewTexture;
        public UIInput ProjectNameInput;

        private FrontEnd.UnityGL.Interaction.Storage.PriteZa360StorageSaveProvider _priteza360Provider;
        private Frontend _frontend;
        private UiHelper _helper;
        private SaveRoomUICallbacks _callback;
        private GenericParameters _genericParameters;

        public string PageIconSpriteName
        {
            get { return "ExportPlan"; }
        }

        public string PageName
        {
            get { return Localization.Get("UI_SAVE_EXPORT_PROJECT_INFO"); }
        }


        /// <summary>
        /// Needs Initialize to have run first, because _genericParameters is only set there.
        /// </summary>
        public void OnEnable()
        {
            _priteza360Provider = FrontEnd.UnityGL.Interaction.Storage.PriteZa360StorageSaveProvider.Instance;
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();

            _frontend = _helper.GetFrontend();

            _genericParameters.ErrorPanelObject.SetActive(false);
            ProjectNameInput.value = string.Empty;
            // Removes every onSubmit delegate of the name input, so pressing submit in that field
            // invokes no handler.
            ProjectNameInput.onSubmit.Clear();

            // The preview arrives asynchronously; the cast to CoreTexture throws
            // InvalidCastException if the callback receives another texture type.
            _frontend.Proxy.Actions.SaveUI.GetFloorPlan(1024,tex =>
            {
                CoreTexture texture = (CoreTexture) tex;
                PreviewTexture.mainTexture = texture.Image;
            });
        }

        public void OnExportButtonClick(string projectName)
        {
            // An empty or null name exports nothing and gives no feedback.
            if(string.IsNullOrEmpty(projectName))
            {
                return;
            }


            // The rendered PDF is delivered as a MemoryStream in the callback; writing the file
            // and the toast happen only once it arrives.
            _frontend.Proxy.Actions.SaveUI.SaveFloorPlan(new Distance2(Distance.FromMM(297), Distance.FromMM(210)), delegate(MemoryStream stream)
                                                                                                             {
                                                                                                                 // Saves under the project name plus ".pdf"; the
                                                                                                                 // returned path is shown in the toast as %path%.
                                                                                                                 string path =
                                                                                                              Prime31.EtceteraAndroid.saveFileToDocuments(
                                                                                                                  projectName + ".pdf", stream.ToArray());
                                                 
                                                                                                             Prime31.EtceteraAndroid.showToast(Localization.Get("UI_NOTIFICATION_EXPORT_DONE").Replace("%name%", projectName).Replace("%path%", path), false);
                                                                                                             // Save callback comes after the file is written and
                                                                                                             // the toast is shown.
                                                                                                             _callback.SaveCallback();
                                                                                                             });
        }

        public void Initialize(StorageCallbackBase callback, GenericParameters genericParameters,
                               FileBrowserUI fileBrowser)
        {
            // This page has no file list, so the shared browser is hidden when the page is set up.
            fileBrowser.gameObject.SetActive(false);
            _callback = (SaveRoomUICallbacks) callback;
            _genericParameters = genericParameters;
        }
    }
}
