using System;
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{

	/// <summary>
	/// Interface for snapping primitive.
	/// </summary>
	public interface ISnappingPrimitive
	{
		/// <summary>
		/// Name of the primitive.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Callback run with the position where a snap took place.
		/// </summary>
		Action<Float2> OnSnapped { get; set; }

		/// <summary>
		/// Weight used to rank competing snaps.
		/// </summary>
		float Weight { get; }

		/// <summary>
		/// Double dispatch over line, point and grid primitives, returning a result of type T.
		/// </summary>
		T Accept<T>(ISnappingPrimitiveVisitor<T> visitor);

		/// <summary>
		/// Feedback drawn when this primitive snaps.
		/// </summary>
		ISnappingFeedback SnappingFeedback { get;}
		/// <summary>
		/// Checks if a snapping primitive intersects the circle with given centre and radius
		/// Used to test whether snapping point is located near a primitive and whether a primitive must be tested for snapping.
		/// </summary>
		/// <param name="center">The centre of the circle checked for the intersection.</param>
		/// <param name="radius">The radius of the circle checked for the intersection.</param>
		bool MayIntersectNeighbourhood(Float2 center, float radius);


		/// <summary>
		/// Reports the snap position, for example so that OnSnapped can be raised.
		/// </summary>
		void NotifySnapped(Float2 snappedAt);

		/// <summary>
		/// Transforms all points in a snapping primitive
		/// </summary>
		ISnappingPrimitive Transform(Func<Float2,Float2> transform);

	}

	/// <summary>
	/// One overload per primitive kind; a new primitive kind needs an overload here and in every
	/// visitor.
	/// </summary>
	public interface ISnappingPrimitiveVisitor<TOut>
	{
		TOut Visit(LineSnappingPrimitive primitive);

		TOut Visit(PointSnappingPrimitive primitive);

		TOut Visit(GridSnappingPrimitive primitive);
	}

	public interface ISnappingInformation
	{
		/// <summary>
		/// The view information lets primitives be limited to the visible area.
		/// </summary>
		IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort);
	}
}
