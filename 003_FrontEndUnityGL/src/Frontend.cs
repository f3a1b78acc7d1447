using System;
using System.Globalization;
using System.Linq;

using Alpha;

using FrontEnd.UnityGL.CachedShapes;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.Interaction.Storage;
using FrontEnd.UnityGL.Interaction.Web;
using FrontEnd.UnityGL.Logging;
using FrontEnd.UnityGL.Triangulation;
using FrontEnd.UnityGL.UI.IsolatedElements;

using UnityEngine;

using Priteza.WP;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Plugins;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.ViewModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.TwoD;

using GalmeRel;

using Cursor = Priteza.WP.Views.Cursor;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// The front end of the main view, on the main camera. It owns the UiProxy, runs its frame,
    /// feeds it the pointer, touches and keys that land on the main view, and draws the main 2D
    /// view's shapes. The secondary 2D views draw through their own frontends, which it wires up.
    /// </summary>
    public class Frontend : MonoBehaviour, IUiAdapter, IFrontend
    {
        public GameObject Renderer2DObject;
        public UIRoot UiRoot;
        public Font UnityDynamicFontInspector;
        public Texture2D EditDimensionIconInspector;
        public NavigationViewFrontend NavigationViewFrontend;
        public AdditionalViewFrontend AdditionalViewFrontend;
        /// <summary>
        /// The catalog services; without it the proxy starts with no catalogs.
        /// </summary>
        public CatalogServiceSelector Services;
        /// <summary>
        /// Shown over an editable dimension text that was clicked; optional.
        /// </summary>
        public LengthInputWidget LengthInput;

        private IView2D _view2D;
        private long _consumedRenderIteration = -1;
        private MouseButton _pressedInView;
        private Vector3 _lastMousePosition;
        private float _lastPinchDistance;
        private bool _touchMoved;
        private Float2 _touchStart;
        private readonly WeakEventHandle _handle = new WeakEventHandle();
        private bool _escapeHandledInCore;

        public UiProxy Proxy { get; private set; }
        public IView3D CurrentView3D { get; private set; }

        public TriangleCache PolygonCache { get; private set; }
        public TriangleCache EllipseCache { get; private set; }
        public ShapeCache ShapeCache { get; private set; }
        public TextInteractionLayer TextInteractionLayer { get; private set; }
        public Renderer2D TheRenderer { get; private set; }

        public Font UnityDynamicFont
        {
            get { return UnityDynamicFontInspector; }
        }

        public Texture2D EditDimensionIcon
        {
            get { return EditDimensionIconInspector; }
        }

        public IResourcesProvider ResourcesProvider
        {
            get { return Proxy != null && Proxy.CurrentView != null ? Proxy.CurrentView.ResourcesProvider : null; }
        }

        public bool InternetAvailable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public void Awake()
        {
            EnsureInitialized();
        }

        /// <summary>
        /// Builds the caches and the proxy once, sizes the views and creates the default room. It
        /// runs from Awake or from the first UiHelper.GetFrontend, whichever comes first, so the
        /// panels may wake in any order.
        /// </summary>
        public void EnsureInitialized()
        {
            if (Proxy != null)
                return;

            LoggerBootstrap.InitializeUnityLogger();
            Settings.SetDpi(Screen.dpi > 0 ? Screen.dpi : 96);
            if (Application.isMobilePlatform)
                Settings.SetHandheld();

            TheRenderer = Renderer2DObject != null ? Renderer2DObject.GetComponent<Renderer2D>() : null;
            PolygonCache = new TriangleCache();
            EllipseCache = new TriangleCache();
            ShapeCache = new ShapeCache();
            TextInteractionLayer = new TextInteractionLayer();

            var s = Services;
            Proxy = new UiProxy(this, PlayerPrefsPersistantStorageProvider.Instance,
                s != null ? s.RoomTemplateCatalogService : null,
                s != null ? s.ApertureService : null,
                s != null ? s.RoomObjectService : null,
                s != null ? s.TileCatalogService : null,
                s != null ? s.GroutCatalogService : null,
                s != null ? s.MaterialLibraryCatalogService : null,
                s != null ? s.ProjectFilesService : null,
                s != null ? s.ResourceFetcher : null,
                new PluginManager(),
                () => InternetAvailable);

            if (NavigationViewFrontend != null)
                NavigationViewFrontend.SetProxy(Proxy);
            Proxy.WeakEvents.Misc.EscapeKeyHandledInCore.Subscribe(_handle, () => _escapeHandledInCore = true);

            // The views take their sizes when they are set, so the sizes must be known before the
            // first room creates them.
            UpdateViewSize();
            // The stored settings (units by the device's country on the first start), and the
            // interface in the stored language.
            Proxy.Actions.Misc.LoadSettings(RegionInfo.CurrentRegion.TwoLetterISORegionName, Localization.language);
            Localization.language = Settings.Language;
            Proxy.Actions.Misc.CreateDefaultRoom();
        }

        private void UpdateViewSize()
        {
            var size = new Float2(Screen.width, Screen.height);
            var navigationSize = NavigationViewFrontend != null ? NavigationViewFrontend.GetViewSize() : new Float2(200, 200);
            Proxy.UpdateViewSize(size, BoundingBoxN.FromPoints(new Float2(), size), navigationSize);
        }

        public void Update()
        {
            Proxy.FrameStart();
            UpdateViewSize();

            if (Proxy.CurrentView == null)
                return;

            if (Settings.IsHandHeldDevice && Input.touchCount > 0)
                UpdateTouches();
            else
                UpdateMouse();
        }

        public void LateUpdate()
        {
            if (Proxy.CurrentView != null && Proxy.CurrentNavigationView != null)
                Proxy.FrameEnd();

            ConsumeViewChanges();
        }

        /// <summary>
        /// Turns the main 2D view's diff into cached shapes. A diff is taken once per render
        /// iteration, since adding a shape twice to the cache throws.
        /// </summary>
        private void ConsumeViewChanges()
        {
            if (_view2D == null || _view2D.RenderIteration == _consumedRenderIteration)
                return;

            _consumedRenderIteration = _view2D.RenderIteration;

            foreach (var shape in _view2D.AllShapesRemoved)
            {
                ShapeCache.ShapeRemoved(shape);
                var text = shape as IUiAdapterShape<Text>;
                if (text != null)
                    TextInteractionLayer.Remove(text);
            }

            var v = new ShapeRenderer(this);
            v.Mode = ChangeType.Added;
            foreach (var shape in _view2D.AllNewShapes)
            {
                shape.Visit(v);
            }
            v.Mode = ChangeType.Updated;
            foreach (var shape in _view2D.AllChangedShapes)
            {
                shape.Visit(v);
            }
            v.Mode = ChangeType.Removed;
            foreach (var shape in _view2D.AllShapesRemoved)
            {
                shape.Visit(v);
            }

            ShapeCache.RebuildOrder();
        }

        public void OnPostRender()
        {
            if (_view2D == null || TheRenderer == null)
                return;

            TheRenderer.PrepareRendering();

            var v = new CachedShapeRenderer(this);
            foreach (var o in ShapeCache.Shapes)
            {
                o.Visit(v);
            }

            TheRenderer.FinalizeRendering();
        }

        /// <summary>
        /// Keys go to the current view unless an NGUI input has the focus.
        /// </summary>
        public void OnGUI()
        {
            var e = Event.current;
            if (e == null || !e.isKey || e.keyCode == KeyCode.None || UICamera.inputHasFocus)
                return;
            if (Proxy == null || Proxy.CurrentView == null)
                return;

            var keyboardEvent = new KeyboardEvent(UKeyboardShortcuts.GetCoreKey(e.keyCode),
                UKeyboardShortcuts.GetModifier(e.modifiers), Proxy.CurrentView);

            if (e.type == EventType.KeyDown)
            {
                _escapeHandledInCore = false;
                Proxy.Actions.Input.OnKeyDown(keyboardEvent);
                // Android Back comes as Escape: when no tool took it, it asks to exit.
                if (e.keyCode == KeyCode.Escape && !_escapeHandledInCore)
                    Proxy.Actions.Misc.OnExitEventTriggered();
            }
            else
                Proxy.Actions.Input.OnKeyUp(keyboardEvent);
        }

        #region Input

        /// <summary>
        /// The main view lies under the NGUI widgets, so it takes the pointer only while no widget
        /// is under it. Once a button went down on the view, the view keeps the moves and the
        /// release of it even over a widget.
        /// </summary>
        private void UpdateMouse()
        {
            var position = GetMousePosition();
            var overView = UICamera.hoveredObject == null;
            var view = Proxy.CurrentView;

            for (var i = 0; i < 3; i++)
            {
                var button = ToButton(i);
                if (Input.GetMouseButtonDown(i) && overView)
                {
                    if (button == MouseButton.Left && TryEditDimension(position))
                        continue;

                    _pressedInView |= button;
                    Proxy.Actions.Input.OnMouseDown(new FrontendMouseEvent(button, GetPressedButtons(), position, view));
                }
                else if (Input.GetMouseButtonUp(i) && (_pressedInView & button) == button)
                {
                    _pressedInView &= ~button;
                    Proxy.Actions.Input.OnMouseUp(new FrontendMouseEvent(button, GetPressedButtons(), position, view));
                }
            }

            if (Input.mousePosition != _lastMousePosition && (overView || _pressedInView != 0))
            {
                Proxy.Actions.Input.OnMouseMove(new FrontendMouseEvent(GetPressedButtons(), position, view));
            }
            _lastMousePosition = Input.mousePosition;

            var scroll = Input.mouseScrollDelta.y;
            if (scroll != 0 && overView)
            {
                Proxy.Actions.Input.OnMouseScroll(new FrontendMouseEvent(GetPressedButtons(), scroll, position, view));
            }
        }

        /// <summary>
        /// One finger taps and drags, two fingers drag and pinch, three fingers drag; a second tap in
        /// a row is a double tap. A drag starts on the first move, from where the finger went down.
        /// A pinch's delta is how much the fingers came together: the views zoom out for a positive
        /// one and in for a negative one.
        /// </summary>
        private void UpdateTouches()
        {
            if (UICamera.hoveredObject != null)
                return;

            var view = Proxy.CurrentView;
            var first = Input.GetTouch(0);
            var position = ToViewPoint(first.position);
            var delta = new Float2(first.deltaPosition.x, -first.deltaPosition.y);

            if (Input.touchCount == 1)
            {
                switch (first.phase)
                {
                    case TouchPhase.Began:
                        _touchMoved = false;
                        _touchStart = position;
                        break;
                    case TouchPhase.Moved:
                        if (!_touchMoved)
                            Proxy.Actions.Input.OnDrag(new TouchEvent(_touchStart, Float2.Zero, TouchPhase2.Start, view));
                        _touchMoved = true;
                        Proxy.Actions.Input.OnDrag(new TouchEvent(position, delta, TouchPhase2.Move, view));
                        break;
                    case TouchPhase.Ended:
                        if (_touchMoved)
                            Proxy.Actions.Input.OnDrag(new TouchEvent(position, delta, TouchPhase2.End, view));
                        else
                        {
                            if (first.tapCount == 2)
                                Proxy.Actions.Input.OnDoubleTap(new TouchEvent(position, delta, TouchPhase2.End, view));
                            else if (!TryEditDimension(position))
                                Proxy.Actions.Input.OnTap(new TouchEvent(position, delta, TouchPhase2.End, view));
                        }
                        break;
                    case TouchPhase.Canceled:
                        if (_touchMoved)
                            Proxy.Actions.Input.OnDrag(new TouchEvent(position, delta, TouchPhase2.Canceled, view));
                        break;
                }
                return;
            }

            var second = Input.GetTouch(1);
            var center = (position + ToViewPoint(second.position)) / 2;
            var distance = Vector2.Distance(first.position, second.position);
            var phase = first.phase == TouchPhase.Began || second.phase == TouchPhase.Began
                ? TouchPhase2.Start
                : first.phase == TouchPhase.Ended || second.phase == TouchPhase.Ended ? TouchPhase2.End : TouchPhase2.Move;
            if (phase == TouchPhase2.Start)
                _lastPinchDistance = distance;

            _touchMoved = true;
            if (Input.touchCount > 2)
                Proxy.Actions.Input.OnDrag3Fingers(new TouchEvent(center, delta, phase, view));
            else
            {
                Proxy.Actions.Input.OnPinch(new TouchEvent(center, delta, _lastPinchDistance - distance, phase, view));
                Proxy.Actions.Input.OnDrag2Fingers(new TouchEvent(center, delta, phase, view));
            }
            _lastPinchDistance = distance;
        }

        /// <summary>
        /// A left press on an editable dimension opens the length input over it instead of
        /// reaching the view; the typed length is handed to the view's edit subscribers.
        /// </summary>
        private bool TryEditDimension(Float2 position)
        {
            IUiAdapterShape<Text> text;
            if (LengthInput == null || _view2D == null || !TextInteractionLayer.TryGetClickedText(position, out text))
                return false;

            var view = _view2D;
            LengthInput.gameObject.SetActive(true);
            LengthInput.Init(text, text.Shape.TheText);
            LengthInput.OnSubmitted += (shape, distance) => view.ShapeEditSubscriptionManager.Edit(shape, distance);
            return true;
        }

        /// <summary>
        /// Sends a left press at the pointer to the main view, as if the user had pressed there;
        /// a catalog item dropped by drag and drop then keeps following the pointer.
        /// </summary>
        public void GenerateInputDownEvent()
        {
            if (Proxy.CurrentView == null)
                return;

            _pressedInView |= MouseButton.Left;
            Proxy.Actions.Input.OnMouseDown(new FrontendMouseEvent(MouseButton.Left, (GetPressedButtons() & ~MouseButton.None) | MouseButton.Left,
                GetMousePosition(), Proxy.CurrentView));
        }

        private static MouseButton ToButton(int index)
        {
            return index == 0 ? MouseButton.Left : index == 1 ? MouseButton.Right : MouseButton.Middle;
        }

        /// <summary>
        /// The buttons held now; None when no button is held.
        /// </summary>
        private static MouseButton GetPressedButtons()
        {
            var pressed = MouseButton.None;
            for (var i = 0; i < 3; i++)
            {
                if (Input.GetMouseButton(i))
                    pressed = (pressed & ~MouseButton.None) | ToButton(i);
            }
            return pressed;
        }

        private static Float2 GetMousePosition()
        {
            return ToViewPoint(Input.mousePosition);
        }

        /// <summary>
        /// Unity counts pixels from the bottom left, the views from the top left.
        /// </summary>
        private static Float2 ToViewPoint(Vector2 screenPosition)
        {
            return new Float2(screenPosition.x, Screen.height - screenPosition.y);
        }

        #endregion

        #region IFrontend

        public Vector3[] Transform(Float2[] path)
        {
            var o = new Vector3[path.Length];
            for (var i = 0; i < path.Length; i++)
            {
                o[i] = Transform(path[i].X, path[i].Y);
            }
            return o;
        }

        /// <summary>
        /// Flips y so the view's top-left origin lands at the top of the screen.
        /// </summary>
        public Vector3 Transform(float x, float y)
        {
            return new Vector3(x, -(y - Screen.height));
        }

        public bool ViewContainsShape(IUiAdapterShape shape)
        {
            return _view2D != null && _view2D.VisibleShapes.Contains(shape);
        }

        public IUiAdapterShape GetShapeById(long shapeId)
        {
            return _view2D.VisibleShapes.First(t => t.Id == shapeId);
        }

        #endregion

        #region IUiAdapter

        public void SetCursor(Cursor cursor)
        {
        }

        public bool KeyPressed(Key key)
        {
            return Input.GetKey(UKeyboardShortcuts.GetFrontendKey(key));
        }

        public Modifier GetKeyModifier()
        {
            var modifier = Modifier.None;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                modifier |= Modifier.Shift;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                modifier |= Modifier.Control;
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                modifier |= Modifier.Alt;
            if (Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows))
                modifier |= Modifier.Windows;
            return modifier;
        }

        public IUiAdapter GetUiAdapter()
        {
            return this;
        }

        /// <summary>
        /// The old view's shapes leave the cache; the new view's first diff brings all of its own.
        /// </summary>
        public void SetView(IView2D view)
        {
            ShapeCache.Clear();
            TextInteractionLayer.Clear();
            _view2D = view;
            _consumedRenderIteration = -1;
            if (CurrentView3D != null)
                ClearScene3D();
            CurrentView3D = null;
        }

        /// <summary>
        /// The 3D scene goes to the ThreeDViewHelper's listener, or nowhere when the scene has no
        /// 3D helper.
        /// </summary>
        public void SetView3D(IView3D view3D)
        {
            var helper = FindObjectOfType<ThreeDViewHelper>();
            ClearScene3D();
            view3D.Listener = helper != null && helper.SceneListener != null ? helper.SceneListener : new NoSceneUpdatesListener();
            CurrentView3D = view3D;
            ShapeCache.Clear();
            TextInteractionLayer.Clear();
            _view2D = null;
        }

        /// <summary>
        /// What the 3D helper made for the last 3D view goes when that view is left or replaced.
        /// </summary>
        private static void ClearScene3D()
        {
            var creator = FindObjectOfType<Creator3D>();
            if (creator != null)
                creator.Clear();
        }

        public void SetNavigationView(IView2D view)
        {
            if (NavigationViewFrontend != null)
                NavigationViewFrontend.SetNavigationView(view);
        }

        public void SetAdditionalView(IView2D view)
        {
            if (AdditionalViewFrontend != null)
                AdditionalViewFrontend.SetAdditionalView(view);
        }

        /// <summary>
        /// Renders the additional view into a texture of the given size over the next frames;
        /// without an additional frontend an empty texture of that size is handed back at once.
        /// </summary>
        public void GetAdditinalViewScreenshot(Float2 size, Action<ITexture> onDone)
        {
            if (AdditionalViewFrontend == null)
            {
                onDone(new CoreTexture(new Texture2D((int)size.X, (int)size.Y)));
                return;
            }

            StartCoroutine(AdditionalViewFrontend.RenderPreviewTexture(size, t => onDone(new CoreTexture(t))));
        }

        #endregion

        private class NoSceneUpdatesListener : SceneUpdatesListener
        {
            public override void SceneObjectAdded(SceneObject sceneObject)
            {
            }

            public override void SceneObjectUpdated(SceneObject sceneObject)
            {
            }

            public override void SceneObjectRemoved(SceneObject sceneObject)
            {
            }
        }
    }
}
