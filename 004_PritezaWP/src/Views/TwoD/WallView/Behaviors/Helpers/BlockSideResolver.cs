/*
 * Classifies which face of a block meets the wall from the angle wall minus block rotation, within
 * EPSILON: -90 is Right, 90 is Left, 0 is Bottom, ±180 is Top and anything else is Other. For
 * example, a wall at 30° and a block at 120° give -90, so the face is Right.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers
{
	public class BlockSideResolver
	{
		private const float EPSILON = 0.001f;

		public static CurrentFace ResolveCurrentFace(Wall wall, BoxObjectPositionInfo info)
		{
			Angle blockAngleRelativeToWall = wall.Angle() - info.Rotation;

			if(Angle.AreSameAbsDelta(Angle.FromDegrees(-90), blockAngleRelativeToWall, EPSILON))
			{
				return CurrentFace.Right;
			}

			if (Angle.AreSameAbsDelta(Angle.FromDegrees(90), blockAngleRelativeToWall, EPSILON))
			{
				return CurrentFace.Left;
			}

			if(Angle.AreSameAbsDelta(Angle.FromDegrees(0), blockAngleRelativeToWall, EPSILON))
			{
				return CurrentFace.Bottom;
			}

			// Both 180 and -180 are tested, so either sign of the half turn maps to Top.
			if(Angle.AreSameAbsDelta(Angle.FromDegrees(180), blockAngleRelativeToWall, EPSILON)  ||  Angle.AreSameAbsDelta(Angle.FromDegrees(-180), blockAngleRelativeToWall, EPSILON))
			{
				return CurrentFace.Top;
			}

			return  CurrentFace.Other;
		}
	}
}
