namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Curve segment parameterised by t in [0, 1].
    /// </summary>
    public interface IBezier<TVector> where TVector : IVector<TVector>
    {
        TVector CalculatePoint(float t);

        TVector CalculateTangent(float t);

        BoundingBoxN<TVector> GetBounds();

        Alpha.Tuple<IBezier<TVector>, IBezier<TVector>> Subdivide(float t, float overlap);

        int ControlPointsCount { get; }

        TVector[] GetControlPoints();
    }
}
