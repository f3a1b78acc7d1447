// Stands in for PDFjet.NET's Align constants: text alignment in a TextBox.
namespace PDFjet.NET
{
	/// <summary>
	/// Alignments other than CENTER put the text at the left or top.
	/// </summary>
	public static class Align
	{
		public const int CENTER = 1;
	}
}
