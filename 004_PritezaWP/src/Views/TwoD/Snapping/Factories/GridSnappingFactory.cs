/*
 * Offers grid snapping under the name taken from Settings, optionally gated by an applicability
 * callback supplied by the caller.
 */
using System;

namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public class GridSnappingFactory : SnappingFactoryBase
	{
		private readonly Func<bool> _isApplicable;

		public GridSnappingFactory()
		{
			Name = Settings.GridSnappingName;
		}

		public GridSnappingFactory(Func<bool> isApplicable) : this()
		{
			_isApplicable = isApplicable;
		}

		protected override bool ApplicableOverride()
		{
			// With no callback the base check applies, and it returns true, so only Enabled
			// decides.
			return _isApplicable?.Invoke() ?? base.ApplicableOverride();
		}

		public override ISnappingInformation GetSnapping()
			=> new GridSnappingInformation();
	}
}
