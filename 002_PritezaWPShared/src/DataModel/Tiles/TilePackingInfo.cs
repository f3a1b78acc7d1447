/*
 * Holds packaging and ordering figures for a tile: counts per box and pallet, weights, areas,
 * amounts and a price string. Every value can be set freely except PackingID, which changes only
 * through SetPackingID and stays zero until then.
 */
namespace Priteza.WP.Shared.DataModel.Tiles
{
    public class TilePackingInfo
    {
        public TilePackingInfo()
        {
        }

        public uint PackingID { get; private set; }

        public uint BoxPerPalette { get; set; }

        public uint PiecesPerBox { get; set; }

        public float PiecesPerM2 { get; set; }

        public float KgPerBox { get; set; }

        public float KgPerM2 { get; set; }

        public float M2PerBox { get; set; }

        public float LbsPerBox { get; set; }

        public int BoxPerPallet { get; set; }

        public string NumberOfTiles { get; set; }

        public int ReusedTiles { get; set; }

        public float Amount { get; set; }

        public float AmountToOrder { get; set; }

        public string PriceSingle { get; set; }

        public void SetPackingID(uint id)
        {
            PackingID = id;
        }
    }
}
