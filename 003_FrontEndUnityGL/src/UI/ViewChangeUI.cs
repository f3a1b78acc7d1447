using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// The view switch buttons; they make room while the vendor and series list of the
    /// sidebrowser is open.
    /// </summary>
    public class ViewChangeUI : MonoBehaviour
    {
        public static ViewChangeUI Instance { get; private set; }

        /// <summary>
        /// The buttons hidden while the list is open.
        /// </summary>
        public GameObject Buttons;

        public void Awake()
        {
            Instance = this;
        }

        public void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void VendorsSeriesListOpened()
        {
            if (Buttons != null)
                Buttons.SetActive(false);
        }

        public void VendorsSeriesListClosed()
        {
            if (Buttons != null)
                Buttons.SetActive(true);
        }
    }
}
