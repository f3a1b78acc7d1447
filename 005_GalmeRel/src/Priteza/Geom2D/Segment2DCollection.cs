using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Priteza.Geom2D.Shapes;
#if WIN8_7
#endif
namespace Priteza.Geom2D
{
    [Serializable()]
    public  class Segment2DCollection: List<Segment2D>,ISerializable
    {
        public Segment2DCollection()
        {
        }
        protected Segment2DCollection(SerializationInfo info, StreamingContext context)
        {
        }

        #region Method
        public void Add(Point2D p1,Point2D p2)
        {
            base.Add(new Segment2D(p1,p2));
        }
        public Segment2D Last
        {
            get { return base.Count == 0 ? null : base[base.Count - 1]; }
        }

        public Priteza.Geom2D.Shapes.Rectangle2D Bounds
        {
            get
            {
                Double minx = double.NaN, maxx = double.NaN, miny = double.NaN, maxy = double.NaN;
                foreach (Segment2D seg in this)
                {
                    foreach (Point2D p in new List<Point2D>(){ seg.P1, seg.P2 })
                    {
                        if (double.IsNaN(minx) || p.X < minx)
                            minx = p.X;
                        if (double.IsNaN(maxx) || p.X > maxx)
                            maxx = p.X;
                        if (double.IsNaN(miny) || p.Y < miny)
                            miny = p.Y;
                        if (double.IsNaN(maxy) || p.Y > maxy)
                            maxy = p.Y;
                    }
                }
                return new Priteza.Geom2D.Shapes.Rectangle2D(new Point2D(minx, miny), new Point2D(maxx, maxy));
            }
        }
        public void Transform(Priteza.Geom2D.Shapes.AffineTransform at)
        {
            foreach (Segment2D seg in this)
            {
                seg.P1 = at.Transform(seg.P1);
                seg.P2 = at.Transform(seg.P2);
            }
        }
        public Segment2D GetPrevious(int segIndex)
        {
            if (segIndex > 0)
            {
                return base[segIndex - 1];
            }
            else if (segIndex == 0)
            {
                return base[base.Count - 1];
            }
            else
                return null;
        }
        public Segment2D GetPrevious(Segment2D segment)
        {
            for (int i = 0; i < base.Count; i++)
            {
                if (object.ReferenceEquals(base[i], segment))
                {
                    return GetPrevious(i);
                }
            }
            return null;
        }
        public Segment2D GetNext(int segIndex)
        {
            if (segIndex < base.Count - 1)
            {
                return base[segIndex + 1];
            }
            else if (segIndex == base.Count - 1)
            {
                return base[0];
            }
            else
                return null;
        }
        public Segment2D GetNext(Segment2D segment)
        {
            for (int i = 0; i < base.Count; i++)
            {
                if (object.ReferenceEquals(base[i], segment))
                {
                    return GetNext(i) ;
                }
            }
            return null;
        }
        #endregion
        public Segment2DCollection Clone()
        {
            Segment2DCollection clone = new Segment2DCollection();
            foreach (Segment2D s in this)
            {
                clone.Add(s.Clone());
            }
            return clone;
        }
        public Priteza.Geom2D.Shapes.Area ToArea()
        {
            Priteza.Geom2D.Shapes.GeneralPath path = new Priteza.Geom2D.Shapes.GeneralPath();
            Boolean isFirst = true;
            foreach (Segment2D seg in this)
            {
                if (isFirst)
                {
                    path.MoveTo(seg.P1);
                    isFirst = false;
                }
                path.LineTo(seg.P2);
            }
            return new Priteza.Geom2D.Shapes.Area(path);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
