/*
 * Holds, from the inspector, the shared error panel object that storage pages switch on and off.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.StorageUI
{
    public class GenericParameters : MonoBehaviour
    {
        public GameObject ErrorPanelObject;
    }
}
