// Stands in for PDFjet.NET's TextBox class: text inside a rectangle with an optional background.
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace PDFjet.NET
{
	/// <summary>
	/// A rectangle placed by its top left corner, filled with the background colour if one is
	/// set, outlined and holding its text in the pen colour. Text wider than the box is broken
	/// into lines at spaces.
	/// </summary>
	public class TextBox
	{
		/// <summary>
		/// Space between the outline and the text, in points.
		/// </summary>
		private const double Margin = 2;

		private const double BorderWidth = 0.3;

		private readonly Font _font;
		private string _text = "";
		private float _x;
		private float _y;
		private float _width = 300;
		private float _height;
		private bool _hasBgColor;
		private int _bgColor;
		private int _penColor = Color.black;
		private int _textAlignment;
		private int _verticalAlignment;

		public TextBox(Font font)
		{
			_font = font;
		}

		public void SetText(string text)
		{
			_text = text;
		}

		public void SetLocation(float x, float y)
		{
			_x = x;
			_y = y;
		}

		public void SetWidth(float width)
		{
			_width = width;
		}

		/// <summary>
		/// Without a height the box is as high as its lines.
		/// </summary>
		public void SetHeight(float height)
		{
			_height = height;
		}

		public void SetBgColor(int color)
		{
			_hasBgColor = true;
			_bgColor = color;
		}

		public void SetPenColor(int color)
		{
			_penColor = color;
		}

		public void SetTextAlignment(int alignment)
		{
			_textAlignment = alignment;
		}

		public void SetVerticalAlignment(int alignment)
		{
			_verticalAlignment = alignment;
		}

		/// <summary>
		/// Returns the lower right corner of the box.
		/// </summary>
		public float[] DrawOn(Page page)
		{
			var font = _font.ToXFont();
			var lines = BreakLines(_width - 2*Margin);
			var lineHeight = _font.Height;
			var ascent = _font.Ascent;
			var x = _x;
			var y = _y;
			var width = _width;
			var height = _height > 0 ? _height : lines.Count*lineHeight + 2*Margin;
			var top = _verticalAlignment == Align.CENTER ? y + (height - lines.Count*lineHeight)/2 : y + Margin;
			var color = Page.ToXColor(_penColor);
			var background = _hasBgColor ? new XSolidBrush(Page.ToXColor(_bgColor)) : null;
			var textBrush = new XSolidBrush(color);
			var border = new XPen(color, BorderWidth);

			var placed = new List<(string Text, double X, double Y)>();
			for (var i = 0; i < lines.Count; i++)
			{
				var left = _textAlignment == Align.CENTER
					? x + (width - _font.StringWidth(lines[i]))/2
					: x + Margin;
				placed.Add((lines[i], left, top + ascent + i*lineHeight));
			}

			page.Draw(g =>
			{
				if (background != null) g.DrawRectangle(background, x, y, width, height);
				g.DrawRectangle(border, x, y, width, height);
				foreach (var line in placed)
				{
					g.DrawString(line.Text, font, textBrush, line.X, line.Y, XStringFormats.BaseLineLeft);
				}
			});
			return new[] {x + width, (float) (y + height)};
		}

		/// <summary>
		/// Splits the text at line breaks, then fills each line word by word up to the width; a
		/// single word wider than that stays on a line of its own.
		/// </summary>
		private List<string> BreakLines(double width)
		{
			var lines = new List<string>();
			foreach (var paragraph in (_text ?? "").Split('\n'))
			{
				var line = "";
				foreach (var word in paragraph.Split(' '))
				{
					var candidate = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && _font.StringWidth(candidate) > width)
					{
						lines.Add(line);
						line = word;
					}
					else
					{
						line = candidate;
					}
				}
				lines.Add(line);
			}
			return lines;
		}
	}
}
