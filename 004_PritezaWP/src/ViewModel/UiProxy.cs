/*
 * Builds the view-model layer and drives it frame by frame. The constructor creates one updates
 * manager and passes it to both the command manager and the framework. It then wraps the framework
 * and a new UI state in a command context, and hands that context to the action, property and
 * event-handler facades. Each FrameEnd pushes room updates and animations, recomputes the UI
 * flags, ticks the views and transforms their shapes. The view setters move event-bus
 * subscriptions from the old view to the new one and apply the cached pixel and work-area sizes.
 */
using System;
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using Priteza.WP.Commands;
using Priteza.WP.Plugins;
using Priteza.WP.Resources;
using Priteza.WP.Serialization;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Shared.WebProtocol.RoomTemplates;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Utils;
using Priteza.WP.Utils.Logging;
using Priteza.WP.ViewModel.Actions;
using Priteza.WP.ViewModel.Commands.Input;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.ViewModel
{
    public class UiProxy
    {
        private readonly CommandsManager _commandsManager;
	    private readonly Framework _framework;
	    private readonly IUiAdapter _uiAdapter;
		private readonly UpdatesManager _updatesManager;
	    /// <summary>
	    /// Grows by one entry on each RunAndLog call until ClearLoggedEvents runs.
	    /// GetExecutedEvents returns this same list object.
	    /// </summary>
	    private readonly List<InteractionEvent> _loggedEvents = new List<InteractionEvent>();
		public readonly UiProxyActions Actions;
        internal readonly UiProxyEventHandlers EventHandlers;
		public readonly Func<bool> InternetReachable;
		public readonly UiProxyProperties Properties;
        public readonly UiProxyWeakEvents WeakEvents;

        private readonly UiCommandContext _context;
        private IView2D _currentAdditionalView;
        /// <summary>
        /// The three size fields hold the last values given to UpdateViewSize, so a view set later
        /// receives them at once. Until the first update they keep their default values.
        /// </summary>
        private Float2 _navigationViewPixelSize;
        private Float2 _viewPixelSize;
        private BoundingBoxN<Float2> _workAreaSize;
        private RoomInvalidateListener _roomInvalidateListener;

        /// <summary>
        /// Construction order matters: the updates manager must exist before the command manager
        /// and framework that share it, and the context needs both the framework and the state. The
        /// catalog services are then stored on that state, and the facades come last because each
        /// one takes the context.
        /// </summary>
        public UiProxy(IUiAdapter uiAdapter, IPersitentConfigurationProvider configurationProvider, IRoomTemplateCatalogService roomTemplatesCatalogService, IApertureCatalogService apertureCatalogService, IRoomObjectCatalogService roomObjectCatalogService, ITileCatalogService tileCatalogService, IGroutCatalogService groutCatalotService, IMaterialLibraryCatalogService materialLibraryCatalogService, ICatalogService localProjectFilesCatalogService, IResourceFetcher fetcher, IPluginManager pluginManager, Func<bool> internetReachable)
        {
            _uiAdapter = uiAdapter;
            InternetReachable = internetReachable;

            _updatesManager = new UpdatesManager();
            WeakEvents = new UiProxyWeakEvents();

            _commandsManager = new CommandsManager(_updatesManager);
            _framework = new Framework(_commandsManager, _updatesManager, fetcher, pluginManager);

            UiState state = new UiState(this);
            _context = new UiCommandContext(_framework, state);

            _roomInvalidateListener = new RoomInvalidateListener(_context);
            
            state.RoomTemplatesCatalogService = roomTemplatesCatalogService;
            // The aperture service is the only catalog that is wrapped, in an AperturesDatabase,
            // instead of being stored directly.
            state.ApertureCatalogDatabase = new AperturesDatabase(apertureCatalogService);
            state.RoomObjectCatalogService = roomObjectCatalogService;
            state.TileCatalogService = tileCatalogService;
            state.GroutCatalogService = groutCatalotService;
            state.ProjectFilesCatalogService = localProjectFilesCatalogService;
            state.PersitentConfigurationProvider = configurationProvider;
            state.MaterialLibraryCatalogService = materialLibraryCatalogService;

            // Establish proxy
            Actions = new UiProxyActions(this, _context);
            Properties = new UiProxyProperties(_context);
            EventHandlers = new UiProxyEventHandlers(_context, WeakEvents);
        }

	    public Room Room => _framework.Room;
	    public IView CurrentView { get; private set; }
	    public IView2D CurrentNavigationView { get; private set; }

	    public IView2D CurrentView2D => CurrentView as IView2D;

        public void ClearLoggedEvents() { _loggedEvents.Clear(); }

        /// <summary>
        /// Room connectors and events are updated before animations, and both come before
        /// UpdateUiState, so the flags reflect this frame's changes. OnTick is called on both views
        /// without a null check, so the main and navigation views must be set before the first
        /// FrameEnd.
        /// </summary>
        public void FrameEnd()
        {
            _updatesManager.UpdateConnectorsAndRaiseEvents(_framework.Room);
            _framework.Animator.UpdateAnimations();
            UpdateUiState();
            CurrentView.OnTick();
            CurrentNavigationView.OnTick();
            // CurrentView2D is null while a 3D view is current, so shape transformation applies
            // only to 2D views.
            if (CurrentView2D != null)
                CurrentView2D.TransformShapes();
            if (CurrentNavigationView != null)
                CurrentNavigationView.TransformShapes();
            if (_currentAdditionalView != null)
                _currentAdditionalView.TransformShapes();
        }

        /// <summary>
        /// Empty; all per-frame work happens in FrameEnd.
        /// </summary>
        public void FrameStart()
        {
        }

        public IEnumerable<InteractionEvent> GetExecutedEvents()
        {
            return _loggedEvents;
        }

        /// <summary>
        /// Copies the room's wall height into the right panel and derives the enabled state of the
        /// undo, redo, copy, paste, delete and center buttons from the locks, the active tool and
        /// the current selection.
        /// </summary>
        private void UpdateUiState()
        {
            _context.UiState.RightPanel.WallTab.WallHeight = _framework.Room.WallHeight;
            // A lock or an active create-mode tool turns off undo and redo, even when the command
            // history has steps available.
            if (_context.UiState.TopStrip.UndoRedoLocked || _context.UiState.IsCreateModeToolActive)
            {
                _context.UiState.TopStrip.CanUndo = false;
                _context.UiState.TopStrip.CanRedo = false;
            }
            else
            {
                _context.UiState.TopStrip.CanRedo = _commandsManager.CanRedo;
                _context.UiState.TopStrip.CanUndo = _commandsManager.CanUndo;
            }

            if (_context.UiState.TopStrip.CopyPasteLocked || _context.UiState.IsCreateModeToolActive)
            {
                _context.UiState.RightPanel.CanCopy = false;
                _context.UiState.RightPanel.CanPaste = false;
            }
            else
            {
                _context.UiState.RightPanel.CanCopy = _context.Clipboard.CanCopySelection;
                _context.UiState.RightPanel.CanPaste = _context.Clipboard.CanPasteCurrent;

                // If the selection is a surface region, the Region tab is open and the region is
                // the background, Copy is turned off even when the clipboard would allow it.
                var region = _context.Framework.SelectionManager.Selection as SurfaceRegion;
                if (region != null && _context.UiState.LeftPanel.ActiveTab == UiState.Tab.Region && TilingHelper.IsRegionBackground(_context.Framework.Room, region))
                {
                    _context.UiState.RightPanel.CanCopy = false;
                }
            }
            // Delete is enabled while a create-mode tool is active, or when any of six selectable
            // types is selected. Centering is offered only for murals, room objects and apertures.
            _context.UiState.RightPanel.DeleteButtonEnabled = (_context.UiState.IsCreateModeToolActive || _framework.SelectionManager.GetSelection<Wall>() != null || _framework.SelectionManager.GetSelection<Mural>() != null || _framework.SelectionManager.GetSelection<RoomObject>() != null || _framework.SelectionManager.GetSelection<Aperture>() != null || _framework.SelectionManager.GetSelection<SurfaceRegion>() != null || _framework.SelectionManager.GetSelection<RoofBevel>() != null);
            _context.UiState.RightPanel.CenterSelectionButtonEnabled = (_framework.SelectionManager.GetSelection<Mural>() != null || _framework.SelectionManager.GetSelection<RoomObject>() != null || _framework.SelectionManager.GetSelection<Aperture>() != null);
        }

        /// <summary>
        /// The event is recorded with the local time before the command runs, so it stays in the
        /// log even if Run throws.
        /// </summary>
        public void RunAndLog(InteractionCommand command)
        {
			_loggedEvents.Add(new InteractionEvent(DateTime.Now, command));
			command.Run(_context);
        }

        /// <summary>
        /// Only commands that implement IMouseEvent give a position, which the command computes
        /// against the context. Any other command yields Float2.Zero and false.
        /// </summary>
        public bool TryGetMouseEvent(InteractionCommand command, out Float2 pixelMousePosition)
        {
            var mouseEvent = command as IMouseEvent;
            if (mouseEvent != null)
            {
                pixelMousePosition = mouseEvent.UpdateMouseEvent(_context);
                return true;
            }
            pixelMousePosition = Float2.Zero;
            return false;
        }

        /// <summary>
        /// Each of the three sizes is logged and pushed to its view only when it differs from the
        /// cached value. The navigation view's work area is always rebuilt to span from the origin
        /// to its pixel size, and the view is reframed to fit everything.
        /// </summary>
        public void UpdateViewSize(Float2 size, BoundingBoxN<Float2> workAreaSize, Float2 navigationViewSize)
        {
            if (size != _viewPixelSize)
            {
                ViLogger.Trace("View size changed: " + size);
                _viewPixelSize = size;
                if (CurrentView != null)
                    CurrentView.PixelSize = _viewPixelSize;
            }

            if (workAreaSize != _workAreaSize)
            {
                ViLogger.Trace("Work area size changed: " + workAreaSize.GetDimensions());
                _workAreaSize = workAreaSize;
                if (CurrentView != null)
                    CurrentView.WorkArea = _workAreaSize;
            }

            if (navigationViewSize != _navigationViewPixelSize)
            {
                ViLogger.Trace("Navigation view size changed: " + navigationViewSize);
                _navigationViewPixelSize = navigationViewSize;
                if (CurrentNavigationView != null)
                {
                    CurrentNavigationView.PixelSize = _navigationViewPixelSize;
                    CurrentNavigationView.WorkArea = BoundingBoxN.FromPoints(new Float2(), _navigationViewPixelSize);
                    ZoomOffsetHelper.FrameAll(CurrentNavigationView, _context.Framework.Animator, false, Settings.NavigationViewAdditionalScale);
                }
            }
        }

        /// <summary>
        /// The old view is deactivated and unsubscribed through its 2D or 3D tool manager,
        /// whichever it has. The new view is passed to the adapter, subscribed through
        /// ToolManager2D, and then given the cached sizes.
        /// </summary>
        public void SetView(IView2D view)
        {
            if (CurrentView != null)
            {
                CurrentView.Deactivate();
                if(CurrentView2D != null)
                    CurrentView2D.ToolManager.EventBus.EventPushed -= EventHandlers.EventBusOnEventPushed;
                else if (CurrentView is IView3D)
                    ((IView3D)CurrentView).ToolManager.EventBus.EventPushed -= EventHandlers.EventBusOnEventPushed;
            }

            CurrentView = view;

            // set fields
            _uiAdapter.SetView(view);
            view.ToolManager2D.EventBus.EventPushed += EventHandlers.EventBusOnEventPushed;
            CurrentView.PixelSize = _viewPixelSize;
            CurrentView.WorkArea = _workAreaSize;
        }

        /// <summary>
        /// Uses its own event handler, separate from the main view's. The grid is hidden, and the
        /// work area spans from the origin to the cached navigation pixel size.
        /// </summary>
        public void SetNavigationView(IView2D view)
        {
            if (CurrentNavigationView != null)
            {
                CurrentNavigationView.Deactivate();
                CurrentNavigationView.ToolManager2D.EventBus.EventPushed -= EventHandlers.EventBusOnNavigationViewEventPushed;
            }

            CurrentNavigationView = view;
            
            // set fields
            CurrentNavigationView.ShowGrid = false;
            _uiAdapter.SetNavigationView(CurrentNavigationView);
            CurrentNavigationView.PixelSize = _navigationViewPixelSize;
            CurrentNavigationView.WorkArea = BoundingBoxN.FromPoints(new Float2(), _navigationViewPixelSize);

            CurrentNavigationView.ToolManager2D.EventBus.EventPushed += EventHandlers.EventBusOnNavigationViewEventPushed;
        }

        /// <summary>
        /// Only stores the view and tells the adapter; no event subscription or sizing happens
        /// here. FrameEnd transforms its shapes on every frame.
        /// </summary>
        public void SetAdditionalView(IView2D view)
        {
            _currentAdditionalView = view;
            _uiAdapter.SetAdditionalView(view);
        }


        /// <summary>
        /// Same unsubscribe and resize sequence as SetView, except that the adapter is notified
        /// only after the sizes are applied.
        /// </summary>
        public void SetView3D(IView3D view)
        {
            if (CurrentView != null)
            {
                CurrentView.Deactivate();
                if (CurrentView2D != null)
                    CurrentView2D.ToolManager.EventBus.EventPushed -= EventHandlers.EventBusOnEventPushed;
                else if (CurrentView is IView3D)
                    ((IView3D)CurrentView).ToolManager.EventBus.EventPushed -= EventHandlers.EventBusOnEventPushed;
            }

            CurrentView = view;
            view.ToolManager.EventBus.EventPushed += EventHandlers.EventBusOnEventPushed;
            CurrentView.PixelSize = _viewPixelSize;
            CurrentView.WorkArea = _workAreaSize;
            _uiAdapter.SetView3D(view);
        }

        /// <summary>
        /// Returns whatever the adapter's own GetUiAdapter gives, not the stored adapter field
        /// itself.
        /// </summary>
        public IUiAdapter GetUiAdapter()
        {
            return _uiAdapter.GetUiAdapter();
        }
    }
}
