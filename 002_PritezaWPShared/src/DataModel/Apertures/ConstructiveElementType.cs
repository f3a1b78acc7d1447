/*
 * Kinds of constructive aperture parts, from profiles and frames to glass, sealant, handles and
 * sanitary items.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum ConstructiveElementType
    {
        SingleProfile, 

        ProfileFrame, 

        DoubleSidedFrame, 

        Glass, 

        RubberSealant, 

        HorizontalProfile, 

        Handle, 

        Sanitary, 

        SanitaryAnimated
    }
}
