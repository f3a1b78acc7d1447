/*
 * Scores a candidate tiling key point by comparing each laid tile piece with the area of a full
 * tile, and orders such scores so that better layouts sort first. CalculateOptimizedParams sorts
 * the pieces into green, yellow and red counts and sums a cut coefficient.
 * OptimizedFloorParamsComparer ranks the results by tiles to order, then by whole tiles, then by
 * that coefficient.
 */
using System.Collections.Generic;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel.Tiles;
using GalmeRel;
using MathF = System.MathF;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Helpers
{
    public static class TileOptimizeHelper
    {
        /// <summary>
        /// Tiles within 0.1% of the full tile area count as green, up to half a tile off count as
        /// yellow, and the rest count as red. Cut tiles add their squared missing fraction to the
        /// cut coefficient.
        /// </summary>
        public static TilingRegionKeyPointParameters CalculateOptimizedParams(Distance2 point, Distance2 tileSize, 
            IEnumerable<Area> tiles)
        {
            // This is the area of one full tile in native units, and every threshold below is a
            // fraction of it. Example: a 300 by 300 tile gives 90000, so a piece is green when its
            // area is off by less than 90, yellow below 45001 and red beyond that.
            var tileArea = tileSize.X.ToNativeUnits() * tileSize.Y.ToNativeUnits();

            int yellowCount = 0;
            int redCount = 0;
            int greenCount = 0;
            float cutCoeff = 0;

            foreach (var tile in tiles)
            {
                var tileTileArea = (float) tile.CalculateArea();
                var difference = MathF.Abs(tileArea - tileTileArea);
                if (difference < tileArea/1000)
                {
                    greenCount++;
                    continue;
                }
                // The +1 tolerance means a piece exactly half a tile off is counted yellow, so the
                // check below catches only what is left.
                if (difference < tileArea/2 + 1)
                {
                    yellowCount++;

                    // Example: a piece covering 0.75 of a tile adds (1 - 0.75)² = 0.0625, so small
                    // slivers cost far more than slight trims.
                    float part = tileTileArea/tileArea;
                    cutCoeff += (1 - part)*(1 - part);
                    continue;
                }
                if (difference >= tileArea/2)
                {
                    redCount++;
                    float part = tileTileArea/tileArea;
                    cutCoeff += (1 - part)*(1 - part);
                    // A red piece whose bounding box is under 60 native units in width or height
                    // adds a flat 1 on top of its squared fraction.
                    var bounds = tile.GetBounds();
                    if (bounds.Width < 60 || bounds.Height < 60)
                        cutCoeff += 1;
                }

            }

            // Rounding to five decimals keeps float noise below that level from deciding the final
            // tie-break in CompareByCutArea.
            cutCoeff = MathF.Round(cutCoeff, 5);
            return new TilingRegionKeyPointParameters(point, yellowCount, redCount, greenCount, cutCoeff);
        }
    }

    /// <summary>
    /// Negative means x sorts first. The criteria in order are fewer tiles to order, then more
    /// whole (green) tiles, then a smaller cut coefficient.
    /// </summary>
    public class OptimizedFloorParamsComparer: IComparer<TilingRegionKeyPointParameters>
    {
        public int Compare(TilingRegionKeyPointParameters x, TilingRegionKeyPointParameters y)
        {
            return CompareByAmountToOrder(x, y);
        }

        private int CompareByAmountToOrder(TilingRegionKeyPointParameters x, TilingRegionKeyPointParameters y)
        {
            // Two red pieces count as one tile to order, rounded up, so red counts 0, 1, 2 and 3
            // cost 0, 1, 1 and 2. Example: 10 green, 4 yellow and 3 red give 10 + 4 + 1 + 1 = 16.
            var xRealPrice = x.GreenCount + x.YellowCount + x.RedCount/2 + (x.RedCount%2 == 1 ? 1 : 0);
            var yRealPrice = y.GreenCount + y.YellowCount + y.RedCount/2 + (y.RedCount%2 == 1 ? 1 : 0);
            if (xRealPrice > yRealPrice) return 1;
            if (xRealPrice < yRealPrice) return -1;
            return CompareByEntireTilesAmount(x, y);
        }

        private int CompareByEntireTilesAmount(TilingRegionKeyPointParameters x, TilingRegionKeyPointParameters y)
        {
            // The sign is inverted here, so the side with more green tiles sorts earlier.
            if (x.GreenCount > y.GreenCount) return -1;
            if (x.GreenCount < y.GreenCount) return 1;
            return CompareByCutArea(x, y);
        }

        private int CompareByCutArea(TilingRegionKeyPointParameters x, TilingRegionKeyPointParameters y)
        {
            if (x.CutCoeff > y.CutCoeff) return 1;
            if (x.CutCoeff < y.CutCoeff)
                return -1;
            return 0;
        }
    }
}
