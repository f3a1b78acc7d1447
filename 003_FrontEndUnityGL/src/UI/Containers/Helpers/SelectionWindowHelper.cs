/*
 * Holds references to a grid panel and a list element prefab; it has no logic.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    public class SelectionWindowHelper : MonoBehaviour
    {
        public GameObject GridPanel;
        public GameObject ListElementPrefab;
    }
}
