namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Bezier whose subdivision returns halves of its own type.
    /// </summary>
    public interface IBezier<TVector, TSelf> : IBezier<TVector> where TVector : IVector<TVector>
    {
        new Alpha.Tuple<TSelf, TSelf> Subdivide(float t, float overlap);
    }
}
