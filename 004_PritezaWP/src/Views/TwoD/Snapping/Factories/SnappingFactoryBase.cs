/*
 * A shared base for snapping factories: subclasses set Name and build the snapping, while
 * Applicable combines Enabled with an overridable check that defaults to true.
 */
namespace Priteza.WP.Views.TwoD.Snapping.Factories
{
	public abstract class SnappingFactoryBase : ISnappingFactory, ISnappingSwitch
	{
		public abstract ISnappingInformation GetSnapping();

		protected SnappingFactoryBase()
		{
		}

		public string Name { get; protected set; }

		/// <summary>
		/// Enabled starts false, so a new factory is not applicable until it is enabled.
		/// </summary>
		public bool Enabled { get; set; }

		public bool Applicable => Enabled && ApplicableOverride();

		protected virtual bool ApplicableOverride()
			=> true;
	}
}
