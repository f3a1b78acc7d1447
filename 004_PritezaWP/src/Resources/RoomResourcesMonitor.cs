/*
 * Keeps one geometry download token per room object, starting a load when an object is added and
 * releasing the token when it is removed. The constructor builds its own resource provider from
 * the framework's download manager and subscribes to object add, remove and invalidate updates and
 * to whole-room invalidation. When the room is invalidated, it walks the current room objects and
 * starts loads only for those without a token, so the dictionary is the record of which objects
 * are being tracked.
 */
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Resources
{
	public class RoomResourcesMonitor : IWeakEventHandleOwner
	{
		private readonly Framework _framework;
		private readonly IResourcesProvider _resourcesProvider;
		private readonly System.Collections.Generic.Dictionary<RoomObject, IDownloadToken> _roomObjectTokens = 
			new System.Collections.Generic.Dictionary<RoomObject, IDownloadToken>();

		public RoomResourcesMonitor(Framework framework)
		{
			_framework = framework;

			ResourceDownloadManager resourcesService = framework.ResourceDownloadManager;

			_resourcesProvider = resourcesService.MakeResourceProvider();

			Handle = new WeakEventHandle();

			IUpdatesManager updates = framework.UpdatesManager;
			this.SubscribeTo(updates.RoomObject.Invalidated, RoomObjectInvalidated);
			this.SubscribeTo(updates.RoomObject.Added, RoomObjectAdded);            
			this.SubscribeTo(updates.RoomObject.Removed, RoomObjectRemoved);
			this.SubscribeTo(updates.RoomInvalidated, RoomInvalidated);
		}

		public WeakEventHandle Handle { get; private set; }

		private void RoomInvalidated()
		{
			foreach (RoomObject roomObject in _framework.Room.Objects)
			{
				if (!_roomObjectTokens.ContainsKey(roomObject))
				{
					RoomObjectAdded(roomObject);
				}
			}
		}

		private void RoomObjectInvalidated(RoomObject roomObject)
		{
		}

		private void RoomObjectAdded(RoomObject roomObject)
		{
			// Dictionary.Add throws if the object already has a token, so a second Added for the
			// same object fails here instead of starting a duplicate load.
			_roomObjectTokens.Add(roomObject, _resourcesProvider.StartLoadingGeometry(roomObject));
		}

		private void RoomObjectRemoved(RoomObject roomObject)
		{
			// The indexer throws KeyNotFoundException for an object that was never added. The
			// token is released before its entry is removed, so the monitor holds it until it has
			// been freed.
			_roomObjectTokens[roomObject].Release();
			_roomObjectTokens.Remove(roomObject);
		}
	}
}
