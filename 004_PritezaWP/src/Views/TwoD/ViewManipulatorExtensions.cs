/*
 * Extension helpers on IView2D that convert between pixel and world coordinates using the view's
 * current zoom and offset.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;

namespace Priteza.WP.Views.TwoD
{
	public static class ViewManipulatorExtensions
	{
		public static Float2 WorldToPixel(this IView2D manipulator, Distance2 world)
		{
			return CoordinateSpaceConverter.WorldToPixel(world, manipulator.Zoom, manipulator.ViewOffset);
		}

		public static Distance2 PixelToWorld(this IView2D manipulator, Float2 pixel)
		{
			return CoordinateSpaceConverter.PixelToWorld(pixel, manipulator.Zoom, manipulator.ViewOffset);
		}

		/// <summary>
		/// Maps the pixel corners (0,0) and PixelSize into world space, and the work area's corners
		/// the same way, so the code treats WorkArea as pixel coordinates.
		/// </summary>
		public static ViewInformation GetViewPortInfo(this IView2D manipulator)
		{
			var viewPortMax = manipulator.PixelSize;
			var viewPortPixelMin = CoordinateSpaceConverter.PixelToWorld(new Float2(0, 0), manipulator.Zoom, manipulator.ViewOffset);
			var viewPortPixelMax = CoordinateSpaceConverter.PixelToWorld(viewPortMax, manipulator.Zoom, manipulator.ViewOffset);
			var workAreaMin = CoordinateSpaceConverter.PixelToWorld(manipulator.WorkArea.Minimum, manipulator.Zoom, manipulator.ViewOffset);
			var workAreaMax = CoordinateSpaceConverter.PixelToWorld(manipulator.WorkArea.Maximum, manipulator.Zoom, manipulator.ViewOffset);

			return new ViewInformation(manipulator.GridStep,
				new Distance2Rectangle(viewPortPixelMin, viewPortPixelMax),
				new Distance2Rectangle(workAreaMin, workAreaMax));
		}
	}
}
