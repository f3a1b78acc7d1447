// Stands in for PDFjet.NET's TextLine class: one line of text placed by its base line.
using System;
using PdfSharp.Drawing;

namespace PDFjet.NET
{
	/// <summary>
	/// A single line of black text. Its position is the left end of the base line, and the text
	/// direction turns the line counterclockwise around that point.
	/// </summary>
	public class TextLine
	{
		private readonly Font _font;
		private string _text = "";
		private double _x;
		private double _y;
		private int _degrees;

		public TextLine(Font font)
		{
			_font = font;
		}

		public TextLine SetText(string text)
		{
			_text = text;
			return this;
		}

		public TextLine SetPosition(double x, double y)
		{
			_x = x;
			_y = y;
			return this;
		}

		public TextLine SetTextDirection(int degrees)
		{
			_degrees = degrees;
			return this;
		}

		/// <summary>
		/// Width of the text at the font's current size.
		/// </summary>
		public float GetWidth()
		{
			return (float) _font.StringWidth(_text);
		}

		/// <summary>
		/// Ascent plus descent of the font at its current size.
		/// </summary>
		public double GetHeight()
		{
			return _font.Height;
		}

		/// <summary>
		/// Returns the right end of the base line.
		/// </summary>
		public float[] DrawOn(Page page)
		{
			var font = _font.ToXFont();
			var text = _text;
			var x = _x;
			var y = _y;
			var degrees = _degrees;
			page.Draw(g =>
			{
				var state = g.Save();
				// The page's y axis points down, so a counterclockwise turn is a negative angle.
				g.RotateAtTransform(-degrees, new XPoint(x, y));
				g.DrawString(text, font, XBrushes.Black, x, y, XStringFormats.BaseLineLeft);
				g.Restore(state);
			});
			var width = _font.StringWidth(text);
			var radians = degrees*Math.PI/180;
			return new[] {(float) (x + width*Math.Cos(radians)), (float) (y - width*Math.Sin(radians))};
		}
	}
}
