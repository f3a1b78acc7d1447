/*
 * Places dimension lines for the objects on one wall in a wall view and draws them through a
 * callback supplied by the caller. AddNewLine projects each object onto the wall and drops any
 * whose overlap with the wall face is under 1 unit wide. For each kept object it files the
 * horizontal extent into a row, and files the vertical extent into a row on the left or right
 * side, picked by which half of the wall holds the object's center. DrawHorizontalLines and
 * DrawVerticalLines then read those rows and the segment dictionaries, so objects must be added
 * before drawing, and ClearObjects empties them for a new pass.
 */
using Alpha;
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions;
using GalmeRel;
using GalmeRel.Measurements;


namespace Priteza.WP.Views.TwoD.Output.Helpers
{
    public class WallMultiViewOutputHelper
    {
        /// <summary>
        /// Spacing between stacked dimension lines, passed through Distance.FromMM. It offsets
        /// successive rows, and on the vertical sides it also moves the replacement small-gap
        /// dimension off the wall.
        /// </summary>
        private readonly float _distanceBetweenDimensionLine;
        private readonly Room _room;
        private readonly Wall _wall;
        /// <summary>
        /// A copy of the wall's front face area, used as the clip region in AddNewLine.
        /// </summary>
        private readonly Area _wallArea;
        /// <summary>
        /// Bounding box of the wall face. Its Height is the top reference for vertical dimensions
        /// and row offsets, its Width moves the right-side dimensions to the wall's right edge, and
        /// CenterX splits objects into left and right.
        /// </summary>
        private readonly Rectangle2D _wallbb;

        /// <summary>
        /// Each object's horizontal extent on the wall, as a segment on y = 0 from its left edge to
        /// its right edge; Dictionary.Add throws if the same object is added twice.
        /// </summary>
        private readonly Dictionary<RoomObject, LineSegment> _roomHorizontalSegments = new Dictionary<RoomObject, LineSegment>();
        /// <summary>
        /// Vertical extents (segments on x = 0, bottom to top) of objects whose center lies left of
        /// the wall center; the right-side dictionary holds the rest.
        /// </summary>
        private readonly Dictionary<RoomObject, LineSegment> _roomLeftVerticalSegments = new Dictionary<RoomObject, LineSegment>();
        private readonly Dictionary<RoomObject, LineSegment> _roomRightVerticalSegments = new Dictionary<RoomObject, LineSegment>();
        /// <summary>
        /// Rows of horizontal dimensions, where row i is drawn one spacing further above the wall
        /// than row i - 1. A row is created only when an object is put in it, so no row is empty.
        /// </summary>
        private readonly List<List<RoomObject>> _horizontalLines = new List<List<RoomObject>>();
        /// <summary>
        /// Left and right vertical rows, filled the same way as the horizontal rows.
        /// </summary>
        private readonly List<List<RoomObject>> _verticalLeftLines = new List<List<RoomObject>>();
        private readonly List<List<RoomObject>> _verticalRightLines = new List<List<RoomObject>>();

        /// <summary>
        /// Counts the replacement dimensions DrawVerticalLines draws for small gaps. It only grows
        /// and ClearObjects does not reset it, so GetVerticalLinesCount depends on how often
        /// drawing has run.
        /// </summary>
        private int _additionalVerticalLinesCount;

        public WallMultiViewOutputHelper(Room room, Wall wall, float distanceBetweenDimensionLine)
        {
            _room = room;
            _wall = wall;
            _distanceBetweenDimensionLine = distanceBetweenDimensionLine;
            _wallArea = _wall.FrontFace.Area.Clone();
            _wallbb = _wallArea.GetBounds();
        }

        /// <summary>
        /// Empties the segment dictionaries and row lists so objects can be added again; the wall,
        /// its bounds and the extra vertical line counter are left as they are.
        /// </summary>
        public void ClearObjects()
        {
            _roomHorizontalSegments.Clear();
            _roomLeftVerticalSegments.Clear();
            _roomRightVerticalSegments.Clear();
            _horizontalLines.Clear();
            _verticalLeftLines.Clear();
            _verticalRightLines.Clear();
        }

