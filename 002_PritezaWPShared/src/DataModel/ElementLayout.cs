/*
 * An immutable set of layout values for an element. One shift applies to all edges. The X shift, Y
 * shift, width, height and normal shift each pair a relative factor with an absolute distance.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
	public struct ElementLayout
	{
		public readonly Distance EdgeShiftAll;
		public readonly float ShiftXRel;
		public readonly Distance ShiftXAbs;
		public readonly float ShiftYRel;
		public readonly Distance ShiftYAbs;
		public readonly float WidthRel;
		public readonly Distance WidthAbs;
		public readonly float HeightRel;
		public readonly Distance HeightAbs;
	    public readonly float ShiftNormalRel;
	    public readonly Distance ShiftNormalAbs;

		/// <summary>
		/// Arguments map one-to-one onto the fields; default(ElementLayout) leaves every value at
		/// its default.
		/// </summary>
		public ElementLayout(Distance edgeShiftAll, float shiftXRel, Distance shiftXAbs, float shiftYRel, Distance shiftYAbs, float widthRel, Distance widthAbs, float heightRel, Distance heightAbs, float shiftNormalRel, Distance shiftNormalAbs)
		{
			EdgeShiftAll = edgeShiftAll;
			ShiftXRel = shiftXRel;
			ShiftXAbs = shiftXAbs;
			ShiftYRel = shiftYRel;
			ShiftYAbs = shiftYAbs;
			WidthRel = widthRel;
			WidthAbs = widthAbs;
			HeightRel = heightRel;
			HeightAbs = heightAbs;
		    ShiftNormalRel = shiftNormalRel;
		    ShiftNormalAbs = shiftNormalAbs;
		}
	}
}
