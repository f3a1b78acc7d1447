using UnityEngine;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// A font drawn from glyph rectangles on one texture, for Renderer2d's text: Size is the size
    /// the glyphs were made at, Base the baseline from the top, Spacing added between letters.
    /// </summary>
    public class BitmapFont : MonoBehaviour
    {
        /// <summary>
        /// One glyph: its rectangle on the texture, its offset from the pen and how far the pen
        /// moves on.
        /// </summary>
        [System.Serializable]
        public class CharInfo
        {
            public char Character;
            public Rect Rect;
            public float XOffset;
            public float YOffset;
            public float XAdvance;
        }

        public float Size;
        public float Base;
        /// <summary>
        /// The outline width; 0 for none.
        /// </summary>
        public float Outline;
        public Vector2 Spacing;
        public Material Mat;
        public Texture TX;
        public CharInfo[] Chars = new CharInfo[0];

        /// <summary>
        /// Null when the font has no glyph for the character.
        /// </summary>
        public CharInfo GetChar(char c)
        {
            foreach (var info in Chars)
            {
                if (info.Character == c)
                    return info;
            }
            return null;
        }
    }
}
