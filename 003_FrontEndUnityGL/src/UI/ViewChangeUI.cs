using Alpha;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// The view switch buttons (floor, wall, 3D); the button of the view shown is held. They
    /// make room while the vendor and series list of the sidebrowser is open.
    /// </summary>
    public class ViewChangeUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public static ViewChangeUI Instance { get; private set; }

        /// <summary>
        /// The buttons hidden while the list is open.
        /// </summary>
        public GameObject Buttons;

        public GameObject FloorViewButton;
        public GameObject WallViewButton;
        public GameObject View3DButton;

        private Frontend _frontend;
        private UiHelper _helper;

        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Instance = this;
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
            _frontend.Proxy.WeakEvents.TopStrip.ViewChangedEvent.SubscribeTo(this, OnViewChanged);
        }

        public void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void VendorsSeriesListOpened()
        {
            if (Buttons != null)
                Buttons.SetActive(false);
        }

        public void VendorsSeriesListClosed()
        {
            if (Buttons != null)
                Buttons.SetActive(true);
        }

        private void OnViewChanged(UiState.ViewType viewType)
        {
            FloorViewButton.GetComponent<TextureColorToggle>().State = viewType.Has(UiState.ViewType.FloorView);
            WallViewButton.GetComponent<TextureColorToggle>().State = viewType.Has(UiState.ViewType.WallView);
            View3DButton.GetComponent<TextureColorToggle>().State = viewType.Has(UiState.ViewType.View3D);
        }

        #region Button Callbacks

        public void OnFloorViewButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnButtonFloorViewClick();
        }

        public void OnWallViewButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnButtonWallViewClick();
        }

        public void OnView3DButtonClick()
        {
            _frontend.Proxy.Actions.TopStrip.OnView3DButtonClick();
        }

        #endregion
    }
}
