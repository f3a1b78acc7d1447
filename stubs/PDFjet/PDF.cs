// Stands in for PDFjet.NET's PDF class: the document written to the caller's stream, drawn by PDFsharp.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PDFjet.NET
{
	/// <summary>
	/// A PDF document bound to an output stream. Pages join it in the order of their AddPage calls
	/// and are rendered and written only by Flush.
	/// </summary>
	public class PDF
	{
		private readonly Stream _stream;
		private readonly List<Page> _pages = new List<Page>();

		public PDF(Stream os)
		{
			_stream = os;
		}

		internal void Add(Page page)
		{
			_pages.Add(page);
		}

		/// <summary>
		/// Renders every added page and writes the document to the stream, which stays open.
		/// </summary>
		public void Flush()
		{
			var document = new PdfDocument();
			foreach (var page in _pages)
			{
				var pdfPage = document.AddPage();
				pdfPage.Width = XUnit.FromPoint(page.Width);
				pdfPage.Height = XUnit.FromPoint(page.Height);
				using (var graphics = XGraphics.FromPdfPage(pdfPage))
				{
					page.Render(graphics);
				}
			}
			document.Save(_stream, false);
			_stream.Flush();
		}
	}
}