        public void AddNewLine(RoomObject roomObject)
        {
            // Bounding box of the object's outline in the wall's main face coordinate space, in
            // millimetres.
            var bounds = GalmeRel.BoundingBoxN.FromPoints( GetBlockPolygon(roomObject, _room.GetFloorCoordinateSpace(), _wall.MainFace.CoordinateSpace) );
            var area = Priteza.Geom2D.Shapes.Tools.AreaTools.FromPolygonPoints(bounds.GetPolygon());

            var areaClone = area.Clone();
            // Clip a copy of the object's rectangle to the wall face; if the clipped part is under
            // 1 unit wide, the object gets no dimensions for this wall.
            areaClone.Intersect(_wallArea);
            if (areaClone.GetBounds().Width < 1.0)
                return;

            // calculate the bounds of the roomObject compared to its position on the wall. 
            var frontBounds = GalmeRel.BoundingBoxN.FromPoints(GetBlockPolygon(roomObject, _room.GetFloorCoordinateSpace(), _wall.MainFace.CoordinateSpace).Select(t => t + new Float2(0, 0)));
            // at this point the bounds are calculated.
            // the starting point is the center minus the half of the width.
            var from = frontBounds.GetCenter().X - frontBounds.Width() * 0.5f;

            // The row index is the number of already-added segments this one overlaps, at most one
            // past the last row. The first object goes to row 0, and an object overlapping one
            // earlier object goes to row 1.
            int count = 0;
            // Row index for the vertical segment, counted the same way but only against objects on
            // the same side of the wall.
            int count2 = 0;

            // Horizontal extent on y = 0, so overlap tests compare only X ranges; bounds centered
            // at 1200 with width 600 give the segment 900 to 1500.
            var segment = new LineSegment(
                new Float2(from, 0f),
                new Float2(from + frontBounds.Width(), 0f)
            );

            // calculate the count of the number of items overlapping with the same position
            foreach (System.Collections.Generic.KeyValuePair<RoomObject, LineSegment> kvp in _roomHorizontalSegments)
            {
                // Counts overlaps with every earlier object, not only those in one row. If A =
                // 0..500, B = 400..900 and C = 1000..1500 are added in that order, A goes to row
                // 0, B to row 1 and C back to row 0.
                if (IsOverlapped(kvp.Value, segment))
                    count++;
            }
            // Added only after counting, so the object is never compared with itself.
            _roomHorizontalSegments.Add(roomObject, segment);


            // add line to the lines list
            count = Math.Min(count, _horizontalLines.Count);
            // Because count was clamped to the row count, this adds at most one row, and only when
            // the object needs the next unused row.
            while (_horizontalLines.Count == count)
                _horizontalLines.Add(new List<RoomObject>());
            _horizontalLines[count].Add(roomObject);

            // calculate the lines for the vertical lines.
            var vFrom = frontBounds.GetCenter().Y - frontBounds.Height() * 0.5f;

            var verticalSegment = new LineSegment(
                new Float2(0, vFrom),
                new Float2(0, vFrom + frontBounds.Height())
            );


            // An object whose center is exactly at the wall center goes to the right side.
            var left = frontBounds.GetCenter().X < _wallbb.CenterX;
            if (left)
            {
                // calculate the count of the number of items overlapping with the same position
                foreach (System.Collections.Generic.KeyValuePair<RoomObject, LineSegment> kvp in _roomLeftVerticalSegments)
                {
                    if (IsOverlapped(kvp.Value, verticalSegment))
                        count2++;
                }
                // Added after counting, as for the horizontal segment.
                _roomLeftVerticalSegments.Add(roomObject, verticalSegment);

                // add line to the lines list
                count2 = Math.Min(count2, _verticalLeftLines.Count);
                while (_verticalLeftLines.Count == count2)
                    _verticalLeftLines.Add(new List<RoomObject>());
                _verticalLeftLines[count2].Add(roomObject);
            }
            else
            {
                // calculate the count of the number of items overlapping with the same position
                foreach (System.Collections.Generic.KeyValuePair<RoomObject, LineSegment> kvp in _roomRightVerticalSegments)
                {
                    if (IsOverlapped(kvp.Value, verticalSegment))
                        count2++;
                }
                _roomRightVerticalSegments.Add(roomObject, verticalSegment);

                // add line to the lines list
                count2 = Math.Min(count2, _verticalRightLines.Count);
                while (_verticalRightLines.Count == count2)
                    _verticalRightLines.Add(new List<RoomObject>());
                _verticalRightLines[count2].Add(roomObject);

            }
        }

