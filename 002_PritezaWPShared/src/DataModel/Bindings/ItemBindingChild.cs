/*
 * Exposes a typed item as the data-model child of a binding, stored once at construction and
 * returned by DataModelChild.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Bindings
{
	public abstract class ItemBindingChild<T> : BindingChild
	{
		protected ItemBindingChild(T item)
		{
			this.Item = item;
		}

		public T Item { get; private set; }

		public override object DataModelChild => this.Item;
	}
}
