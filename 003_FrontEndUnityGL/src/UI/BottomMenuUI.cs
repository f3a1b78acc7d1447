/*
 * Shows or hides the navigation view when the proxy raises NavigationViewStateChangeEvent, and
 * sends clicks on its button as an action. The click handler changes no control itself.
 */
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Alpha;
#pragma warning restore 618
#pragma warning restore 108

namespace FrontEnd.UnityGL.UI
{
    public class BottomMenuUI : MonoBehaviour, IWeakEventHandleOwner
    {
        public GameObject NavigationView;
        public GameObject NavigationViewButton;
        public Camera NavigationViewCamera;
        private Frontend _frontend;
        private UiHelper _helper;

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
            this.SubscribeTo(_frontend.Proxy.WeakEvents.BottomStrip.NavigationViewStateChangeEvent,
                             OnNavigationViewStateChange);
        }

        /// <summary>
        /// One flag drives the view object, the Camera on NavigationViewFrontend, its rendering
        /// state and the button's toggle state together.
        /// </summary>
        private void OnNavigationViewStateChange(bool b)
        {
            NavigationView.SetActive(b);
            _frontend.NavigationViewFrontend.gameObject.GetComponent<Camera>().enabled = b;
            _frontend.NavigationViewFrontend.SetRenderingState(b);
            NavigationViewButton.GetComponent<TextureColorToggle>().State = b;
        }

        public void NavigationViewButtonClick()
        {
            _frontend.Proxy.Actions.BottomStrip.OnNavigationViewButtonClick();
        }

        public WeakEventHandle Handle { get; private set; }
    }
}
