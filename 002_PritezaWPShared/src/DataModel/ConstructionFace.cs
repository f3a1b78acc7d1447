/*
 * A construction face holds its area, coordinate space and a set of surface regions layered by
 * unique z-order numbers. A background region sits at z 0, outside the set. Regions added without
 * an order take the next value of a per-face counter. Reads return them sorted, and Clone copies
 * each region with its order and the counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;

namespace Priteza.WP.Shared.DataModel
{
    public class ConstructionFace
    {
        /// <summary>
        /// Region to z-order; values must stay unique, checked after every add.
        /// </summary>
        private readonly Dictionary<SurfaceRegion, long> _regions;

		public Priteza.Geom2D.Shapes.Area Area;
		public SurfaceRegion BackgroundRegion;
		public GalmeRel.CoordinateSpace2d CoordinateSpace;
		public bool IsReverseIn3D;
	    public readonly Construction Parent;

	    /// <summary>
	    /// Starts at 1 so automatic orders never equal the background's 0. Explicit orders don't
	    /// advance it, so an explicit value at or above it can later equal an automatic one and
	    /// make AddRegion throw.
	    /// </summary>
	    private long _zOder = 1;

		public ConstructionFace(Construction parent, bool canJoin = true)
		{
			BackgroundRegion = new EmptyRegion(Area.Empty, new AffineTransform());
			_regions = new Dictionary<SurfaceRegion, long>();
		    Parent = parent;
			CanJoin = canJoin;
			OverlapArea = Area.Empty;
		}

		public SurfaceRegion[] Regions
		{
			// Builds a new array on each read, lowest z-order first, without BackgroundRegion.
			get { return _regions.OrderBy(t => t.Value).Select(t => t.Key).ToArray(); }
		}

		public bool CanJoin { get; private set; }
		
	    public Area OverlapArea { get; set; }

	    public bool ContainsRegion(SurfaceRegion region)
	    {
			return ReferenceEquals(region, BackgroundRegion) || _regions.ContainsKey(region);
	    }

		public void AddRegion(SurfaceRegion region, long zOrder = -1)
		{
			// -1 means automatic, so it can't serve as an explicit order; adding the same region
			// twice throws from Dictionary.Add.
			if (zOrder == -1)
			{
				_regions.Add(region, _zOder);
				_zOder++;
			}
			else
			{
				_regions.Add(region, zOrder);
			}
			ValidateZOrderCollisions();
		} 

		public long GetRegionZIndex(SurfaceRegion region)
		{
			if (!_regions.ContainsKey(region) && !ReferenceEquals(BackgroundRegion, region))
				throw new InvalidOperationException("Region does not belong to this face!");

			if (ReferenceEquals(BackgroundRegion, region))
				return 0;

			return _regions[region];
		}

		public void RemoveRegion(SurfaceRegion region) => _regions.Remove(region);

	    public void RemoveAllRegions() => _regions.Clear();

		private void ValidateZOrderCollisions()
		{
			if (!_regions.Select(t => t.Value).AreUnique())
				throw new InvalidOperationException("Multiple regions with same Z Order are detected!");
		}

	    public ConstructionFace Clone(Construction parent)
	    {
		    if (parent == null)
			    throw new InvalidOperationException("invalid construction face parent");

			// Constructor defaults apply, so the clone gets CanJoin true and an empty OverlapArea.
			var nface = new ConstructionFace(parent)
			{
				CoordinateSpace = CoordinateSpace,
				Area = Area.Clone(),
				BackgroundRegion = BackgroundRegion.Clone() as SurfaceRegion,
				IsReverseIn3D = IsReverseIn3D
			};

			// Explicit z-orders are passed so the clone keeps the same layering; the clone's
			// automatic counter is copied from this face.
			foreach (var region in _regions)
				nface.AddRegion(region.Key.Clone() as SurfaceRegion, region.Value);
			nface._zOder = _zOder;

			return nface;
	    }
	}

	public static class ConstructionFaceExtensions
	{
		/// <summary>
		/// Lazily yields the background first, then the other regions in z-order, keeping only
		/// those of type T.
		/// </summary>
		public static IEnumerable<T> GetRegionsOfType<T>(this ConstructionFace face) where T : SurfaceRegion
		{
			var backgroundCast = face.BackgroundRegion as T;
			if (backgroundCast != null)
				yield return backgroundCast;

			foreach (var region in face.Regions)
			{
				var faceCast = region as T;
				if (faceCast != null)
					yield return faceCast;
			}
		}
	}
}
