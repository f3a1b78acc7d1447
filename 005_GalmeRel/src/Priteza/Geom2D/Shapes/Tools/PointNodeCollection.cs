/*
 * A list of point nodes whose Area is the area of the bounding box around all their points,
 * recomputed on every read.
 */
using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes.Tools
{
    internal class PointNodeCollection : List<PointNode>
    {
        public Double Area
        {
            get
            {
                var BBox = new BoundingBox2D();
                foreach (PointNode Node in this)
                {
                    BBox.Add(Node.Point);
                }

                return BBox.Area;
            }
        }
    }
}
