using System;
using GalmeRel;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.Views.Input
{
    /// <summary>
    ///     Provides an interface the UI has to implement to ensure communication
    ///     with the model.
    /// </summary>
    public interface IUiAdapter
    {
        /// <summary>
        ///     Sets the mouse cursor to the mouse cursors provided by the UI.
        /// </summary>
        /// <param name="cursor">Indicates the cursor type to use.</param>
        void SetCursor(Cursor cursor);

        /// <summary>
        ///     Check if the user has pressed the given key (if it is currently pressed at the moment)
        /// </summary>
        bool KeyPressed(Key key);

        /// <summary>
        ///     Return the current key modifier in the UI Adapter.
        /// </summary>
        Modifier GetKeyModifier();

        /// <summary>
        /// Gets the UI adapter implemented by the current Framework, more precisely by Program.Controller.
        /// No specific business logic should be implemented in this method.
        /// </summary>
        /// <returns>The UiAdapter implemented by the backend or FrontOffice instance</returns>
        IUiAdapter GetUiAdapter();

        /// <summary>
        /// Registers the views the UI adapter renders: the main 2D view, the 3D view, the
        /// navigation view and an additional 2D view.
        /// </summary>
        void SetView(IView2D view);
        void SetView3D(IView3D view3D);
        void SetNavigationView(IView2D view);
        void SetAdditionalView(IView2D view);

        /// <summary>
        /// Asynchronous: the texture of the requested size is delivered through onDone.
        /// </summary>
        void GetAdditinalViewScreenshot(Float2 size, Action<ITexture> onDone);
    }
}
