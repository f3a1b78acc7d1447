/*
 * Lets the user pan the 2D view while active. On activation it creates a zoom/offset helper for
 * the current framework and view and locks selection and one-finger offset on the shared context,
 * and deactivation clears both locks. Left-button mouse down and move, and touch drags, are
 * forwarded to the helper.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    public class OffsetBehavior<TView> : ToolBehaviorBase2D<TView> where TView : View2DBase<TView>
    {
    	private ZoomOffsetBehaviorHelper _helper;

        #region View2DBehavior<TView> overrides

        protected override void OnActivate()
        {
            base.OnActivate();
        	// A new helper is built on every activation, so the input handlers rely on OnActivate
        	// having run first.
        	_helper = new ZoomOffsetBehaviorHelper(Context.Framework, Context.View);

	        Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;
        }

        /// <summary>
        /// Releases both context locks that OnActivate set.
        /// </summary>
        public override void OnDeactivate()
        {
        	Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
        }

        public override void OnMouseDown(ToolMouseEvent e)
        {
            // Only a press of the left button starts the helper's pan.
            if (e.ChangedButton.Has(MouseButton.Left))
            {
                _helper.DoMouseDown(e);
            }
        }

    	public override void OnMouseMove(ToolMouseEvent e)
    	{
    		// Move events are forwarded only while the left button is held, checked through the
    		// pressed buttons rather than the changed one.
    		if (e.Pressed.Has(MouseButton.Left))
    		{
    			_helper.DoMouseMove(e);
    		}
    	}

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);
            // The base drag handling runs first, and then the drag is passed to the helper.
            _helper.OnDrag(e);
        }
        #endregion
	}
}
