/*
 * Opening direction: none is zero, Inside is 1 and Outside is -2.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum OpeningDirections
    {
        none = 0, 

        Inside = 1, 

        Outside = -2
    }
}
