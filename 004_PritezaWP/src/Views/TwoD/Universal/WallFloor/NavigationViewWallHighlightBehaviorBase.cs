/*
 * Announces the wall this navigation view currently shows by pushing a wall-changed notification
 * event. The event carries the current wall on activation and whenever a subclass calls
 * OnWallChanged, and it carries null on deactivation.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    public abstract class NavigationViewWallHighlightBehaviorBase<T> : WallViewDependantBehavior<T> where T : View2DBase<T>
    {
        #region Abstract

        /// <summary>
        /// Supplies the wall sent in the notification; it is called on activation and on each
        /// OnWallChanged.
        /// </summary>
        protected abstract Wall GetCurrentWall();

        #endregion

        #region View2DBehavior<View_WallFloor> overrides

        protected override void OnActivate()
        {
            base.OnActivate();

            OnWallChanged();
        }

        #endregion

        /// <summary>
        /// Subclasses call this after their current wall changes, so that listeners receive the new
        /// wall.
        /// </summary>
        protected void OnWallChanged()
        {
            PushEvent(new NavigationViewWallChangedNotificationEvent(GetCurrentWall()));
        }

        public override void OnDeactivate()
        {
            // The null wall is pushed before the base deactivation runs.
            PushEvent(new NavigationViewWallChangedNotificationEvent(null));
            base.OnDeactivate();
        }
    }
}
