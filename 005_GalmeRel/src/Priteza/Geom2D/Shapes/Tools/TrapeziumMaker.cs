/*
 * Cuts an area into horizontal bands between successive vertex heights and hands each band to
 * AreaSplitter.Process, gathering the results into one list. Split flattens the area and records
 * every distinct vertex y and the overall x range. It then sorts the heights and intersects the
 * area with the band between each neighbouring pair.
 */
using System;
using System.Collections;
using Priteza.Geom2D.Shapes;
using Alpha;

namespace Priteza.Geom2D.Shapes.Tools
{
    public class TrapeziumMaker
    {
        public TrapeziumMaker()
        {
        }

        static public ArrayList Split(Area area)
        {
            ArrayList horizontals = new ArrayList();
            double[] segment = new double[2];

            double l = double.MaxValue;
            double r = double.MinValue;
            GeneralPath copy = new GeneralPath();
            // Flattening with flatness 1 leaves only straight segments, so each segment's first
            // two coordinates are its end vertex.
            copy.Append(area.GetPathIterator(null, 1), false);
            Area org = new Area(copy);
            for (PathIterator pathIterator = org.GetPathIterator(null); !pathIterator.IsDone(); pathIterator.Next())
            {
                PathIteratorSeg pathType = pathIterator.CurrentSegment(segment);

                if (pathType == PathIteratorSeg.Close)
                {
                    continue;
                }

                double y = segment[1];
                // Duplicates are found by exact double equality, so heights that differ only by
                // rounding stay separate and yield very thin bands.
                if (!horizontals.Contains(y))
                {
                    horizontals.Add(y);
                }

                double x = segment[0];
                if (x < l)
                {
                    l = x;
                }

                if (x > r)
                {
                    r = x;
                }
            }
            horizontals.Sort();
            ArrayList ret = new ArrayList();
            double last = double.MinValue;
            foreach (double curr in horizontals)
            {
                // double.MinValue marks the first height, which only opens the first band. Fewer
                // than two distinct heights give an empty list.
                if (last != double.MinValue)
                {
                    Area a = new Area(l, last, r - l, curr - last);
                    a.Intersect(org);
                    ret.AddRange(AreaSplitter.Process(a));
                }
                last = curr;
            }
            return ret;
        }
    }
}
