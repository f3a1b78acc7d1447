/*
 * Caches triangle meshes for area, pie and polygon shapes in a normalized form and rebuilds them
 * in world coordinates when they are requested. Each AddOrUpdate overload moves the shape's points
 * into its bounding box frame: it subtracts the box center (Offset), divides by the box size
 * (Zoom), and then triangulates. If the shape's geometry has not changed, only Offset and Zoom are
 * updated. The GetBodyTriangles and GetOutlineTriangles methods reverse the mapping as p * Zoom +
 * Offset. Pie and polygon meshes are also kept in _triangleCache, keyed by their normalized
 * geometry, so shapes that differ only by position or axis scale can reuse one TriangulatedObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils.Logging;
using GalmeRel;
using GalmeRel.Triangulation;
using GalmeRel._2d.Priteza.Geom2D;
using MathF = System.MathF;
using Polygon = GalmeRel.Polygon;

namespace FrontEnd.UnityGL.Triangulation
{
  public class TriangleCache
  {
    /// <summary>
    /// Per-shape state, keyed by shape Id through ShapeIdEqualityComparer, so a new adapter
    /// instance with the same Id hits the same entry.
    /// </summary>
    private readonly Dictionary<IUiAdapterShape, CachedObject> _objectCache =
      new Dictionary<IUiAdapterShape, CachedObject>(new ShapeIdEqualityComparer());

    /// <summary>
    /// Records which _triangleCache key belongs to each polygon shape; only the PolygonShape
    /// overload and Remove touch it.
    /// </summary>
    private readonly Dictionary<IUiAdapterShape, Polygon> _objectToTriangleCache =
      new Dictionary<IUiAdapterShape, Polygon>(new ShapeIdEqualityComparer());

    /// <summary>
    /// Shared meshes keyed by normalized path and holes. Two shapes whose points map to the same
    /// normalized values land on the same TriangulatedObject.
    /// </summary>
    private readonly Dictionary<Polygon, TriangulatedObject> _triangleCache = new Dictionary<Polygon, TriangulatedObject>(
      new PolygonDataEqualityComparer());

    /// <summary>
    /// Creates a new instance of <see cref="TriangleCache"/>.
    /// </summary>
    public TriangleCache()
    {
    }

    /// <summary>
    /// Does nothing when the shape has no entry. The outline entry kept in OutlineData is
    /// removed as well.
    /// </summary>
    public void Remove(IUiAdapterShape shape)
    {
      // An unknown Id returns early, so calling Remove twice is harmless.
      if (!_objectCache.TryGetValue(shape, out var cachedObj))
      {
        return;
      }

      _objectCache.Remove(shape);
      // Shared entries are removed outright whatever their ReferenceCount. Another shape already
      // holding the same TriangulatedObject keeps its own reference, but later lookups in
      // _triangleCache miss and build a new mesh.
      _triangleCache.Remove(cachedObj.Data);
      _objectToTriangleCache.Remove(shape);
      if (cachedObj.CachedOutline != null)
      {
        _triangleCache.Remove(cachedObj.OutlineData);
      }
    }
    /// <summary>
    /// Area meshes are stored only on the CachedObject and never entered in _triangleCache, so they
    /// are not shared between shapes.
    /// </summary>
    public void AddOrUpdate(IUiAdapterShape<AreaShape> shape)
    {
      var boundingBox = shape.Shape.GetBoundingRect();
      var offset = boundingBox.GetCenter();
      // Example: a box from (0,0) to (4,2) gives offset (2,1) and zoom (4,2), so the corner (4,2)
      // normalizes to (0.5,0.5).
      var zoom = new Float2(boundingBox.Width(), boundingBox.Height());

      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        // there is a cached object, whether the shape has changed
        if (shape.Shape.Area.Equals((Priteza.Geom2D.Shapes.Area) cachedObj.ComparableObject))
        {
          // shape has not changed, it could only be old cache of a pie...
          cachedObj.Offset = offset;
          cachedObj.Zoom = zoom;
          return;
        }

        // The old entry must go before _objectCache.Add below, since Add throws on a key that is
        // already present.
        Remove(shape);
      }

      cachedObj = new CachedObject();
      cachedObj.Offset = offset;
      cachedObj.Zoom = zoom;
      // Data stays default because the area mesh has no _triangleCache key; the change check uses
      // ComparableObject instead.
      cachedObj.Data = default(Polygon);
      cachedObj.ComparableObject = shape.Shape.Area;
    
      // The area is turned into rings with parameter 5 and then triangulated. The triangles that
      // come back hold indices into triangles.Points, not points.
      var rings = RingTools.ShapeToRings(shape.Shape.Area, 5d);
      var triangles = Priteza.Geom2D.Triangulation.Triangulation.Triangulate(rings);

      var convertedTriangles = new List<Triangle>(triangles.Count);
      foreach (IndexedTriangle triangle in triangles)
      {
        var point1 = triangles.Points[triangle.P1].ToWebPlannerPoint();
        var point2 = triangles.Points[triangle.P2].ToWebPlannerPoint();
        var point3 = triangles.Points[triangle.P3].ToWebPlannerPoint();
      
        // Each triangle is stored normalized with this shape's offset and zoom, so the getters can
        // apply a later Offset/Zoom without triangulating again.
        var normalizedPoints = NormalizePath(new[] {point1, point2, point3}, offset, zoom);
      
        var itriangle = new Triangle(normalizedPoints);
        convertedTriangles.Add(itriangle);
      }
    
      var cachedEntry = new TriangulatedObject()
      {
        Triangles = convertedTriangles,
        ReferenceCount = 0
      };
    
      cachedObj.CachedBody = cachedEntry;
      _objectCache.Add(shape, cachedObj);
    }

    public void AddOrUpdate(IUiAdapterShape<Pie> shape)
    {
    
      var radiusMean = (shape.Shape.RadiusX + shape.Shape.RadiusY) / 2;
      // The body arc is sampled with float.NaN as its step, while the outline arcs below use
      // GetRotationStep(radiusMean).
      var sequence = ShapeHelper.TransformArcToLineSegments(shape.Shape.Location, shape.Shape.StartDegree.ToDegrees(),
        shape.Shape.EndDegree.ToDegrees(), shape.Shape.RadiusX, shape.Shape.RadiusY, float.NaN);

      var boundingBox = BoundingBoxN.FromPoints(sequence);
      var offset = boundingBox.GetCenter();
      var zoom = new Float2(boundingBox.Width(), boundingBox.Height());

      var normalizedPath = NormalizePath(sequence, offset, zoom);

      // The change check compares the normalized path and the pen width. Moving or scaling the pie
      // without changing its shape therefore only refreshes Offset and Zoom.
      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        // there is a cached object, whether the shape has changed
        if (normalizedPath.SequenceEqual(cachedObj.Data.Path) &&
            object.Equals(cachedObj.ComparableObject, shape.Shape.Pen.Width))
        {
          // shape has not changed, it could only be old cache of a pie...
          cachedObj.Offset = offset;
          cachedObj.Zoom = zoom;
          return;
        }

        Remove(shape);
      }

      cachedObj = new CachedObject();
      cachedObj.Offset = offset;
      cachedObj.Zoom = zoom;

      TriangulatedObject cached;
      var data = new Polygon(normalizedPath);
      // A pie with the same normalized arc as an earlier one reuses its body mesh.
      if (!_triangleCache.TryGetValue(data, out cached))
      {
        // The body is a fan around the pie's Location, normalized in the same frame as the arc
        // points.
        cached = new TriangulatedObject()
        {
          Triangles =
            BuildEllipseBodyTriangles(normalizedPath,
              NormalizePoint(shape.Shape.Location, cachedObj.Offset, cachedObj.Zoom)),
          ReferenceCount = 0
        };

        _triangleCache.Add(data, cached);
        // ReferenceCount is raised only when the body entry is created here, not when an existing
        // entry is reused.
        cached.ReferenceCount++;
      }

      // A zero pen width (within float.Epsilon) leaves CachedOutline null, so GetOutlineTriangles
      // returns an empty sequence.
      if (!MathHelper.EpsilonEquals(shape.Shape.Pen.Width, 0f, float.Epsilon))
      {
        var rotationStep = ShapeHelper.GetRotationStep(radiusMean);

        // The stroke is centered on the arc. With RadiusX 10 and pen width 2, the inner arc has
        // radius 9 and the outer arc radius 11, both sampled with the same rotationStep.
        var innerSequence = ShapeHelper.TransformArcToLineSegments(shape.Shape.Location,
          shape.Shape.StartDegree.ToDegrees(), shape.Shape.EndDegree.ToDegrees(),
          shape.Shape.RadiusX - shape.Shape.Pen.Width / 2, shape.Shape.RadiusY - shape.Shape.Pen.Width / 2,
          rotationStep);

        var outerSequence = ShapeHelper.TransformArcToLineSegments(shape.Shape.Location,
          shape.Shape.StartDegree.ToDegrees(), shape.Shape.EndDegree.ToDegrees(),
          shape.Shape.RadiusX + shape.Shape.Pen.Width / 2, shape.Shape.RadiusY + shape.Shape.Pen.Width / 2,
          rotationStep);

        // Both rings use the body's Offset and Zoom so they line up with the body mesh. Outer
        // points can therefore fall outside the ±0.5 range of the body box.
        var outerNormalizedPath = NormalizePath(outerSequence, cachedObj.Offset, cachedObj.Zoom);

        var normalizedInnerPath = NormalizePath(innerSequence, cachedObj.Offset, cachedObj.Zoom);

        // The outline is keyed by its outer path only; the inner path is not part of the key.
        var outerData = new GalmeRel.Polygon(outerNormalizedPath);
        TriangulatedObject cachedOutline;
        if (!_triangleCache.TryGetValue(outerData, out cachedOutline))
        {
          cachedOutline = new TriangulatedObject()
          {
            Triangles = BuildEllipseOutlineTriangles(outerNormalizedPath, normalizedInnerPath),
            ReferenceCount = 0
          };

          _triangleCache.Add(outerData, cachedOutline);
        }

        // The counter is raised whether the outline entry was found or just created.
        cachedOutline.ReferenceCount++;

        cachedObj.CachedOutline = cachedOutline;
        cachedObj.OutlineData = outerData;
      }

      cachedObj.CachedBody = cached;
      cachedObj.Data = data;
      cachedObj.ComparableObject = shape.Shape.Pen.Width;
      _objectCache.Add(shape, cachedObj);
    }

    public void AddOrUpdate(IUiAdapterShape<PolygonShape> shape)
    {
      var boundingBox = BoundingBoxN.FromPoints(shape.Shape.Path);
      var offset = boundingBox.GetCenter();
      var zoom = new Float2(boundingBox.Width(), boundingBox.Height());

      // Polygons are compared by normalized path only; holes play no part in this check.
      var normalizedPath = NormalizePath(shape.Shape.Path, offset, zoom);
      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        // there is a cached object, whether the shape has changed
        if (normalizedPath.SequenceEqual(cachedObj.Data.Path))
        {
          // shape has not changed, it could only be old cache of a pie...
          cachedObj.Offset = boundingBox.GetCenter();
          cachedObj.Zoom = new Float2(boundingBox.Width(), boundingBox.Height());
          return;
        }

        Remove(shape);
      }

      cachedObj = new CachedObject();
      cachedObj.Offset = offset;
      cachedObj.Zoom = zoom;

      TriangulatedObject cached;
      var data = new Polygon(normalizedPath);
      // Only a missing key triggers Triangulation2D. Same-shaped polygons reuse the first mesh
      // built.
      if (!_triangleCache.TryGetValue(data, out cached))
      {
        cached = new TriangulatedObject()
        {
          Triangles = Triangulation2D.Triangulate(normalizedPath),
          ReferenceCount = 0
        };

        Polygon key;
        // Any key already recorded for this shape is dropped from _triangleCache first, and the
        // mapping is then pointed at the new data.
        if (_objectToTriangleCache.TryGetValue(shape, out key))
        {
          _triangleCache.Remove(key);
        }

        _triangleCache.Add(data, cached);
        if (_objectToTriangleCache.ContainsKey(shape))
        {
          _objectToTriangleCache[shape] = data;
        }
        else
        {
          _objectToTriangleCache.Add(shape, data);
        }
      }

      // Here, unlike the pie body, the count is raised both for new and for reused meshes.
      cached.ReferenceCount++;
      cachedObj.CachedBody = cached;
      cachedObj.Data = data;
      _objectCache.Add(shape, cachedObj);
    }

    /// <summary>
    /// This method is used when a cached version of a <see cref="AreaShape"/> is requested in <see cref="ShapeRenderer"/>
    /// </summary>
    /// <param name="shape"></param>
    /// <returns></returns>
    public IEnumerable<Triangle> GetBodyTriangles(IUiAdapterShape<AreaShape> shape)
    {
      // Each point is mapped back as normalized * Zoom + Offset. With zoom (4,2) and offset (2,1),
      // the point (0.5,-0.5) becomes (4,0). A new list is built on every call, and the cached
      // triangles are left as they were.
      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        var result = new List<Triangle>();
        foreach (var cachedObjTriangle in cachedObj.CachedBody.Triangles)
        {
          result.Add(new Triangle(new Float2(cachedObjTriangle.P1.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P1.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P2.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P2.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P3.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P3.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y)));
        }

        return result;
      }

      // Callers get null, not an empty sequence, when AddOrUpdate was never called for this Id.
      ViLogger.Warn("AreaShape does not have a cache, yet, it's requested!");

      return null;
    }

    /// <summary>
    /// Same back-mapping as the area overload, applied to the pie's fan triangles.
    /// </summary>
    public IEnumerable<Triangle> GetBodyTriangles(IUiAdapterShape<Pie> shape)
    {

      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        var result = new List<Triangle>();
        foreach (var cachedObjTriangle in cachedObj.CachedBody.Triangles)
        {
          result.Add(new Triangle(new Float2(cachedObjTriangle.P1.X * cachedObj.Zoom.X + cachedObj.Offset.X,
            cachedObjTriangle.P1.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P2.X * cachedObj.Zoom.X + cachedObj.Offset.X,
                   cachedObjTriangle.P2.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P3.X * cachedObj.Zoom.X + cachedObj.Offset.X,
                   cachedObjTriangle.P3.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y)));
        }

        return result;
      }

      ViLogger.Warn("Ellipse does not have a cache, yet, it's requested!");

      return null;
    }

    /// <summary>
    /// Same back-mapping, applied to the Triangulation2D mesh.
    /// </summary>
    public IEnumerable<Triangle> GetBodyTriangles(IUiAdapterShape<PolygonShape> shape)
    {
      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        var result = new List<Triangle>();
        foreach (var cachedObjTriangle in cachedObj.CachedBody.Triangles)
        {
          result.Add(new Triangle(new Float2(cachedObjTriangle.P1.X * cachedObj.Zoom.X + cachedObj.Offset.X,
            cachedObjTriangle.P1.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P2.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P2.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P3.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P3.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y)));
        }

        return result;
      }

      ViLogger.Warn("Polygon does not have a cache, yet, it's requested!");

      return null;
    }

    public IEnumerable<Triangle> GetOutlineTriangles(IUiAdapterShape<Pie> shape)
    {
      if (_objectCache.TryGetValue(shape, out var cachedObj))
      {
        var result = new List<Triangle>();
        // A pie cached with zero pen width has no outline; it yields an empty sequence, unlike a
        // missing entry, which yields null.
        if (cachedObj.CachedOutline == null)
        {
          return Enumerable.Empty<Triangle>();
        }

        foreach (var cachedObjTriangle in cachedObj.CachedOutline.Triangles)
        {
          result.Add(new Triangle(new Float2(cachedObjTriangle.P1.X * cachedObj.Zoom.X + cachedObj.Offset.X,
            cachedObjTriangle.P1.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P2.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P2.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y),
            new Float2(cachedObjTriangle.P3.X * cachedObj.Zoom.X + cachedObj.Offset.X,
              cachedObjTriangle.P3.Y * cachedObj.Zoom.Y + cachedObj.Offset.Y)));
        }

        return result;
      }

      ViLogger.Warn("Ellipse does not have an outline cache, yet, it's requested!");

      return null;
    }

    /// <summary>
    /// Builds one triangle per path point, joining each point and its successor to the center. The
    /// circular list also joins the last point back to the first. Example: four points give four
    /// triangles, the last being (p3, p0, center).
    /// </summary>
    private List<Triangle> BuildEllipseBodyTriangles(IEnumerable<Float2> path, Float2 center)
    {
      var listOfTriangles = new List<Triangle>();

      var circularLinkedList = new CircularLinkedList<Float2>(path);

      var pointer = circularLinkedList.Head;
      for (var i = 0; i < circularLinkedList.Count; i++)
      {
        var triangle = new Triangle();
        triangle.P1 = pointer.Item;
        triangle.P2 = pointer.Next.Item;
        triangle.P3 = center;
        listOfTriangles.Add(triangle);
        pointer = pointer.Next;
      }

      return listOfTriangles;
    }

    /// <summary>
    /// The first argument is filled by the outer arc and the second by the inner arc.
    /// </summary>
    private List<Triangle> BuildEllipseOutlineTriangles(IEnumerable<Float2> outerPath, IEnumerable<Float2> innerPath)
    {
      var listOfTriangles = new List<Triangle>();

      var circularLinkedListOuter = new CircularLinkedList<Float2>(outerPath);
      var circularLinkedListInner = new CircularLinkedList<Float2>(innerPath);

      // Both rings must have equal point counts because the strip pairs point i of one ring with
      // point i of the other.
      if (circularLinkedListOuter.Count != circularLinkedListInner.Count)
      {
        throw new InvalidOperationException("Inner and outer paths should have the same number of points");
      }

      var pointerOuter = circularLinkedListOuter.Head;
      var pointerInner = circularLinkedListInner.Head;
      for (var i = 0; i < circularLinkedListInner.Count; i++)
      {
        // The loop stops before the last point, so there is no segment from the last point back to
        // the first and the strip stays open like an arc. Example: five points per ring give four
        // quads, or eight triangles. One point gives none.
        if (circularLinkedListInner.Count - 1 == i)
        {
          break;
        }

        // Each quad between inner points i, i+1 and outer points i, i+1 is split into two
        // triangles along the diagonal from outer i to inner i+1.
        var triangle1 = new Triangle();
        var triangle2 = new Triangle();
        triangle1.P1 = pointerInner.Item;
        triangle1.P2 = pointerInner.Next.Item;
        triangle1.P3 = pointerOuter.Item;
        triangle2.P1 = pointerOuter.Item;
        triangle2.P2 = pointerOuter.Next.Item;
        triangle2.P3 = pointerInner.Next.Item;
      
        listOfTriangles.Add(triangle1);
        listOfTriangles.Add(triangle2);
        pointerOuter = pointerOuter.Next;
        pointerInner = pointerInner.Next;
      }
    
      return listOfTriangles;
    }

    private Float2[] NormalizePath(Float2[] path, Float2 offset, Float2 zoom)
    {
      return path.SelectArray(point => NormalizePoint(point, offset, zoom));
    }

    private Float2 NormalizePoint(Float2 point, Float2 offset, Float2 zoom)
    {
      // Inverse of the back-mapping in the getters. Rounding via Round(10) lets geometry computed
      // from different absolute positions compare equal as keys.
      return (point - offset).Divide(zoom).Round(10);
    }

    private class PolygonDataEqualityComparer : IEqualityComparer<Polygon>
    {
      /// <summary>
      /// Creates a new instance of type <see cref="PolygonDataEqualityComparer"/>.
      /// </summary>
      public PolygonDataEqualityComparer()
      {
      }

      /// <summary>
      /// A null Path never equals anything, not even itself, so such a key is never found again in
      /// the dictionary.
      /// </summary>
      public bool Equals(Polygon x, Polygon y)
      {
        if (x.Path == null || y.Path == null)
        {
          return false;
        }

        var p1 = x.Path.SequenceEqual(y.Path);
        var p2 = x.Holes.SequenceEqual(y.Holes, new Float2ArrayEqualityComparer());
        
        return p1 && p2;
      }

      /// <summary>
      /// The hash depends only on point values, so polygons that Equals treats as equal get the
      /// same hash, as Dictionary requires.
      /// </summary>
      public int GetHashCode(Polygon obj)
      {
        if (obj.Path == null)
        {
          return obj.GetHashCode();
        }
      
        var hash = 0;
        var shift = 0;
      
        for (var i = 0; i < obj.Path.Length; i++)
        {
          // The shift cycles 11, 1, 12, 2, 13, ... and stays within 0 to 20, so neighbouring
          // points land on different bits.
          shift = (shift + 11) % 21;
        
          var path0x = MathF.Round(obj.Path[i].X, 3);
          var path0xf = path0x - System.Math.Truncate(path0x);

          // Normalized coordinates lie mostly near ±0.5, so integer parts alone would barely vary.
          // Scaling the three-digit fraction spreads them out.
          path0xf *= 1000;

          var path0y = MathF.Round(obj.Path[i].Y, 3);
          var path0yf = path0y - System.Math.Truncate(path0y);

          path0yf *= 1000;

          // Example: X=0.25 gives 0.25 + 250 and Y=-0.5 gives -0.5 - 500. Adding 1024 gives
          // 773.75, which is cast to 773 and shifted by 11.
          hash ^= (int) (obj.Path[i].X + path0xf + (obj.Path[i].Y + path0yf) + 1024) << shift;  ;
        }
      
        for (var i = 0; i < obj.Holes.Length; i++)
        {
          for (var j = 0; j < obj.Holes[i].Length; j++)
          {
            shift = (shift + 11) % 21;
            var path0x = MathF.Round(obj.Holes[i][j].X, 3);
            var path0xf = path0x - System.Math.Truncate(path0x);

            path0xf *= 1000;

            var path0y = MathF.Round(obj.Holes[i][j].Y, 3);
            var path0yf = path0y - System.Math.Truncate(path0y);
            
            path0yf *= 1000;

            hash ^= (int) (obj.Holes[i][j].X + path0xf + (obj.Holes[i][j].Y + path0yf) + 1024) << shift;
          }
        }
      
        return hash;
      }
    }

    private class Float2ArrayEqualityComparer : IEqualityComparer<Float2[]>
    {
      /// <summary>
      /// Creates a new instance of type <see cref="Float2ArrayEqualityComparer"/>.
      /// </summary>
      public Float2ArrayEqualityComparer()
      {
      }

      public bool Equals(Float2[] x, Float2[] y)
      {
        return x.SequenceEqual(y);
      }

      public int GetHashCode(Float2[] obj)
      {
        var hash = 0;
        var shift = 0;
        for (var i = 0; i < obj.Length; i++)
        {
          shift = (shift + 11) % 21;
          // Each point adds X + Y + 1024, truncated to int and shifted by the same 11-step cycle
          // as above.
          hash ^= (int) (obj[i].X + obj[i].Y + 1024) << shift;
        }

        return hash;
      }
    }

    private class ShapeIdEqualityComparer : IEqualityComparer<IUiAdapterShape>
    {
      /// <summary>
      /// Creates a new instance of type <see cref="ShapeIdEqualityComparer"/>.
      /// </summary>
      public ShapeIdEqualityComparer()
      {
      }

      public bool Equals(IUiAdapterShape x, IUiAdapterShape y)
      {
        // Identity is decided by Id alone, not by geometry, so two adapters with the same Id share
        // one cache entry.
        return object.Equals(x.Id, y.Id);
      }

      public int GetHashCode(IUiAdapterShape obj)
      {
        return obj.Id.GetHashCode();
      }
    }
  }
}
