/*
 * Visitor with one Visit overload for each of five binding child classes: sanitary mural,
 * aperture, room object, room object pin and roof bevel.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public interface IBindingChildVisitor
    {
        void Visit(SanitaryMuralBindingChild child);

        void Visit(ApertureBindingChild child);

        void Visit(RoomObjectBindingChild child);
        
        void Visit(RoomObjectPinBindingChild child);

        void Visit(RoofBevelBindingChild child);
    }
}
