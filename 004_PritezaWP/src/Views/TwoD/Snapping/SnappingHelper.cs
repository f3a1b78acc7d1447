/*
 * Finds a snapping switch by exact, case-sensitive name and returns the first match, or null when
 * none matches or the sequence is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class SnappingHelper
	{
		public static ISnappingSwitch GetSnappingSwitchByName(IEnumerable<ISnappingSwitch> switches, string name)
		{
			return switches.FirstOrDefault((ISnappingSwitch snappingSwitch) => snappingSwitch.Name == name);
		}
	}
}
