/*
 * Polls the screen size each frame and asks UIAnchorHelper to refresh anchors whenever width or
 * height changes.
 */
using FrontEnd.UnityGL.UI;
using UnityEngine;

namespace FrontEnd.UnityGL
{
    public class ResolutionChangeMonitor : MonoBehaviour
    {
        private int _currentHeight;
        private int _currentWidth;

        private static ResolutionChangeMonitor _instance;

        public static ResolutionChangeMonitor Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<ResolutionChangeMonitor>();
                return _instance;
            }
        }

        public void Update()
        {

            // Both fields start at zero, so the first frame with a nonzero screen triggers a
            // refresh.
            if (_currentHeight == Screen.height && _currentWidth == Screen.width)
                return;

            UIAnchorHelper.Instance.UpdateAnchorsAcrossFrames(null, 1f);
            // Storing the new size stops the same size from triggering another refresh.
            _currentHeight = Screen.height;
            _currentWidth = Screen.width;
        }
    }
}
