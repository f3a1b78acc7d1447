using System;

namespace Priteza.WP.Presentation.PdfOutput
{
	/// <summary>
	/// The part list's column flags, kept apart from the PDF drawing so the settings can name them.
	/// </summary>
	public partial class PartList
	{
		[Flags]
		public enum RoomObjectsPartListColumns
		{
			TopPreviewTitle = 0,
			Name = 1 << 0,
			BrandName = 1 << 1,
			Manufacturer = 1 << 2,
			Description = 1 << 3,
            OrderNumber = 1 << 4,
			Size = 1 << 5,
			Quantity = 1 << 6,
			Price = 1 << 7
		}

		[Flags]
		public enum TilesPartListColumns
		{
            Tile = 0,
			Brand = 1 << 0,
			Series = 1<<1,
			Type = 1 << 2,
			OrderNumber = 1 << 4,
			Size = 1 << 5,
			NumberOfTiles = 1 << 6,
            Amount = 1 << 7,
            Unit = 1 << 8,
			Price = 1 << 9
		}
	}
}
