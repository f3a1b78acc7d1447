/*
 * Keeps a tiling region's candidate starting points and ranks them. The constructor takes the area
 * center, plain offset points and named offsets. Update turns one offset into world-space
 * parameters through the helper, adds them to the list, re-sorts the list and re-rates every
 * entry. Entries added through AddKeyPointsParameters are only appended, and they get ranks at the
 * next Update.
 */
using System.Collections.Generic;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel.Helpers;
using Distance2 = GalmeRel.Measurements.Distance2;

namespace Priteza.WP.Shared.DataModel.Tiles
{
    public class TilingRegionKeyPointParameters
    {
        public readonly Distance2 WorldSpaceStartingPoint;
        public readonly int GreenCount;
        public readonly int YellowCount;
        public readonly int RedCount;
        public readonly float CutCoeff;
        /// <summary>
        /// Rank set by Update; entries that the comparer finds equal share one rank.
        /// </summary>
        public int Rate;

        /// <summary>
        /// The counts arrive in yellow, red, green order, which differs from the field order.
        /// </summary>
        public TilingRegionKeyPointParameters(Distance2 point, int yellowCount, int redCount, int greenCount, float cutCoeff)
        {
            WorldSpaceStartingPoint = point;
            YellowCount = yellowCount;
            RedCount = redCount;
            GreenCount = greenCount;
            CutCoeff = cutCoeff;
        }
    }

    public class TileRegionKeyPoints
    {
        private readonly Distance2 _areaCenter;
        private readonly Dictionary<KeyPoint, Distance2> _definedKeyPoints = new Dictionary<KeyPoint, Distance2>();
        private readonly Distance2[] _keyPoints = new Distance2[0];
        private readonly IComparer<TilingRegionKeyPointParameters> _offsetPointComparer = new OptimizedFloorParamsComparer();
        private readonly List<TilingRegionKeyPointParameters> _worldSpaceKeyPoints = new List<TilingRegionKeyPointParameters>();
        public TileRegionKeyPoints()
        {
        }
        public TileRegionKeyPoints(Distance2 areaCenter, List<Distance2> keyPoints, Dictionary<KeyPoint, Distance2> definedKeyPoints)
        {
            _areaCenter = areaCenter;
            // The offsets are copied into an array, while the named-offset dictionary is kept as
            // the caller's own object.
            _keyPoints = keyPoints.ToArray();
            _definedKeyPoints = definedKeyPoints;
        }

        public void Update(Distance2 keyPoint, Distance2 tileSize, IEnumerable<Area> tiles)
        {
            _worldSpaceKeyPoints.Add(TileOptimizeHelper.CalculateOptimizedParams(_areaCenter + keyPoint, tileSize, tiles));
            _worldSpaceKeyPoints.Sort(_offsetPointComparer);

            // Dense ranking after the sort. For sorted entries A, B and C where A and B compare
            // equal, A and B get 1 and C gets 2.
            int rate = 0;
            TilingRegionKeyPointParameters previousParams = null;
            foreach (TilingRegionKeyPointParameters @params in _worldSpaceKeyPoints)
            {
                if (previousParams == null || _offsetPointComparer.Compare(previousParams, @params) != 0)
                    rate++;
                @params.Rate = rate;
                previousParams = @params;
            }
        }

        public void AddKeyPointsParameters(IEnumerable<TilingRegionKeyPointParameters> keyPointsParameters)
        {
            _worldSpaceKeyPoints.AddRange(keyPointsParameters);
        }

        public Distance2 GetOffsetPointByKeyPoint(KeyPoint keyPoint)
        {
            // Returns Distance2.Zero for a key point that has no defined offset.
            return !_definedKeyPoints.ContainsKey(keyPoint) ? Distance2.Zero : _definedKeyPoints[keyPoint];
        }

        public Distance2[] GetOffsetPoints()
        {
            // Returns the internal array itself, not a copy.
            return _keyPoints;
        }

        public TilingRegionKeyPointParameters[] GetTilingRegionKeyPointParameters()
        {
            return _worldSpaceKeyPoints.ToArray();
        }
    }
}
