/*
 * Transform side with Undefined declared first, so it is the default value zero.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum TransformOrientation
    {
        Undefined, 

        Left, 

        Right
    }
}
