// Stands in for PDFjet.NET's Page class: records drawing and replays it onto a PDFsharp page.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace PDFjet.NET
{
	/// <summary>
	/// One page of a PDF, sized in points with the origin at the top left and y pointing down.
	/// Drawing is recorded as it is done and rendered when the PDF is flushed, so a page can be
	/// drawn on before and after it is added.
	/// </summary>
	public class Page
	{
		private readonly PDF _pdf;
		private readonly List<Action<XGraphics>> _drawing = new List<Action<XGraphics>>();
		private float _penWidth = 0.3f;
		private int _penColor = Color.black;
		private int _brushColor = Color.black;

		/// <summary>
		/// pageSize is {width, height} in points; with addPage false the page joins the PDF only
		/// when AddPage is called.
		/// </summary>
		public Page(PDF pdf, float[] pageSize, bool addPage)
		{
			_pdf = pdf;
			Width = pageSize[0];
			Height = pageSize[1];
			if (addPage) AddPage();
		}

		internal float Width { get; }

		internal float Height { get; }

		public void AddPage()
		{
			_pdf.Add(this);
		}

		public void SetPenWidth(float width)
		{
			_penWidth = width;
		}

		public void SetPenColor(int color)
		{
			_penColor = color;
		}

		public void SetBrushColor(int color)
		{
			_brushColor = color;
		}

		/// <summary>
		/// Strokes the points with the page's pen, or fills them (closed) with its brush, as
		/// operation says. Control points make cubic curves, as in Path.
		/// </summary>
		public void DrawPath(List<Point> points, char operation)
		{
			var copy = new List<Point>(points);
			if (operation == Operation.FILL)
			{
				var brush = new XSolidBrush(ToXColor(_brushColor));
				Draw(g => g.DrawPath(brush, Path.ToGraphicsPath(copy, true)));
			}
			else
			{
				var pen = new XPen(ToXColor(_penColor), _penWidth);
				Draw(g => g.DrawPath(pen, Path.ToGraphicsPath(copy, false)));
			}
		}

		internal void Draw(Action<XGraphics> drawing)
		{
			_drawing.Add(drawing);
		}

		internal void Render(XGraphics graphics)
		{
			foreach (var drawing in _drawing)
			{
				drawing(graphics);
			}
		}

		/// <summary>
		/// Colours are packed 0xRRGGBB; a top byte (alpha) is ignored, as PDF draws opaque.
		/// </summary>
		internal static XColor ToXColor(int color)
		{
			return XColor.FromArgb(255, (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF);
		}
	}
}
