/*
 * A construction of a front face, a back face serving as main face, and any number of side faces;
 * AllFaces lists front, back, then sides in a new array per read.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace Priteza.WP.Shared.DataModel
{
    public class HalfAperture : Construction
	{
		public override ConstructionFace[] AllFaces => new[] { FrontFace, BackFace }.Concat(SideFaces).ToArray();
		public override ConstructionFace MainFace => BackFace;
		public ConstructionFace FrontFace;
		public ConstructionFace BackFace;
	    public List<ConstructionFace> SideFaces = new List<ConstructionFace>();
	    public HalfAperture Clone()
	    {
	        // FrontFace and BackFace must be set before cloning.
	        var nHalfAperture = new HalfAperture();
	        nHalfAperture.FrontFace = FrontFace.Clone(nHalfAperture);
	        nHalfAperture.BackFace = BackFace.Clone(nHalfAperture);
	        nHalfAperture.SideFaces = SideFaces.SelectToList(t => t.Clone(nHalfAperture));
	        return nHalfAperture;
	    }
	}
}
