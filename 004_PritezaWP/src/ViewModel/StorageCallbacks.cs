/*
 * Bundles the delegates a storage UI flow calls when it ends: a shared cancel action, plus open
 * (receiving the room's bytes) or save.
 */
using System;
using Alpha;

namespace Priteza.WP.ViewModel
{
	public class StorageCallbackBase
	{
		public readonly Action CancelCallback;

		public StorageCallbackBase(Action cancelCallback)
		{
			CancelCallback = cancelCallback;
		}
	}

	public sealed class OpenRoomUICallbacks : StorageCallbackBase
	{
		public readonly Action<byte[]> OpenCallback;

		public OpenRoomUICallbacks(Action<byte[]> openRoom, Action cancelCallback) : base(cancelCallback)
		{
			OpenCallback = openRoom;
		}
	}
	
	public class SaveRoomUICallbacks : StorageCallbackBase
	{
		public readonly Action SaveCallback;

		/// <summary>
		/// Both actions are no-ops here, so callers can invoke them without null checks.
		/// </summary>
		public SaveRoomUICallbacks() : base(() => { })
		{
			SaveCallback = () => {};
		}
		
		public SaveRoomUICallbacks(Action saveCallback, Action cancelCallback) : base(cancelCallback)
		{
			SaveCallback = saveCallback;
		}
	}
}
