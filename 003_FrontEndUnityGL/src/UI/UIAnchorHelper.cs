namespace FrontEnd.UnityGL.UI
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class UIAnchorHelper : MonoBehaviour
    {
        private bool _updateRunning;
        private static UIAnchorHelper _instance;

        public static UIAnchorHelper Instance
        {
            get
            {
                // Also true for a destroyed instance, so the lookup repeats; may still return
                // null.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<UIAnchorHelper>();
                }

                return _instance;
            }
        }

        public void UpdateAnchorsAcrossFrames(Action onDone = null, float timeDelay = 1f)
        {
            // A request made while a refresh runs is dropped, and its onDone is never called.
            if (this._updateRunning == false)
            {
                this.StartCoroutine(this.UpdateAnchorsAcrossFramesImpl(onDone, timeDelay));
            }
        }

        private IEnumerator UpdateAnchorsAcrossFramesImpl(Action onDone, float timeDelay)
        {
            this._updateRunning = true;

            NGUIDebug.Log("Anchors updating...");
            
            UiHelper.Instance.MainCamera.GetComponent<UIWidgetIterator>().SetOnUpdateAnchors();

            yield return new WaitForSeconds(timeDelay);

            UiHelper.Instance.MainCamera.GetComponent<UIWidgetIterator>().SetOnEnableAnchors();

            NGUIDebug.Clear();

            if (onDone != null)
            {
                onDone();
            }

            // Cleared only after onDone returns, so a refresh requested from inside onDone is
            // ignored.
            this._updateRunning = false;
        }
    }
}
