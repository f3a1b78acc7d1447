/*
 * Stores Unity inspector references to UI panels and tabs, plus a touch-emulation flag. The
 * component has no behaviour of its own.
 */
using Priteza.WP.Views;
using UnityEngine;

namespace FrontEnd.UnityGL
{
    public class AutomationHelper : MonoBehaviour
    {
        public bool TouchInputEmulationEnabled;

        public GameObject MainUI;
        public GameObject WallTab;
        public GameObject BlockTab;
        public GameObject ApertureTab;
        public GameObject SaniTab;
        public GameObject TileTab;
        public GameObject MessageboxUI;
        public GameObject LoadingUI;
        public GameObject ThreeDViewUI;
        public GameObject TwoDViewUI;
        public GameObject SaveUI;
        public GameObject HelpUIHelper;
        public GameObject SettingsUI;
    }
}
