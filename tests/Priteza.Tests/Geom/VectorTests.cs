using System;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Xunit;

namespace Priteza.Tests.Geom
{
    public class VectorTests
    {
        private const float Eps = 1e-5f;

        private static void Near(Float3 expected, Float3 actual) =>
            Assert.True(expected.EpsilonEquals(actual, Eps), $"expected {expected}, got {actual}");

        [Fact]
        public void Float2ArithmeticFollowsItsOperators()
        {
            var a = new Float2(3, 4);
            var b = new Float2(1, -2);

            Assert.Equal(new Float2(4, 2), a + b);
            Assert.Equal(-5f, a * b);                       // Float2 * Float2 is the dot product
            Assert.Equal(new Float2(3, -8), a.Multiply(b));
            Assert.Equal(new Float2(0.5f, 0.25f), 1 / new Float2(2, 4));
            Assert.Equal(new Float2(4, -3), a.CcwOrt());
            Assert.Equal(new Float2(-4, 3), a.CwOrt());
            Assert.Equal(90f, Float2.UnitY.GetPolarAngle().ToDegrees(), 4);
            Assert.Equal(-90f, new Float2(0, -2).GetPolarAngle().ToDegrees(), 4);
        }

        [Fact]
        public void NormalizeAndEpsilonComparison()
        {
            var n = new Float2(3, 4).Normalize();
            Assert.Equal(1f, n.Length(), 5);
            Assert.True(n.EpsilonEquals(new Float2(0.6f, 0.8f), Eps));
            Assert.False(n.EpsilonEquals(new Float2(0.6f, 0.81f), 0.005f));
            Assert.True(new Float2(1, 1) != new Float2(1, 1.0001f));
            Assert.True(Float2.IsNaN(Float2.Zero.Normalize()));
            Near(Float3.UnitZ, new Float3(0, 0, 7).Normalize());

            var byComponentSum = Float2.ComponentsSumComparer.WithEpsilon(0.1f);
            Assert.Equal(0, byComponentSum.Compare(new Float2(1, 1), new Float2(1.05f, 0.98f)));
            Assert.True(byComponentSum.Compare(new Float2(0, 1), new Float2(1, 0)) < 0);
            Assert.True(byComponentSum.Compare(new Float2(0, 3), new Float2(1, 1)) > 0);
        }

        [Fact]
        public void Float3AnglesAreSignedAboutTheNormal()
        {
            Near(Float3.UnitZ, Float3.Cross(Float3.UnitX, Float3.UnitY));
            Assert.Equal(90f, Float3.UnitX.AngleTo(Float3.UnitY, Float3.UnitZ).ToDegrees(), 3);
            Assert.Equal(-90f, Float3.UnitX.AngleTo(Float3.UnitY, -Float3.UnitZ).ToDegrees(), 3);
            Assert.Equal(135f, Float3.UnitX.AngleToUnsigned(new Float3(-1, 1, 0)).ToDegrees(), 3);
        }

        [Fact]
        public void MatricesComposeLeftToRightForRowVectors()
        {
            var p = new Float3(1, 2, 3);
            var move = Float4x4.Translation(new Float3(10, 0, 0));
            var scale = Float4x4.Scaling(new Float3(2, 2, 2));

            Near(new Float3(22, 4, 6), p.TransformCoordinate(move * scale));
            Near(new Float3(12, 4, 6), p.TransformCoordinate(scale.Multiply(move)));
            Near(new Float3(2, 4, 6), p.TransformNormal(move * scale));

            // Positive angles turn counterclockwise: X to Y, Y to Z, Z to X.
            var quarter = MathF.PI / 2;
            Near(Float3.UnitY, Float3.UnitX.TransformCoordinate(Float4x4.RotationZ(quarter)));
            Near(Float3.UnitZ, Float3.UnitY.TransformCoordinate(Float4x4.RotationX(quarter)));
            Near(Float3.UnitX, Float3.UnitZ.TransformCoordinate(Float4x4.RotationY(quarter)));
            Near(Float3.UnitY, Float3.UnitX.TransformCoordinate(Float4x4.RotationAxis(new Float3(0, 0, 5), Angle.FromDegrees(90))));
            Near(-Float3.UnitY, Float3.UnitX.TransformNormal(Float4x4.BuildPriteZaRotationMatrix(Float3.UnitZ, quarter)));
        }

        [Fact]
        public void ViewAndProjectionMapTheViewVolume()
        {
            var eye = new Float3(1, 2, 3);
            var view = Float4x4.LookAtLH(eye, eye + new Float3(0, -5, 0), Float3.UnitZ);
            Near(Float3.Zero, eye.TransformCoordinate(view));
            Near(new Float3(0, 0, 5), new Float3(1, -3, 3).TransformCoordinate(view));
            Near(new Float3(0, 1, 0), new Float3(1, 2, 4).TransformCoordinate(view));

            var projection = Float4x4.PerspectiveFovLH(MathF.PI / 2, 2f, 1f, 10f);
            Near(new Float3(0, 0, 0), new Float3(0, 0, 1).TransformCoordinate(projection));
            Near(new Float3(0.5f, 1, 1), new Float3(10, 10, 10).TransformCoordinate(projection));
        }

        [Fact]
        public void MathHelperRules()
        {
            Assert.Equal(0.2f, MathHelper.AngleDeltaAbs(0.1f, 2 * MathF.PI - 0.1f), 4);
            Assert.Equal(0.4f, MathHelper.Map(0.2f, 0, 1, 0, 0.5f), 5);
            Assert.True(MathHelper.IsIntegral(2f, 0f));
            Assert.False(MathHelper.IsIntegral(2.5f, 0.1f));
            Assert.Equal(unchecked((int)0xFFFF8080), new Float4(1, 0, 0, 0.5f).ToArgb(true));
            Assert.Equal(unchecked((int)0x80FF0000), new Float4(1, 0, 0, 0.5f).ToArgb(false));
        }
    }
}
