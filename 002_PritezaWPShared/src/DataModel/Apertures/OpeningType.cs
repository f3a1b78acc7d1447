/*
 * Distinguishes windows (1) from doors (2); no member has the value zero.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum OpeningType
    {
        Window = 1, 

        Door = 2
    }
}
