using Priteza.WP.Views.ThreeD;

namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the top.
    /// </summary>
    internal class USetTopViewpoint : USetViewpointBase
    {
        public USetTopViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetTopViewpoint(context.Framework.Room);
    }

    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the front.
    /// </summary>
    internal class USetFrontViewpoint : USetViewpointBase
    {
        public USetFrontViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetFrontViewPoint(context.Framework.Room);
    }

    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the right.
    /// </summary>
    internal class USetRightViewpoint : USetViewpointBase
    {
        public USetRightViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetRightViewPoint(context.Framework.Room);
    }

    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the left.
    /// </summary>
    internal class USetLeftViewpoint : USetViewpointBase
    {
        public USetLeftViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetLeftViewPoint(context.Framework.Room);
    }

    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the back.
    /// </summary>
    internal class USetBackViewpoint : USetViewpointBase
    {
        public USetBackViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetBackViewPoint(context.Framework.Room);
    }

    /// <summary>
    /// Moves the camera to a location where the main room can be seen from the center, from the top.
    /// </summary>
    internal class USetCenterViewpoint : USetViewpointBase
    {
        public USetCenterViewpoint()
        {
        }

        protected override Camera GetCameraParameters(UiCommandContext context) => ViewpointHelper.GetCenterViewPoint(context.Framework.Room);
    }

    /// <summary>
    /// Shared Run for the fixed viewpoints; subclasses only supply the camera computed from the
    /// current room.
    /// </summary>
    internal abstract class USetViewpointBase : InteractionCommand
    {
        protected abstract Camera GetCameraParameters(UiCommandContext context);

        protected USetViewpointBase()
        {
        }

        /// <summary>
        /// Only valid in 3D; throws when no 3D view is active instead of ignoring the call.
        /// </summary>
        public override void Run(UiCommandContext context)
        {
            if (context.CurrentView3D == null)
                throw new System.InvalidOperationException("This can only be executed in 3D!");
            // Copies the parameters into the existing camera rather than replacing the camera
            // object.
            context.CurrentView3D.Camera.AssignFrom(GetCameraParameters(context));
            // Notifies the UI state after the camera has moved so listeners see the new viewpoint.
            context.UiState.ViewpointChanged();
        }
    }
}
