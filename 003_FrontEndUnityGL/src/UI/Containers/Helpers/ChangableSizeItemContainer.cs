/*
 * Exposes one label reference, set in the inspector; the component has no behaviour.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    public class ChangableSizeItemContainer : MonoBehaviour
    {
        public UILabel ContainerLabel;
    }
}
