/*
 * Copies the tiling, grout or material last applied from the left panel's active tab onto the
 * room's wall front faces and mural faces. LeftPanel.ActiveTab is compared with three different
 * values, so at most one branch runs per call. Each branch gathers its per-face commands into one
 * CompositeCommand and passes it to CommandsAcceptor.DoAndCommit in a single call. The tile and
 * material branches find the source wall through the face that owns the region and skip that wall.
 * The joint branch changes every tiled face, the source included.
 */
using System;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	/// <summary>
	/// Applies chosen tile, joint or material to walls and murals.
	/// </summary>
	public class UApplyToAllWalls : InteractionCommand
	{
		/// <inheritdoc />
		public override void Run(UiCommandContext context)
		{
			// find what region should be used to copy settings from

			// if a tile is placed - copy that
			if (context.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile)
			{
				// The Tile branch needs a tiled region on the tile tab. A missing region, or one
				// of another type, throws instead of doing nothing as the joint and material
				// branches do.
				var lastPlacedRegion = context.UiState.RightPanel.TileTab.LastPlacedRegion as TiledSurfaceRegion;
				if (lastPlacedRegion == null) { throw new InvalidOperationException("Nothing to apply to walls!"); }

				// Finds which construction face owns the placed region and takes its parent; a
				// parent that is not a Wall throws.
				var wallToCopyTile = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(lastPlacedRegion).Parent as Wall;
				if (wallToCopyTile == null) { throw new InvalidOperationException("Face owner is not a wall!"); }

				var operationsList = new CompositeCommand();

				// walls
				foreach (var wall in context.Framework.Room.Walls.Except(wallToCopyTile))
				{
					var regionToReplace = wall.FrontFace.BackgroundRegion;
					// Each new region keeps the target face's own OriginalArea and Transform and
					// takes only the tiling schema from the source, calling Clone() separately for
					// every face rather than passing the source's schema object.
					var newRegion = new TiledSurfaceRegion(regionToReplace.OriginalArea, regionToReplace.Transform, lastPlacedRegion.TilingSchema.Clone());	// do not clone surface region
					var replaceTileCommand = new ReplaceRegionCommand(regionToReplace, newRegion, wall.FrontFace, true);
					operationsList.Add(replaceTileCommand);

					// Queued right after its replace command and aimed at newRegion, the region
					// that command installs on this face.
					var optimizeTilingCommand = new OptimizeTilingCommand(newRegion, wall.FrontFace, context.Framework.Room);
					operationsList.Add(optimizeTilingCommand);
				}

				// murals
				foreach (var mural in context.Framework.Room.Murals)
				{
					// Murals are not filtered, because the throw above guarantees the source is a
					// wall.
					foreach (var muralFace in mural.AllFaces)
					{
						var muralRegionToReplace = muralFace.BackgroundRegion;
						var newMuralRegion = new TiledSurfaceRegion(muralRegionToReplace.OriginalArea, muralRegionToReplace.Transform, lastPlacedRegion.TilingSchema.Clone());	// do not clone material
						var muralReplaceTileCommand = new ReplaceRegionCommand(muralRegionToReplace, newMuralRegion, muralFace, true);
						operationsList.Add(muralReplaceTileCommand);

						var muralOptimizeTilingCommand = new OptimizeTilingCommand(newMuralRegion, muralFace, context.Framework.Room);
						operationsList.Add(muralOptimizeTilingCommand);
					}
				}

				context.Framework.CommandsAcceptor.DoAndCommit(operationsList);
			}

			// joint (applicable to walls and murals only)
			if (context.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint && context.UiState.RightPanel.JointTab.LastAssignedGrout != null)
			{
				// No source wall is looked up in this branch; Clone() is called once per tiled
				// face, and the source wall's face gets the grout too.
				var grout = context.UiState.RightPanel.JointTab.LastAssignedGrout;
				var operationsList = new CompositeCommand();

				// walls
				foreach (var wall in context.Framework.Room.Walls)
				{
					// Faces whose background is not a TiledSurfaceRegion are skipped silently, and
					// the composite is committed even if it ends up empty.
					var faceRegion = wall.FrontFace.BackgroundRegion as TiledSurfaceRegion;
					if (faceRegion != null)
					{
						var setWallJointCommand = new SetTiledRegionGroutCommand(faceRegion, grout.Clone());
						operationsList.Add(setWallJointCommand);
					}
				}

				// murals
				foreach (var mural in context.Framework.Room.Murals)
				{
					foreach (var muralFace in mural.AllFaces)
					{
						var muralRegion = muralFace.BackgroundRegion as TiledSurfaceRegion;
						if (muralRegion != null)
						{
							var setMuralJointCommand = new SetTiledRegionGroutCommand(muralRegion, grout.Clone());
							operationsList.Add(setMuralJointCommand);
						}
					}
				}

				context.Framework.CommandsAcceptor.DoAndCommit(operationsList);
			}

			// material (applicable to walls and murals) - this is like tile
			if (context.UiState.LeftPanel.ActiveTab == UiState.Tab.Material && context.UiState.RightPanel.MaterialTab.LastPlacedRegion != null)
			{
				// The outer check already ensures a region exists, so this throw fires only when
				// that region is not a TexturedSurfaceRegion.
				var lastPlacedRegion = context.UiState.RightPanel.MaterialTab.LastPlacedRegion as TexturedSurfaceRegion;
				if (lastPlacedRegion == null) { throw new InvalidOperationException("Nothing to apply to walls!"); }

				var wallToCopyTile = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(lastPlacedRegion).Parent as Wall;
				if (wallToCopyTile == null) { throw new InvalidOperationException("Face owner is not a wall!"); }

				var operationsList = new CompositeCommand();

				// walls
				foreach (var wall in context.Framework.Room.Walls.Except(wallToCopyTile))
				{
					var regionToReplace = wall.FrontFace.BackgroundRegion;
					// Unlike the tile branch, MaterialInfo is passed as is instead of cloned, and
					// no optimize command follows the replacement.
					var newRegion = new TexturedSurfaceRegion(regionToReplace.OriginalArea, regionToReplace.Transform, lastPlacedRegion.MaterialInfo);
					var replaceTileCommand = new ReplaceRegionCommand(regionToReplace, newRegion, wall.FrontFace, true);
					operationsList.Add(replaceTileCommand);
				}

				// murals
				foreach (var mural in context.Framework.Room.Murals)
				{
					foreach (var muralFace in mural.AllFaces)
					{
						var muralRegionToReplace = muralFace.BackgroundRegion;
						var newMuralRegion = new TexturedSurfaceRegion(muralRegionToReplace.OriginalArea, muralRegionToReplace.Transform, lastPlacedRegion.MaterialInfo);
						var muralReplaceTileCommand = new ReplaceRegionCommand(muralRegionToReplace, newMuralRegion, muralFace, true);
						operationsList.Add(muralReplaceTileCommand);
					}
				}

				context.Framework.CommandsAcceptor.DoAndCommit(operationsList);
			}
		}
	}
}
