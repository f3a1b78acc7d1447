/*
 * Builds a PDF of a room by queuing page-drawing steps and running them one after another, because
 * drawing may wait on downloads. Each Enqueue method captures what it needs at call time and adds
 * a step that receives a continuation to call when its pages are finished. Compile runs the queue
 * in order; once the queue is empty, it flushes the document and passes the backing MemoryStream
 * to the caller. Pages therefore appear in the PDF in the order the Enqueue methods were called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PDFjet.NET;
using GalmeRel;
using Priteza.WP.Annotations;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Views.TwoD.Output;
using JetPdf = PDFjet.NET.PDF;
using JetPage = PDFjet.NET.Page;

namespace Priteza.WP.Presentation.PdfOutput
{
	public class PdfRoomOutput
	{
		/// <summary>
		/// Height of every row in the part list tables, in PDF units.
		/// </summary>
		private const int RowHeight = 25;
		private readonly ResourceDownloadManager _downloadManager;
		private readonly float _height;
		private readonly JetPdf _pdf;
		private readonly Room _room;
		private readonly MemoryStream _stream;
		private readonly ITileCatalogService _tileCatalogService;
		private readonly PlanView _view;
		private readonly WallMultiView _wallMultiView;
		private readonly float _width;
		private readonly Queue<Action<Action>> _pageQueue = new Queue<Action<Action>>();

		public PdfRoomOutput(ITileCatalogService tilecatalogService, ResourceDownloadManager downloadManager, Room room,
			int width, int height, [NotNull] PlanView view, [NotNull] WallMultiView wallMultiView)
		{
			_tileCatalogService = tilecatalogService;
			_room = room;
			// Width and height are treated as millimetres and turned into PDF points, one point
			// being 0.352777 mm; for example, 210 becomes floor(595.28) = 595.
			_width = (int) MathF.Floor(width/0.352777f);
			_height = (int) MathF.Floor(height/0.352777f);
			_downloadManager = downloadManager;
			_stream = new MemoryStream();
			_view = view;
			_wallMultiView = wallMultiView;
			_pdf = new JetPdf(_stream);
		}

		public void EnqueueRoomPlan()
		{
			var page = new JetPage(_pdf, new[] {_width, _height}, false);
			var plan = new RoomPlan(_pdf, page, _downloadManager, (int) _width, (int) _height, _view);
			_pageQueue.Enqueue(t =>
			{
				plan.DrawRoom(() =>
				{
					// The page is appended only after its drawing completes and before the next
					// queued step starts, which keeps the pages in order.
					page.AddPage();
					t();
				});
			});
		}

		public void EnqueueWallPlan()
		{
			var page = new JetPage(_pdf, new[] {_width, _height}, false);
			var plan = new RoomPlan(_pdf, page, _downloadManager, (int) _width, (int) _height, _wallMultiView);
			_pageQueue.Enqueue(t =>
			{
				plan.DrawRoom(() =>
				{
					page.AddPage();
					t();
				});
			});
		}

		public void EnqueuePartList()
		{
			// Collects the background region and the extra regions of every wall, ceiling and
			// floor face for the tiles table.
			var regions = new List<SurfaceRegion>();
			foreach (var wall in _room.Walls)
			{
				foreach (var face in wall.AllFaces)
				{
					regions.Add(face.BackgroundRegion);
					regions.AddRange(face.Regions);
				}
			}
			foreach (var face in _room.Ceiling.AllFaces)
			{
				regions.Add(face.BackgroundRegion);
				regions.AddRange(face.Regions);
			}
			foreach (var face in _room.Floor.AllFaces)
			{
				regions.Add(face.BackgroundRegion);
				regions.AddRange(face.Regions);
			}
			{
				// Each table gets its own PartList, so its pages stay separate and are appended as
				// one block once that table is done.
				var plan = new PartList(_pdf, _width, _height, _downloadManager);
				_pageQueue.Enqueue(t =>
				{
					plan.DrawTable(
						TableBuildHelper.BuildTilesTable(_tileCatalogService, 
                            regions,
							(int) (_width - Settings.PdfLeftBorder.ToNativeUnits() - Settings.PdfRightBorder.ToNativeUnits()),
							RowHeight), () =>
							{
								plan.AddPages();
								t();
							});
				});
			}
			{
				var plan = new PartList(_pdf, _width, _height, _downloadManager);
				_pageQueue.Enqueue(t =>
				{
					plan.DrawTable(
						TableBuildHelper.BuildRoomTable(_room.Objects,
							(int) (_width - Settings.PdfLeftBorder.ToNativeUnits() - Settings.PdfRightBorder.ToNativeUnits()),
							RowHeight), () =>
							{
								plan.AddPages();
								t();
							});
				});
			}
		}

		public void Compile(Action<MemoryStream> onDone)
		{
			CompileImpl(onDone, _pageQueue);
		}

		private void CompileImpl(Action<MemoryStream> onDone, Queue<Action<Action>> drawPageQueue)
		{
			// The next step runs only when the current step calls its continuation, so the queue
			// advances one step at a time.
			var q = drawPageQueue.FirstOrDefault();
			if (q != null)
			{
				drawPageQueue.Dequeue();
				q(() => CompileImpl(onDone, drawPageQueue));
			}
			else
			{
				// Flush completes the document into _stream before the stream is passed to onDone.
				_pdf.Flush();
				onDone(_stream);
			}
		}
	}
}
