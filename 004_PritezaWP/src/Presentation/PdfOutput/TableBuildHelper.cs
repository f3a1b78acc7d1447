/*
 * Builds the part-list tables for PDF output, one for room objects and one for tiles laid on
 * surface regions. Each builder first adds a header cell for every column enabled in Settings. It
 * then adds data rows whose cells copy their width from the header at the same index, so cells
 * must be appended in the same order and under the same flags as the headers. Tile rows come from
 * a private visitor that walks the regions, merges tiles by catalog ObjectID into TilePacking
 * totals and, once Done is called, hands each total to a callback that writes the row. When the
 * price column is on, both builders sum parsed prices into a closing total row.
 */
namespace Priteza.WP.Presentation.PdfOutput
{
	using Alpha;
	using System.Linq;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Shared;
	using Shared.DataModel;
	using Shared.DataModel.Tiles;
	using Shared.Geometry;
	using Shared.WebProtocol;
	using Shared.WebProtocol.Tiles;
	using Views.TwoD.Output;
	using GalmeRel;
	using GalmeRel.Measurements;

	public static class TableBuildHelper
	{
		/// <summary>
		/// Returns a table with a header row, one row per index of the packed items and, if prices
		/// are shown, a total row. Column widths are integer fractions of rowWidth. With rowWidth
		/// 850, 850 / 100 is 8, so a 5 column is 40 and a 20 column is 160; the remainder of the
		/// division is dropped before multiplying.
		/// </summary>
		public static Table BuildRoomTable(List<RoomObject> objects, int rowWidth, int rowHeight)
		{
			var tbl = new Table();

			// The number column is always present and its label is not localized; every data row
			// fills it first.
			tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, "Number", Colors.Gray(0.3f)));

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.TopPreviewTitle))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_TOP_PREVIEW_TITLE"),
					Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Name))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_NAME"), Colors.Gray(0.3f)));	
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.BrandName))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_BRAND_NAME") , Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Manufacturer))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_MANUFACTURER"), Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Description))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 20, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_DESCRIPTION") , Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.OrderNumber))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_ORDER_NUMBER") , Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Size))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 20, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_SIZE"), Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Quantity))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_ROOM_OBJECTS_QUANTITY"), Colors.Gray(0.3f)));
			}

			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Price))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_PRICE"),
					Colors.Gray(0.3f)));
			}

			// The objects are added to ItemsTableHelper one by one. Rows are then read back by
			// index up to GetOriginalCount, and the quantity cell asks for GetCount of each
			// returned item.
			var packedItems = new ItemsTableHelper();

			foreach (var o in objects)
			{
				packedItems.AddItem(o);
			}

			var totalPrice = 0f;

			for (var i = 0; i < packedItems.GetOriginalCount(); i++)
			{
				var o = packedItems.GetItem(i);

				var row = new List<ICell>();
				// Each cell takes its width from the header at index row.Count, which is the
				// number of cells already in the row. This pairing only holds while the conditions
				// below mirror the header conditions one for one. The shown number is the loop
				// index plus one.
				row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, i + 1, Float4.Zero));

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.TopPreviewTitle))
				{
                    row.Add(new ImageCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.TopPreviewDescriptor, new Float2(4f), Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Name))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.Name, Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.BrandName))
                {
                    row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.BrandName, Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Manufacturer))
                {
                    row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.ManufacturerName, Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Description))
				{
                    row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.Description.ToString(), Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.OrderNumber))
                {
                    row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.OrderNumber, Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Size))
				{
                    // Size is shown as X x Y x Z, with each value passed through ToMM and
                    // formatted with the invariant culture so the decimal point does not follow
                    // the user's locale.
                    row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Dimensions.X.ToMM().ToString(CultureInfo.InvariantCulture) + " x " +
                        o.Data.Dimensions.Y.ToMM().ToString(CultureInfo.InvariantCulture) + " x " +
                        o.Data.Dimensions.Z.ToMM().ToString(CultureInfo.InvariantCulture), Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Quantity))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, packedItems.GetCount(o), Float4.Zero));
				}

				if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Price))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, o.Data.Metadata.Price, Float4.Zero));
					// Only the text before the first space is summed, so "12.5 €" adds 12.5.
					// Convert.ToSingle reads that token with the current culture. A token that is
					// not a number throws FormatException out of the method.
					totalPrice += Convert.ToSingle(o.Data.Metadata.Price.Split(' ')[0]);
				}

				tbl.Rows.Add(row);
			}

			// The total row has only two cells, both given an offset of 90 hundredths of rowWidth
			// instead of header widths; the sum is printed with the default float ToString plus a
			// euro sign.
			if (Settings.RoomObjectsPartListAvailableColumns.Has(PartList.RoomObjectsPartListColumns.Price))
			{
				var row = new List<ICell>();
				row.Add(new TextCell(rowWidth / 100 * 10, rowHeight, "Total price", Float4.Zero, rowWidth / 100 * 90));
				row.Add(new TextCell(rowWidth / 100 * 5, rowHeight, totalPrice + " €", Float4.Zero, rowWidth / 100 * 90));
				tbl.Rows.Add(row);
			}

			return tbl;
		}

		/// <summary>
		/// Running totals for one tile, keyed by the ObjectID of its Metadata; filled by
		/// RegionVisitor and read by the row callback.
		/// </summary>
		private class TilePacking
		{
			public Tile.TileMetadata Metadata { get; internal set; }
			/// <summary>
			/// Amount is in the tile's price unit, either a piece count or a summed area; see the
			/// PriceUnit switch in Visit.
			/// </summary>
			public float Amount { get; internal set; }
			/// <summary>
			/// Stays empty until Done writes the All/Whole/Cut summary.
			/// </summary>
			public string NumberOfTiles { get; internal set; }
			public int TilesCount { get; internal set; }
			public int WholeTiles { get; internal set; }

			public TilePacking()
			{
				Amount = 0f;
				TilesCount = 0;
				WholeTiles = 0;
				NumberOfTiles = String.Empty;
			}
		}

		/// <summary>
		/// Collects tile totals from surface regions. Callers pass the visitor to each region's
		/// Accept, then call Done once. Rows are emitted only from Done, so a tile's totals include
		/// every region it appears in, and a second Done would invoke the callback again for the
		/// same totals.
		/// </summary>
		private class RegionVisitor : ISurfaceRegionVisitor
		{
			private readonly Action<TilePacking> _action;
			private readonly List<TilePacking> _tiles;

			public RegionVisitor(Action<TilePacking> action)
			{
				_action = action;
				_tiles = new List<TilePacking>();
			}

			/// <summary>
			/// Textured regions add nothing to the tile list.
			/// </summary>
			public void Visit(TexturedSurfaceRegion region)
			{
				
			}

			public void Visit(TiledSurfaceRegion region)
			{
				// Each tile type in the region's tiling schema is handled on its own.
				foreach (var tileMetadata in region.TilingSchema.Tiles)
				{
					float area = 0f;
					var completeTilesCount = 0;
					// Lays this tile over the region's final area using the transform angle, the
					// starting point offset and the transform X/Y offsets read as millimetres; the
					// returned list holds the placed pieces.
					var tiles = region.TilingSchema.CalculateTiles(tileMetadata, region.FinalArea, (float)region.Transform.Angle,
						region.StartingPointOffset, Distance2.FromMM((float)region.Transform.OffsetX, (float)region.Transform.OffsetY), false);

					foreach (var t in tiles)
					{
						// s is the nominal tile area from TileSize in native units; it is the
						// reference for the ratio below.
						var s = region.TilingSchema.TileSize.X.ToNativeUnits() * region.TilingSchema.TileSize.Y.ToNativeUnits();
						var p = (float) t.Tile.CalculateArea();
						area += p;

                        var ratio = p / s;

                        // A piece counts as whole when its area is above 99.99 percent of the
                        // nominal area, which tolerates float error. With a nominal 300 x 600
                        // (180000), a piece of 179990 (ratio about 0.99994) is whole, and a piece
                        // of 90000 (ratio 0.5) is cut.
                        if (ratio > 0.9999f)
						{
							completeTilesCount++;
						}
					}

					bool tilesExist = false;
					TilePacking tilePacking = null;
					// A linear search looks for an existing total with the same ObjectID, so a
					// tile reused in several regions ends up in one row.
					foreach (var tilePackingLocal in _tiles)
					{
						if (tilePackingLocal.Metadata.ObjectID.Equals(tileMetadata.Metadata.ObjectID))
						{
							tilesExist = true;
							tilePacking = tilePackingLocal;
							break;
						}
					}

					if (tilesExist == false)
					{
						tilePacking = new TilePacking();
						tilePacking.Metadata = tileMetadata.Metadata;
					}

					// Amount grows by piece count for Undefined, Piece, Set and Board. For SqMeter
					// it grows by summed area times 1e-6, so an area of 2500000 adds 2.5. For
					// LinMeter, SqFoot and LinFoot it grows by the raw summed area. Any other
					// value throws ArgumentOutOfRangeException out of BuildTilesTable.
					switch (tileMetadata.Metadata.PriceUnit)
					{
						case PriceUnits.Undefined:
							tilePacking.Amount += tiles.Count;
							break;
						case PriceUnits.Piece:
							tilePacking.Amount += tiles.Count;
							break;
						case PriceUnits.SqMeter:
							tilePacking.Amount += area * 1e-6f;
							break;
						case PriceUnits.LinMeter:
							tilePacking.Amount += area;
							break;
						case PriceUnits.Set:
							tilePacking.Amount += tiles.Count;
							break;
						case PriceUnits.Board:
							tilePacking.Amount += tiles.Count;
							break;
						case PriceUnits.SqFoot:
							tilePacking.Amount += area;
							break;
						case PriceUnits.LinFoot:
							tilePacking.Amount += area;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					// Counts are accumulated whatever the price unit, so the All/Whole/Cut text is
					// always in pieces.
					tilePacking.TilesCount += tiles.Count;
					tilePacking.WholeTiles += completeTilesCount;

					// New totals are appended only after being filled, which keeps the list in
					// order of first appearance; that order becomes the row order.
					if (tilesExist == false)
					{
						_tiles.Add(tilePacking);
					}
				}
			}

			/// <summary>
			/// Empty regions add nothing.
			/// </summary>
			public void Visit(EmptyRegion region)
			{
				
			}

			public void Done()
			{
				foreach (var tilePacking in _tiles)
				{
					// Cut is derived as all minus whole, so 14 pieces with 9 whole gives "All: 14
					// Whole: 9 Cut: 5".
					tilePacking.NumberOfTiles = "All: " + tilePacking.TilesCount.ToString(CultureInfo.InvariantCulture) + " Whole: " + tilePacking.WholeTiles.ToString(CultureInfo.InvariantCulture) + " Cut: " +
												 (tilePacking.TilesCount - tilePacking.WholeTiles).ToString(CultureInfo.InvariantCulture);
					_action(tilePacking);
				}
			}
		}

		/// <summary>
		/// Builds the tiles part list from the given regions. Headers are fixed first. Rows are
		/// created inside the callback passed to RegionVisitor, which runs only during
		/// visitor.Done(). The callback therefore sees the finished headers, and the captured price
		/// sum keeps growing until then.
		/// </summary>
		public static Table BuildTilesTable(ITileCatalogService service, List<SurfaceRegion> objects, int rowWidth, int rowHeight)
		{
			var tbl = new Table();

			tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, "Number", Colors.Gray(0.3f)));

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Tile))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_TILE"), Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Brand))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 15, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_BRAND"), Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Series))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 15, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_SERIES"), Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Type))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_TYPE"), Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.OrderNumber))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 15, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_ORDER_NUMBER"),
					Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Size))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 10, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_SIZE"),
					Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.NumberOfTiles))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 20, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_NUMBER_OF_TILES"),
					Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Amount))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_AMOUNT"), Colors.Gray(0.3f)));
			}

			// The unit column is governed by the NumberOfTiles flag, not by Amount, in both the
			// header and the row. The two places must keep the same condition or the cell widths
			// shift.
			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.NumberOfTiles))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_TILES_UNIT"), Colors.Gray(0.3f)));
			}

			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Price))
			{
				tbl.Headers.Add(new TextCell(rowWidth / 100 * 5, rowHeight, Localization.Get("OUTPUT_PART_LIST_PRICE"), Colors.Gray(0.3f)));
			}

			var price = 0f;

			var visitor = new RegionVisitor(t =>
			{
				var row = new List<ICell>();
				// Row numbers come from tbl.Rows.Count + 1. This works because only tile rows are
				// in the table while the callback runs; the total row is added after Done.
				row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, tbl.Rows.Count + 1, Float4.Zero));

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Tile))
				{
					row.Add(new ImageCell(tbl.Headers[row.Count].Width, rowHeight, new PreviewTextureDescriptor(service, t.Metadata), new Float2(4),
						Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Brand))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.Metadata.BrandName, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Series))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.Metadata.SeriesName, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Type))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.Metadata.TileType, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.OrderNumber))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.Metadata.OrderNumber, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Size))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.Metadata.Format, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.NumberOfTiles))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, t.NumberOfTiles, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Amount))
				{
					// Amount is rounded to two decimals for display, so 2.34567 shows as 2.35.
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, MathF.Round(t.Amount, 2), Float4.Zero));
				}

				// The unit label is resolved from PriceUnit through localization keys; an unlisted
				// value falls back to the literal "pcs".
				string unit;
				switch (t.Metadata.PriceUnit)
				{
					case PriceUnits.Undefined:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_UNDEFINED");
						break;
					case PriceUnits.Piece:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_PIECE");
						break;
					case PriceUnits.SqMeter:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_SQ_METER");
						break;
					case PriceUnits.LinMeter:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_LIN_METER");
						break;
					case PriceUnits.Set:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_SET");
						break;
					case PriceUnits.Board:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_BOARD");
						break;
					case PriceUnits.SqFoot:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_SQ_FOOT");
						break;
					case PriceUnits.LinFoot:
						unit = Localization.Get("OUTPUT_PART_LIST_TILES_UNIT_LIN_FOOT");
						break;
					default:
						unit = "pcs";
						break;
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.NumberOfTiles))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight, unit, Float4.Zero));
				}

				if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Price))
				{
					row.Add(new TextCell(tbl.Headers[row.Count].Width, rowHeight,t.Metadata.Price, Float4.Zero));
					// The first space-separated token is parsed as in the room table. Each tile
					// row adds its listed price once, regardless of Amount.
					price += Convert.ToSingle(t.Metadata.Price.Split(' ')[0]);
				}

				tbl.Rows.Add(row);
			});

			// Each region picks the matching Visit overload through Accept; Done must follow for
			// any row to be written.
			foreach (var region in objects)
			{
				region.Accept(visitor);
			}

			visitor.Done();

			// The total row has the same layout as in the room table.
			if (Settings.TilesPartListAvailableColumns.Has(PartList.TilesPartListColumns.Price))
			{
				var row = new List<ICell>();
				row.Add(new TextCell(rowWidth / 100 * 10, rowHeight, "Total price", Float4.Zero, rowWidth / 100 * 90));
				row.Add(new TextCell(rowWidth / 100 * 5, rowHeight, price + " €", Float4.Zero, rowWidth / 100 * 90));
				tbl.Rows.Add(row);
			}

			return tbl;
		}
	}
}