        /// <summary>
        /// Both segments lie on the same line (y = 0 or x = 0), so checking whether any endpoint of
        /// one lies on the other, within 0.001, tells whether their ranges meet. This also catches
        /// one segment lying inside the other, and segments that only touch at an endpoint count as
        /// overlapping.
        /// </summary>
        private bool IsOverlapped(LineSegment segment0, LineSegment segment1)
        {
            if (segment0.ContainsPoint(segment1.Start, 1.0E-3f) || segment0.ContainsPoint(segment1.End, 1.0E-3f) ||
                segment1.ContainsPoint(segment0.Start, 1.0E-3f) || segment1.ContainsPoint(segment0.End, 1.0E-3f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Number of left-side vertical rows only, without the right side or the extra small-gap
        /// dimensions.
        /// </summary>
        public int GetVerticalLeftLinesCount() => _verticalLeftLines.Count;

        /// <summary>
        /// For each horizontal row, draws the gaps between neighbouring objects, the distance from
        /// the wall's left edge to the first object, and each object's width. drawDimension gets
        /// the label, two points shifted by generalOffset, and the line's offset.
        /// </summary>
        internal void DrawHorizontalLines(Distance2 generalOffset, Action<string, Distance2, Distance2, Distance> drawDimension)
        {
            for (int i = 0; i < _horizontalLines.Count; i++)
            {
                var hLine = _horizontalLines[i];
                // Sorted by left edge, so gaps are measured between neighbours from left to right.
                var roomObjects = hLine.OrderBy(x => _roomHorizontalSegments[x].Start.X).ToArray();
                // Rows stack above the wall: with spacing 100 and wall height 2500, row 0 sits at
                // 2600 and row 1 at 2700.
                var dimensionOffset = Distance.FromMM(_distanceBetweenDimensionLine * i +
                    _distanceBetweenDimensionLine + (float)_wallbb.Height);
                for (int k = 0; k < roomObjects.Count() - 1; k++)
                {
                    var segment = _roomHorizontalSegments[roomObjects[k]];
                    var n1Segment = _roomHorizontalSegments[roomObjects[k + 1]];
                    // Both points lie on y = 0, so this is the X distance from one object's right
                    // edge to the next one's left edge; an object ending at 900 followed by one
                    // starting at 1000 gives 100, drawn from 900 to 1000.
                    var distance = segment.End.DistanceTo(n1Segment.Start);
                    drawDimension(
                        DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(distance), false),
                        Distance2.FromNativeUnits(segment.End.X + distance, 0.0f) + generalOffset,
                        Distance2.FromNativeUnits(segment.End.X, 0.0f) + generalOffset, 
                        dimensionOffset);
                }
                // Each row holds at least one object, so index 0 is always present.
                var firstSegment = _roomHorizontalSegments[roomObjects[0]];
                var startX = firstSegment.Start.X;
                // Leading dimension from the wall's left edge (generalOffset itself) to the first
                // object, skipped when the object starts within 1 unit of that edge.
                if (startX > 1.0f)
                    drawDimension(DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(startX), false), Distance2.FromNativeUnits(startX, 0.0f) + generalOffset, generalOffset, dimensionOffset);
                foreach (var item in roomObjects)
                {
                    var roomObjectSegment = _roomHorizontalSegments[item];
                    var length = roomObjectSegment.Length();
                    // Each object's own width; extents of 1 unit or less are not dimensioned.
                    if (length > 1.0f)
                        drawDimension(
                            DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(length), false),
                            Distance2.FromNativeUnits(roomObjectSegment.End) + generalOffset,
                            Distance2.FromNativeUnits(roomObjectSegment.Start) + generalOffset,
                            dimensionOffset);
                }
            }
        }

