/*
 * Hinge side of an aperture: none is zero, Left is 1 and Right is -2.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum HingesDirections
    {
        none = 0, 

        Left = 1, 

        Right = -2
    }
}
