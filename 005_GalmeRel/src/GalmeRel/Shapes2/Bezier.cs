/*
 * Factory helpers that pick a curve type by the number of control points, plus generators that
 * turn curves into C# source which rebuilds them through these factories. MakePolygon joins
 * consecutive points into a closed ring of straight segments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alpha;
using GalmeRel;

namespace GalmeRel.Shapes2
{
    public class Bezier
    {
        /// <summary>
        /// The first segment runs from the last point to the first, so A, B, C gives C→A, A→B, B→C.
        /// Empty input gives nothing, and a single point gives one segment from that point to
        /// itself.
        /// </summary>
        public static IEnumerable<IBezier<TVector>> MakePolygon<TVector>(IEnumerable<TVector> points) where TVector : IVector<TVector>
        {
            var vectors = points.ToArray();
            for (var i = 0; i < vectors.Length; i++)
            {
                if (i == 0)
                {
                    yield return Make(vectors[vectors.Length - 1], vectors[i]);
                }
                else
                {
                    yield return Make(vectors[i - 1], vectors[i]);
                }
            }
        }

        public static IBezier<TVector> Make<TVector>(TVector point1, TVector point2) where TVector : IVector<TVector>
        {
            return Make(new[] { point1, point2 }.Enumerate());
        }

        /// <summary>
        /// Two points give a line and four give a cubic; any other count, including three, gives an
        /// NBezier.
        /// </summary>
        public static IBezier<TVector> Make<TVector>(IEnumerable<TVector> points) where TVector : IVector<TVector>
        {
            var vectors = points.ToArray();
            if (vectors.Length == 2)
            {
                return Make1(vectors);
            }
            if (vectors.Length == 4)
            {
                return Make3(vectors);
            }
            return new NBezier<TVector>(vectors);
        }

        public static IBezier<TVector> MakeN<TVector>(IEnumerable<TVector> points) where TVector : IVector<TVector>
        {
            var vectors = points.ToArray();
            return new NBezier<TVector>(vectors);
        }

        public static IBezier<TVector> Make1<TVector>(IEnumerable<TVector> points) where TVector : IVector<TVector>
        {
            var vectors = points.ToArray();
            return new Bezier1<TVector>(vectors[0], vectors[1]);
        }

        public static IBezier<TVector> Make3<TVector>(IEnumerable<TVector> points) where TVector : IVector<TVector>
        {
            var vectors = points.ToArray();
            // Bezier3 takes the two end points first and the two inner control points after, so
            // the input order is rearranged here.
            return new Bezier3<TVector>(vectors[0], vectors[3], vectors[1], vectors[2]);
        }

        public static string ToCsharpConstruction<TVector>(IBezier<TVector> bezier) where TVector : IVector<TVector>
        {
            var stringBuilder = new StringBuilder();

            // Only Float2 curves are recognised as Bezier1 or Bezier3; for any other vector type
            // the generated call is MakeN. Doubled braces are literal braces under AppendFormat.
            var c = 'N';
            if (bezier is Bezier1<Float2>)
            {
                c = '1';
            }

            if (bezier is Bezier3<Float2>)
            {
                c = '3';
            }
            stringBuilder.AppendFormat("Bezier.Make{0}(new []{{", c);
            foreach (var controlPoint in bezier.GetControlPoints())
            {
                stringBuilder.Append(controlPoint.ConstructionString);
                stringBuilder.Append(", ");
            }
            stringBuilder.Append("})");
            return stringBuilder.ToString();
        }

        public static string ToCsharpConstruction<TVector>(IEnumerable<IBezier<TVector>> beziers) where TVector : IVector<TVector>
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("new []{");
            foreach (var bezier in beziers)
            {
                stringBuilder.Append(ToCsharpConstruction(bezier));
                stringBuilder.Append(", ");
            }
            stringBuilder.Append("}");

            return stringBuilder.ToString();
        }
    }
}
