/*
 * Declares the view-side contracts and ViewBase, the abstract base that forwards each keyboard,
 * mouse and touch event from the frontend to the view's typed tool manager. Touch events first get
 * a world position computed from their pixel position by the subclass's CalculateWorldPosition;
 * keyboard and mouse events pass through unchanged. ViewBase also collects disposable
 * subscriptions that Deactivate disposes before deactivating the tool manager, and builds tool
 * contexts from the framework, the UI adapter and the view itself. Subclasses supply the tool
 * manager, coordinate conversions, hit testing and behavior replacement.
 */
using System;
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.Views
{
    /// <summary>
    /// The narrow face of a tool manager that IView exposes; it offers only the event bus.
    /// </summary>
    public interface IToolManager
    {
        EventBus EventBus
        {
            get;
        }
    }

    public enum ViewLayerType
    {
        DataModel,

        Info,

        Tool
    }

    public enum Cursor
    {
        Standard,

        Cross,

        Hand,

        Move,

        Rotate
    }

    /// <summary>
    /// Selection and deselection are requested through queue calls rather than set directly; typed
    /// overloads sit beside a general IPickableItem overload.
    /// </summary>
    public interface ISelectionManager
    {
        Shared.DataModel.IPickableItem Selection { get; }

        WeakEvent<Action> SelectionChanged
        {
            get;
        }

        T GetSelection<T>()
            where T : class;

        void QueueForSelection(Shared.DataModel.Wall wall);

        void QueueForSelection(Shared.DataModel.Mural mural);

        void QueueForSelection(Shared.DataModel.Aperture aperture);

        void QueueForSelection(Shared.DataModel.RoomObject aperture);

        void QueueForSelection(Shared.DataModel.SurfaceRegion item);

        void QueueForSelection(Shared.DataModel.RoofBevel item);

        void QueueForSelection(Shared.DataModel.IPickableItem item);

        void QueueForDeselect();
    }

    public interface IHitTestResult
    {
        IUiAdapterShape Shape { get; }
    }

    /// <summary>
    /// Adds pixel size, work area, ticks, coordinate conversion from 3D world, 2D world or pixel
    /// positions, and hit testing to the input listener contract.
    /// </summary>
    public interface IView : IInputEventsListener
    {
        Float2 PixelSize
        {
            get; set;
        }

        BoundingBoxN<Float2> WorkArea
        {
            get; set;
        }

        IToolManager ToolManager { get; }

        void Deactivate();

        void OnTick();

        PointEventPosition CalculateWorldPosition(Distance3 worldSpacePosition);

        PointEventPosition CalculateWorldPosition(Distance2 world2DSpacePosition);

        PointEventPosition CalculateWorldPosition(Float2 pixelSpacePosition);

        void UpdateHitTest(ToolMouseEvent e);

        void UpdateHitTest(TouchEvent e);

        IResourcesProvider ResourcesProvider
        {
            get;
        }
    }

    /// <summary>
    ///     The base class of all views.
    ///     This class mediates events to the <see cref="ToolManager" />.
    /// </summary>
    /// <typeparam name="TView">The real type of the view.</typeparam>
    public abstract class ViewBase<TView> : IView
        where TView : ViewBase<TView>
    {
        /// <summary>
        ///     A adapter that connects views to the framework.
        /// </summary>
        private readonly IUiAdapter _uiAdapter;

        /// <summary>
        ///     Gets the pixel size.
        /// </summary>
        /// <value>The pixel size.</value>
        public virtual Float2 PixelSize
        {
            // Plain auto-property, virtual so subclasses can override how the size is stored or
            // reacted to.
            get; set;
        }

        /// <summary>
        ///     Gets or sets the work area.
        ///     The work area is the visible area of the view, given in view space.
        /// </summary>
        public virtual BoundingBoxN<Float2> WorkArea
        {
            get; set;
        }

        /// <summary>
        /// Filled through AddSubscription and replaced by a new empty list on every Deactivate.
        /// </summary>
        private List<IDisposable> _eventSubscriptions = new List<IDisposable>();

        /// <summary>
        ///     Deactivates this view.
        /// </summary>
        public virtual void Deactivate()
        {
            // Subscriptions are disposed before the list is replaced, so the same ones are never
            // disposed twice by a later Deactivate.
            foreach (var subscription in this._eventSubscriptions)
            {
                subscription.Dispose();
            }
            this._eventSubscriptions = new List<IDisposable>();
            // The tool manager is notified only after all subscriptions have been disposed.
            this.ToolManager.OnDeactivate();
        }

        /// <summary>
        ///     Called when a clock tick was occurred.
        /// </summary>
        public virtual void OnTick()
        {
            // Ticks reach tools only through this call, so an override that skips the base call
            // stops tool ticks.
            this.ToolManager.OnTick();
        }

        /// <summary>
        ///     Gets the tool manager.
        /// </summary>
        /// <value>The tool manager.</value>
        public abstract ToolManager<TView> ToolManager
        {
            // Typed by TView so tools see the concrete view; the explicit IView.ToolManager below
            // exposes it as IToolManager.
            get;
        }

        #region UIEventProxy

        /// <summary>
        /// Keyboard, mouse and double-tap handlers are explicit interface members, reachable only
        /// through IInputEventsListener or IView; the other touch handlers are public.
        /// </summary>
        void IInputEventsListener.OnKeyDown(KeyboardEvent e)
        {
            this.ToolManager.OnKeyDown(e);
        }

        void IInputEventsListener.OnKeyUp(KeyboardEvent e)
        {
            this.ToolManager.OnKeyUp(e);
        }

        /// <summary>
        /// Mouse events are forwarded as received, without the world-position step that touch
        /// events get.
        /// </summary>
        void IInputEventsListener.OnMouseDown(FrontendMouseEvent e)
        {
            this.ToolManager.OnMouseDown(e);
        }

        void IInputEventsListener.OnMouseMove(FrontendMouseEvent e)
        {
            this.ToolManager.OnMouseMove(e);
        }

        void IInputEventsListener.OnMouseScroll(FrontendMouseEvent e)
        {
            this.ToolManager.OnMouseScroll(e);
        }

        void IInputEventsListener.OnMouseUp(FrontendMouseEvent e)
        {
            this.ToolManager.OnMouseUp(e);
        }

        void IInputEventsListener.OnDoubleTap(TouchEvent e)
        {
            // Every touch handler passes the event through AddWorldPosition before the tool
            // manager sees it.
            this.ToolManager.OnDoubleTap(this.AddWorldPosition(e));
        }

        public void OnTap(TouchEvent e)
        {
            this.ToolManager.OnTap(this.AddWorldPosition(e));
        }

        public void OnDrag(TouchEvent e)
        {
            this.ToolManager.OnDrag(this.AddWorldPosition(e));
        }

        public void OnDrag2Fingers(TouchEvent e)
        {
            this.ToolManager.OnDrag2Fingers(this.AddWorldPosition(e));
        }

        public void OnDrag3Fingers(TouchEvent e)
        {
            this.ToolManager.OnDrag3Fingers(this.AddWorldPosition(e));
        }

        public void OnPinch(TouchEvent e)
        {
            this.ToolManager.OnPinch(this.AddWorldPosition(e));
        }

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="ViewBase{TView}" /> class.
        /// </summary>
        /// <param name="framework">The framework.</param>
        /// <param name="uiAdapter">The UI adapter</param>
        protected ViewBase(Framework framework, IUiAdapter uiAdapter)
        {
            // Framework is stored for tool contexts, while the resources provider is created from
            // the constructor argument.
            this.Framework = framework;
            this._uiAdapter = uiAdapter;
            // Each view gets its own provider from the framework's download manager.
            this.ResourcesProvider = framework.ResourceDownloadManager.MakeResourceProvider();
        }

        /// <summary>
        ///     Gets the context of tool.
        /// </summary>
        /// <returns>The context of tool.</returns>
        protected ToolContext<TView> GetToolContext()
        {
            // The cast works only when a subclass passes its own type as TView, as the
            // self-referencing constraint intends; otherwise it throws at runtime.
            return new ToolContext<TView>(this.Framework, this._uiAdapter, (TView)this);
        }

        /// <summary>
        /// Touch forwarding relies on the pixel-space overload; the other two convert 3D and 2D
        /// world positions.
        /// </summary>
        public abstract PointEventPosition CalculateWorldPosition(Distance3 worldSpacePosition);

        public abstract PointEventPosition CalculateWorldPosition(Distance2 world2DSpacePosition);

        public abstract PointEventPosition CalculateWorldPosition(Float2 pixelSpacePosition);

        public abstract void UpdateHitTest(ToolMouseEvent e);

        public abstract void UpdateHitTest(TouchEvent e);

        IToolManager IView.ToolManager => this.ToolManager;

        public IResourcesProvider ResourcesProvider
        {
            // Assigned only in the constructor.
            get; private set;
        }

        /// <summary>
        /// Takes any number of behaviors, including none.
        /// </summary>
        public abstract void ReplaceBehaviors(params ToolBehaviorBase<TView>[] tools);

        public abstract IEnumerable<ToolBehaviorBase<TView>> GetStaticBehaviors();

        private TouchEvent AddWorldPosition(TouchEvent e)
        {
            // Computes the world position from the event's pixel position and returns the event
            // that WithPosition produces.
            return e.WithPosition(this.CalculateWorldPosition(e.PixelSpacePosition));
        }

        /// <summary>
        /// Subscriptions registered here are disposed by the next Deactivate.
        /// </summary>
        protected void AddSubscription(IDisposable subscription)
        {
            this._eventSubscriptions.Add(subscription);
        }

        /// <summary>
        /// Set once in the constructor and handed to every tool context.
        /// </summary>
        protected readonly Framework Framework;
    }
}
