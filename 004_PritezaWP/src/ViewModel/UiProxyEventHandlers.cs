/*
 * Relays events between the editor's views and the UI state. The constructor subscribes to
 * top-strip view changes and selection changes, and builds six per-object handler instances.
 * EventBusOnEventPushed first forwards each main-bus event to all of those handlers. It then
 * reacts to tool changes by pushing the current orthogonal and free-movement settings to the 2D
 * tool bus, and re-pushes navigation-view wall changes. EventBusOnNavigationViewEventPushed swaps
 * the floor or wall view's behaviors to match the current selection, and applies camera moves and
 * pans to the 3D view. ViewChanged keeps the navigation view's camera marker in step with the 3D
 * camera while a 3D view type is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.ViewModel.EventHandlers;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.FloorView.Behaviors;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.WallDrawingView.Behaviors;
using Priteza.WP.Views.TwoD.WallView;
using Priteza.WP.Views.TwoD.WallView.Behaviors;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;
using Aperture = Priteza.WP.Shared.DataModel.Aperture;
using Block = Priteza.WP.Shared.DataModel.Block;
using IPreviewableMetadata = Priteza.WP.Shared.DataModel.IPreviewableMetadata;
using RoomObject = Priteza.WP.Shared.DataModel.RoomObject;
using Wall = Priteza.WP.Shared.DataModel.Wall;

namespace Priteza.WP.ViewModel
{
    /// <summary>
    /// Implements IWeakEventHandleOwner through Handle; the SubscribeTo calls below pass this as
    /// the owner.
    /// </summary>
    public class UiProxyEventHandlers : IWeakEventHandleOwner
    {
        public UiProxyEventHandlers(UiCommandContext context, UiProxyWeakEvents weakEvents)
        {
            // Handle is set first, before the subscriptions that take this as owner.
            Handle = new WeakEventHandle();
            _weakEvents = weakEvents;
            _context = context;
            this.SubscribeTo(_weakEvents.TopStrip.ViewChangedEvent, new Action<UiState.ViewType>(ViewChanged));
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
            // Each handler receives every main-bus event in EventBusOnEventPushed, in the order
            // they are added here.
            _eventHandlers.Add(new ApertureEventHandlers(context));
            _eventHandlers.Add(new BlockEventHandlers(context));
            _eventHandlers.Add(new RegionEventHandlers(context));
            _eventHandlers.Add(new RoomObjectEventHandlers(context));
            _eventHandlers.Add(new WallEventHandlers(context));
            _eventHandlers.Add(new RoofBevelEventHandlers(context));
        }

        public WeakEventHandle Handle { get; private set; }

        /// <summary>
        /// Any change of selection clears the right panel's object info; ShowItemPreview is what
        /// fills it again.
        /// </summary>
        internal void SelectionChanged()
        {
            _context.UiState.RightPanel.ClearSelectedObjectInfo();
        }

        /// <summary>
        /// Handles events from the main event bus. All per-object handlers see the event first,
        /// then tool changes and navigation wall changes are handled here. An event that matches
        /// neither matcher is only passed to the handlers.
        /// </summary>
        internal void EventBusOnEventPushed(IEvent @event)
        {
            foreach (var handler in _eventHandlers)
            {
                handler.EventBusOnEventPushed(@event);
            }

            Type[] vals;

            // A ToolChangeEvent carries the types of the newly active behaviors, and each type is
            // checked against two lists. For example, vals holding WallEditBehavior pushes one
            // OrthogonalModeChangeEvent with the wall tab's current flag, while vals holding both
            // the floor and wall BlockCreateBehavior pushes FreeMovementModeChangeEvent twice.
            if (ToolChangeEventEventMatcher.TryMatch(@event, out vals))
            {
                // Behaviors that move, resize or create murals, room objects or blocks, in both
                // floor and wall views; they are sent the bottom strip's free-position setting.
                var updateOrthogonal = new[]
                    {
                        typeof(Priteza.WP.Views.TwoD.FloorView.Behaviors.MuralMoveResizeBehavior),
                        typeof(Priteza.WP.Views.TwoD.FloorView.Behaviors.RoomObjectMoveResizeBehavior),
                        typeof(Priteza.WP.Views.TwoD.WallView.Behaviors.MuralMoveResizeBehavior),
                        typeof(Priteza.WP.Views.TwoD.WallView.Behaviors.RoomObjectMoveResizeBehavior),
                        typeof(Priteza.WP.Views.TwoD.FloorView.Behaviors.BlockCreateBehavior),
                        typeof(Priteza.WP.Views.TwoD.WallView.Behaviors.BlockCreateBehavior),
                        typeof(Priteza.WP.Views.TwoD.FloorView.Behaviors.RoomObjectCreateBehavior),
                        typeof(Priteza.WP.Views.TwoD.WallView.Behaviors.RoomObjectCreateBehavior),
                    };

                // Wall editing and wall drawing behaviors are sent the wall tab's orthogonal mode
                // instead.
                var hasOrthogonal = new[] { typeof(Priteza.WP.Views.TwoD.FloorView.Behaviors.WallEditBehavior), typeof(Priteza.WP.Views.TwoD.WallDrawingView.Behaviors.WallDrawingBehavior) };

                foreach (var v in vals)
                {
                    if (hasOrthogonal.Contains(v))
                    {
                        // The flag is read from the panel at the moment of the tool change, so the
                        // new tool starts with the value currently shown.
                        _context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(_context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
                    }
                    if (updateOrthogonal.Contains(v))
                    {
                        _context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new FreeMovementModeChangeEvent(_context.UiState.BottomStrip.FreePositionEnabled));
                    }
                }
            }

            Wall oldWall;
            // The previous wall carried by the event is sent on the current navigation view's own
            // 2D tool bus.
            if (NavigationViewCurrentWallChangedEventMatcher.TryMatch(@event, out oldWall))
            {
                _context.CurrentNavigationView.ToolManager2D.EventBus.PushEvent(new NavigationViewWallChangedNotificationEvent(oldWall));
            }
        }

        /// <summary>
        /// Handles events from the navigation view's bus. A tool change request rebuilds the
        /// behaviors of the current floor or wall view. Camera events update the 3D camera, and
        /// throw InvalidOperationException when no 3D view is current.
        /// </summary>
        internal void EventBusOnNavigationViewEventPushed(IEvent @event)
        {
            // A fresh matcher is built on each call and accepts any
            // NavigationViewToolChangeRequestEvent regardless of its content.
            var toolChangeMatcher = new Matcher<IEvent>();
            toolChangeMatcher.Add<NavigationViewToolChangeRequestEvent>(t => true);
            if (toolChangeMatcher.Matches(@event))
            {
                // If the current view is neither a FloorView nor a WallView, no behaviors are
                // changed.
                var f = _context.CurrentView as FloorView;
                var w = _context.CurrentView as WallView;

                if (f != null)
                {
                    // Selection is checked in a fixed priority: wall, block, aperture, room
                    // object. The first selected kind picks the edit behaviors, and with none
                    // selected the view gets ReplaceBehaviors with no arguments.
                    if (_context.Framework.SelectionManager.GetSelection<Wall>().IsNotNull())
                    {
                        f.ReplaceBehaviors(Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers.ToolReplaceHelper.GetWallEditBehaviors().ToArray());
                    }
                    else if (_context.Framework.SelectionManager.GetSelection<Block>().IsNotNull())
                    {
                        f.ReplaceBehaviors(Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers.ToolReplaceHelper.GetBlockEditBehaviors().ToArray());
                    }
                    else if (_context.Framework.SelectionManager.GetSelection<Aperture>().IsNotNull())
                    {
                        f.ReplaceBehaviors(Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers.ToolReplaceHelper.GetApertureEditBehaviors().ToArray());
                    }
                    else if (_context.Framework.SelectionManager.GetSelection<RoomObject>().IsNotNull())
                    {
                        f.ReplaceBehaviors(Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers.ToolReplaceHelper.GetRoomObjectEditBehaviors().ToArray());
                    }
                    else
                    {
                        f.ReplaceBehaviors();
                    }
                }
                if (w != null)
                {
                    // Same priority as the floor branch, but using the wall view's helper set.
                    if (_context.Framework.SelectionManager.GetSelection<Wall>().IsNotNull())
                    {
                        w.ReplaceBehaviors(Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.ToolReplaceHelper.GetWallEditBehaviors().ToArray());
                    }
                    else if (_context.Framework.SelectionManager.GetSelection<Block>().IsNotNull())
                    {
                        w.ReplaceBehaviors(Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.ToolReplaceHelper.GetBlockEditBehaviors().ToArray());
                    }
                    else
                        if (_context.Framework.SelectionManager.GetSelection<Aperture>().IsNotNull())
                    {
                        w.ReplaceBehaviors(Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.ToolReplaceHelper.GetApertureEditBehaviors().ToArray());
                    }
                    else if (_context.Framework.SelectionManager.GetSelection<RoomObject>().IsNotNull())
                    {
                        w.ReplaceBehaviors(Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.ToolReplaceHelper.GetRoomObjectEditBehaviors().ToArray());
                    }
                    else
                    {
                        w.ReplaceBehaviors();
                    }
                }
            }

            Float3 cameraMove;

            // A camera move carries the new location as a Float3, which is written directly to the
            // 3D camera.
            if (NavigationViewCameraMoveEventMatcher.TryMatch(@event, out cameraMove))
            {
                if (_context.CurrentView3D == null)
                {
                    throw new InvalidOperationException("Camera move event received when 3D view not active!");
                }
                _context.CurrentView3D.Camera.Location = cameraMove;
            }

            Angle cameraRotate;

            // A pan change carries an Angle that replaces the camera's Pan.
            if (NavigationViewCameraPanChangedEventMatcher.TryMatch(@event, out cameraRotate))
            {
                if (_context.CurrentView3D == null)
                {
                    throw new InvalidOperationException("Camera rotation event received when 3D view not active!");
                }
                _context.CurrentView3D.Camera.Pan = cameraRotate;
            }
        }

        /// <summary>
        /// Shows metadata in the right panel, then shows its preview texture once it is downloaded.
        /// Only one preview download is tracked: the static token is released before a new one
        /// starts, so a second call replaces the first. metadata must also be an IPrevievableItem,
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public static void ShowItemPreview(UiCommandContext context, ICatalogService service, IPreviewableMetadata metadata)
        {
            context.UiState.RightPanel.ShowSelectedObjectInfo(metadata);

            // The token is null only before the first call, since the field is static and is set
            // just below.
            if (lastRightPanelPreviewDownloadToken != null)
            {
                lastRightPanelPreviewDownloadToken.Release();
            }

            lastRightPanelPreviewDownloadToken = context.Framework
                                                        .ResourceDownloadManager
                                                        .MakeResourceProvider()
                                                        .StartLoadingTexture(new PreviewTextureDescriptor(service, (IPrevievableItem)metadata));

            // Declared first and assigned afterwards, so the lambda can refer to itself when
            // detaching from DownloadFinished.
            Action invokeTextureEvent = null;
            invokeTextureEvent = () =>
                {
                    // Result is cast with as, so a result that is not an ITexture reaches
                    // ShowObjectPreview as null.
                    var result = lastRightPanelPreviewDownloadToken.Result as ITexture;
                    context.UiState.RightPanel.ShowObjectPreview(result);
                    lastRightPanelPreviewDownloadToken.DownloadFinished -= invokeTextureEvent;
                };

            // If the download has already finished, the preview is shown at once instead of
            // waiting for DownloadFinished.
            if (lastRightPanelPreviewDownloadToken.IsDownloaded)
            {
                invokeTextureEvent();
            }
            else
            {
                lastRightPanelPreviewDownloadToken.DownloadFinished += invokeTextureEvent;
            }
        }

        /// <summary>
        /// Called when the top strip reports a view change. A view type that includes View3D shows
        /// the camera marker in the navigation view and subscribes to camera changes. Any other
        /// type hides the marker and disposes those subscriptions. Both paths do nothing when there
        /// is no active navigation view.
        /// </summary>
        private void ViewChanged(UiState.ViewType type)
        {
            if (type.Has(UiState.ViewType.View3D))
            {
                if (_context.UiState.ActiveNavigationView != null)
                {
                    // Sends the whole camera to the navigation view's bus as a camera-changed
                    // event.
                    Action<Camera> lambda = camera =>
                    {
                        _context.UiState.ActiveNavigationView.ToolManager.EventBus.PushEvent(new NavigationViewCameraChangedEvent(camera));
                    };
                    _context.UiState.ActiveNavigationView.ToolManager.EventBus.PushEvent(new NavigationViewShowCameraMarkerEvent());
                    // Each location change raises CameraHeightChanged with the Z of the camera's
                    // current location.
                    _view3DViewEvents.Add(_context.CurrentView3D.Camera.OnLocationChanged.SubscribeTo(this, (Float3 float3) => _weakEvents.Misc.CameraHeightChanged.Raise(t => t(_context.CurrentView3D.Camera.Location.Z))));
                    _view3DViewEvents.Add(_context.CurrentView3D.Camera.OnUpdateFinished.SubscribeTo(this, () => lambda(_context.CurrentView3D.Camera)));
                    // Called once now, so the marker matches the camera before any update
                    // finishes.
                    lambda(_context.CurrentView3D.Camera);
                }
            }
            else
            {
                if (_context.UiState.ActiveNavigationView != null)
                {
                    _context.UiState.ActiveNavigationView.ToolManager.EventBus.PushEvent(new NavigationViewHideCameraMarkerEvent());
                    // The subscriptions are disposed and the list cleared, so a later switch back
                    // to 3D starts from an empty list instead of adding duplicates.
                    foreach (var ve in _view3DViewEvents)
                    {
                        ve.Dispose();
                    }
                    _view3DViewEvents.Clear();
                }
            }
        }

        private readonly UiCommandContext _context;
        private readonly UiProxyWeakEvents _weakEvents;
        /// <summary>
        /// These static matchers extract the payload from an event of the named type and are shared
        /// by all instances.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, NavigationViewCameraMoveEvent, Float3> NavigationViewCameraMoveEventMatcher = new ItemCarrierMatcher<IEvent, NavigationViewCameraMoveEvent, Float3>();
        /// <summary>
        /// Subscriptions made while a 3D view type is active; ViewChanged disposes them when
        /// leaving it.
        /// </summary>
        private readonly List<IDisposable> _view3DViewEvents = new List<IDisposable>();
        private static readonly ItemCarrierMatcher<IEvent, ToolChangeEvent, Type[]> ToolChangeEventEventMatcher = new ItemCarrierMatcher<IEvent, ToolChangeEvent, Type[]>();
        private static readonly ItemCarrierMatcher<IEvent, NavigationViewCameraPanChangeEvent, Angle> NavigationViewCameraPanChangedEventMatcher = new ItemCarrierMatcher<IEvent, NavigationViewCameraPanChangeEvent, Angle>();
        private static readonly ItemCarrierMatcher<IEvent, NavigationViewWallChangedNotificationEvent, Wall> NavigationViewCurrentWallChangedEventMatcher = new ItemCarrierMatcher<IEvent, NavigationViewWallChangedNotificationEvent, Wall>();

        /// <summary>
        /// Static, so the single tracked preview download is shared across all instances.
        /// </summary>
        private static IDownloadToken lastRightPanelPreviewDownloadToken;
        /// <summary>
        /// Per-object handlers created in the constructor and fed every main-bus event.
        /// </summary>
        private readonly List<EventHandlers.UiProxyEventHandlerBase> _eventHandlers = new List<EventHandlers.UiProxyEventHandlerBase>();
    }
}
