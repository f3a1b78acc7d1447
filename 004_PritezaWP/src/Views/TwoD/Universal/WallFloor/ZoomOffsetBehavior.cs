/*
 * Lets the 2D view be panned and zoomed by forwarding keyboard, mouse, pinch and drag input to a
 * ZoomOffsetBehaviorHelper and returning that helper's feedback layer as the tool overlay. The
 * helper is created in OnActivate, so input handlers and GetToolOverlay rely on activation having
 * happened first. Pinch and drag gestures also switch the view's SimpleDrawingMode on while they
 * run and off when they finish. A drag pans only when the current selection is not under the touch
 * and the one-finger offset lock is off.
 */
using Priteza.WP.Annotations;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    public class ZoomOffsetBehavior<TView> : ToolBehaviorBase2D<TView> where TView : View2DBase<TView>
    {
        public ZoomOffsetBehavior()
        {
        }

        #region Implementation of IBehavior

        /// <inheritdoc />
        protected override void OnActivate()
        {
            base.OnActivate();
            // A new helper is made on every activation, so nothing carries over from an earlier
            // activation.
            _helper = new ZoomOffsetBehaviorHelper(Context.Framework, Context.View);
        }

        /// <inheritdoc />
        public override void OnKeyUp(Input.KeyboardEvent e)
        {
            _helper.OnKeyUp(e);
        }

        /// <inheritdoc />
        public override void OnMouseDown(Input.ToolMouseEvent e)
        {
            // Mouse down is the only forwarded event that also passes the context.
            _helper.OnMouseDown(Context, e);
        }

        /// <inheritdoc />
        public override void OnMouseMove(Input.ToolMouseEvent e)
        {
            _helper.OnMouseMove(e);
        }

        /// <inheritdoc />
        public override void OnMouseScroll(Input.ToolMouseEvent e)
        {
            _helper.OnMouseScroll(e);
        }

        /// <inheritdoc />
        public override void OnMouseUp(Input.ToolMouseEvent e)
        {
            _helper.OnMouseUp(e);
        }


        /// <inheritdoc />
        public override void OnPinch(Input.TouchEvent e)
        {
            // Only Move events reach the helper. Any other phase turns simplified drawing back
            // off.
            if (e.Phase == Input.TouchPhase2.Move)
            {
                // The check avoids setting the flag again on every move event.
                if (!Context.View.SimpleDrawingMode)
                {
                    Context.View.SimpleDrawingMode = true;
                }

                _helper.OnPinch(e);
            }
            else
            {
                Context.View.SimpleDrawingMode = false;
            }
        }

        /// <inheritdoc />
        public override void OnDrag(Input.TouchEvent e)
        {
            // A drag event is ignored when the selected object is among the hit-test results or
            // the one-finger offset lock is on.
            if (!Context.View.HitTestResults2D.ContainsObject(Context.SelectionManager.Selection) && !Context.IsOneFingerOffsetLocked)
            {
                // Start turns simplified drawing on and End turns it off. The helper still
                // receives every phase, including the ones in between.
                if (e.Phase == Input.TouchPhase2.Start)
                {
                    Context.View.SimpleDrawingMode = true;
                }
                else if (e.Phase == Input.TouchPhase2.End)
                {
                    Context.View.SimpleDrawingMode = false;
                }

                _helper.OnDrag(e);
            }
        }

        #endregion

        #region Overrides of ToolBehaviorBase2DGeneric

        /// <inheritdoc />
        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _helper.GetToolFeedbackLayer();
        }

        #endregion

        #region Backing Stores

        /// <summary>
        /// Null until OnActivate runs.
        /// </summary>
        private ZoomOffsetBehaviorHelper _helper;

        #endregion
    }
}
