/*
 * A graph node that wraps a fixed point, with a neighbour list and a settable Visited flag for
 * traversals. JoinWith links two nodes in both directions.
 */
using System;

namespace Priteza.Geom2D.Shapes.Tools
{
    internal class PointNode
    {
        readonly Point2D m_point;
        readonly PointNodeCollection m_nearNodes = new PointNodeCollection();

        public PointNode(Point2D p)
        {
            m_point = p;
        }

        public Point2D Point
        {
            get { return m_point; }
        }

        public PointNodeCollection NearNodes
        {
            get { return m_nearNodes; }
        }

        public Boolean Visited { get; set; }

        /// <summary>
        /// Only this node's list is checked. If the other node is already in it, nothing is added
        /// on either side, so repeated joins change nothing.
        /// </summary>
        public void JoinWith(PointNode node)
        {
            if (!NearNodes.Contains(node))
            {
                NearNodes.Add(node);
                node.NearNodes.Add(this);
            }
        }
    }
}
