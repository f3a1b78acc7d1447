/*
 * Floor-view tool for moving, resizing and rotating murals. Snapping is registered against the
 * room's other murals. When a mural is invalidated, the active helper's gizmos and the dimension
 * layer are refreshed. An edit result becomes a composite holding one MuralMoveResizeCommand.
 * Editing a shown dimension commits its own move-resize command immediately, outside the drag
 * path.
 */
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	public class MuralMoveResizeBehavior : MuralRoomObjectMoveResizeBehavior<Mural>
	{
		public MuralMoveResizeBehavior()
		{
			// The lambda is evaluated each time the factory calls it, so the excluded mural is
			// whichever one is being manipulated at that moment.
			base.RegisterSnapping(new MuralSnappingFactory(() => base.Context.Framework.Room.Murals.Except(this.CurrentManipulatedObject)));
		}

		protected override void SubscribeToEvents(ToolContext<FloorView> context)
		{
			context.UpdatesManager.Mural.Invalidated.SubscribeTo(this, delegate(Mural block)
			{
				// Gizmos are refreshed only for the mural being edited, while the dimension layer
				// updates for any invalidated mural.
				if (this.ActiveHelper != null && object.ReferenceEquals(block, this.ActiveHelper.Tag))
				{
					this.ActiveHelper.RefreshGizmo();
				}
				this.ObjectDimensionsLayerHelper.Update();
			});
		}

		protected override IEnumerable<DimensionParameters> GetDimensionParameters(Mural block)
		{
			return BlockDimensionsHelper.GetTopViewDimensionParameters(base.Context.Room, block.Position, delegate(BoxObjectPositionInfo info)
			{
				base.Context.CommandsAcceptor.DoAndCommit(new MuralMoveResizeCommand(block, info));
			});
		}

		protected override CompositeCommand MakeObjectMoveResizeCommand(RectangularObjectEditInfo editInfo, Mural block)
		{
			CompositeCommand result = new CompositeCommand();
			// Within 0.01 mm of the stored position, a command is still produced but it reapplies
			// the unchanged position.
			if (editInfo.EpsilonEquals(block.Position, Distance.FromMM(0.01f)))
			{
				result.Add(new MuralMoveResizeCommand(block, block.Position));
			}
			else
			{
				// The edit info is 2D, so the Z location and height are kept from the mural's
				// current position.
				BoxObjectPositionInfo info = new BoxObjectPositionInfo
				{
					Location = new Distance3(editInfo.Location, block.Position.Location.Z),
					Scale = new Distance3(editInfo.Size, block.Position.Scale.Z),
					Rotation = editInfo.Rotation
				};
				result.Add(new MuralMoveResizeCommand(block, info));
			}
			return result;
		}

		protected override MuralRoomObjectRectangleRotateResizeHelper<Mural> GetHelper(Mural tag)
		{
			return new MuralRoomObjectRectangleRotateResizeHelper<Mural>(tag, base.Context.View, this.GetGizmoSet(), base.Context.Framework.Room, base.Context.Framework.UpdatesManager);
		}
	}
}
