/*
 * Base controller for a storage page that drives a FileBrowserUI against an IFileSaveProvider
 * chosen by the subclass. Initialize must run before the page is enabled. It resolves the helper
 * and Frontend and shows either Save or Open depending on the callback's type. On enable, wiring
 * is deferred to the end of the frame, then browser events and the frontend's save-data weak event
 * are hooked and the subclass's Enabled hook runs. OnDisable undoes this wiring and hides the
 * browser. Saving takes two steps: the Save button asks the frontend for data, which later arrives
 * in SaveFile, while open, rename and delete act on the name currently typed in FileNameInput.
 */
using System.Collections;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.Interaction.Storage;
using System.Linq;
using Priteza.WP;
using Priteza.WP.Shared;
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages
{
    public abstract class AbstractFileBrowserPage : UnityEngine.MonoBehaviour, IStoragePage, IWeakEventHandleOwner
    {
        protected GenericParameters GenericParameters;
        /// <summary>
        /// Only one of the typed callbacks below is non-null for a given callback: SaveFile calls
        /// _saveCallbacks and OpenFile calls _openCallbacks.
        /// </summary>
        private StorageCallbackBase _callbackBase;
        private SaveRoomUICallbacks _saveCallbacks;
        private OpenRoomUICallbacks _openCallbacks;

        protected FileBrowserUI FileBrowser;
        protected Frontend Frontend;

        private UiHelper _helper;
        private IFileSaveProvider _provider;
        /// <summary>
        /// Subscription to the save-data weak event, created in DelayedEnable and disposed in
        /// OnDisable.
        /// </summary>
        private System.IDisposable _weakEventDelegate;

        public abstract string PageIconSpriteName { get; }

        public abstract string PageName { get; }

        protected abstract void Enabled();

        /// <summary>
        /// Called once, at the end of Initialize.
        /// </summary>
        internal abstract IFileSaveProvider GetProvider();

        /// <summary>
        /// Must be called before the page is first enabled, because DelayedEnable and every handler
        /// use FileBrowser, Frontend and _provider, which are set here.
        /// </summary>
        public void Initialize(StorageCallbackBase callback, GenericParameters genericParameters,
                               FileBrowserUI fileBrowser)
        {
            Handle = new WeakEventHandle();

            // Finds the scene object named "UI Root" by name, so that object must exist and carry
            // a UiHelper.
            _helper = UnityEngine.GameObject.Find("UI Root").GetComponent<UiHelper>();
            Frontend = _helper.GetFrontend();
            FileBrowser = fileBrowser;
            GenericParameters = genericParameters;

            _callbackBase = callback;

            // If the callback is of neither type, the visibility of the Save and Open buttons is
            // left as it was.
            _saveCallbacks = callback as SaveRoomUICallbacks;
            if (_saveCallbacks != null)
            {
                FileBrowser.OpenButton.gameObject.SetActive(false);
                FileBrowser.SaveButton.gameObject.SetActive(true);
            }

            _openCallbacks = callback as OpenRoomUICallbacks;
            if (_openCallbacks != null)
            {
                FileBrowser.SaveButton.gameObject.SetActive(false);
                FileBrowser.OpenButton.gameObject.SetActive(true);
            }

            // Runs last so that a subclass's GetProvider can rely on the fields set above.
            _provider = GetProvider();
        }

        public WeakEventHandle Handle { get; private set; }

        public void OnEnable()
        {
            // OnEnable only schedules DelayedEnable, so no handlers are attached during the frame
            // in which the page is enabled.
            StartCoroutine(DelayedEnable());
        }

        private IEnumerator DelayedEnable()
        {
            yield return new UnityEngine.WaitForEndOfFrame();

            // SaveFile receives the data and preview that the frontend delivers through this
            // event.
            _weakEventDelegate = this.SubscribeTo<System.Action<byte[], ITexture>>(
                Frontend.Proxy.WeakEvents.SaveUI.SaveDataToFileEvent, SaveFile);
            FileBrowser.SaveButtonClicked += OnSaveButtonClick;
            FileBrowser.CancelButtonClicked += OnCancelButtonClick;
            FileBrowser.RenameButtonClicked += OnRenameButtonClick;
            FileBrowser.DeleteButtonClicked += OnDeleteButtonClick;
            FileBrowser.FileNameInputChanged += OnFileNameInputChanged;
            FileBrowser.FileSelectionChanged += OnFileSelectionChanged;
            FileBrowser.RenameConfirmClicked += OnRenameConfirmed;
            FileBrowser.RenameCancelClicked += OnRenamedCanceled;
            FileBrowser.OpenButtonClicked += OpenFile;

            // All three buttons start disabled until OnFileNameInputChanged sees a usable name,
            // and Enabled runs afterwards so a subclass can change these states.
            FileBrowser.DisableBrowserButton(FileBrowser.SaveButton);
            FileBrowser.DisableBrowserButton(FileBrowser.RenameButton);
            FileBrowser.DisableBrowserButton(FileBrowser.DeleteButton);
            Enabled();
        }

        /// <summary>
        /// Checks run in this order. An unchanged name just closes the dialog. An empty name or a
        /// name that already exists shows a message and keeps the dialog open. Otherwise the
        /// provider renames the file and, when done, closes the dialog, reloads the list and clears
        /// the name. For example, renaming "a" to "a" closes the dialog without touching storage.
        /// </summary>
        private void OnRenameConfirmed(string s)
        {
            if (FileBrowser.FileNameInput.value == s)
            {
                FileBrowser.HideRenameDialog();
                return;
            }
            if (string.IsNullOrEmpty(s))
            {
                _helper.DisplayDialog(new DialogParameters
                {
                    Type = DialogParameters.DialogType.Message,
                    DialogConfirmAction = () => { _helper.HideDialog(); },
                    DialogCancelButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_OK"),
                    DialogTitle = Priteza.WP.Localization.Get("UI_SAVE_RENAME_INPUT_EMPTY_TITLE"),
                    DialogText = Priteza.WP.Localization.Get("UI_SAVE_RENAME_INPUT_EMPTY_TEXT")
                });
                return;
            }
            if (_provider.FileExists(s))
            {
                _helper.DisplayDialog(new DialogParameters
                {
                    Type = DialogParameters.DialogType.Message,
                    DialogConfirmAction = () =>
                    {
                        _helper.HideDialog();
                    },
                    DialogCancelButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_OK"),
                    DialogTitle = Priteza.WP.Localization.Get("UI_SAVE_RENAME_FILE_EXISTS_TITLE"),
                    DialogText = Priteza.WP.Localization.Get("UI_SAVE_RENAME_FILE_EXISTS_TEXT")
                });
                return;
            }
            _provider.RenameFile(FileBrowser.FileNameInput.value, s, () =>
            {
                FileBrowser.HideRenameDialog();
                RefreshFileList();
                FileBrowser.FileNameInput.value = string.Empty;
            });
        }

        private void OnRenamedCanceled()
        {
            FileBrowser.HideRenameDialog();
        }

        private void OnFileSelectionChanged(FileData fileData)
        {
            FileBrowser.FileNameInput.value = fileData.Name;
        }

        /// <summary>
        /// Save needs only a non-empty name, while Open, Rename and Delete need a name the provider
        /// already has. If "room" exists, typing "room" enables all four buttons, but typing "roo"
        /// leaves only Save enabled.
        /// </summary>
        private void OnFileNameInputChanged(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                FileBrowser.DisableBrowserButton(FileBrowser.SaveButton);
            }
            else
            {
                FileBrowser.EnableBrowserButton(FileBrowser.SaveButton);
            }

            if (!_provider.FileExists(s))
            {
                FileBrowser.DisableBrowserButton(FileBrowser.OpenButton);
                FileBrowser.DisableBrowserButton(FileBrowser.RenameButton);
                FileBrowser.DisableBrowserButton(FileBrowser.DeleteButton);
            }

            if (_provider.FileExists(s))
            {
                FileBrowser.EnableBrowserButton(FileBrowser.OpenButton);
                FileBrowser.EnableBrowserButton(FileBrowser.RenameButton);
                FileBrowser.EnableBrowserButton(FileBrowser.DeleteButton);
            }
        }

        /// <summary>
        /// Does nothing when the typed name does not exist. Otherwise it shows the processing panel
        /// behind a yes/no dialog. No hides both, and Yes deletes the file, then refreshes the list
        /// and clears the name once the provider reports back.
        /// </summary>
        private void OnDeleteButtonClick()
        {
            if (_provider.FileExists(FileBrowser.FileNameInput.value))
            {
                FileBrowser.ProcessPanel.SetActive(true);
                FileBrowser.ProcessPanelTextLocalizationComponent.key = "UI_SAVE_PROCESSING";
                // Turning the localize component off and on makes it apply the new key. The
                // loading and saving texts below use the same pattern.
                FileBrowser.ProcessPanelTextLocalizationComponent.enabled = false;
                FileBrowser.ProcessPanelTextLocalizationComponent.enabled = true;
                _helper.DisplayDialog(new DialogParameters
                    {
                        Type = DialogParameters.DialogType.Confirmation,
                        DialogCancelAction = () =>
                        {
                            _helper.HideDialog();
                            FileBrowser.ProcessPanel.SetActive(false);
                        },
                        DialogCancelButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_NO"),
                        DialogConfirmButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_YES"),
                        DialogConfirmAction = () =>
                        {
                            _helper.HideDialog();
                            _provider.DeleteFile(FileBrowser.FileNameInput.value, () =>
                            {
                                RefreshFileList();
                                FileBrowser.ProcessPanel.SetActive(false);
                                FileBrowser.FileNameInput.value = string.Empty;
                            });
                        },
                        DialogTitle = Priteza.WP.Localization.Get("UI_SAVE_DELETE_FILE_CONFIRM_TITLE"),
                        DialogText = Priteza.WP.Localization.Get("UI_SAVE_DELETE_FILE_CONFIRM_TEXT")
                    });
            }
        }

        private void OnRenameButtonClick()
        {
            FileBrowser.ShowRenameDialog();
        }

        private void OnCancelButtonClick()
        {
            _callbackBase.CancelCallback();
        }

        /// <summary>
        /// Removes every handler added in DelayedEnable, drops the weak-event subscriptions, hides
        /// the browser and lets the subclass clean up through Disabled.
        /// </summary>
        public void OnDisable()
        {
            FileBrowser.SaveButtonClicked -= OnSaveButtonClick;
            FileBrowser.CancelButtonClicked -= OnCancelButtonClick;
            FileBrowser.RenameButtonClicked -= OnRenameButtonClick;
            FileBrowser.DeleteButtonClicked -= OnDeleteButtonClick;
            FileBrowser.FileNameInputChanged -= OnFileNameInputChanged;
            FileBrowser.FileSelectionChanged -= OnFileSelectionChanged;
            FileBrowser.RenameConfirmClicked -= OnRenameConfirmed;
            FileBrowser.RenameCancelClicked -= OnRenamedCanceled;
            FileBrowser.OpenButtonClicked -= OpenFile;

            Handle.UnsubscribeAll();
            _weakEventDelegate.Dispose();
            FileBrowser.gameObject.SetActive(false);
            Disabled();
        }

        protected virtual void Disabled() { }

        /// <summary>
        /// The processing panel is hidden straight away if the typed file is missing. Otherwise it
        /// stays up until the provider returns the bytes, which are handed to the open callback.
        /// </summary>
        public void OpenFile()
        {
            FileBrowser.ProcessPanel.SetActive(true);
            FileBrowser.ProcessPanelTextLocalizationComponent.key = "UI_SAVE_LOADING";
            FileBrowser.ProcessPanelTextLocalizationComponent.enabled = false;
            FileBrowser.ProcessPanelTextLocalizationComponent.enabled = true;
            if (_provider.FileExists(FileBrowser.FileNameInput.value))
            {
                _provider.OpenFile(FileBrowser.FileNameInput.value, bytes =>
                {
                    FileBrowser.ProcessPanel.SetActive(false);
                    _openCallbacks.OpenCallback(bytes);
                });
            }
            else
            {
                FileBrowser.ProcessPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Only asks the frontend for the data to save, and first asks for confirmation when the
        /// typed name already exists. Either way, the data comes back through SaveFile.
        /// </summary>
        public void OnSaveButtonClick()
        {
            if (_provider.FileExists(FileBrowser.FileNameInput.value))
            {
                _helper.DisplayDialog(new DialogParameters
                    {
                        Type = DialogParameters.DialogType.Confirmation,
                        DialogCancelAction = _helper.HideDialog,
                        DialogCancelButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_NO"),
                        DialogConfirmButtonText = Priteza.WP.Localization.Get("UI_MESSAGEBOX_BUTTON_YES"),
                        DialogConfirmAction = () =>
                        {
                            _helper.HideDialog();
                            Frontend.Proxy.Actions.SaveUI.OnSaveButtonClick();
                        },
                        DialogTitle = Priteza.WP.Localization.Get("UI_SAVE_FILE_EXISTS_TITLE"),
                        DialogText = Priteza.WP.Localization.Get("UI_SAVE_FILE_EXISTS_TEXT")
                    });
                return;
            }

            Frontend.Proxy.Actions.SaveUI.OnSaveButtonClick();
        }

        /// <summary>
        /// The preview is cast to CoreTexture and its Image is what gets stored. Once the provider
        /// finishes, an Android toast shows the localized message with %name% replaced by the typed
        /// name, for example "room1", and then the save callback runs.
        /// </summary>
        private void SaveFile(byte[] data, ITexture preview)
        {
            FileBrowser.ProcessPanel.SetActive(true);
            FileBrowser.ProcessPanelTextLocalizationComponent.key = "UI_SAVE_SAVING";
            FileBrowser.ProcessPanelTextLocalizationComponent.enabled = false;
            FileBrowser.ProcessPanelTextLocalizationComponent.enabled = true;
            _provider.SaveFile(FileBrowser.FileNameInput.value, data, ((CoreTexture) preview).Image, () =>
            {
                FileBrowser.ProcessPanel.SetActive(false);
                Prime31.EtceteraAndroid.showToast(Priteza.WP.Localization.Get("UI_NOTIFICATION_PROJECT_SAVED")
                                                        .Replace("%name%", FileBrowser.FileNameInput.value), false);
                _saveCallbacks.SaveCallback();
            });
        }

        /// <summary>
        /// Asynchronous: the rows are replaced only when the provider calls back with the file
        /// list.
        /// </summary>
        protected void RefreshFileList()
        {
            _provider.GetAvailableFiles(files => FileBrowser.DisplayFileList(files.ToArray()));
        }
    }
}
