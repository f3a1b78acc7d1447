/*
 * Carries the two areas whose intersection search failed, together with the tolerance passed to
 * AlgorithmProblemException. MakeEntitiesConstructionCodeImpl renders the areas as C# source: two
 * declarations, area1 and area2, each built from the area's segments through
 * Bezier.ToCsharpConstruction and typed with the vector type's short name. The second constructor
 * also hands the causing exception to the base.
 */
using System;
using System.Text;
using Alpha;

namespace GalmeRel.Shapes2
{
  public class FindAreaIntersectionException<TVector> : AlgorithmProblemException where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
  {
    public readonly Area<TVector> Area1;
    public readonly Area<TVector> Area2;

    public FindAreaIntersectionException(float epsilon, Area<TVector> area1, Area<TVector> area2) : base(epsilon)
    {
      Area1 = area1;
      Area2 = area2;
    }

    public FindAreaIntersectionException(float epsilon, Exception exception, Area<TVector> area1, Area<TVector> area2) : base(epsilon, exception)
    {
      Area1 = area1;
      Area2 = area2;
    }

    protected override string MakeEntitiesConstructionCodeImpl()
    {
      // The statements are appended with no separator, so the result is a single line.
      var stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat("var area1 = new Area<{0}>(", typeof(TVector).Name);
      stringBuilder.Append(Bezier.ToCsharpConstruction(Area1.GetSegments()));
      stringBuilder.Append(");");
      stringBuilder.AppendFormat("var area2 = new Area<{0}>(", typeof(TVector).Name);
      stringBuilder.Append(Bezier.ToCsharpConstruction(Area2.GetSegments()));
      stringBuilder.Append(");");
      return stringBuilder.ToString();
    }
  }
}
