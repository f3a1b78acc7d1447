using System.Collections.Generic;
using GalmeRel.Triangulation;

namespace FrontEnd.UnityGL.Triangulation
{
  /// <summary>
  /// Represents a triangulated object.
  /// </summary>
  public class TriangulatedObject
  {
    /// <summary>
    /// Creates a new instance of type <see cref="TriangulatedObject"/>
    /// </summary>
    public TriangulatedObject()
    {
    }

    /// <summary>
    /// The reference count to how many instances a similar object is used.
    /// </summary>
    public int ReferenceCount { get; set; }

    /// <summary>
    /// List of triangles.
    /// </summary>
    public List<Triangle> Triangles { get; set; }
  }
}
