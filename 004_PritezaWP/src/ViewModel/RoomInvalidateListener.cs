/*
 * Turns every add, invalidate and remove event for walls, murals, apertures, room objects,
 * ceilings, floors, roof bevels, wall knots, construction faces and regions, plus the whole-room
 * invalidation, into one document-contents-changed UI event. The constructor wires all these
 * subscriptions once from the framework's updates manager. Each handler ignores its argument and
 * calls RoomItemChanged, which drops the notification while the room is empty.
 */
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
// ReSharper disable LambdaExpressionMustBeStatic

namespace Priteza.WP.ViewModel
{
	public class RoomInvalidateListener : IWeakEventHandleOwner
	{
		/// <summary>
		/// Kept for the later reads of Framework.Room and UiState inside RoomItemChanged.
		/// </summary>
		UiCommandContext _context;
		public RoomInvalidateListener(UiCommandContext context)
		{
			// Handle is created before any SubscribeTo call below, since those subscriptions are
			// made through this owner.
			this.Handle = new WeakEventHandle();
			_context = context;
			var roomExManager = context.Framework.UpdatesManager;
			// The element passed by each event is discarded, so every kind of change leads to the
			// same notification.
			this.SubscribeTo(roomExManager.Wall.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Wall.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Wall.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.Mural.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Mural.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Mural.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.Aperture.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Aperture.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Aperture.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.RoomObject.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.RoomObject.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.RoomObject.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.Ceiling.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Ceiling.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Ceiling.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.Floor.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Floor.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Floor.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.RoofBevel.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.RoofBevel.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.RoofBevel.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.WallKnot.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.WallKnot.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.WallKnot.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.ConstructionFace.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.ConstructionFace.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.ConstructionFace.Removed, wall => RoomItemChanged());

			this.SubscribeTo(roomExManager.Region.Added, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Region.Invalidated, wall => RoomItemChanged());
			this.SubscribeTo(roomExManager.Region.Removed, wall => RoomItemChanged());
			// This event carries no element, hence the parameterless lambda.
			this.SubscribeTo(roomExManager.RoomInvalidated, () => RoomItemChanged());
		}

		/// <summary>
		/// Public, so other code can also force the same notification.
		/// </summary>
		public void RoomItemChanged()
		{
			// While the room is empty, no change is reported, so edits on an empty room leave the
			// document unmarked.
			if(!_context.Framework.Room.IsEmpty())
				_context.UiState.Events.Misc.DocumentContentsChanged.Raise(t => t());
		}

		/// <summary>
		/// Set only in the constructor.
		/// </summary>
		public WeakEventHandle Handle { get; private set; }
	}
}
