/*
 * Ties the wall-change subscription to the time a behavior is active. Activation runs the base
 * activation and then subscribes, and deactivation unsubscribes, through two methods each subclass
 * supplies.
 */
using GalmeRel;

using Priteza.WP.Annotations;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    /// <summary>
    /// Base behavior that subscribes to wall changes while it is active.
    /// </summary>
    public abstract class WallViewDependantBehavior<T> : ToolBehaviorBase2D<T> where T : View2DBase<T>
    {
        #region Implementation of IBehavior

        /// <inheritdoc />
        protected override void OnActivate()
        {
            base.OnActivate();
            SubscribeToWallChangedEvent();
        }

        /// <inheritdoc />
        public override void OnDeactivate()
        {
            UnsubscribeFromWallChangedEvent();
        }

        #endregion

        /// <summary>
        /// Called once on each activation, while its partner below runs once on each deactivation.
        /// The two must undo each other, or handlers pile up across activations.
        /// </summary>
        protected abstract void SubscribeToWallChangedEvent();
        protected abstract void UnsubscribeFromWallChangedEvent();
    }
}
