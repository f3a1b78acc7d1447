/*
 * Records an intrusive overlap between two construction faces with a priority set once in the
 * constructor. The untyped Object1 and Object2 return the typed faces, and GetOpposite maps either
 * face to its partner.
 */
using System;

namespace Priteza.WP.Shared.DataModel.Indicators
{
    public class SurfaceOverlapIndicator:IIndicator<ConstructionFace>
    {
        public SurfaceOverlapIndicator(ConstructionFace face1, ConstructionFace face2, int indicatorPriority)
        {
            TypedObject1 = face1;
            TypedObject2 = face2;
            IndicatorPriority = indicatorPriority;
        }

        public int IndicatorPriority { get; private set; }
        public object Object1 { get { return TypedObject1; } }
        public object Object2 { get { return TypedObject2; } }
        public bool IsIntrusive { get { return true; } }
        public ConstructionFace TypedObject1 { get; protected set; }
        public ConstructionFace TypedObject2 { get; protected set; }

        /// <summary>
        /// Faces are compared by reference and not by equality; passing a face that is stored in
        /// neither slot throws InvalidOperationException.
        /// </summary>
        public ConstructionFace GetOpposite(ConstructionFace face)
        {
            if (ReferenceEquals(TypedObject1, face))
                return TypedObject2;
            if (ReferenceEquals(TypedObject2, face))
                return TypedObject1;
            throw new InvalidOperationException("This face is not present in this indicator");
        }
    }
}
