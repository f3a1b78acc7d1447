/*
 * Lays out a table of text and image cells over as many PDF pages as its rows need, and repeats
 * the header row at the top of each page. DrawTable walks the rows and creates a page and a
 * CellDrawer for each page. The drawer places cells left to right along a row and moves down on
 * RowFinished. Image cells load their textures asynchronously, so a drawer reports completion only
 * after its pending images are drawn and it has been told that no more rows are coming. DrawTable
 * calls onDone once all page drawers have reported, and AddPages then appends the pages to the
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PDFjet.NET;
using GalmeRel;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using JetFont = PDFjet.NET.Font;
using JetPage = PDFjet.NET.Page;
using JetPath = PDFjet.NET.Path;
using JetPdf = PDFjet.NET.PDF;

namespace Priteza.WP.Presentation.PdfOutput
{
	public partial class PartList
	{
		/// <summary>
		/// These fonts are shared by every CellDrawer; each PartList constructor replaces both with
		/// new fonts embedded in its own PDF.
		/// </summary>
		private static JetFont coreFont;
		private static JetFont coreBoldFont;

		private readonly ResourceDownloadManager _downloadManager;
		private readonly float _height;
		private readonly JetPdf _pdf;
		private readonly float _width;
		/// <summary>
		/// Pages are built here in order but join the document only when AddPages is called.
		/// </summary>
		private readonly List<JetPage> _pages = new List<JetPage>();

		public PartList(JetPdf pdf, float width, float height, ResourceDownloadManager downloadManager)
		{
			_pdf = pdf;
			_width = width;
			_height = height;
			_downloadManager = downloadManager;
			coreFont = new JetFont(_pdf, new MemoryStream(PdfJet.OpenSansFonts.Regular), true);
			coreBoldFont = new JetFont(_pdf, new MemoryStream(PdfJet.OpenSansFonts.Bold), true);

		}

		public void DrawTable(Table table, Action onDone)
		{
			if (table.Rows.Count == 0) onDone();
			var currentPage = 1;
			var currentHeight = 0;
			CellDrawer cellDrawer = null;
			// Counts the page drawers that have finished; this is compared with the page count to
			// detect the end of the whole table.
			var invoked = 0;

			foreach (var row in table.Rows) {
				// A page is opened for the first row and for the first row after an overflow,
				// because currentPage then exceeds the number of pages made so far.
				if (currentPage > _pages.Count)
				{
					currentHeight = 0;
					var page = new JetPage(_pdf, new[] {_width, _height}, false);
					_pages.Add(page);
					page.SetPenWidth(5f);
					page.SetBrushColor(0x353638);
					cellDrawer = new CellDrawer(_downloadManager, _pdf, page, () =>
					{
						invoked++;
						// currentPage is captured by reference, so this test sees its value at the
						// time the drawer finishes, which may be after DrawTable has returned.
						if (currentPage == _pages.Count && invoked == _pages.Count)
							onDone();

					});
					coreBoldFont.SetSize(Settings.PdfTableHeaderFontSize);
					foreach (var cell in table.Headers)
					{
						cell.Visit(cellDrawer);
					}

					// The header row's height is taken from its first cell, and data rows below
					// take theirs the same way.
					cellDrawer.RowFinished(table.Headers[0].Height);
					currentHeight += table.Headers[0].Height;
					coreBoldFont.SetSize(Settings.PdfTableFontSize);
				}

				foreach (var cell in row)
				{					
					cell.Visit(cellDrawer);
				}

				currentHeight += row[0].Height;
				cellDrawer.RowFinished(row[0].Height);

				// Whether the next row fits is estimated by reusing this row's height. With a
				// usable height of 100, a 25-high header and 25-high rows, the test gives 75 after
				// row one and 100 after row two, neither over 100. After row three it gives 125,
				// so the page holds the header and three rows.
				if (currentHeight + row[0].Height >
                        _height - Settings.PdfTopBorder.ToNativeUnits() - Settings.PdfBottomBorder.ToNativeUnits())
				{
					// new page
					currentPage++;
					// Tells this page's drawer that no more cells are coming; it reports
					// completion now, or later when its pending images finish.
					cellDrawer.ShapeProcessingComplete = true;
				}
			}

			// Closes the last page too, unless it was already closed on overflow.
			if (cellDrawer != null && currentPage > _pages.Count)
			{
				// When the last row overflowed, no new page was opened for it, so currentPage is
				// pulled back to the page count. That lets a later drawer callback, or this check
				// if all drawers have already finished, call onDone.
				currentPage = _pages.Count;
				if (invoked == _pages.Count) onDone();
			}
			else if (cellDrawer != null) cellDrawer.ShapeProcessingComplete = true;
		}



		public void AddPages()
		{
			foreach (var page in _pages)
			{
				page.AddPage();
			}
		}

		/// <summary>
		/// Visits the cells of one page. It keeps the top-left corner of the current row in _p0 and
		/// the width already used in that row in _width.
		/// </summary>
		private class CellDrawer : ICellVisitor
		{
			private readonly Float4 _brush;
			private readonly ResourceDownloadManager _downloadManager;
			private readonly Action _onDone;
			private readonly JetPage _page;
			private readonly JetPdf _pdf;
			/// <summary>
			/// Flips on each RowFinished to give every other row a light gray fill where a cell has
			/// no brush of its own; it starts true, so the header row is filled.
			/// </summary>
			private bool _brushed;
			private Float2 _p0;
			private Float2 _p1;
			private Float2 _p2;
			private Float2 _p3;
			/// <summary>
			/// Number of image downloads started on this page and not yet drawn.
			/// </summary>
			private int _queueLength;
			private bool _shapeProcessingComplete;
			private float _width;

			public CellDrawer(ResourceDownloadManager downloadManager, JetPdf pdf, JetPage page, Action onDone)
			{
				_pdf = pdf;
				_page = page;
				_onDone = onDone;

				_p0 = new Float2(Settings.PdfLeftBorder.ToNativeUnits(), Settings.PdfTopBorder.ToNativeUnits());
				_downloadManager = downloadManager;
				_width = 0;
				_brushed = true;
				_brush = Colors.Gray(0.1f);
			}

			public bool ShapeProcessingComplete
			{
				set
				{
					_shapeProcessingComplete = value;
					// With no images pending, completion is reported at once; otherwise the last
					// download to finish reports it.
					if (_queueLength <= 0)
						_onDone();
				}
			}

			public void Accept(TextCell cell)
			{
				// A cell with its own brush is drawn in bold on that brush; otherwise it gets the
				// alternating row fill when _brushed is set.
				var jetFont = cell.Brush != Float4.Zero ? coreBoldFont : coreFont;
				jetFont.SetSize(Settings.PdfTableFontSize);
				var textbox = new TextBox(jetFont);
				if (cell.Brush != Float4.Zero)
				{
					textbox.SetBgColor(cell.Brush.ToArgb(true));
				}
				else
				{
					if (_brushed) textbox.SetBgColor(_brush.ToArgb(true));
				}
				// Offset shifts only the text box; the next cell still starts at the old _width
				// plus this cell's width.
				textbox.SetLocation(_p0.X + _width + cell.Offset, _p0.Y);
				textbox.SetText(cell.Text);
				textbox.SetTextAlignment(Align.CENTER);
				textbox.SetWidth(cell.Width);
				textbox.SetHeight(cell.Height);
				textbox.SetPenColor(Color.black);
				textbox.SetVerticalAlignment(Align.CENTER);
				textbox.DrawOn(_page);
				_width += cell.Width;
			}

			public void Accept(ImageCell cell)
			{
				var pos = new Float2(_p0.X + _width, _p0.Y);
				_p1 = new Float2(_p0.X + _width + cell.Width, _p0.Y);
				_p2 = new Float2(_p0.X + _width + cell.Width, _p0.Y + cell.Height);
				_p3 = new Float2(_p0.X + _width, _p0.Y + cell.Height);
				DrawCell(new List<Float2> {pos, _p1, _p2, _p3}, Color.black, cell.Brush);
				_width += cell.Width;

				// The cell's fill and outline are drawn even when there is no image.
				if (cell.Image == null)
					return;
				// The counter is raised before loading starts, so a texture that is already
				// downloaded still balances the decrement in the handler.
				_queueLength++;
				var download = _downloadManager.MakeResourceProvider();
				var lastRightPanelPreviewDownloadToken = download.StartLoadingTexture(cell.Image);
				Action invokeTextureEvent = null;
				invokeTextureEvent = () =>
				{
					var texture = lastRightPanelPreviewDownloadToken.Result as ITexture;
					// Fits the texture inside the cell minus its borders, keeping its aspect
					// ratio, then centers it. For a 100 by 50 cell with borders of 5 and a 200 by
					// 100 texture, scale is min(90/200, 40/100) = 0.4, which gives an 80 by 40
					// image offset by (10, 5).
					var scale = MathF.Min((cell.Width - cell.Borders.X*2)/texture.Size.X,
						(cell.Height - cell.Borders.Y*2)/texture.Size.Y);
					var imageSize = texture.Size*scale;
					var imagePos = pos + (new Float2(cell.Width, cell.Height) - imageSize)*0.5f;
					DrawImage(texture.GetPngTexture(), imagePos, imageSize, 0);
					_queueLength--;
					// The handler unsubscribes itself so it runs once per cell.
					lastRightPanelPreviewDownloadToken.DownloadFinished -= invokeTextureEvent;
					if (_queueLength <= 0 && _shapeProcessingComplete)
						_onDone();
				};

				// A texture that is already downloaded is drawn right away, inside Accept.
				if (lastRightPanelPreviewDownloadToken.IsDownloaded)
					invokeTextureEvent();
				else
					lastRightPanelPreviewDownloadToken.DownloadFinished += invokeTextureEvent;
			}

			private void DrawImage(Stream imagePngStream, Float2 position, Float2 size, int degreesAngle)
			{
				var angle = degreesAngle;
				var image = new Image(_pdf, imagePngStream, ImageType.PNG);
				image.SetLocation(position.X, position.Y);
				image.SetRotate(angle);
				image.SetScale(size.X, size.Y);
				image.DrawOn(_page);
			}

			public void RowFinished(int height)
			{
				// The next row starts at the same left edge, one row height lower.
				_p0 = new Float2(_p0.X, _p0.Y + height);
				_width = 0;
				_brushed = !_brushed;
			}

			/// <summary>
			/// Fills the polygon with the cell's brush, or with the alternating row fill when the
			/// cell has none, then strokes its outline in pen.
			/// </summary>
			private void DrawCell(List<Float2> path, int pen, Float4 brush)
			{
				if (brush != Float4.Zero)
				{
					var path1 = new JetPath();
					path1.SetColor(brush.ToArgb(true));
					path1.SetWidth(0.3f);
					path1.SetFillShape(true);
					path1.SetClosePath(true);
					for (var i = 0; i < path.Count; i++)
					{
						var point = new PDFjet.NET.Point(path[i].X, path[i].Y);
						path1.Add(point);
					}
					path1.DrawOn(_page);
				}
				else if (_brushed)
				{
					var path1 = new JetPath();
					path1.SetColor(_brush.ToArgb(true));
					path1.SetWidth(0.3f);
					path1.SetFillShape(true);
					path1.SetClosePath(true);
					for (var i = 0; i < path.Count; i++)
					{
						var point = new PDFjet.NET.Point(path[i].X, path[i].Y);
						path1.Add(point);
					}
					path1.DrawOn(_page);
				}

				var outline = new JetPath();
				outline.SetColor(pen);
				outline.SetWidth(0.3f);
				outline.SetClosePath(true);
				for (var i = 0; i < path.Count; i++)
				{
					var point = new PDFjet.NET.Point(path[i].X, path[i].Y);
					outline.Add(point);
				}
				outline.DrawOn(_page);
			}
		}
	}
}
