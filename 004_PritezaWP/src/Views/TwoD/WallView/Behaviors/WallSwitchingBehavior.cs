/*
 * Wall switching for the wall view: the base decides when to subscribe to the view's WallChanged
 * event, and each change hands the view's new wall to ViewOnFaceChanged.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class WallSwitchingBehavior : WallSwitchingBehaviorBase<WallView>
    {
        #region Overrides of WallSwitchingBehaviorBase<WallView>

        protected override void SubscribeToWallChangedEvent()
        {
            Context.View.WallChanged += OnWallChanged;
        }

        protected override void UnsubscribeFromWallChangedEvent()
        {
            Context.View.WallChanged -= OnWallChanged;
        }

        private void OnWallChanged()
        {
            ViewOnFaceChanged(Context.View.Wall);
        }
        #endregion
    }
}