        /// <summary>
        /// Vertical rows on both sides plus the extra small-gap dimensions counted by
        /// DrawVerticalLines, so the result grows after drawing.
        /// </summary>
        public int GetVerticalLinesCount()
        {
            return _verticalLeftLines.Count + _verticalRightLines.Count + _additionalVerticalLinesCount;
        }

        /// <summary>
        /// Draws, for each row on each side, the gaps between stacked objects, the distance from
        /// the last object to the wall top, and each object's height. Left rows sit at x = 0 of
        /// generalOffset and right rows at the wall's right edge; row i is offset by i spacings, so
        /// row 0 has no offset.
        /// </summary>
        public void DrawVerticalLines(Distance2 generalOffset, Action<string, Distance2, Distance2, Distance> drawDimension)
        {
            foreach (var vLine in _verticalLeftLines)
            {
                // Sorted by bottom edge, so the last object in the array has the highest bottom.
                var roomObjects = vLine.OrderBy(x => _roomLeftVerticalSegments[x].Start.Y).ToArray();

                // IndexOf gives this row's position because each row is a separate list.
                var dimensionOffset = Distance.FromMM(_distanceBetweenDimensionLine * _verticalLeftLines.IndexOf(vLine));
                for (int i = 0; i < roomObjects.Count() - 1; i++)
                {
                    var segment = _roomLeftVerticalSegments[roomObjects[i]];
                    var n1Segment = _roomLeftVerticalSegments[roomObjects[i + 1]];
                    var distance = segment.End.DistanceTo(n1Segment.Start);
                    // A gap under 200 is not dimensioned itself; it is replaced by a dimension
                    // from the lower object's top up to the wall top, placed one spacing left of
                    // the wall and counted as an extra line. Example: wall height 2500, lower top
                    // at 1000, next bottom at 1100 gives a gap of 100, replaced by 1500 drawn from
                    // 1000 to 2500.
                    if (distance < 200)
                    {
                        var start = Distance2.FromNativeUnits(new Float2(-_distanceBetweenDimensionLine, segment.End.Y)) + generalOffset;
                        var end = Distance2.FromNativeUnits(new Float2(-_distanceBetweenDimensionLine, (float)_wallbb.Height)) + generalOffset;

                        distance = start.DistanceTo(end).ToMM();
                        if (distance > 1)
                        {
                            drawDimension(
                                DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(distance), false),
                                end,
                                start,
                                dimensionOffset);
                            _additionalVerticalLinesCount++;
                        }
                    }
                    else
                    {
                        // Gaps of 200 or more are drawn directly between the lower object's top
                        // and the next one's bottom.
                        var start = Distance2.FromNativeUnits(new Float2(0, segment.End.Y)) + generalOffset;
                        var end = Distance2.FromNativeUnits(new Float2(0, n1Segment.Start.Y)) + generalOffset;

                        drawDimension(
                            DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(distance), false),
                            end,
                            start,
                            dimensionOffset);
                    }

                }
                // Dimension from the top of the last object in sort order up to the wall top,
                // skipped when that distance is 1 unit or less.
                var lastSegment = _roomLeftVerticalSegments[roomObjects.Last()];
                // Both points have X = 0, so this is the vertical gap; a top at 2000 on a wall
                // 2500 high gives 500.
                var endY = lastSegment.End.DistanceTo(new Float2(0, (float)_wallbb.Height));

