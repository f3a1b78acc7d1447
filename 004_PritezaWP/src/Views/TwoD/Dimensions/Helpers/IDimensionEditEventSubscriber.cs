using System;
using Priteza.WP.Drawing.Shapes;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
	/// <summary>
	///     Implementation of this interface will decide, where we get list of new and existing Dimensions and subcribe for a change for them.
	/// </summary>
	public interface IDimensionEditEventSubscriber
	{
		/// <summary>
		/// The action gets the distance entered in the given text shape.
		/// </summary>
		void Subscribe(IUiAdapterShape<Text> shape, Action<Distance> action);
	}
}
