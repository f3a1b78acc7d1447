/*
 * Thrown by the curve–curve intersection search when its queue grows too large. It keeps both
 * curves with the tolerance and renders them as one line of C# declaring bezier1 and bezier2.
 */
using Alpha;

namespace GalmeRel.Shapes2
{
  public class FindBeziersIntersectionException<TVector> : AlgorithmProblemException where TVector: IVector<TVector>
  {
    public readonly IBezier<TVector> Bezier1;
    public readonly IBezier<TVector> Bezier2;

    public FindBeziersIntersectionException(float epsilon, IBezier<TVector> bezier1, IBezier<TVector> bezier2) : base(epsilon)
    {
      Bezier1 = bezier1;
      Bezier2 = bezier2;
    }

    protected override string MakeEntitiesConstructionCodeImpl()
    {
      return "var bezier1 = " + Bezier.ToCsharpConstruction(Bezier1) + "; var bezier2 = " + Bezier.ToCsharpConstruction(Bezier2) + ";";
    }
  }
}
