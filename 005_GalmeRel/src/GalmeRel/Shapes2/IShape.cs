using System.Collections.Generic;

namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Outline made of curve segments.
    /// </summary>
    public interface IShape<TVector> where TVector : IVector<TVector>
    {
        IEnumerable<IBezier<TVector>> GetSegments();
    }
}
