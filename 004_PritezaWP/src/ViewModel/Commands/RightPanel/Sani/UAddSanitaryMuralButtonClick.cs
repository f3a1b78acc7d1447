/*
 * Adds a sanitary mural around the selected room object from downloadable mural data, building it
 * at once if the data is loaded and otherwise when the download finishes. AddSanitaryMural maps
 * the outline into room space, clips it to the floor, subtracts overlapping murals, maps it back,
 * then creates and binds the mural in one commit.
 */
using System;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel._2d.Priteza.Geom2D;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel.Sani;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;

namespace Priteza.WP.ViewModel.Commands.RightPanel.Sani
{
    internal class UAddSanitaryMuralButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			RoomObject roomObject = context.Framework.SelectionManager.GetSelection<RoomObject>();
			if (roomObject == null)
			{
				throw new InvalidOperationException("Trying to add sani muraling to non-room object");
			}

			var resourceLoader = context.Framework.ResourceDownloadManager.MakeResourceProvider();
			var token = resourceLoader.StartLoadingSaniMuralingData(new GenericIdentificationParameters(roomObject.Data.Metadata.BrandID, roomObject.Data.Metadata.ObjectID));
			if (token.IsDownloaded)
			{
				AddSanitaryMural(context, token.Result as SaniMuralingData, roomObject);
			}
			else
			{
                // add handlers
                Action downloadFinished = null;
				// The delegate is declared null first so the lambda can unsubscribe itself. It
				// builds only if the room still contains the object, which may have been removed
				// during the download.
				downloadFinished = () =>
				{
					if (context.Framework.Room.Contains(roomObject))
					{
						AddSanitaryMural(context, token.Result as SaniMuralingData, roomObject);
						token.DownloadFinished -= downloadFinished;
					}
				};

				Action<Exception> downloadError = null;
				downloadError = (exception) =>
				{
					token.DownloadError -= downloadError;
				};

				token.DownloadFinished += downloadFinished;
				token.DownloadError += downloadError;
			}
		}

		private void AddSanitaryMural(UiCommandContext context, SaniMuralingData saniMuralingData, RoomObject selectedRoomObject)
		{
			BoxObjectPositionInfo saniMuralPhysicalPosition = new BoxObjectPositionInfo();

			// copy the sanitary mural outer area
			Area saniMuralArea = saniMuralingData.SanitaryMuralOuterArea.Clone();

			// scale, rotate and translate sani mural to the sani room object
			Distance3 scaleCorrection = (selectedRoomObject.Position.Scale / selectedRoomObject.Data.Dimensions);
			// These are per-axis ratios of placed size to data dimensions: an object 500 wide in
			// its data but placed at 1000 gives 2 on X and 0.5 in the inverse.
			Distance3 invertScaleCorrection = (selectedRoomObject.Data.Dimensions / selectedRoomObject.Position.Scale);

			// prepare inner floor polygon
			Area floorArea = AreaTools.FromPolygonPoints(context.Framework.Room.GetInnerFloorPolygon());

			AreaOp.IntOp intOp = new AreaOp.IntOp();
			// Scale, then rotate, then translate moves the outline from the object's frame into
			// room XY, where it meets the floor and other murals.
			saniMuralArea = saniMuralArea
				.TransformSingle(AffineTransform.GetScaleInstance(scaleCorrection.X.ToNativeUnits(), scaleCorrection.Y.ToNativeUnits()))
				.TransformSingle(AffineTransform.GetRotateInstance(selectedRoomObject.Position.Rotation.ToRadians()))
				.TransformSingle(AffineTransform.GetTranslateInstance(new Vector2D(selectedRoomObject.Position.Location.XY().ToNativeUnits())));
			
			// cut sani mural with floor
			var curves = intOp.Calculate(floorArea.curves, saniMuralArea.curves);
			// Only the part inside the inner floor polygon is kept. The area was cloned because it
			// is changed in place here and by Subtract below.
			saniMuralArea.curves = curves;

			var saniMuralBoundingRect = saniMuralArea.GetBounds();
			// The 2D bounds become a box from height 0 to the mural height, used only to find
			// existing murals that may overlap.
			Float3 saniMuralLowerPosition = new Float3(((saniMuralBoundingRect).Min).ToWebPlannerPoint(), 0f);
			Float3 saniMuralHigherPosition = new Float3(((saniMuralBoundingRect).Max).ToWebPlannerPoint(), saniMuralingData.MuralHeight.ToNativeUnits());
			var sanitaryMuralBoundingBox = BoundingBoxN.FromPoints(saniMuralLowerPosition, saniMuralHigherPosition);

			// cut sani mural with all other murals
			foreach (var existingMural in context.Framework.Room.Murals)
			{
				BoundingBoxN<Float3> existingMuralBoundingBox = existingMural.Position.GetBoundingBox();

				if (sanitaryMuralBoundingBox.Intersects(existingMuralBoundingBox, float.Epsilon))
				{
					// Each face's background area is reprojected from that face's space into XY so
					// it can be subtracted in room coordinates.
					var existingMuralAreaSections = existingMural.AllFaces.Select(t => t.BackgroundRegion.OriginalArea.ReprojectAreaOnTarget(t.CoordinateSpace, CoordinateSpace2d.XYSpace)).ToList();

					foreach (var existingMuralSection in existingMuralAreaSections)
					{
						saniMuralArea.Subtract(existingMuralSection);
					}
				}
			}

			// The inverse steps run in reverse order, returning the outline to the object's
			// unscaled local frame.
			saniMuralArea = saniMuralArea
				.TransformSingle(AffineTransform.GetTranslateInstance(new Vector2D(-selectedRoomObject.Position.Location.XY().ToNativeUnits())))
				.TransformSingle(AffineTransform.GetRotateInstance(-selectedRoomObject.Position.Rotation.ToRadians()))
				.TransformSingle(AffineTransform.GetScaleInstance(invertScaleCorrection.X.ToNativeUnits(), invertScaleCorrection.Y.ToNativeUnits()));

			Rectangle2D saniMuralRectangle = saniMuralArea.GetBounds();
			// Z is the object's bottom (centre Z minus half its height) plus the mural height. For
			// example, centre 400 and height 800 give bottom 0, so a 1200 mural height yields 1200
			// times the Z ratio.
			saniMuralPhysicalPosition.Scale = Distance3.FromNativeUnits(
				(float)saniMuralRectangle.Width * scaleCorrection.X.ToNativeUnits(),
				(float)saniMuralRectangle.Height * scaleCorrection.Y.ToNativeUnits(),
				((selectedRoomObject.Position.Location.Z - selectedRoomObject.Position.Scale.Z * 0.5f).ToNativeUnits() + saniMuralingData.MuralHeight.ToNativeUnits()) * scaleCorrection.Z.ToNativeUnits());
			// Centring at half the height makes the mural box start at Z 0.
			saniMuralPhysicalPosition.Location = new Distance3(selectedRoomObject.Position.Location.XY(), saniMuralPhysicalPosition.Scale.Z * 0.5f);
			saniMuralPhysicalPosition.Rotation = selectedRoomObject.Position.Rotation;

			Area saniMuralInnerArea = saniMuralingData.SanitaryMuralInnerCutoutArea.Clone();

			// Do without Commit lets the optional binding below share the single Commit that
			// follows.
			var command = new CreateSanitaryMuralCommand(
				context.Framework.Room, saniMuralArea, saniMuralInnerArea, 20f, 40f, saniMuralingData.MuralHeight.ToMM(), true, saniMuralPhysicalPosition, new MuralMetadata("SanitaryMural", "6"));
			context.CommandsManager.Do(command);

			if (BindingHelper.TryMakeSanitaryMuralBindingCommand(context.Framework.Room, selectedRoomObject, command.NewSanitaryMural, (o) => new SanitaryMuralBindingChild(o), out BindToCommand bindCommand))
			{
				context.CommandsManager.Do(bindCommand);
			}
			context.CommandsManager.Commit();

			context.UiState.RightPanel.SaniTab.SaniInputFieldsState = false;
			context.UiState.RightPanel.SaniTab.SaniObjectRotationInputFieldState = true;
		}
    }
}
