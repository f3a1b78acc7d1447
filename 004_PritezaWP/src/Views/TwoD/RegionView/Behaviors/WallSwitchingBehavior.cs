/*
 * Switches walls when the region view's face changes. The subscription hooks attach to the view's
 * FaceChanged event, and each change passes the face owner to the base handler as a Wall, or null
 * when the owner is not a Wall.
 */
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class WallSwitchingBehavior : WallSwitchingBehaviorBase<TwoD.RegionView.RegionView>
	{
		public WallSwitchingBehavior()
		{
		}

		protected override void SubscribeToWallChangedEvent()
		{
			Context.View.FaceChanged += OnWallChanged;
		}

		protected override void UnsubscribeFromWallChangedEvent()
		{
			Context.View.FaceChanged -= OnWallChanged;
		}

		void OnWallChanged()
		{
			ViewOnFaceChanged(Context.View.FaceOwner as Wall);
		}
	}
}
