/*
 * Keeps a delete button's enabled state in step with the frontend. Awake finds the UiHelper on "UI
 * Root", subscribes to the delete-button state event through a weak event handle and starts the
 * button disabled. Each event then sets the UIButton and the SpriteColorToggle to the same flag.
 */
using Alpha;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    [RequireComponent(typeof(SpriteColorToggle))]
    public class DeleteButtonBehavior : MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields
        Frontend _frontend;
        UiHelper _helper;
        #endregion

        #region Properties
        public WeakEventHandle Handle { get; private set; }
        #endregion

        #region Methods
        public void Awake()
        {
            // Set before SubscribeTo, which receives this object as the handle owner.
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
            _frontend.Proxy.WeakEvents.Misc.DeleteButtonStateChangedEvent.SubscribeTo(this, DeleteButtonStateChanged);

            //Just to be sure loaded as disabled
            GetComponent<UIButton>().isEnabled = false;
        }

        private void DeleteButtonStateChanged(bool b)
        {
            GetComponent<UIButton>().isEnabled = b;
            GetComponent<SpriteColorToggle>().State = b;
        }
        #endregion
    }
}
