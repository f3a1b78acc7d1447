/*
 * Turns a mural's outline into straight side segments, and creates blank faces for a mural.
 * GetSideSegments walks the area's path and emits one segment per line command, plus a closing
 * segment for each closed subpath. Curved segments are rejected with NotImplementedException, so
 * only polygonal outlines are supported.
 */
using System;
using System.Collections.Generic;
using global::Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.DataModel.Helpers
{
    public static class MuralHelper
    {
        public static List<LineSegment> GetSideSegments(Area muralShape)
        {
            List<LineSegment> sides = new List<LineSegment>();
            // Six slots allow for the largest segment a path iterator reports, but only the first
            // point is read here.
            double[] xy = new double[6];
            Float2 firstPoint = Float2.NaN;
            // If a SEG_LINETO came before any SEG_MOVETO, the first segment would start at NaN.
            Float2 lastPoint = Float2.NaN;
            PathIterator iterator = muralShape.GetPathIterator(null);

            while (!iterator.IsDone())
            {
                switch (iterator.CurrentSegment(xy))
                {
                    case PathIteratorSeg.SEG_MOVETO:
                        // Each SEG_MOVETO starts a new subpath, so shapes with holes yield
                        // segments for every ring.
                        firstPoint = new Float2((float)xy[0], (float)xy[1]);
                        lastPoint = firstPoint;
                        break;

                    case PathIteratorSeg.SEG_LINETO:
                        Float2 point = new Float2((float)xy[0], (float)xy[1]);
                        LineSegment sideSegment = new LineSegment(lastPoint, point);
                        sides.Add(sideSegment);
                        lastPoint = point;
                        break;
                    case PathIteratorSeg.SEG_QUADTO:
                    case PathIteratorSeg.SEG_CUBICTO:
                        throw new NotImplementedException();
                    case PathIteratorSeg.SEG_CLOSE:
                        // The closing segment joins the last point back to the subpath start. For
                        // example, moveto (0,0), then lineto (1,0), (1,1) and (0,1), then close
                        // yields four sides. If the path already repeats its start before closing,
                        // a zero-length side is added.
                        LineSegment last = new LineSegment(lastPoint, firstPoint);
                        sides.Add(last);
                        break;
                    default:
                        throw new Exception("Wrong state");

                }
                iterator.Next();
            }

            return sides;
        }

        public static List<ConstructionFace> CreateEmptyFaces(Mural mural, int count)
        {
            // A count of zero returns an empty list, and a negative count makes the List capacity
            // constructor throw.
            List<ConstructionFace> result=new List<ConstructionFace>(count);
            for (int i = 0; i < count; i++)
            {
                // Each face is parented to the mural and created with true as the second
                // constructor argument, unlike the cap faces, which pass false.
                result.Add(new ConstructionFace(mural, true));    
            }
            return result;
        }
    }
}
