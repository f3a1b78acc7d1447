/*
 * Immutable snapshot of a view's grid step and of the visible and work-area rectangles in world
 * units, built by GetViewPortInfo.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing.Measurements;

namespace Priteza.WP.Views.TwoD
{
	public class ViewInformation
	{
		public readonly Distance GridStep;
		public readonly Distance2Rectangle ScreenSize;
		public readonly Distance2Rectangle WorkArea;

		public ViewInformation(Distance gridStep, Distance2Rectangle viewPort, Distance2Rectangle workArea)
		{
			GridStep = gridStep;
			ScreenSize = viewPort;
			WorkArea = workArea;
		}
	}
}
