/*
 * Works out which surface region the current selection refers to, treating a selected construction
 * as its main face's background region. It also moves the selection between regions and the items
 * that own them.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;


namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	public static class SelectionTypeHelper
	{
		/// <summary>
		/// Returns the selection as T, with region set to whatever region was found. The order is:
		/// a selected T, then a construction's background region (returned as T only if it is one),
		/// then any selected SurfaceRegion. In that last case region is set but the return is null,
		/// so a caller can tell a region of another type from no region at all.
		/// </summary>
		public static T TryGetSurfaceRegionFromCurrentSelection<T>(ISelectionManager selectionManager, out SurfaceRegion region) where T : SurfaceRegion
		{
			var tiledRegion = selectionManager.GetSelection<T>();
			if (tiledRegion != null)
			{
				region = tiledRegion;
				return tiledRegion;
			}

			var construction = selectionManager.GetSelection<Construction>();
			if (construction != null)
			{
				region = construction.MainFace.BackgroundRegion;
				return construction.MainFace.BackgroundRegion as T;
			}

			var result = TryGetSurfaceRegionFromCurrentSelection(selectionManager);
			if (result != null)
			{
				region = result;
				return null;
			}
			region = null;
			return null;
		}

		public static SurfaceRegion TryGetSurfaceRegionFromCurrentSelection(ISelectionManager selectionManager)
		{
			var surface = selectionManager.GetSelection<SurfaceRegion>();
			if (surface != null)
			{
				return surface;
			}
			var tiledRegion = selectionManager.GetSelection<Construction>();
			if (tiledRegion != null)
			{
				return tiledRegion.MainFace.BackgroundRegion;
			}
			return null;
		}
		public static void SelectSurfaceRegionIfAppropriate(ConstructionFace currentFace, SurfaceRegion candidateRegion, ISelectionManager selectionManager)
		{
			if (currentFace != null && candidateRegion != null && currentFace.ContainsRegion(candidateRegion))
			{
				selectionManager.QueueForSelection(candidateRegion);
			}
		}

		public static void SelectRegionOwnerIfApplicable(ISelectionManager selectionManager, Room room)
		{
			var currRegion = selectionManager.GetSelection<SurfaceRegion>();
			if (currRegion != null)
			{
				// Finds the face that owns the selected region among all the faces of the room's
				// constructions; the face's parent is queued only if it is an IPickableItem.
				var face = room.GetAllConstructions().GetAllFaces().GetRegionOwner(selectionManager.GetSelection<SurfaceRegion>());
				var constr = face.Parent as IPickableItem;
				if (constr != null)
				{
					selectionManager.QueueForSelection(constr);
				}
			}
		}
	}
}