                var startVerticalDim = Distance2.FromNativeUnits(new Float2(0, (float)_wallbb.Height)) + generalOffset;
                var endVerticalDim = Distance2.FromNativeUnits(new Float2(0, lastSegment.End.Y)) + generalOffset;
                if(endY > 1.0f)
                    drawDimension(DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(endY), false), startVerticalDim, endVerticalDim, dimensionOffset);
                // Each object's height, at the same offset as the rest of its row.
                foreach (var item in roomObjects)
                {
                    var roomObjectSegment = _roomLeftVerticalSegments[item];
                    var length = roomObjectSegment.Length();
                    if (length > 1.0f)
                        drawDimension(
                            DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(length), false),
                            Distance2.FromNativeUnits(roomObjectSegment.End) + generalOffset,
                            Distance2.FromNativeUnits(roomObjectSegment.Start) + generalOffset,
                            Distance.FromMM(_distanceBetweenDimensionLine * _verticalLeftLines.IndexOf(vLine)));
                }
            }


            // Right-side rows use the same local coordinates shifted by the wall's width, so x = 0
            // lands on the wall's right edge.
            var rightgeneralOffset = generalOffset + Distance2.FromNativeUnits((float)_wallbb.Width, 0);

            foreach (var vLine in _verticalRightLines)
            {
                var roomObjects = vLine.OrderBy(x => _roomRightVerticalSegments[x].Start.Y).ToArray();

                var dimensionOffset = Distance.FromMM(_distanceBetweenDimensionLine * _verticalRightLines.IndexOf(vLine));
                for (int i = 0; i < roomObjects.Count() - 1; i++)
                {
                    var segment = _roomRightVerticalSegments[roomObjects[i]];
                    var n1Segment = _roomRightVerticalSegments[roomObjects[i + 1]];
                    var distance = segment.End.DistanceTo(n1Segment.Start);
                    // Same small-gap rule as on the left, but the replacement dimension is placed
                    // one spacing to the right of the wall.
                    if (distance < 200)
                    {
                        var start = Distance2.FromNativeUnits(new Float2(_distanceBetweenDimensionLine, segment.End.Y)) + rightgeneralOffset;
                        var end = Distance2.FromNativeUnits(new Float2(_distanceBetweenDimensionLine, (float)_wallbb.Height)) + rightgeneralOffset;

                        distance = end.DistanceTo(start).ToMM();
                        if (distance > 1)
                        {
                            // Points are passed in the opposite order to the left side, here and
                            // in the right-side dimensions below.
                            drawDimension(
                                DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(distance), false),
                                start,
                                end,
                                dimensionOffset);
                            _additionalVerticalLinesCount++;
                        }
                    }
                    else
                    {
                        var start = Distance2.FromNativeUnits(new Float2(0, segment.End.Y)) + rightgeneralOffset;
                        var end = Distance2.FromNativeUnits(new Float2(0, n1Segment.Start.Y)) + rightgeneralOffset;

                        drawDimension(
                            DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(distance), false),
                            start,
                            end,
                            dimensionOffset);
                    }

                }
                var lastSegment = _roomRightVerticalSegments[roomObjects.Last()];
                var endY = lastSegment.End.DistanceTo(new Float2(0, (float)_wallbb.Height));

                var startVerticalDim = Distance2.FromNativeUnits(new Float2(0, lastSegment.End.Y)) + rightgeneralOffset;
                var endVerticalDim = Distance2.FromNativeUnits(new Float2(0, (float)_wallbb.Height)) + rightgeneralOffset;
                if(endY > 1.0f)
                    drawDimension(DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(endY), false), startVerticalDim, endVerticalDim, dimensionOffset);
                foreach (var item in roomObjects)
                {
                    var roomObjectSegment = _roomRightVerticalSegments[item];
                    var length = roomObjectSegment.Length();
                    if (length > 1.0f)
                        drawDimension(
                            DistanceFormatter.GetCurrentUnitsDimensionString(Distance.FromMM(length), false),
                            Distance2.FromNativeUnits(roomObjectSegment.Start) + rightgeneralOffset,
                            Distance2.FromNativeUnits(roomObjectSegment.End) + rightgeneralOffset,
                            dimensionOffset);
                }
            }
        }


        /// <summary>
        /// Builds the object's outline in the wall view from its position and the target space,
        /// returned as millimetre coordinates.
        /// </summary>
        protected static Float2[] GetBlockPolygon(IBoxPositionedItem block, CoordinateSpace2d sourceSpace, CoordinateSpace2d targetSpace)
        {
            return Distance2.ToMmArray(BoxObjectPositionedItemDrawer.GetWallViewPolygon(block.Position, targetSpace));
        }
    }
}
