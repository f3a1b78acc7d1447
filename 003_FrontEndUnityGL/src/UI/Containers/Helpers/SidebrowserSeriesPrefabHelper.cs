/*
 * Holds references to a series prefab's selection indicator, selection button, grid and title, so
 * other code can reach them.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    public class SidebrowserSeriesPrefabHelper : MonoBehaviour
    {
        public GameObject SelectionAvailableIndicator;
        public UIButton SelectionButton;
        public GameObject Grid;
        public GameObject Title;
    }
}
