/*
 * A straight segment between two points that implements the Bezier interface. Points come from
 * linear interpolation and the tangent is the same direction everywhere.
 */
using Alpha;

namespace GalmeRel.Shapes2
{
    public class Bezier1<TVector> : IBezier<TVector, Bezier1<TVector>> where TVector : IVector<TVector>
    {
        private readonly TVector _point1;
        private readonly TVector _point2;

        public Bezier1(TVector point1, TVector point2)
        {
            _point1 = point1;
            _point2 = point2;
        }

        public TVector CalculateTangent(float t)
        {
            return _point2.Subtract(_point1).Normalize();
        }

        public TVector CalculatePoint(float t)
        {
            return VectorExtensions.Lerp(_point1, _point2, t);
        }

        public BoundingBoxN<TVector> GetBounds()
        {
            return new BoundingBoxN<TVector>(_point1, _point2);
        }

        /// <summary>
        /// The explicit interface version wraps the typed pieces into the interface tuple.
        /// </summary>
        Tuple<IBezier<TVector>, IBezier<TVector>> IBezier<TVector>.Subdivide(float t, float overlap)
        {
            var result = Subdivide(t, overlap);
            return new Tuple<IBezier<TVector>, IBezier<TVector>>(result.Item1, result.Item2);
        }

        public int ControlPointsCount => 2;

        /// <summary>
        /// Returns a fresh array on each call.
        /// </summary>
        public TVector[] GetControlPoints()
        {
            return new[]{_point1, _point2};
        }

        /// <summary>
        /// The first piece ends at t + overlap and the second starts at t − overlap. For example, t
        /// 0.5 with overlap 0.1 gives pieces [0, 0.6] and [0.4, 1], which share a stretch; an
        /// overlap of 0 cuts exactly at t.
        /// </summary>
        public Tuple<Bezier1<TVector>, Bezier1<TVector>> Subdivide(float t, float overlap)
        {
            var middle1 =  VectorExtensions.Lerp(_point1, _point2, t + overlap);
            var middle2 =  VectorExtensions.Lerp(_point1, _point2, t - overlap);
            return new Tuple<Bezier1<TVector>, Bezier1<TVector>>(new Bezier1<TVector>(_point1, middle1), new Bezier1<TVector>(middle2, _point2));
        }

        public override string ToString()
        {
            return _point1 + " ; " + _point2;
        }
    }
}
