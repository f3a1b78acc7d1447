/*
 * Hit-testable tag bound to a non-null pickable data-model object, which it also exposes as its
 * untyped Item.
 */
using GalmeRel.Measurements;
using Priteza.WP.Annotations;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Drawing.Shapes
{
    public class PickableShapeTag : HitTestableShapeTag, IInteractiveItemTag
    {
        public readonly IPickableItem DatamodelObject;
        /// <summary>
        /// pickDepth is passed on as the base PickHeight and defaults to 0.
        /// </summary>
        public PickableShapeTag([NotNull] IPickableItem datamodelObject, Distance tolerance, float pickDepth = 0f) : base(tolerance, pickDepth)
        {
            DatamodelObject = datamodelObject;
        }
        public object Item => DatamodelObject;
    }
}
