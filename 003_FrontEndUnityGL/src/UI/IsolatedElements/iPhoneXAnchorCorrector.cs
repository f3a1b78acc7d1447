/*
 * Awake records the starting absolute offsets of the left panel's right anchor and the right
 * panel's left anchor, along with the screen orientation, and then calls ScreenOrientationChanged.
 */
using UnityEngine;
namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class iPhoneXAnchorCorrector : MonoBehaviour
    {
        public GameObject LeftPanel;
        public GameObject RightPanel;
        public GameObject RightPanelHidePanelButton;
        public int AdditionalOffset = 60;
        /// <summary>
        /// Both values are captured before ScreenOrientationChanged runs, so the original offsets
        /// stay available afterwards.
        /// </summary>
        int _startingLeftPanelRightAnchor;
        int _startingRightPanelLeftAnchor;
        ScreenOrientation _currentOrientation;

        public void Awake()
        {
            _startingLeftPanelRightAnchor = LeftPanel.GetComponent<UIWidget>().rightAnchor.absolute;
            _startingRightPanelLeftAnchor = RightPanel.GetComponent<UIWidget>().leftAnchor.absolute;
            _currentOrientation = Screen.orientation;
            ScreenOrientationChanged();
        }

        void ScreenOrientationChanged()
        {
        }
    }
}
