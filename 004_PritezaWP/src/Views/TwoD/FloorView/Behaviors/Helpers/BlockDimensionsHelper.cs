/*
 * Builds the measurement chains shown around a box-shaped block, for the room's top view and for a
 * wall's front view. Key points are gathered, sorted along a line running through a block edge or
 * wall segment, and projected onto that line. Each pair of neighbouring points then becomes one
 * DimensionParameters segment. In the top view, the chain is anchored to the nearest wall that is
 * square to the block, and optional edit callbacks resize or move the block. All callbacks capture
 * the single instance returned by Clone, so successive edits build on one another before each is
 * reported through onChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
    public static class BlockDimensionsHelper
    {
        /// <summary>
        /// Tolerance for every angle comparison here: choosing the side, filtering walls to right
        /// angles, and testing whether the wall runs the same way as the dimension line.
        /// </summary>
        private static readonly Angle AngleEpsilon = Angle.FromDegrees(0.001f);

        #region api

        /// <summary>
        /// Returns the horizontal segments first, then the vertical ones. With a wall there are 4
        /// horizontal points (giving 3 segments) and 3 vertical points (giving 2 segments). Without
        /// a wall each chain has 2 points and 1 segment. These are the only counts the callback
        /// code below accepts.
        /// </summary>
        public static IEnumerable<DimensionParameters> GetTopViewDimensionParameters(Room room, BoxObjectPositionInfo position, Action<BoxObjectPositionInfo> onChanged = null)
        {
            position = position.Clone();
            // Null when no wall of the room lies within AngleEpsilon of 0, 90, 180 or 270 degrees
            // relative to the block.
            var wall = GetOrthogonalOrParallelNearestWall(room, position);
            var hasWall = wall != null;
            // Kept when there is no wall, so the no-wall chains measure the Bottom edge and the
            // edge preceding it clockwise.
            var horizontalSide = BoxObjectPositionInfoExtensions.Side.Bottom;
            var horizontalDimensionKeyPoints = new List<Float2>(4);
            var verticalDimensionKeyPoints = new List<Float2>(3);
            var wallStart = Float2.Zero;
            var wallEnd = Float2.Zero;
            if (hasWall)
            {
                var angleBetween = WallBlockAngle(wall, position);
                // Finds which side of the block faces the wall, then measures along the opposite
                // side.
                var wallSide = angleBetween.GetSideFromAngle(AngleEpsilon);
                horizontalSide = wallSide.GetOppositeSide();
                wallStart = wall.StartKnot.Location.ToNativeUnits();
                wallEnd = wall.EndKnot.Location.ToNativeUnits();
                horizontalDimensionKeyPoints.Add(wallStart);
                horizontalDimensionKeyPoints.Add(wallEnd);
                // Only the wall start is added to the vertical chain, so that chain has one gap
                // segment and one block-size segment.
                verticalDimensionKeyPoints.Add(wallStart);
                // Flips the side again when the block's location lies on the Down side of the line
                // directed from wall start to wall end.
                if (LineExtensions.GetLineSide(LineN.FromPoints(wallStart, wallEnd), position.Location.XY().ToNativeUnits()) == LineExtensions.LineSide.Down)
                {
                    horizontalSide = horizontalSide.GetOppositeSide();
                }
            }
            // The adjacent edge, so the two chains measure the block in two perpendicular
            // directions.
            var verticalSide = horizontalSide.GetPreviousClockwiseSide();
            var horizontalKeyPoints = horizontalSide.GetKeyPoints();
            var verticalKeyPoints = verticalSide.GetKeyPoints();
            var horizontalDimensionStart = position.Get2DKeyPointLocation(horizontalKeyPoints.Item1).ToNativeUnits();
            var horizontalDimensionEnd = position.Get2DKeyPointLocation(horizontalKeyPoints.Item2).ToNativeUnits();
            var verticalDimensionStart = position.Get2DKeyPointLocation(verticalKeyPoints.Item1).ToNativeUnits();
            var verticalDimensionEnd = position.Get2DKeyPointLocation(verticalKeyPoints.Item2).ToNativeUnits();
            horizontalDimensionKeyPoints.Add(horizontalDimensionStart);
            horizontalDimensionKeyPoints.Add(horizontalDimensionEnd);
            verticalDimensionKeyPoints.Add(verticalDimensionStart);
            verticalDimensionKeyPoints.Add(verticalDimensionEnd);
            var horizontalDimensionLine = LineN.FromPoints(horizontalDimensionStart, horizontalDimensionEnd);
            // Sorting orders the chain along the edge. The projection moves the wall endpoints
            // onto the edge line, so segments measure only along that direction. Example: wall
            // (0,0)-(400,0) and block edge (100,50)-(160,50) project to x = 0, 100, 160, 400,
            // giving segments 100, 60 and 240, assuming the sort follows the line's direction.
            horizontalDimensionKeyPoints.SortAlongLine(horizontalDimensionLine);
            var horizontalDimensionPoints = horizontalDimensionKeyPoints.Select(horizontalDimensionLine.GetNearestPoint).ToArray();
            var horizontalDimensions = PointsToDimensionParameters(horizontalDimensionPoints);
            var verticalDimensionLine = LineN.FromPoints(verticalDimensionStart, verticalDimensionEnd);
            verticalDimensionKeyPoints.SortAlongLine(verticalDimensionLine);
            var verticalDimensionPoints = verticalDimensionKeyPoints.Select(verticalDimensionLine.GetNearestPoint).ToArray();
            var verticalDimensions = PointsToDimensionParameters(verticalDimensionPoints);
            var swapHorizontalParameters = false;
            var swapVerticalParameters = false;
            if (hasWall)
            {
                var wallAngle = wall.Angle();
                var dimensionLineAngle = horizontalDimensionLine.Direction;
                // Checks whether the wall runs in the same direction as the horizontal dimension
                // line. If it does, wall start is the leading wall point along the line; otherwise
                // wall end is.
                if (wallAngle.EpsilonEquals(dimensionLineAngle.GetPolarAngle(), AngleEpsilon))
                {
                    // swap edited dimensions
                    swapHorizontalParameters = horizontalDimensionLine.TForPoint(horizontalDimensionStart, 0.00001f) < horizontalDimensionLine.TForPoint(wallStart, 0.00001f);
                    swapVerticalParameters = horizontalDimensionLine.TForPoint(horizontalDimensionEnd, 0.00001f) > horizontalDimensionLine.TForPoint(wallEnd, 0.00001f);
                }
                else
                {
                    // The wall runs opposite to the line, so the block edge start is compared with
                    // wall end, and the edge end with wall start.
                    swapVerticalParameters = horizontalDimensionLine.TForPoint(horizontalDimensionEnd, 0.00001f) > horizontalDimensionLine.TForPoint(wallStart, 0.00001f);
                    swapHorizontalParameters = horizontalDimensionLine.TForPoint(horizontalDimensionStart, 0.00001f) < horizontalDimensionLine.TForPoint(wallEnd, 0.00001f);
                }
            }
            if (onChanged != null)
            {
                // Vertical callbacks are attached below whatever these flags are.
                if (!swapHorizontalParameters && !swapVerticalParameters)
                {
                    if (horizontalDimensions.Count == 3)
                    {
                        var firstHorizontalParameters = horizontalDimensions[0];
                        var secondHorizontalParameters = horizontalDimensions[1];
                        var thirdHorizontalParameters = horizontalDimensions[2];
                        // The middle segment is the block edge itself. Top and Bottom edges lie
                        // along the block's X scale, and Left and Right edges along its Y scale.
                        secondHorizontalParameters.OnEdited = (newDistance, oldDistance) =>
                        {
                            switch (horizontalSide)
                            {
                                case BoxObjectPositionInfoExtensions.Side.Bottom:
                                case BoxObjectPositionInfoExtensions.Side.Top:
                                    position.SetScaleX(newDistance);
                                    break;
                                case BoxObjectPositionInfoExtensions.Side.Left:
                                case BoxObjectPositionInfoExtensions.Side.Right:
                                    position.SetScaleY(newDistance);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            onChanged(position);
                        };
                        // The first segment is the gap before the block. Example: editing 100 to
                        // 130 gives diff 30, so the block moves 30 forward along the line and that
                        // gap grows by 30.
                        firstHorizontalParameters.OnEdited = (newDistance, oldDistance) =>
                        {
                            var diff = newDistance - oldDistance;
                            var position2D = position.Location.XY();
                            var newPosition2D = position2D.MoveInDirection(horizontalDimensionLine.Direction, diff);
                            position.Location = new Distance3(newPosition2D, position.Location.Z);
                            onChanged(position);
                        };
                        // The third segment is the gap after the block, so the block moves
                        // backward by diff to lengthen it.
                        thirdHorizontalParameters.OnEdited = (newDistance, oldDistance) =>
                        {
                            var diff = newDistance - oldDistance;
                            var position2D = position.Location.XY();
                            var newPosition2D = position2D.MoveInDirection(horizontalDimensionLine.Direction, -diff);
                            position.Location = new Distance3(newPosition2D, position.Location.Z);
                            onChanged(position);
                        };
                    }
                    else if (horizontalDimensions.Count == 1)
                    {
                        // A single segment only arises without a wall, where horizontalSide stays
                        // Bottom, so it is the block's X size.
                        var firstHorizontalParameters = horizontalDimensions[0];
                        firstHorizontalParameters.OnEdited = (newDistance, oldDistance) =>
                        {
                            position.SetScaleX(newDistance);
                            onChanged(position);
                        };
                    }
                    else
                    {
                        // Any other count means the key point list did not have the 2 or 4 entries
                        // built above.
                        throw new FalseAssertException($"unexpected number of horizontal dimensions: {horizontalDimensions.Count}");
                    }
                }
                if (verticalDimensions.Count == 2)
                {
                    var firstVerticalParameters = verticalDimensions[0];
                    var secondVerticalParameters = verticalDimensions[1];
                    // Uses the axis perpendicular to the one the horizontal middle segment edits.
                    secondVerticalParameters.OnEdited = (newDistance, oldDistance) =>
                    {
                        switch (horizontalSide)
                        {
                            case BoxObjectPositionInfoExtensions.Side.Bottom:
                            case BoxObjectPositionInfoExtensions.Side.Top:
                                position.SetScaleY(newDistance);
                                break;
                            case BoxObjectPositionInfoExtensions.Side.Left:
                            case BoxObjectPositionInfoExtensions.Side.Right:
                                position.SetScaleX(newDistance);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        onChanged(position);
                    };
                    // With a wall, the first vertical segment runs from the projected wall start
                    // to the block, so changing it shifts the block along the vertical line.
                    firstVerticalParameters.OnEdited = (newDistance, oldDistance) =>
                    {
                        var diff = newDistance - oldDistance;
                        var position2D = position.Location.XY();
                        var newPosition2D = position2D.MoveInDirection(verticalDimensionLine.Direction, diff);
                        position.Location = new Distance3(newPosition2D, position.Location.Z);
                        onChanged(position);
                    };
                }
                else if (verticalDimensions.Count == 1)
                {
                    // Reached only without a wall, where the vertical edge measures the block's Y
                    // size.
                    var firstVerticalParameters = verticalDimensions[0];
                    firstVerticalParameters.OnEdited = (newDistance, oldDistance) =>
                    {
                        position.SetScaleY(newDistance);
                        onChanged(position);
                    };
                }
                else
                {
                    throw new FalseAssertException($"unexpected number of vertical dimensions: {verticalDimensions.Count}");
                }
            }
            // Capacity 5 is the largest count, 3 horizontal plus 2 vertical.
            var parameters = new List<DimensionParameters>(5);
            parameters.AddRange(horizontalDimensions);
            parameters.AddRange(verticalDimensions);
            return parameters;
        }

        /// <summary>
        /// Builds the front view of one given wall, with no edit callbacks. Each chain has 4 points
        /// and therefore 3 segments: the wall segment's two ends plus two block extremes. Up to 6
        /// segments fit the capacity of 8.
        /// </summary>
        public static IEnumerable<DimensionParameters> GetWallViewDimensionParameters(Room room, Wall wall, BoxObjectPositionInfo position)
        {
            var frontCoordinateSpace = wall.GetWallFrontFaceCoordinateSpace(room);
            var topWallSegment = WallDrawer.GetWallViewTopWallSegment(wall, room);
            var leftWallSegment = WallDrawer.GetWallViewLeftWallSegment(wall, room);
            var horizontalDimensionKeyPoints = new List<Float2>(4);
            var verticalDimensionKeyPoints = new List<Float2>(4);
            horizontalDimensionKeyPoints.Add(topWallSegment.Min.ToNativeUnits());
            horizontalDimensionKeyPoints.Add(topWallSegment.Max.ToNativeUnits());
            verticalDimensionKeyPoints.Add(leftWallSegment.Min.ToNativeUnits());
            verticalDimensionKeyPoints.Add(leftWallSegment.Max.ToNativeUnits());
            // The block's 3D points are mapped into the wall front face's 2D space before any
            // extremes are taken.
            var projectedPoints = BoxObjectPositionedItemDrawer.GetPoints3D(position).Select(frontCoordinateSpace.Project).ToArray();
            // MultiMin and MultiMax keep every point tied for the smallest or largest Y within
            // 0.00001, so a whole face's corners can survive.
            var topPoints = projectedPoints.MultiMin(t => t.Y.ToNativeUnits(), 0.00001f).ToArray();
            var bottomPoints = projectedPoints.MultiMax(t => t.Y.ToNativeUnits(), 0.00001f).ToArray();
            // These are points, not numbers: the top points with the smallest and largest X, and
            // the bottom point with the largest Y. Projection onto each line keeps only the
            // relevant coordinate.
            var minX = topPoints.Min2(t => t.X);
            var maxX = topPoints.Max2(t => t.X);
            var maxY = bottomPoints.Max2(t => t.Y);
            horizontalDimensionKeyPoints.Add(minX.ToNativeUnits());
            horizontalDimensionKeyPoints.Add(maxX.ToNativeUnits());
            // The vertical chain gets the top-left point and the lowest point, so its middle
            // segment spans the block's projected height.
            verticalDimensionKeyPoints.Add(minX.ToNativeUnits());
            verticalDimensionKeyPoints.Add(maxY.ToNativeUnits());
            var horizontalDimensionLine = LineN.FromPoints(topWallSegment.Min.ToNativeUnits(), topWallSegment.Max.ToNativeUnits());
            var verticalDimensionLine = LineN.FromPoints(leftWallSegment.Min.ToNativeUnits(), leftWallSegment.Max.ToNativeUnits());
            horizontalDimensionKeyPoints.SortAlongLine(horizontalDimensionLine);
            verticalDimensionKeyPoints.SortAlongLine(verticalDimensionLine);
            var horizontalDimensionPoints = horizontalDimensionKeyPoints.Select(horizontalDimensionLine.GetNearestPoint).ToArray();
            var verticalDimensionPoints = verticalDimensionKeyPoints.Select(verticalDimensionLine.GetNearestPoint).ToArray();
            var parameters = new List<DimensionParameters>(8);
            parameters.AddRange(PointsToDimensionParameters(horizontalDimensionPoints));
            parameters.AddRange(PointsToDimensionParameters(verticalDimensionPoints));
            return parameters;
        }

        #endregion

        #region helpers
        
        /// <summary>
        /// Keeps only walls square to the block, then returns the one with the least DistanceTo the
        /// block. Returns null when none qualify.
        /// </summary>
        private static Wall GetOrthogonalOrParallelNearestWall(Room room, BoxObjectPositionInfo block)
        {
            var wallsSortedByDistanceToBlock = room.Walls.Where(t => IsOrthogonalOrParallel(WallBlockAngle(t, block))).ToArray();
            if (wallsSortedByDistanceToBlock.Length == 0)
            {
                return null;
            }
            return wallsSortedByDistanceToBlock.Min2(t => t.DistanceTo(block));
        }

        /// <summary>
        /// True when the angle is within AngleEpsilon of any of the four right-angle multiples.
        /// </summary>
        private static bool IsOrthogonalOrParallel(Angle angle)
        {
            return angle.EpsilonEquals(Angle.FromDegrees(0), AngleEpsilon) ||
                   angle.EpsilonEquals(Angle.FromDegrees(90), AngleEpsilon) ||
                   angle.EpsilonEquals(Angle.FromDegrees(180), AngleEpsilon) ||
                   angle.EpsilonEquals(Angle.FromDegrees(270), AngleEpsilon);
        }

        /// <summary>
        /// Makes one segment per neighbouring pair, labelled with its length in the current display
        /// units, with zero offset and the configured dimension colour. One point yields an empty
        /// list; an empty sequence makes First throw.
        /// </summary>
        private static List<DimensionParameters> PointsToDimensionParameters(IEnumerable<Float2> points)
        {
            var parameters = new List<DimensionParameters>(3);
            var previousPoint = points.First();
            foreach (var point in points.Skip(1))
            {
                var d = previousPoint.DistanceTo(point);
                var dimension = new DimensionParameters(DimensionType.Default, DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromNativeUnits(d), false), Distance2.FromNativeUnits(previousPoint), Distance2.FromNativeUnits(point), Distance.Zero, Settings.DimensionsColor, Settings.DimensionsColor);
                parameters.Add(dimension);
                previousPoint = point;
            }
            return parameters;
        }

        /// <summary>
        /// Wall angle minus the block's rotation, normalized by NormalizeAngle2 around zero. Both
        /// the wall filter and the side choice rely on this one value.
        /// </summary>
        private static Angle WallBlockAngle(Wall wall, BoxObjectPositionInfo position)
        {
            var wallAngle = wall.Angle();
            var blockAngle = position.Rotation;
            return (wallAngle - blockAngle).NormalizeAngle2(Angle.Zero);
        }

        #endregion
    }
}
