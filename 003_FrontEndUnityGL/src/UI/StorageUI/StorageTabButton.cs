/*
 * Sets the icon sprite and label text of one storage tab; SaveOpenUI calls both for each tab it
 * creates.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.StorageUI
{
    public class StorageTabButton : MonoBehaviour
    {
        public UISprite Sprite;
        public UILabel Text;

        public void SetButtonText(string text)
        {
            Text.text = text;
        }

        public void SetSprite(string spriteName)
        {
            Sprite.spriteName = spriteName;
        }
    }
}
