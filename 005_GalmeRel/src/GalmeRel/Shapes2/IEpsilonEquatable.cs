namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Equality within a tolerance; what the tolerance measures is up to the implementer.
    /// </summary>
    public interface IEpsilonEquatable<TSelf, TEpsilon>
    {
        bool EpsilonEquals(TSelf other, TEpsilon epsilon);
    }
}
