using System.Collections.Generic;
using GalmeRel.Measurements;

namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Vector of fixed dimension whose operations return new values. The generic helpers in
    /// VectorExtensions are written against this interface.
    /// </summary>
    public interface IVector<T> : IEpsilonEquatable<T, float> where T : IVector<T>
    {
        int Dimensions { get; }

        float this[int index] { get; }

        T Add(T other);

        T Subtract(T other);

        T Scale(float factor);

        T Normalize();

        float Length();

        float LengthSquared();

        /// <summary>
        /// Builds a vector of the same kind from its components, in index order.
        /// </summary>
        T Make(IEnumerable<float> components);

        /// <summary>
        /// Returns the component-wise minimum and maximum of this vector and <paramref name="other" />.
        /// </summary>
        Alpha.Range<T> SortComponents(T other);

        /// <summary>
        /// C# expression that constructs this vector, for pasting into tests and debugging.
        /// </summary>
        string ConstructionString { get; }

        Angle GetPolarAngle();
    }
}
