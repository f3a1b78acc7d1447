/*
 * Awake shows exactly one help object: the mobile one when Settings reports a handheld device, and
 * otherwise the PC one.
 */
using Priteza.WP;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class HelpPlatformSelector : MonoBehaviour
    {
        public GameObject MobileHelp;
        public GameObject PCHelp;

        public void Awake()
        {
            if (Settings.IsHandHeldDevice)
            {
                PCHelp.SetActive(false);
                MobileHelp.SetActive(true);
            }
            else
            {
                PCHelp.SetActive(true);
                MobileHelp.SetActive(false);
            }
        }
    }
}
