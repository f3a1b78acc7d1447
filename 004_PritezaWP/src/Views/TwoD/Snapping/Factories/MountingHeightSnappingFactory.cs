/*
 * Creates mounting-height snapping from the height the callback returns at each GetSnapping call,
 * converted to native units before it is passed on.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Snapping.SnappingInformation;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class MountingHeightSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<Distance> _getMountingHeightFunc;

		public MountingHeightSnappingFactory(Func<Distance> getMountingHeight)
		{
			_getMountingHeightFunc = getMountingHeight;
			Name = "Mounting height snapping factory";
		}

		/// <summary>
		/// There is no applicability override, so Enabled alone gates this factory.
		/// </summary>
		public override ISnappingInformation GetSnapping()
			=> new MountingHeightSnappingInformation(_getMountingHeightFunc().ToNativeUnits());
	}
}
