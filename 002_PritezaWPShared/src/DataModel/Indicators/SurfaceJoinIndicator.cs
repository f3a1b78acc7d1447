/*
 * Links a construction face to a surface group as an intrusive indicator. The typed properties
 * hold the face and the group, Object1 and Object2 return them as object, and IndicatorPriority
 * can still be set after construction.
 */
namespace Priteza.WP.Shared.DataModel.Indicators
{
    public class SurfaceJoinIndicator:IIndicator<ConstructionFace, SurfaceGroupIdentifier>
    {
        public SurfaceJoinIndicator(ConstructionFace face, SurfaceGroupIdentifier group)
        {
            TypedObject1 = face;
            TypedObject2 = group;
        }
        public ConstructionFace TypedObject1 { get; private set; }
        public SurfaceGroupIdentifier TypedObject2 { get; private set; }
        public object Object1 { get { return TypedObject1; } }
        public object Object2 { get { return TypedObject2; } }
        public bool IsIntrusive { get { return true; } }
        public int IndicatorPriority { get; set; }
    }
}
