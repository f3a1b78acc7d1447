/*
 * Binding child that wraps an Aperture and has a public DistanceToStart value; Accept dispatches
 * to the visitor's Visit overload for this type.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Bindings {
    public class ApertureBindingChild : ItemBindingChild<Aperture> {
        #region Fields (1) 

        public Distance DistanceToStart;

        #endregion Fields 

        #region Constructors (1) 

        public ApertureBindingChild(Aperture item) : base(item) {
        }

        #endregion Constructors 

        #region Methods (1) 

        public override void Accept(IBindingChildVisitor visitor) {
            visitor.Visit(this);
        }

        #endregion Methods 
    }
}
