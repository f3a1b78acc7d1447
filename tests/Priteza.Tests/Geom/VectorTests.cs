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
        }
    }
}
