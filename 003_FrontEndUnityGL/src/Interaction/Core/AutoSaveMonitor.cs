/*
 * Keeps a copy of the open document in PlayerPrefs and offers to restore it on start. Awake looks
 * for a stored copy whose format GUID matches the current serializer and, if there is one, asks
 * whether to load it; it then subscribes to three events. A content change marks the document
 * dirty, and Update turns the dirty flag into a serialization request once SaveIntervalSeconds
 * have passed since the last request. The bytes arrive later through the room-data event and are
 * stored then, while saving to a file or declining the restore deletes the stored copy.
 */
using System;
using Alpha;
using UnityEngine;
using FrontEnd.UnityGL.UI;
using Priteza.WP;
using Priteza.WP.Serialization;
using Priteza.WP.Utils.Logging;

namespace FrontEnd.UnityGL.Interaction.Core
{
    public class AutoSaveMonitor : MonoBehaviour, IWeakEventHandleOwner
    {
        private bool _documentInvalidated = false;
        private Frontend _frontend;
        private DateTime _lastAutosaveTime = DateTime.MinValue;

        public int SaveIntervalSeconds = 60;

        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            UiHelper uiHelper = UiHelper.Instance;
            _frontend = uiHelper.GetFrontend();
            string currentData = PlayerPrefs.GetString("autosave", String.Empty);
            string currentFormat = PlayerPrefs.GetString("autosave_format", String.Empty);

            // Both keys must be present; the Guid constructor throws if the stored format is not
            // GUID text, and a copy written in another document format is ignored.
            if (!String.IsNullOrEmpty(currentData) && !String.IsNullOrEmpty(currentFormat) && new Guid(currentFormat) == DocumentSerializer.DocumentFormatId)
            {
                uiHelper.DisplayDialog(
                    new Priteza.WP.ViewModel.DialogParameters
                    {
                        DialogCancelAction = () =>
                        {
                            uiHelper.HideDialog();
                            // Declining discards the stored copy so the question is not asked
                            // again.
                            DocumentSaved();
                        },
                        DialogCancelButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_NO"),
                        Type = Priteza.WP.ViewModel.DialogParameters.DialogType.Confirmation,
                        DialogConfirmAction = () =>
                        {
                            _frontend.Proxy.Actions.SaveUI.DeserializeRoom(Convert.FromBase64String(currentData));
                            uiHelper.HideDialog();
                            // Requests a new serialization so the stored copy reflects the freshly
                            // loaded room.
                            Autosave();
                            uiHelper.HideOverlayHelpElements();
                        },
                        DialogConfirmButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_YES"),
                        DialogText = Localization.Get("CORE_MESSAGEBOX_AUTO_SAVE_TEXT"),
                        DialogTitle = Localization.Get("CORE_MESSAGEBOX_AUTO_SAVE_TITLE")
                    }
                );
            }

            _frontend.Proxy.WeakEvents.SaveUI.SaveDataToFileEvent.Subscribe(
                Handle,
                (bytes, preview) =>
                {
                    DocumentSaved();
                });

            _frontend.Proxy.WeakEvents.Misc.DocumentContentsChanged.Subscribe(
                Handle,
                () =>
                {
                    DocumentInvalidated();
                });

            _frontend.Proxy.WeakEvents.SaveUI.RecieveRoomDataEvent.Subscribe(
                Handle,
                (room) =>
                {
                    StoreAutosaveData(room);
                });
        }

        private void DocumentSaved()
        {
            _documentInvalidated = false;
            PlayerPrefs.DeleteKey("autosave");
            PlayerPrefs.DeleteKey("autosave_format");
        }

        private void DocumentInvalidated()
        {
            _documentInvalidated = true;
        }

        /// <summary>
        /// Receives the bytes requested by Autosave and keeps them as base64 text next to the
        /// current format GUID, which Awake checks on the next start.
        /// </summary>
        private void StoreAutosaveData(byte[] roomData)
        {
            ViLogger.Debug("Document auto-saved at: " + DateTime.Now);
            PlayerPrefs.SetString("autosave", Convert.ToBase64String(roomData));
            PlayerPrefs.SetString("autosave_format", DocumentSerializer.DocumentFormatId.ToString());
        }

        public void Update()
        {
            if (!_documentInvalidated)
            {
                return;
            }

            // Because _lastAutosaveTime starts at DateTime.MinValue, the first change is saved on
            // the next frame; after that, with the default 60 s, a change made 30 s after an
            // autosave waits until more than 60 s have passed since it.
            if (DateTime.Now - _lastAutosaveTime > TimeSpan.FromSeconds(SaveIntervalSeconds))
            {
                Autosave();
            }
        }

        private void Autosave()
        {
            _lastAutosaveTime = DateTime.Now;
            _frontend.Proxy.Actions.SaveUI.RequestSerializedRoom();
            _documentInvalidated = false;
        }
    }
}
