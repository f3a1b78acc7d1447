/*
 * Renders a 2D navigation view into a RenderTexture shown through an NGUI UITexture, and sends
 * pointer input back to the view model. SetNavigationView sets the active view, and until then
 * Update does no shape work. Each Update takes the view's added, changed and removed shapes and
 * applies them to ShapeCache. OnPostRender then draws every cached shape through Renderer2D when
 * rendering is enabled. NGUI press and hover events on the texture, plus a per-frame mouse move,
 * become frontend mouse or touch events in view coordinates and go to Proxy.Actions.Input.
 * FixedUpdate resizes the texture when the widget size changes.
 */
using System.Linq;

using Alpha;

using FrontEnd.UnityGL.CachedShapes;
using FrontEnd.UnityGL.Triangulation;

using UnityEngine;

using Priteza.WP;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;
using Priteza.WP.ViewModel;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD;

using GalmeRel;

namespace FrontEnd.UnityGL
{
    public class NavigationViewFrontend : MonoBehaviour, IFrontend
    {
        public TriangleCache PolygonCache { get; private set; }
        public TriangleCache EllipseCache { get; private set; }

        [HideInInspector]
        public bool IsViewSizeChangeLocked { get; set; }
        public Font UnityDynamicFontInspector;
        public Font UnityDynamicFont
        {
            get { return UnityDynamicFontInspector; }
        }

        public IResourcesProvider ResourcesProvider
        {
            get { return _currentNavigationView.ResourcesProvider; }
        }

        Float2 _actualViewSize;
        IView2D _currentNavigationView;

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
        /// Flips the y axis against the texture height, so view y grows downward while Unity y
        /// grows upward. For a height of 512, view (10, 10) becomes (10, 502).
        /// </summary>
        public Vector3 Transform(float x, float y)
        {
            return new Vector3(x, -(y - TargetTexture.height));
        }

        public TextInteractionLayer TextInteractionLayer { get; private set; }

        public Texture2D EditDimensionIconInspector;
        public Texture2D EditDimensionIcon
        {
            get { return EditDimensionIconInspector; }
        }

        public ShapeCache ShapeCache { get; private set; }

        public float GetTopWidgetOffset()
        {
            return 0;
        }

        public Renderer2D TheRenderer { get; private set; }

        public GameObject Renderer2DObject;
        public UIRoot UiRoot;

        public RenderTexture TargetTexture;
        public UITexture TargetUITexture;
        public Priteza.WP.ViewModel.UiProxy Proxy;

        public void SetProxy(UiProxy proxy)
        {
            Proxy = proxy;
        }

        public bool ViewContainsShape(IUiAdapterShape shape)
        {
            return _currentNavigationView.VisibleShapes.Contains(shape);
        }

        public IUiAdapterShape GetShapeById(long shapeId)
        {
            // First throws if no visible shape has the id, so the shape must be in the current
            // view.
            return _currentNavigationView.VisibleShapes.First(t => t.Id == shapeId);
        }

        /// <summary>
        /// Draws only when enabled. Drawing reads the cache that Update has already synced this
        /// frame.
        /// </summary>
        public void OnPostRender()
        {
            if(!_renderingEnabled)
                return;

            TheRenderer.PrepareRendering();

            var v = new CachedShapeRenderer(this);
            foreach (var o in ShapeCache.Shapes)
            {
                o.Visit(v);
            }

            TheRenderer.FinalizeRendering();
        }

        public void SetRenderingState(bool state)
        {
            _renderingEnabled = state;
        }

        private bool _renderingEnabled;

        public void Update()
        {
            if (_currentNavigationView != null)
            {
                // Removed shapes leave the cache, and text shapes also leave the text interaction
                // layer, before the renderer visits them in Removed mode below.
                foreach (var shape in _currentNavigationView.AllShapesRemoved)
                {
                    ShapeCache.ShapeRemoved(shape);
                    if (shape is IUiAdapterShape<Text>)
                    {
                        var s = shape as IUiAdapterShape<Text>;
                        TextInteractionLayer.Remove(s);
                    }
                }

                // One renderer is reused for all three passes. Setting Mode before each loop tells
                // it whether the shapes were added, updated or removed.
                var v = new ShapeRenderer(this);
                v.Mode = ChangeType.Added;
                foreach (var shape in _currentNavigationView.AllNewShapes)
                {
                    shape.Visit(v);
                }
                v.Mode = ChangeType.Updated;
                foreach (var shape in _currentNavigationView.AllChangedShapes)
                {
                    shape.Visit(v);
                }
                v.Mode = ChangeType.Removed;
                foreach (var shape in _currentNavigationView.AllShapesRemoved)
                {
                    shape.Visit(v);
                }


                // Reorders the cache once, after all changes for the frame are applied.
                ShapeCache.RebuildOrder();
            }

            UpdateMouse();
        }

        private void UpdateMouse()
        {
            // Mouse moves are sent every frame, but only while the pointer is over the view's
            // texture.
            if (UICamera.hoveredObject != TargetUITexture.gameObject)
                return;

            Proxy.Actions.Input.OnMouseMove(new FrontendMouseEvent(_currentPressedButton, GetMousePosition(), _currentNavigationView));
        }

