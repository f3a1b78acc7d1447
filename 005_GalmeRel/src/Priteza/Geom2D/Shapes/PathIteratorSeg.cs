namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// Kind of a path segment as reported by <see cref="PathIterator.CurrentSegment"/>. The same
    /// five values are known under three spellings; each spelling has the same number.
    /// </summary>
    public enum PathIteratorSeg
    {
        /// <summary>Starts a new subpath at one point.</summary>
        MoveTo = 0,
        /// <summary>A straight line to one point.</summary>
        LineTo = 1,
        /// <summary>A quadratic curve: one control point, then the end point.</summary>
        QuadTo = 2,
        /// <summary>A cubic curve: two control points, then the end point.</summary>
        CubicTo = 3,
        /// <summary>Closes the subpath back to its last MoveTo; carries no point.</summary>
        Close = 4,

        SEG_MOVETO = MoveTo,
        SEG_LINETO = LineTo,
        SEG_QUADTO = QuadTo,
        SEG_CUBICTO = CubicTo,
        SEG_CLOSE = Close,

        CurveTo = CubicTo,
        ClosePath = Close,
    }
}
