// Stands in for Unity's UnityEngine.CharacterInfo: a glyph's metrics in a font, in pixels.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int index;
		public int size;
		public int advance { get; set; }
		public int glyphWidth { get; set; }
		public int glyphHeight { get; set; }
		public int maxY { get; set; }
		public int minY { get; set; }
		public Vector2 uvBottomLeft { get; set; }
		public Vector2 uvBottomRight { get; set; }
		public Vector2 uvTopLeft { get; set; }
		public Vector2 uvTopRight { get; set; }
	}
}
