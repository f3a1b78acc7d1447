// Stands in for Unity's UnityEngine.Font: a dynamic font. There are no glyph images: a requested
// character gets fixed proportional metrics (advance 0.6, width 0.55, height 0.7 of the size).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Font : Object
	{
		private readonly HashSet<(char, int)> _requested = new HashSet<(char, int)>();

		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get; set; }

		/// <summary>
		/// Makes the characters available at that size (as rendering them into the font texture would).
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size)
		{
			foreach (char c in characters)
			{
				_requested.Add((c, size));
			}
		}

		/// <summary>
		/// The metrics of a character requested before at that size; false for one that wasn't.
		/// </summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			if (!_requested.Contains((ch, size)))
			{
				info = default(CharacterInfo);
				return false;
			}
			int glyphHeight = (int)Math.Round(size * 0.7);
			info = new CharacterInfo
			{
				index = ch,
				size = size,
				advance = (int)Math.Round(size * 0.6),
				glyphWidth = ch == ' ' ? 0 : (int)Math.Round(size * 0.55),
				glyphHeight = ch == ' ' ? 0 : glyphHeight,
				maxY = glyphHeight,
				minY = 0,
				uvBottomLeft = new Vector2(0f, 0f),
				uvBottomRight = new Vector2(1f, 0f),
				uvTopLeft = new Vector2(0f, 1f),
				uvTopRight = new Vector2(1f, 1f)
			};
			return true;
		}
	}
}
