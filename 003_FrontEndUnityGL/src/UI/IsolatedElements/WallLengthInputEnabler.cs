/*
 * Links a wall-length UIInput to the right panel's wall tab. Selecting the input reports it
 * through the wall tab action. When the frontend signals the input state as on, the input gets
 * keyboard focus, but only if NGUI's selected object is this one. The frontend is reached through
 * the UiHelper on "UI Root".
 */
using Alpha;
using UnityEngine;
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class WallLengthInputEnabler : MonoBehaviour, IWeakEventHandleOwner
    {
        Frontend _frontend;
        UiHelper _helper;

        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
            _frontend.Proxy.WeakEvents.RightPanel.WallTab.WallLengthInputStateChangedEvent.SubscribeTo(this, b =>
            {
                if (b && UICamera.selectedObject == this.gameObject)
                    GetComponent<UIInput>().SetFocus();
            });
        }

        public void OnSelect(bool select)
        {
            if (select)
            {
                _frontend.Proxy.Actions.RightPanel.WallTab.OnWallInputSelected();
            }
        }
    }
}
