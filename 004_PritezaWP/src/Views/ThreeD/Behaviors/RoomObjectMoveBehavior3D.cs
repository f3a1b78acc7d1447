/*
 * Adapts the generic box-object movement behavior to room objects: it reads their position, builds
 * a socket binding command through the object data's pin, and builds the move/resize command.
 */
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Presentation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class RoomObjectMoveBehavior3D :
		BoxObjectMovementBehaviorBase<RoomObject>
	{
		#region Constructors (1) 

		public RoomObjectMoveBehavior3D()
		{
		}

		#endregion Constructors 

		#region Methods (3) 

		// Protected Methods (3) 

		protected override BoxObjectPositionInfo GetObjectPosition( RoomObject boxObject )
		{
			return boxObject.Position;
		}

		/// <summary>
		/// Returns an empty composite unless the data has a pin and a socket binding command can be
		/// made. In that case any existing parent binding is unbound before the new bind, in the
		/// same composite, so the two run in order.
		/// </summary>
		protected override CompositeCommand MakeObjectBindCommand( RoomObject roomObject )
		{
			var composite = new CompositeCommand();
			BindToCommand bindToCommand;

			CoordinateSpace2d space2d = CoordinateSpace2d.XYSpace;

			Punkt pin = roomObject.Data.GetPin();

			if ( pin != null && BindingHelper.TryMakeSocketBindingCommand( Context.Framework.Room, space2d, roomObject,
				o => new RoomObjectPinBindingChild( o, pin ) , out bindToCommand ) )
			{
				Binding currentBinding;
				if ( roomObject.TryGetParentBinding( Context.Room, out currentBinding ) )
				{
					composite.Add(new UnbindCommand(Context.Room, currentBinding));
				}

				composite.Add(bindToCommand);

			}

			return composite;
		}

		/// <summary>
		/// Always returns one RoomObjectMoveResizeCommand. When the requested position equals the
		/// current one, the command carries the object's existing position.
		/// </summary>
		protected override CompositeCommand MakeObjectMoveResizeCommand( Distance3 position, Distance3 scale, Angle zAngle,
			RoomObject blockObject )
		{
			var boxPositionInfo = new BoxObjectPositionInfo
			                      	{
			                      		Location = position,
			                      		Scale = scale,
			                      		Rotation = zAngle
			                      	};

			var composite = new CompositeCommand();

			if ( boxPositionInfo.Equals( blockObject.Position ) )
			{
				composite.Add(new RoomObjectMoveResizeCommand(blockObject, blockObject.Position));
				return composite;
			}

			composite.Add(new RoomObjectMoveResizeCommand(blockObject, boxPositionInfo));
			return composite;
		}

		#endregion Methods 
	}
}
