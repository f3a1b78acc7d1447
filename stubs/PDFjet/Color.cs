// Stands in for PDFjet.NET's Color constants: packed 0xRRGGBB colours.
namespace PDFjet.NET
{
	public static class Color
	{
		public const int black = 0x000000;
	}
}
