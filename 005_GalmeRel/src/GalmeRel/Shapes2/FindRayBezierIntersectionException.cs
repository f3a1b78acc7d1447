/*
 * Keeps a curve and a ray with the tolerance and renders them as C# source, one statement per
 * line. The ray is built from the ConstructionString of its origin and direction, and the curve
 * comes from Bezier.ToCsharpConstruction. Inside this class the Bezier field hides the helper
 * class of the same name, so the helper is reached through its full namespace.
 */
using System.Text;
using Alpha;

namespace GalmeRel.Shapes2
{
  public class FindRayBezierIntersectionException<TVector> : AlgorithmProblemException where TVector: IVector<TVector>
  {
    public readonly IBezier<TVector> Bezier;
    public readonly Ray<TVector> Ray;

    public FindRayBezierIntersectionException(float epsilon, IBezier<TVector> bezier, Ray<TVector> ray) : base(epsilon)
    {
      Bezier = bezier;
      Ray = ray;
    }

    protected override string MakeEntitiesConstructionCodeImpl()
    {
      StringBuilder stringBuilder = new StringBuilder();

      stringBuilder.AppendFormat("var ray = new Ray<{0}>(", typeof(TVector).Name);
      stringBuilder.Append(Ray.Origin.ConstructionString);
      stringBuilder.Append(", ");
      stringBuilder.Append(Ray.Direction.ConstructionString);
      stringBuilder.AppendLine(");");
      stringBuilder.AppendLine("var bezier = " + GalmeRel.Shapes2.Bezier.ToCsharpConstruction(Bezier) + ";");
      return stringBuilder.ToString();
    }
  }
}
