/*
 * SetLocalizedText sets the label's UILocalize key, then turns the label off and on so the new key
 * takes effect. SetProgress writes the bar's value.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    public class LoadingWindow : MonoBehaviour
    {
        public GameObject Label;
        public GameObject ProgressBar;

        public void SetLocalizedText(string textLocalizationKey)
        {
            Label.GetComponent<UILocalize>().key = textLocalizationKey;
            //Passing editor live updating bug
            Label.SetActive(false);
            Label.SetActive(true);
        }

        public void SetProgress(float value)
        {
            ProgressBar.GetComponent<UIProgressBar>().value = value;
        }
    }
}
