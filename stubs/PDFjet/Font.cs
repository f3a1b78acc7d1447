// Stands in for PDFjet.NET's Font class: a TrueType font read from a stream, at a size in points.
using System;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PDFjet.NET
{
	/// <summary>
	/// A font made from TTF data. The size can change between uses; text takes the size the font
	/// has when it is measured or drawn.
	/// </summary>
	public class Font
	{
		private static readonly XGraphics _measure =
			XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);

		private readonly string _family;
		private double _size = 12;

		/// <summary>
		/// PDFsharp always embeds the glyphs used, so embed is accepted as it is.
		/// </summary>
		public Font(PDF pdf, Stream inputStream, bool embed)
		{
			var data = new MemoryStream();
			inputStream.CopyTo(data);
			_family = EmbeddedFontResolver.Register(data.ToArray());
		}

		public void SetSize(double fontSize)
		{
			_size = fontSize;
		}

		internal XFont ToXFont()
		{
			return new XFont(_family, _size, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
		}

		internal double StringWidth(string text)
		{
			lock (_measure)
			{
				return _measure.MeasureString(text, ToXFont()).Width;
			}
		}

		/// <summary>
		/// Height above the base line at the current size.
		/// </summary>
		internal double Ascent
		{
			get
			{
				var metrics = ToXFont().Metrics;
				return metrics.Ascent*_size/metrics.UnitsPerEm;
			}
		}

		/// <summary>
		/// Ascent plus descent at the current size.
		/// </summary>
		internal double Height
		{
			get
			{
				var metrics = ToXFont().Metrics;
				return (metrics.Ascent + Math.Abs(metrics.Descent))*_size/metrics.UnitsPerEm;
			}
		}
	}
}
