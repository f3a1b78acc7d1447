/*
 * While the pointer hovers this NGUI element the system cursor becomes CursorTexture, with its
 * hotspot at the top-left corner. On leaving, the default cursor is restored.
 */
using UnityEngine;
namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    class NGUIElementCursorChange : MonoBehaviour
    {
        public Texture2D CursorTexture;

        public void OnHover(bool isOver)
        {
            if (isOver)
            {
                Cursor.SetCursor(CursorTexture, new Vector2(0, 0), CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }
    }
}
