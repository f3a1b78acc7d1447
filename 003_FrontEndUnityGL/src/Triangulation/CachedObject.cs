using GalmeRel;
using Polygon = GalmeRel.Polygon;

namespace FrontEnd.UnityGL.Triangulation
{
  /// <summary>
  /// The cache entry of one shape: its triangles in coordinates normalised to its bounding box,
  /// and the box's centre (Offset) and size (Zoom) that map them back.
  /// </summary>
  public class CachedObject
  {
    public Float2 Offset { get; set; }

    public Float2 Zoom { get; set; }

    /// <summary>
    /// The normalised outline the body was triangulated from; the key into the shared triangle
    /// cache.
    /// </summary>
    public Polygon Data { get; set; }

    public Polygon OutlineData { get; set; }

    public TriangulatedObject CachedBody { get; set; }

    /// <summary>
    /// Null when the shape has no outline.
    /// </summary>
    public TriangulatedObject CachedOutline { get; set; }

    /// <summary>
    /// What the shape was built from, for shapes compared by value rather than by path.
    /// </summary>
    public object ComparableObject { get; set; }
  }
}