        private Float2 GetMousePosition()
        {
            // On handheld devices the first active touch is used when there is one. Otherwise
            // mouse 0 is used.
            var mouse = Priteza.WP.Settings.IsHandHeldDevice && UICamera.activeTouches.Count > 0 ? UICamera.activeTouches[0] : UICamera.GetMouse(0);

            return GetNavigationViewPoint(mouse.pos);
        }

        /// <summary>
        /// Converts a screen position to view coordinates, with the origin at the view's top-left
        /// and y pointing down. Example: the texture center lands at screen (400, 300) on a
        /// 600-pixel-high screen, giving (400, 300) top-down. With a 200×100 view the offset is
        /// (300, 250). A mouse at (350, 320) becomes (350, 280), and the result is (50, 30).
        /// </summary>
        private Float2 GetNavigationViewPoint(Vector2 inputPosition)
        {
            var textureCenter = UICamera.mainCamera.WorldToScreenPoint(TargetUITexture.gameObject.transform.position);
            var textureCenterTopLeft = new Float2(textureCenter.x, Screen.height - textureCenter.y);
            var offset = new Float2(textureCenterTopLeft.X - _actualViewSize.X / 2, textureCenterTopLeft.Y - _actualViewSize.Y / 2);
            var m = new Float2(inputPosition.x, Screen.height - inputPosition.y);

            return m - offset;
        }

        /// <summary>
        /// Sizes the texture and creates the caches before any event can reach the handlers
        /// registered here. OnDestroy removes the handlers again.
        /// </summary>
        public void Awake()
        {
            UpdateTextureSize();
            TheRenderer = Renderer2DObject.GetComponent<Renderer2D>();
            PolygonCache = new TriangleCache();
            EllipseCache = new TriangleCache();
            ShapeCache = new ShapeCache();

            UICamera.onPress += OnNavigationViewPress;
            UICamera.onHover += OnNavigationViewHover;
        }

        public void OnDestroy()
        {
            UICamera.onPress -= OnNavigationViewPress;
            UICamera.onHover -= OnNavigationViewHover;
        }

        private void OnNavigationViewHover(GameObject go, bool state)
        {
            if (go != TargetUITexture.gameObject)
                return;

            if(state)
                Proxy.Actions.Input.OnMouseMove(new FrontendMouseEvent(_currentPressedButton, GetMousePosition(), _currentNavigationView));
        }

        /// <summary>
        /// The stored button is Left while pressed and Right after release. On handheld devices a
        /// release is sent as a tap with a zero delta instead of down and up events.
        /// </summary>
        private void OnNavigationViewPress(GameObject go, bool state)
        {
            if (go != TargetUITexture.gameObject)
                return;

            if (state)
            {
                _currentPressedButton = MouseButton.Left;

                if (!Priteza.WP.Settings.IsHandHeldDevice)
                {
                    Proxy.Actions.Input.OnMouseDown(new FrontendMouseEvent(MouseButton.Left, MouseButton.Left,
                        GetMousePosition(), _currentNavigationView));
                }
            }
            else
            {
                _currentPressedButton = MouseButton.Right;

                if (!Priteza.WP.Settings.IsHandHeldDevice)
                {
                    Proxy.Actions.Input.OnMouseUp(new FrontendMouseEvent(MouseButton.Left, MouseButton.Right,
                        GetMousePosition(), _currentNavigationView));
                }
                else
                {
                    Proxy.Actions.Input.OnTap(new TouchEvent(GetMousePosition(), default(Float2), TouchPhase2.Start,
                        _currentNavigationView));
                }
            }
        }

        public void FixedUpdate()
        {
            // Does not resize while IsViewSizeChangeLocked is set. The new size is picked up on
            // the first FixedUpdate after the lock is cleared.
            if (_actualViewSize != GetTexureSize() && !IsViewSizeChangeLocked)
                UpdateTextureSize();
        }

        private void UpdateTextureSize()
        {
            // The texture is released before its width and height change, because Unity cannot
            // resize a RenderTexture that is already created. The float size is cut down to whole
            // pixels.
            TargetTexture.Release();
            var v = GetTexureSize();
            TargetTexture.height = (int)v.Y;
            TargetTexture.width = (int)v.X;
            _actualViewSize = v;
        }

        Float2 GetTexureSize()
        {
            // Dividing by the root's pixelSizeAdjustment gives the widget size in pixels, not in
            // NGUI units.
            return new Float2(TargetUITexture.width / UiRoot.pixelSizeAdjustment, TargetUITexture.height / UiRoot.pixelSizeAdjustment);
        }

        /// <summary>
        /// Clears the cached shapes from the previous view, so the new view's shapes come in
        /// through its change lists.
        /// </summary>
        public void SetNavigationView(IView2D navigationView)
        {
            ShapeCache.Clear();
            _currentNavigationView = navigationView;

            UpdateTextureSize();
        }

        MouseButton _currentPressedButton;

        public Float2 GetViewSize()
        {
            return _actualViewSize;
        }
    }
}
