using Alpha;
using UnityEngine;
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// On "UI Root": hands the panels the main Frontend and shows what the view model asks for
    /// but no panel handles itself: dialogs, the loading banner, the 2D or 3D UI, the main UI's
    /// visibility and the exit.
    /// </summary>
    public class UiHelper : MonoBehaviour, IWeakEventHandleOwner
    {
        public static UiHelper Instance { get; private set; }

        /// <summary>
        /// "Main Camera" when not set.
        /// </summary>
        public GameObject MainCamera;
        /// <summary>
        /// The Frontend on the main camera when not set.
        /// </summary>
        public Frontend Frontend;
        public MessageBox MessageBox;
        public LoadingWindow LoadingWindow;
        public GameObject FullScreenBlocker;
        public GameObject MainUI;
        public GameObject TwoDViewUI;
        public GameObject ThreeDViewUI;
        /// <summary>
        /// Help overlays closed whenever the user moves on (help tips, hints).
        /// </summary>
        public GameObject[] OverlayHelpElements = new GameObject[0];

        private bool _subscribed;

        public WeakEventHandle Handle { get; private set; }

        public bool FullScreenBlockerEnabled
        {
            get { return FullScreenBlocker != null && FullScreenBlocker.activeSelf; }
            set
            {
                if (FullScreenBlocker != null)
                    FullScreenBlocker.SetActive(value);
            }
        }

        public void Awake()
        {
            Instance = this;
            Handle = new WeakEventHandle();
            if (MainCamera == null)
                MainCamera = GameObject.Find("Main Camera");
        }

        public void Start()
        {
            GetFrontend();
        }

        public void OnDestroy()
        {
            Handle.UnsubscribeAll();
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// The Frontend is initialised on first use, so panels may ask for it in their Awake
        /// before the main camera's own Awake ran.
        /// </summary>
        public Frontend GetFrontend()
        {
            if (Frontend == null)
            {
                if (MainCamera == null)
                    MainCamera = GameObject.Find("Main Camera");
                Frontend = MainCamera.GetComponent<Frontend>();
            }

            Frontend.EnsureInitialized();
            if (!_subscribed)
            {
                _subscribed = true;
                Subscribe(Frontend.Proxy);
            }
            return Frontend;
        }

        private void Subscribe(UiProxy proxy)
        {
            var misc = proxy.WeakEvents.Misc;
            this.SubscribeTo(misc.RequestDialogDisplayEvent, DisplayDialog);
            this.SubscribeTo(misc.RequestHideDialogEvent, HideDialog);
            this.SubscribeTo(misc.RequestLoadingBannerDisplayEvent, ShowLoadingBanner);
            this.SubscribeTo(misc.RequestLoadingBannerHideEvent, HideLoadingBanner);
            this.SubscribeTo(misc.Show2DUi, () => Show3DUi(false));
            this.SubscribeTo(misc.Show3DUi, () => Show3DUi(true));
            this.SubscribeTo(misc.MainUiVisibilityChangedEvent, SetMainUiVisible);
            this.SubscribeTo(misc.ExitApplication, ExitApplication);
        }

        /// <summary>
        /// A message has one button, which runs the confirm action; a confirmation has confirm and
        /// cancel; yes-no-cancel has all three.
        /// </summary>
        public void DisplayDialog(DialogParameters parameters)
        {
            switch (parameters.Type)
            {
                case DialogParameters.DialogType.Message:
                    MessageBox.DisplayMessage(parameters.DialogTitle, parameters.DialogText,
                        parameters.DialogConfirmAction, parameters.DialogConfirmButtonText);
                    break;
                case DialogParameters.DialogType.Confirmation:
                    MessageBox.DisplayConfirmationDialog(parameters.DialogTitle, parameters.DialogText,
                        parameters.DialogConfirmAction, parameters.DialogCancelAction,
                        parameters.DialogConfirmButtonText, parameters.DialogCancelButtonText);
                    break;
                case DialogParameters.DialogType.YesNoCancel:
                    MessageBox.DisplayYesNoCancelDialog(parameters.DialogTitle, parameters.DialogText,
                        parameters.DialogConfirmAction, parameters.DialogNoAction, parameters.DialogCancelAction,
                        parameters.DialogConfirmButtonText, parameters.DialogNoButtonText, parameters.DialogCancelButtonText);
                    break;
            }
        }

        public void HideDialog()
        {
            MessageBox.HideDialog();
        }

        private void ShowLoadingBanner(string textLocalizationKey)
        {
            if (LoadingWindow == null)
                return;
            LoadingWindow.gameObject.SetActive(true);
            LoadingWindow.SetLocalizedText(textLocalizationKey);
        }

        private void HideLoadingBanner()
        {
            if (LoadingWindow != null)
                LoadingWindow.gameObject.SetActive(false);
        }

        public void HideOverlayHelpElements()
        {
            foreach (var element in OverlayHelpElements)
            {
                element.SetActive(false);
            }
        }

        private void Show3DUi(bool show3D)
        {
            if (TwoDViewUI != null)
                TwoDViewUI.SetActive(!show3D);
            if (ThreeDViewUI != null)
                ThreeDViewUI.SetActive(show3D);
        }

        private void SetMainUiVisible(bool visible)
        {
            if (MainUI != null)
                MainUI.SetActive(visible);
        }

        public void ExitApplication()
        {
            Application.Quit();
        }
    }
}
