/*
 * Holds the results of picking. A 2D hit pairs an optional datamodel item with the shape that was
 * hit, a 3D hit pairs a scene object with the world point of intersection, and the generic form
 * carries a 2D item already cast to a specific type.
 */
namespace Priteza.WP.Views
{
    using Priteza.WP.Drawing.Shapes;
    using Priteza.WP.Shared.DataModel;
    using GalmeRel;
    using Priteza.WP.Views.ThreeD.Scene;

    public class HitTestResult2D : IHitTestResult
    {
        public readonly IPickableItem DatamodelItem;

        public HitTestResult2D(IPickableItem datamodelItem, IUiAdapterShape shape)
        {
            DatamodelItem = datamodelItem;
            Shape = shape;
        }

        /// <summary>
        /// False when the hit shape has no datamodel item attached; FindResultsWithDatamodelItems
        /// filters on this.
        /// </summary>
        public bool HasItem => DatamodelItem != null;
        public IUiAdapterShape Shape { get; }
    }

    public class HitTestResult3D // not implementing IHitTestResult, since it is a different type of test
    {
        public readonly SceneObject BoundObject;
        public readonly Float3 IntersectionPoint;

        public HitTestResult3D(SceneObject boundObject3D, Float3 intersectionPoint)
        {
            BoundObject = boundObject3D;
            IntersectionPoint = intersectionPoint;
        }
    }

    public class StronglyTypedHitTestResult2D<T> where T : IPickableItem
    {
        public T DatamodelItem;

        public StronglyTypedHitTestResult2D(T datamodelItem, IUiAdapterShape shape)
        {
            DatamodelItem = datamodelItem;
            Shape = shape;
        }

        public IUiAdapterShape Shape { get; }
    }
}
