/*
 * Shows TargetGameObject for EnabledTimeframe seconds and then hides it again, using a coroutine.
 * The timer starts on enable when EnableOnEnable is set, or when StartTimeframe is called. Calling
 * StartTimeframe again restarts the timer, and disabling this component stops the timer and hides
 * the target at once.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class TimedObjectEnabler : MonoBehaviour
    {
        public GameObject TargetGameObject;
        public float EnabledTimeframe;
        public bool EnableOnEnable = true;

        public void OnEnable()
        {
            if (EnableOnEnable)
            {
                StartTimeframe();
            }
        }

        public void StartTimeframe()
        {
            StopAllCoroutines();
            StartCoroutine(StartTimeframeImpl());
        }

        public void OnDisable()
        {
            StopAllCoroutines();
            TargetGameObject.SetActive(false);
        }

        private System.Collections.IEnumerator StartTimeframeImpl()
        {
            TargetGameObject.SetActive(true);
            yield return new WaitForSeconds(EnabledTimeframe);
            TargetGameObject.SetActive(false);
        }
    }
}
