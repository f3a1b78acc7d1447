/*
 * Transforms a point by the matrix as a row vector with an implicit w of 1, then divides by the
 * resulting w (perspective divide).
 */
using JetBrains.Annotations;

namespace GalmeRel {
	public static class Float4X4Extensions {
		[NotNull]
		public static Float3 Float4X4WithFloat3Multiply([NotNull] this Float4x4 mat, Float3 vector) {
			var x = vector.X * mat.M11 + vector.Y * mat.M21 + vector.Z * mat.M31 + mat.M41;
			var y = vector.X * mat.M12 + vector.Y * mat.M22 + vector.Z * mat.M32 + mat.M42;
			var z = vector.X * mat.M13 + vector.Y * mat.M23 + vector.Z * mat.M33 + mat.M43;
			var w = vector.X * mat.M14 + vector.Y * mat.M24 + vector.Z * mat.M34 + mat.M44;

			// A w of zero gives infinite or NaN components.
			return new Float3(x / w, y / w, z / w);
		}
	}
}
