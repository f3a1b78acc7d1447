using UnityEngine;

namespace FrontEnd.UnityGL.UI.CustomControls
{
    /// <summary>
    /// A button of a group of which one is checked: the checked mark object is shown only while
    /// the button is checked.
    /// </summary>
    public class ToggleButton : MonoBehaviour
    {
        public GameObject CheckedMark;

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                if (CheckedMark != null)
                    CheckedMark.SetActive(value);
            }
        }
    }
}
