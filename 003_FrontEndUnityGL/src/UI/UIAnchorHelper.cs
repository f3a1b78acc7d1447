namespace FrontEnd.UnityGL.UI
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class UIAnchorHelper : MonoBehaviour
    {
        private bool _updateRunning;
        private Action _queuedOnDone;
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
            // A request made while a refresh runs starts no new refresh; its onDone is called when
            // the running one ends.
            if (this._updateRunning == false)
            {
                this.StartCoroutine(this.UpdateAnchorsAcrossFramesImpl(onDone, timeDelay));
            }
            else if (onDone != null)
            {
                this._queuedOnDone += onDone;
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

            while (this._queuedOnDone != null)
            {
                Action queued = this._queuedOnDone;
                this._queuedOnDone = null;
                queued();
            }

            // Cleared only after the callbacks return, so a refresh requested from inside one starts
            // no new refresh; its onDone runs in the loop above.
            this._updateRunning = false;
        }
    }
}
