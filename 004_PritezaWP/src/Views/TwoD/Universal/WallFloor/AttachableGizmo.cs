using System;
using Alpha;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
	/// <summary>
	///     Wrapper class for the 2D gizmo. Allows joining of the gizmo with the datamodel item in order to have possibility
	///     to select them "at once"
	/// </summary>
	/// <typeparam name="T">Gizmo type</typeparam>
	public class AttachableGizmo< T > : IPickableItem, ICloneable< IPickableItem > where T: class
	{
		public AttachableGizmo( T gizmo, object datamodelItem )
		{
			this.Gizmo = gizmo;
			this.DatamodelItem = datamodelItem;
		}

		/// <summary>
		/// The object reported to selection and hit testing; paired with Gizmo so the two are
		/// picked together.
		/// </summary>
		public readonly object DatamodelItem;
		public readonly T Gizmo;

		/// <summary>
		/// A shallow copy: the clone holds the same gizmo and datamodel references.
		/// </summary>
		public IPickableItem Clone()
		{
			return new AttachableGizmo< T >( this.Gizmo, this.DatamodelItem );
		}

		public bool IsSelectable
		{
			get
			{
				return true;
			}
		}
	}
}
