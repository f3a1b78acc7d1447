/*
 * Table cell holding text along with its width, height, brush and offset. The float constructor
 * formats with the invariant culture, so 2.5 prints as "2.5" in any locale. Borders is not set by
 * either constructor, and Visit hands the cell to the visitor's Accept.
 */
namespace Priteza.WP.Presentation.PdfOutput
{
	using System.Globalization;
	using GalmeRel;

	public class TextCell : ICell
	{
		public string Text { get; private set; }
		public int Width { get; set; }
		public int Height { get; set; }

		public int Offset { get; set; }
		public Float4 Brush { get; set; }
		public Float2 Borders { get; set; }

		public TextCell(int width, int height, string text, Float4 brush, int offset = 0)
		{
			Width = width;
			Height = height;
			Text = text;
			Brush = brush;
			Offset = offset;
		}

		public TextCell(int width, int height, float value, Float4 brush, int offset = 0)
		{
			Width = width;
			Height = height;
			Text = value.ToString(CultureInfo.InvariantCulture);
			Brush = brush;
			Offset = offset;
		}

		public void Visit(ICellVisitor visitor)
		{
			visitor.Accept(this);
		}
	}
}
