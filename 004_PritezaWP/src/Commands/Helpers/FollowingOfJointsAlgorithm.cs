/*
 * Computes a new tile starting-point offset for a tiled region so that its tile grid follows the
 * grid of an adjoining tiled region on another face. The adjoining region's start point (transform
 * offset plus starting-point offset) is taken into global 3D space through its face's coordinate
 * space. It is then projected onto the target face and shifted by the target region's transform
 * offset. For each axis, if that projected start lies more than half the region's bounds away from
 * the current start, it is pulled back by whole tile steps; otherwise the projected coordinate is
 * returned unchanged.
 */
using System;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;


namespace Priteza.WP.Commands.Helpers
{
	public class FollowingOfJointsAlgorithm
	{
		public FollowingOfJointsAlgorithm()
		{

		}

		public Distance2 SimpleFollowingOfJoints(TiledSurfaceRegion targetRegion, ConstructionFace targetFace,
			TiledSurfaceRegion sourceAdjointRegion, ConstructionFace sourceAdjointFace)
		{
			// Переносим начало в глобальную систему координат
			Float3 global = sourceAdjointFace.CoordinateSpace.ToGlobalSpace(sourceAdjointRegion.Transform.Offset.ToWebPlannerVector() + 
				sourceAdjointRegion.StartingPointOffset.ToNativeUnits());

			// Получаем координаты теоретического расположения начала плитки в системе координат целевой поверхности
			Float2 fromGlobalReg = targetFace.CoordinateSpace.Project(global) - targetRegion.Transform.Offset.ToWebPlannerVector();

			 // Определяем разницу между верхним углом плитки в системе координат целевой поверхности и теоретического 
			// расположения начала плитки на целевой поверхности
			float leftDelta = fromGlobalReg.X - targetRegion.StartingPointOffset.X.ToNativeUnits();
			float topDelta = fromGlobalReg.Y - targetRegion.StartingPointOffset.Y.ToNativeUnits();

			float x, y;

			// Example: bounds width 1000, tile width 300, InsideDistance 2, leftDelta 950. Since
			// 500 < 950, Floor(950 / 300) = 3 steps are removed, each 302 wide, so x = X - 906.
			// The step count is divided by the tile size alone, but each step moves by tile plus
			// gap. A negative delta floors downward, so it adds steps instead.
			if (targetRegion.FinalArea.GetBounds().Width / 2.0 < MathHelper.Abs(leftDelta))
			{
				x = fromGlobalReg.X - (float)(Math.Floor(leftDelta / targetRegion.TilingSchema.TileSize.X.ToNativeUnits()) *
					  (targetRegion.TilingSchema.TileSize.X.ToNativeUnits() + targetRegion.TilingSchema.InsideDistance.ToNativeUnits()));
			}
			else
			{
				x = fromGlobalReg.X;
			}

			if (targetRegion.FinalArea.GetBounds().Height / 2.0 < MathHelper.Abs(topDelta))
			{
				// Same rule as the X axis, using bounds height and tile height.
				y = fromGlobalReg.Y - (float)(Math.Floor(topDelta / targetRegion.TilingSchema.TileSize.Y.ToNativeUnits()) *
					  (targetRegion.TilingSchema.TileSize.Y.ToNativeUnits() + targetRegion.TilingSchema.InsideDistance.ToNativeUnits()));
			}
			else
			{
				y = fromGlobalReg.Y;
			}

			return new Distance2(Distance.FromNativeUnits(x), Distance.FromNativeUnits(y));
		}
	}
}
