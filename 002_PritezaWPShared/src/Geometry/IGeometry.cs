/*
 * Transform builds an IGeometry from a per-MaterialObject mapping; Visit runs an action on each
 * MaterialObject.
 */
namespace Priteza.WP.Shared.Geometry
{
    using System;

    public interface IGeometry
    {
        IGeometry Transform(Func<MaterialObject, MaterialObject> action);

        void Visit(Action<MaterialObject> action);
    }
}
