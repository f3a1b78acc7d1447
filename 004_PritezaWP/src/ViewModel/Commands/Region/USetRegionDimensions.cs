/*
 * Resizes the selected surface region to a stored width and height by applying a scale-only
 * transform through RegionEditCommand. The target size comes from the constructor, or from Init
 * when restored from JSON, and SerializeData writes it back.
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.Region
{
	internal class USetRegionDimensions : InteractionCommand
	{
		private Distance2 _newDimensions;

		public USetRegionDimensions(Distance2 distance)
		{
			_newDimensions = distance;
		}

		protected override JObject SerializeData()
		{
			var dataObject = new JObject();
			// Both components go under the single key "Height", which Init must read with the same
			// name.
			dataObject.WriteLength2("Height",_newDimensions);
			return dataObject;
		}

		public USetRegionDimensions()
		{
		}

		protected override void Init(JObject dataObject)
		{
			_newDimensions = dataObject.ReadLength2("Height");
		}

		public override void Run(UiCommandContext context)
		{
			SurfaceRegion selectedRegion = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
			if (selectedRegion == null)
			{
				throw new InvalidOperationException("Trying to edit unselected region!");
			}

			// Each factor is the wanted size in millimetres over the current transform size; for
			// example, a wanted 600 mm width over a Width of 300 gives 2.
			AffineTransform newTransform = AffineTransform.CreateTransform(
				_newDimensions.X.ToMM() / selectedRegion.Transform.Width,
				_newDimensions.Y.ToMM() / selectedRegion.Transform.Height,
				0,
				new Vector2D());

			ConstructionFace regionOwner =
				context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(selectedRegion);
			RegionEditCommand regionEditCommand = new RegionEditCommand(regionOwner, selectedRegion,
																						  newTransform);
			context.Framework.CommandsAcceptor.DoAndCommit(regionEditCommand);
		}
	}
}
