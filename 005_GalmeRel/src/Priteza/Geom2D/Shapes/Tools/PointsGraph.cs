/*
 * Builds an undirected graph from 2D segments and walks it with static helpers. Endpoints that
 * coincide, or lie within a tiny distance of each other, are merged into one node. Each node
 * carries a Visited flag that Mark, MarkFill and GetLoop all read and write, so callers must set
 * or clear it in the right order. GetLoop uses the flag to stop its walk and clears it on the loop
 * it returns. It picks each next node through GetNextNode, which turns the same way at every
 * branch.
 */
using System.Collections;

namespace Priteza.Geom2D.Shapes.Tools
{


    internal class PointsGraph
    {
        private Hashtable m_nodes;

        public PointsGraph()
        {
            m_nodes = new Hashtable();
        }

        public void Add(Segment2D segment)
        {
            PointNode p1 = GetNodeAt(segment.P1);
            PointNode p2 = GetNodeAt(segment.P2);

            // A segment whose two ends resolve to the same node would otherwise join that node to
            // itself.
            if (p1 != p2)
            {
                p1.JoinWith(p2);
            }
        }

        private PointNode GetNodeAt(Point2D p)
        {
            PointNode node = (PointNode)m_nodes[p];
            if (node == null)
            {
                foreach (PointNode n in Nodes)
                {
                    // Points within squared distance 0.00001 (about 0.0032 apart) reuse the
                    // existing node, so nearly equal endpoints still connect; each miss costs one
                    // pass over all nodes.
                    if (n.Point.DistanceSqr(p) < 0.00001)
                        return n;
                }

                node = new PointNode(p);
                m_nodes.Add(p, node);
            }

            return node;
        }


        #region Properties

        public ICollection Nodes
        {
            get { return m_nodes.Values; }
        }

        #endregion

        public static void Mark(PointNodeCollection array, bool value)
        {
            foreach (PointNode node in array)
                Mark(node, value);
        }


        public static void Mark(PointNode node, bool value)
        {
            node.Visited = value;
        }


        /// <summary>
        /// Breadth-first walk: every node reachable from node through NearNodes gets Visited =
        /// value. A node is queued only while its flag still differs, so no node is queued twice.
        /// </summary>
        public static void MarkFill(PointNode node, bool value)
        {
            PointNodeCollection temp = new PointNodeCollection();

            Mark(node, value);
            temp.Add(node);

            while (temp.Count > 0)
            {
                PointNode n = temp[0];
                temp.RemoveAt(0);

                foreach (PointNode nd in n.NearNodes)
                {
                    if (nd.Visited != value)
                    {
                        Mark(nd, value);
                        temp.Add(nd);
                    }
                }
            }

        }

        /// <summary>
        /// Walks from n1 to n2 and onward with sign 1 until it hits a dead end or any visited node,
        /// including n1 itself and nodes marked before the call. If the walk did not close at n1,
        /// it extends backwards from n1 with sign -1 and prepends those nodes. The flags are
        /// cleared at the end, so a caller must mark the loop itself.
        /// </summary>
        public static PointNodeCollection GetLoop(PointNode n1, PointNode n2)
        {
            PointNodeCollection res = new PointNodeCollection();
            res.Add(n1);
            res.Add(n2);

            n1.Visited = true;
            n2.Visited = true;

            PointNode n = n2;
            PointNode c = n1;
            PointNode lastN;

            while (true)
            {
                lastN = GetNextNode(c, n, 1);

                if (lastN == null || lastN.Visited)
                    break;

                res.Add(lastN);
                lastN.Visited = true;

                c = n;
                n = lastN;
            }



            if (lastN != n1)
            {
                n = n1;
                c = n2;

                while (true)
                {
                    lastN = GetNextNode(c, n, -1);

                    if (lastN == null || lastN.Visited)
                        break;

                    res.Insert(0, lastN);
                    lastN.Visited = true;

                    c = n;
                    n = lastN;
                }
            }

            Mark(res, false);

            return res;
        }


        /// <summary>
        /// With exactly two neighbours the path continues through the one that is not n1; with one
        /// neighbour it is a dead end and null comes back. At a branch it takes the neighbour whose
        /// angle from direction n1→n2, times sign, is smallest, so signs 1 and -1 turn opposite
        /// ways.
        /// </summary>
        public static PointNode GetNextNode(PointNode n1, PointNode n2, int sign)
        {
            if (n2.NearNodes.Count == 2)
            {
                PointNode n = n2.NearNodes[0];

                return n == n1 ? n2.NearNodes[1] : n;
            }

            if (n2.NearNodes.Count == 1)
                return null;

            Vector2D v1 = n2.Point - n1.Point;

            double bestAlpha = double.MaxValue;
            PointNode res = null;

            foreach (PointNode n in n2.NearNodes)
            {
                if (n == n1)
                    continue;

                Vector2D v2 = n.Point - n2.Point;

                double alpha = v1.GetAngle(v2) * sign;

                if (alpha < bestAlpha)
                {
                    bestAlpha = alpha;
                    res = n;
                }
            }

            return res;
        }
    }
}
