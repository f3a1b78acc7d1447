/*
 * Keeps a slider and the frontend's camera height in sync in both directions. Awake finds the
 * frontend through the UiHelper on "UI Root", subscribes to camera height changes and pushes the
 * current height into the slider. OnLocationChanged scales a height into the slider's 0..1 value
 * and raises a flag, so the slider callback that follows does not send the same height back.
 * OnCameraHightChanged turns a user-set slider value into a height. The step buttons and the two
 * anchor presets only forward to the proxy or move the widget.
 */
using Alpha;
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    [RequireComponent(typeof(UISlider))]
    public class CameraHightSlider : MonoBehaviour, IWeakEventHandleOwner
    {
        public WeakEventHandle Handle { get; private set; }
        
        /// <summary>
        /// Height that the slider's top end stands for; for example, with 20 a height of 5 shows as
        /// 0.25.
        /// </summary>
        public float MaximumSliderCameraHight;

        private Frontend _frontend;
        private UiHelper _helper;
        private UISlider _slider;
        /// <summary>
        /// Set just before code writes the slider, so the next OnCameraHightChanged call skips
        /// sending a height.
        /// </summary>
        private bool _valueChangedFromCode = false;

        public void Awake()
        {
            Handle = new WeakEventHandle();            
            
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();            
            _slider = GetComponent<UISlider>();
            
            // Subscribing first and then reading the current height lets the slider start from the
            // live value.
            _frontend.Proxy.WeakEvents.Misc.CameraHeightChanged.SubscribeTo(this, OnLocationChanged);
            OnLocationChanged(_frontend.Proxy.Properties.MiscProperties.CameraHight);
        }

        private void OnLocationChanged(float hight)
        {
            _valueChangedFromCode = true;
            _slider.value = hight / MaximumSliderCameraHight;
        }

        /// <summary>
        /// The flag is cleared on every call, so only one callback after a code-driven write is
        /// skipped. Mathf.Lerp clamps the value to 0..1; with a maximum of 20, a value of 0.5 sends
        /// 10.
        /// </summary>
        public void OnCameraHightChanged(float value)
        {
            if (!_valueChangedFromCode)
            {
                _frontend.Proxy.Actions.CameraSlider.SetCameraHight(Mathf.Lerp(0f, MaximumSliderCameraHight, value));
            }

            _valueChangedFromCode = false;
        }

        public void IncreaseCameraHight()
        {
            _frontend.Proxy.Actions.CameraSlider.IncreaseCameraHight();
        }

        public void DecreaseCameraHight()
        {
            _frontend.Proxy.Actions.CameraSlider.DecreaseCameraHight();
        }

        /// <summary>
        /// Both anchor presets keep a 26-unit gap between the left and right anchors (0..26 here,
        /// -140..-114 when closed), so the widget's width stays the same and it only shifts
        /// sideways.
        /// </summary>
        public void SetOpenedSeriesSelectorOffset()
        {
            GetComponent<UIWidget>().leftAnchor.absolute = 0;
            GetComponent<UIWidget>().rightAnchor.absolute = 26;
            GetComponent<UIWidget>().UpdateAnchors();
        }

        public void SetClosedSeriesSelectorOffset()
        {
            GetComponent<UIWidget>().leftAnchor.absolute = -140;
            GetComponent<UIWidget>().rightAnchor.absolute = -114;
            GetComponent<UIWidget>().UpdateAnchors();
        }
    }
}
