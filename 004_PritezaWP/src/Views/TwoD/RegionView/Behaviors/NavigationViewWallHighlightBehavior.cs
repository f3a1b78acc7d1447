/*
 * Adapts the shared wall-highlight behaviour to the region view. It subscribes to and unsubscribes
 * from the view's FaceChanged event and treats the view's FaceOwner as the current wall, which is
 * null when the owner is not a Wall.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
    public class NavigationViewWallHighlightBehavior : NavigationViewWallHighlightBehaviorBase<RegionView>
    {
        protected override void SubscribeToWallChangedEvent()
        {
            Context.View.FaceChanged += OnWallChanged;
        }

        protected override void UnsubscribeFromWallChangedEvent()
        {
            Context.View.FaceChanged -= OnWallChanged;
        }

        protected override Wall GetCurrentWall()
        {
            return Context.View.FaceOwner as Wall;
        }
    }
}
