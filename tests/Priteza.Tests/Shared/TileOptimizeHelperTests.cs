using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Tiles;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class TileOptimizeHelperTests
    {
        [Fact]
        public void PiecesAreSortedByHowMuchOfTheTileTheyKeep()
        {
            var point = Distance2.FromMM(5, 5);
            var tiles = new[]
            {
                new Area(0, 0, 100, 100),
                new Area(100, 0, 100, 100),
                new Area(0, 100, 75, 100),
                new Area(75, 100, 10, 100)
            };

            var result = TileOptimizeHelper.CalculateOptimizedParams(point, Distance2.FromMM(100, 100), tiles);

            Assert.Equal(2, result.GreenCount);
            Assert.Equal(1, result.YellowCount);
            Assert.Equal(1, result.RedCount);
            // (1 - 0.75)^2 + (1 - 0.1)^2 + 1 for the piece narrower than 60.
            Assert.Equal(1.8725f, result.CutCoeff, 4);
        }

        [Fact]
        public void ComparerRanksByTilesUsedThenWholeTilesThenCuts()
        {
            var comparer = new OptimizedFloorParamsComparer();
            var p = Distance2.FromMM(0, 0);
            // Arguments: point, yellow, red, green, cut coefficient.
            var cheap = new TilingRegionKeyPointParameters(p, 1, 2, 2, 0.5f);
            var dear = new TilingRegionKeyPointParameters(p, 3, 1, 2, 0f);
            var moreWhole = new TilingRegionKeyPointParameters(p, 0, 2, 3, 0.9f);
            var lessCut = new TilingRegionKeyPointParameters(p, 1, 2, 2, 0.1f);

            // Two red pieces count as one tile: 2 + 1 + 1 = 4 against 2 + 3 + 1 = 6.
            Assert.Equal(-1, comparer.Compare(cheap, dear));
            Assert.Equal(1, comparer.Compare(cheap, moreWhole));
            Assert.Equal(1, comparer.Compare(cheap, lessCut));
            Assert.Equal(0, comparer.Compare(cheap, cheap));
        }
    }
}
