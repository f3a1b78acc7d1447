/*
 * Models the band-shaped pieces of an outline around a path. Each part pairs a segment of the
 * original path (a line, quadratic or cubic curve) with its outline counterpart. On first request
 * it builds and caches the closed Area between the two, and it also gives directed lines along the
 * outline's tangents at both ends. An OutlineBorder keeps the parts in a linked list together with
 * a combined Shape, which must be stored with SetShape before Shape is read. SingleBorder and
 * SingleCorner records sit in list types that offer shallow clones and neighbour lookup, with
 * optional wrap-around.
 */
using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes.BorderTools
{
    /// <summary>
    /// Parts keep their insertion order as linked-list nodes. The combined shape is held apart from
    /// the parts and is not derived from them here.
    /// </summary>
    public sealed class OutlineBorder : LinkedList<OutlineBorderPart>
    {
        //parts and corners should be in needed order to build shapes. no autosorting.

        private Shape m_shape;

        public OutlineBorder()
            : base()
        {
        }

        /// <summary>
        /// Reading this before SetShape has stored a non-null shape throws ArgumentException rather
        /// than returning null. Passing null to SetShape puts it back into that state.
        /// </summary>
        public Shape Shape
        {
            get
            {
                if (m_shape == null)
                    throw new ArgumentException("Outline was not calculated.");
                return m_shape;
            }
        }

        public void SetShape(Shape shape)
        {
            this.m_shape = shape;
        }
    }

    /// <summary>
    /// Base for one segment's band. Subclasses supply the geometry, and this class caches the built
    /// Area and holds an optional link to a backside part and shape.
    /// </summary>
    public abstract class OutlineBorderPart
    {
        private Area m_shape;
        private Area m_backsideShape;
        private OutlineBorderPart m_backsidePart;

        /// <summary>
        /// Built lazily: the first get calls BuildPartShape and caches the result. If the build
        /// returns null, each later get rebuilds. Subclasses can preset the value through the
        /// protected setter to skip the build.
        /// </summary>
        public Area Shape
        {
            get {
                if (this.m_shape == null)
                    this.m_shape = this.BuildPartShape();
                return this.m_shape; 
            }
            protected set { this.m_shape = value; }
        }

        protected abstract Area BuildPartShape();
        public abstract StreightLine2D GetAdjoiningLineAtBeginning();
        public abstract StreightLine2D GetAdjoiningLineAtEnd();
        public abstract Point2D GetStartPointOriginal();
        public abstract Point2D GetEndPointOriginal();
       
        /// <summary>
        /// Plain storage: null until SetBacksideShape is called, and never computed here.
        /// </summary>
        public Area BacksideShape
        {
            get { return this.m_backsideShape; }
        }

        public void SetBacksideShape(Area shape)
        {
            this.m_backsideShape = shape;
        }

        /// <summary>
        /// Null until SetBacksidePart is called. The link is one-way, so setting it does not set
        /// the other part's backside.
        /// </summary>
        public OutlineBorderPart BacksidePart
        {
            get { return this.m_backsidePart; }
        }

        public void SetBacksidePart(OutlineBorderPart part)
        {
            this.m_backsidePart = part;
        }

    }

    public class CornerPart : OutlineBorderPart
    {

        /// <summary>
        /// The shape is wrapped in an Area and stored at once. Shape's getter therefore returns it
        /// without ever calling BuildPartShape.
        /// </summary>
        public CornerPart(Shape shape)
        {
            if (shape == null)
                throw new ArgumentNullException("shape");
            this.Shape = new Area(shape);
        }

        protected override Area BuildPartShape()
        {
            throw new NotImplementedException();
        }

        public override StreightLine2D GetAdjoiningLineAtBeginning()
        {
            throw new NotImplementedException();
        }

        public override StreightLine2D GetAdjoiningLineAtEnd()
        {
            throw new NotImplementedException();
        }

        public override Point2D GetStartPointOriginal()
        {
            throw new NotImplementedException();
        }

        public override Point2D GetEndPointOriginal()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Band between a straight original segment and its outline segment. Both lines are kept as
    /// given, with no null check.
    /// </summary>
    public class LinePart : OutlineBorderPart
    {
        private readonly Line2D m_originalLine;
        private readonly Line2D m_outlineLine;

        public LinePart(Line2D originalLine, Line2D outlineLine)
        {
            this.m_originalLine = originalLine;
            this.m_outlineLine = outlineLine;
        }

        /// <summary>
        /// The quadrilateral runs along the outline and closes back to the original start. For
        /// example, original (0,0)-(10,0) and outline (0,2)-(10,2) give a 10 by 2 rectangle. It is
        /// a simple region only when both lines point the same way.
        /// </summary>
        protected override Area BuildPartShape()
        {
            //[1]---line(1)->[2]
            //[3]---line(2)->[4]
            GeneralPath path = new GeneralPath();
            path.MoveTo(this.m_originalLine.GetP1());
            path.LineTo(this.m_outlineLine.GetP1());
            path.LineTo(this.m_outlineLine.GetP2());
            path.LineTo(this.m_originalLine.GetP2());
            path.ClosePath();

            return new Area(path);
        }

        /// <summary>
        /// Directed from the outline's P2 back to its P1, so it points away from the part at its
        /// start. GetAdjoiningLineAtEnd gives the opposite direction, pointing past P2.
        /// </summary>
        public override StreightLine2D GetAdjoiningLineAtBeginning()
        {
            return new StreightLine2D(this.m_outlineLine.GetP2(), this.m_outlineLine.GetP1());
        }

        public override StreightLine2D GetAdjoiningLineAtEnd()
        {
            return new StreightLine2D(this.m_outlineLine.GetP1(), this.m_outlineLine.GetP2());
        }

        public override Point2D GetStartPointOriginal()
        {
            return this.m_originalLine.GetP1();
        }

        public override Point2D GetEndPointOriginal()
        {
            return this.m_originalLine.GetP2();
        }

        
    }

    /// <summary>
    /// The outline may be one QuadCurve2D or any Shape, such as a piecewise approximation. The
    /// adjoining-line methods handle both cases.
    /// </summary>
    public class QuadPart : OutlineBorderPart
    {
        private readonly QuadCurve2D m_originalQuad;
        private readonly Shape m_outlineQuad;

        public QuadPart(QuadCurve2D originalQuad, Shape outlineQuad)
        {
            this.m_originalQuad = originalQuad;
            this.m_outlineQuad = outlineQuad;
        }

        /// <summary>
        /// The path starts at the original end point and traces the original curve backwards. The
        /// reversed curve keeps the same control point, so it follows identical geometry. The
        /// outline is then appended with the connect flag set, and the path closes back to the
        /// original end.
        /// </summary>
        protected override Area BuildPartShape()
        {
            GeneralPath path = new GeneralPath();
            QuadCurve2D invertedQuad = new QuadCurve2D(
                this.m_originalQuad.GetP2(),
                this.m_originalQuad.GetCtrlPt(),
                this.m_originalQuad.GetP1());
            path.MoveTo(this.m_originalQuad.GetP2());
            path.Append(invertedQuad, true);
            path.Append(this.m_outlineQuad, true);
            path.ClosePath();

            return new Area(path);
        }

        /// <summary>
        /// For a single quad outline, the line runs from the control point to P1. That is the start
        /// tangent, directed outward from the curve. Otherwise the outline is split and the first
        /// piece's P2-to-P1 direction is used. An outline with no pieces gives a default
        /// StreightLine2D.
        /// </summary>
        public override StreightLine2D GetAdjoiningLineAtBeginning()
        {
            QuadCurve2D qC = this.m_outlineQuad as QuadCurve2D;
            if (qC != null)
                return new StreightLine2D(qC.GetCtrlPt(), qC.GetP1());
            List<Shape> parts = Tools.ShapeTools.GetSeparatedShapes(this.m_outlineQuad);
            if (parts.Count > 0)
            {
                ShapePart tmpPart = parts[0] as ShapePart;
                return new StreightLine2D(tmpPart.GetP2(), tmpPart.GetP1());
            }
            return new StreightLine2D();
        }

        /// <summary>
        /// This mirrors the start case. Control point to P2, or the last split piece's P1-to-P2
        /// direction, gives the end tangent pointing beyond the curve.
        /// </summary>
        public override StreightLine2D GetAdjoiningLineAtEnd()
        {
            QuadCurve2D qC = this.m_outlineQuad as QuadCurve2D;
            if (qC != null)
                return new StreightLine2D(qC.GetCtrlPt(), qC.GetP2());
            List<Shape> parts = Tools.ShapeTools.GetSeparatedShapes(this.m_outlineQuad);
            if (parts.Count > 0)
            {
                ShapePart tmpPart = parts[parts.Count - 1] as ShapePart;
                return new StreightLine2D(tmpPart.GetP1(), tmpPart.GetP2());
            }
            return new StreightLine2D();
        }

        public override Point2D GetStartPointOriginal()
        {
            return this.m_originalQuad.GetP1();
        }

        public override Point2D GetEndPointOriginal()
        {
            return this.m_originalQuad.GetP2();
        }
    }

    public class CubicPart : OutlineBorderPart
    {
        private readonly CubicCurve2D m_originalCubic;
        private readonly Shape m_outlineCubic;

        public CubicPart(CubicCurve2D originalCubic, Shape outlineCubic)
        {
            this.m_originalCubic = originalCubic;
            this.m_outlineCubic = outlineCubic;
        }

        /// <summary>
        /// The original cubic is reversed by swapping both end points and both control points. The
        /// reversed curve then runs P2 to P1 along the same geometry before the outline is joined
        /// on.
        /// </summary>
        protected override Area BuildPartShape()
        {
            GeneralPath path = new GeneralPath();
            CubicCurve2D invertedCubic = new CubicCurve2D(
                this.m_originalCubic.GetP2(),
                this.m_originalCubic.GetCtrlP2(),
                this.m_originalCubic.GetCtrlP1(),
                this.m_originalCubic.GetP1());
            path.MoveTo(this.m_originalCubic.GetP2());
            path.Append(invertedCubic, true);
            path.Append(this.m_outlineCubic, true);
            path.ClosePath();

            return new Area(path);
        }

        /// <summary>
        /// A cubic's start tangent runs through its first control point. The line goes from CtrlP1
        /// to P1, so it points outward at the start.
        /// </summary>
        public override StreightLine2D GetAdjoiningLineAtBeginning()
        {
            CubicCurve2D qC = this.m_outlineCubic as CubicCurve2D;
            if (qC != null)
                return new StreightLine2D(qC.GetCtrlP1(), qC.GetP1());
            List<Shape> parts = Tools.ShapeTools.GetSeparatedShapes(this.m_outlineCubic);
            if (parts.Count > 0)
            {
                ShapePart tmpPart = parts[0] as ShapePart;
                return new StreightLine2D(tmpPart.GetP2(), tmpPart.GetP1());
            }
            return new StreightLine2D();
        }

        /// <summary>
        /// The end tangent runs through the second control point. The line goes from CtrlP2 to P2,
        /// continuing past the end.
        /// </summary>
        public override StreightLine2D GetAdjoiningLineAtEnd()
        {
            CubicCurve2D qC = this.m_outlineCubic as CubicCurve2D;
            if (qC != null)
                return new StreightLine2D(qC.GetCtrlP2(), qC.GetP2());
            List<Shape> parts = Tools.ShapeTools.GetSeparatedShapes(this.m_outlineCubic);
            if (parts.Count > 0)
            {
                ShapePart tmpPart = parts[parts.Count - 1] as ShapePart;
                return new StreightLine2D(tmpPart.GetP1(), tmpPart.GetP2());
            }
            return new StreightLine2D();
        }

        public override Point2D GetStartPointOriginal()
        {
            return this.m_originalCubic.GetP1();
        }

        public override Point2D GetEndPointOriginal()
        {
            return this.m_originalCubic.GetP2();
        }
    }

    /// <summary>
    /// Immutable record: all four values are set once in the constructor and have private setters.
    /// </summary>
    public class SingleBorder
    {
        public SingleBorder(SingleBorderType type, GeneralPath shape, Vector2D vector, Point2D startingPoint)
        {
            this.Type = type;
            this.Shape = shape;
            this.Vector = vector;
            this.StartingPoint = startingPoint;
        }

        public SingleBorderType Type { get; private set; }
        public GeneralPath Shape { get; private set; }
        public Vector2D Vector { get; private set; }
        public Point2D StartingPoint { get; private set; }
    }

    public class SingleBorderCollection : List<SingleBorder>
    {
        public SingleBorderCollection()
            : base()
        {
        }

        /// <summary>
        /// Shallow copy: the new list holds the same SingleBorder instances, so only adding or
        /// removing items stays independent.
        /// </summary>
        public SingleBorderCollection Clone()
        {
            SingleBorderCollection clone = new SingleBorderCollection();
            clone.AddRange(this);
            return clone;
        }

        /// <summary>
        /// Looks the border up by reference, since SingleBorder does not override Equals. If it
        /// appears twice, the first occurrence is used. An unknown border and a one-item list both
        /// return null. The last item wraps to the first: with three items, index 2 yields this[0].
        /// </summary>
        public SingleBorder GetNext(SingleBorder border)
        {
            int i = this.IndexOf(border);
            if (i < 0)
                return null;
            if (this.Count == 1)
                return null;
            if (i == this.Count - 1)
                return this[0];
            return this[i + 1];
        }
    }

    /// <summary>
    /// Immutable value. Because it is a struct, default(SingleCorner) has every point at its
    /// default and both flags false.
    /// </summary>
    public struct SingleCorner
    {
        private readonly Point2D m_cornerPoint;
        private readonly Point2D m_firstProjection;
        private readonly Point2D m_secondProjection;
        private readonly Point2D m_sourcePoint;
        private readonly bool m_isStreight;
        private readonly bool m_isInner;

        public SingleCorner(Point2D cornerPoint, Point2D firstProj, Point2D secProj,
            Point2D sourcePoint, bool isStreight, bool isInner)
        {
            this.m_cornerPoint = cornerPoint;
            this.m_firstProjection = firstProj;
            this.m_secondProjection = secProj;
            this.m_isStreight = isStreight;
            this.m_sourcePoint = sourcePoint;
            this.m_isInner = isInner;
        }

        public Point2D CornerPoint { get { return this.m_cornerPoint; } }
        public Point2D FirstProjection { get { return this.m_firstProjection; } }
        public Point2D SecondProjection { get { return this.m_secondProjection; } }
        public Point2D SourcePoint { get { return this.m_sourcePoint; } }
        public bool IsStreight { get { return this.m_isStreight; } }
        public bool IsInner { get { return this.m_isInner; } }
    }

    public class SingleCornerCollection : List<SingleCorner>
    {
        public SingleCornerCollection()
            : base()
        {
        }

        /// <summary>
        /// Corners are structs, so AddRange copies each one into the clone by value.
        /// </summary>
        public SingleCornerCollection Clone()
        {
            SingleCornerCollection clone = new SingleCornerCollection();
            clone.AddRange(this);
            return clone;
        }

        /// <summary>
        /// Returns the following corner. On a closed path with more than two corners, the last one
        /// wraps to index 0. In every other case it returns a sentinel corner whose points are all
        /// Point2D.NaN and whose flags are both false. For example, two closed corners at index 1
        /// give the sentinel.
        /// </summary>
        public SingleCorner GetNext(int index, bool isClosed)
        {
            if (index < this.Count - 1)
            {
                return this[index + 1];
            }
            else if (isClosed && this.Count > 2)
            {
                return this[0];
            }
            else
                return new SingleCorner(Point2D.NaN, Point2D.NaN, Point2D.NaN, Point2D.NaN, false, false);
        }

        /// <summary>
        /// Mirrors GetNext. With three closed corners, index 0 wraps to index 2, while an open path
        /// or two or fewer corners at index 0 give the all-NaN sentinel.
        /// </summary>
        public SingleCorner GetPrev(int index, bool isClosed)
        {
            if (index > 0)
            {
                return this[index - 1];
            }
            else if (isClosed && this.Count > 2)
            {
                return this[this.Count - 1];
            }
            else
                return new SingleCorner(Point2D.NaN, Point2D.NaN, Point2D.NaN, Point2D.NaN, false, false);
        }
    }
}
