/*
 * Carries the label, preview texture and fallback texture that item containers read in their
 * Awake.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    internal class CollectionSelectableItemContainerHelper : MonoBehaviour
    {
        public UILabel Label;
        public UITexture PreviewTexture;
        public Texture2D FailedTexture;
    }
}
