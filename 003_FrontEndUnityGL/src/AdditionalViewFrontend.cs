/*
 * Renders a secondary 2D view (IView2D) through Unity as an IFrontend. Each Update reads the
 * view's removed, new and changed shape lists. It drops removed shapes from ShapeCache and passes
 * all three lists to a ShapeRenderer, then rebuilds the cache's draw order. OnPostRender, when
 * enabled, replays ShapeCache.Shapes through a CachedShapeRenderer between TheRenderer's prepare
 * and finalize calls. RenderPreviewTexture uses the same path to capture one frame into a
 * Texture2D. Awake must run before Update or SetAdditionalView, because it creates the caches.
 */
using System;
using System.Collections;
using FrontEnd.UnityGL.Triangulation;
using System.Linq;
using Priteza.WP;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;
using Priteza.WP.Views;
using Priteza.WP.Views.TwoD;
using GalmeRel;
using Float2 = GalmeRel.Float2;
using UnityEngine;
using FrontEnd.UnityGL.CachedShapes;

namespace FrontEnd.UnityGL
{
    public class AdditionalViewFrontend : MonoBehaviour, IFrontend
    {
        /// <summary>
        /// Only the Y component is used, to flip the vertical axis in Transform. It is set only by
        /// RenderPreviewTexture, so until then it is zero and Transform just negates y.
        /// </summary>
        private GalmeRel.Float2 _viewSize;
        public RenderTexture TargetTexture;
        public Texture2D EditDimensionIconInspector;
        public GameObject Renderer2DObject;
        public Font UnityDynamicFontInspector;
        private Priteza.WP.Views.TwoD.IView2D _currentAdditionalView;
        private bool _renderingEnabled;

        public TriangleCache PolygonCache { get; private set; }
        public TriangleCache EllipseCache { get; private set; }
        public Font UnityDynamicFont { get { return UnityDynamicFontInspector; } }
      
        /// <summary>
        /// Maps each point through Transform(x, y). The result has the same length, so an empty
        /// path gives an empty array.
        /// </summary>
        public Vector3[] Transform(Float2[] path)
        {
            Vector3[] transformedPath = new Vector3[path.Length];
            for (int i = 0; i < path.Length; i++)
            {
                transformedPath[i] = Transform(path[i].X, path[i].Y);
            }
            return transformedPath;
        }

        /// <summary>
        /// Requires SetAdditionalView to have been called first.
        /// </summary>
        public IResourcesProvider ResourcesProvider { get { return _currentAdditionalView.ResourcesProvider; } }

        /// <summary>
        /// Flips y so the origin moves from the top to the bottom, with z left at 0. For example,
        /// with a view height of 600, the point (10, 100) becomes (10, 500).
        /// </summary>
        public Vector3 Transform(float x, float y)
        {
            return new Vector3(x, -(y - _viewSize.Y));
        }

        /// <summary>
        /// Returns false when no view is set. Otherwise it is a linear search of the view's visible
        /// shapes.
        /// </summary>
        public bool ViewContainsShape(IUiAdapterShape shape)
        {
            if (_currentAdditionalView == null)
                return false;
            return _currentAdditionalView.VisibleShapes.Contains(shape);
        }

        /// <summary>
        /// First throws InvalidOperationException when no visible shape has the given Id.
        /// </summary>
        public IUiAdapterShape GetShapeById(long shapeId)
        {
            return _currentAdditionalView.VisibleShapes.First(t => t.Id == shapeId);
        }
        public TextInteractionLayer TextInteractionLayer { get; private set; }
        public Texture2D EditDimensionIcon { get { return EditDimensionIconInspector; } }
        public ShapeCache ShapeCache { get; private set; }

        public float GetTopWidgetOffset()
        {
            return 0;
        }

        public Renderer2D TheRenderer { get; private set; }

        /// <summary>
        /// Unity calls this after the camera renders. The _renderingEnabled flag lets
        /// RenderPreviewTexture switch drawing on only while it captures.
        /// </summary>
        public void OnPostRender()
        {
            if (!_renderingEnabled) return;
            TheRenderer.PrepareRendering();
            CachedShapeRenderer shapeRenderer = new CachedShapeRenderer(this);
            foreach (ICachedShape cachedShape in ShapeCache.Shapes)
            {
                cachedShape.Visit(shapeRenderer);
            }
            TheRenderer.FinalizeRendering();
        }

        public void SetRenderingState(bool state)
        {
            _renderingEnabled = state;
        }

        /// <summary>
        /// Coroutine: it must be started with StartCoroutine, and the texture is only delivered
        /// through done, after three frame ends.
        /// </summary>
        internal IEnumerator RenderPreviewTexture(GalmeRel.Float2 newPreviewSize, Action<Texture2D> done)
        {
            _viewSize = newPreviewSize;
            // Saved so that the active render target can be restored after ReadPixels.
            RenderTexture currentActiveRT = RenderTexture.active;
            // The texture is released before its size changes. Float sizes are truncated, so 320.7
            // becomes 320.
            TargetTexture.Release();
            TargetTexture.height = (int)newPreviewSize.Y;
            TargetTexture.width = (int)newPreviewSize.X;
            SetRenderingState(true);
            // Two frame ends pass with rendering on, so OnPostRender draws at the new size before
            // the pixels are read.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // ReadPixels copies from RenderTexture.active, so the target must be made active
            // first.
            RenderTexture.active = TargetTexture;
            Texture2D tex = new Texture2D(TargetTexture.width, TargetTexture.height);
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            RenderTexture.active = currentActiveRT;
            TargetTexture.Release();
            SetRenderingState(false);
            yield return new WaitForEndOfFrame();
            // Apply uploads the pixels that ReadPixels wrote into the Texture2D.
            tex.Apply();
            done(tex);
        }

        public void Update()
        {
            if (_currentAdditionalView != null)
            {
                // Removed shapes leave the cache and the text layer first. They are visited again
                // in Removed mode below.
                foreach (IUiAdapterShape shape in _currentAdditionalView.AllShapesRemoved)
                {
                    ShapeCache.ShapeRemoved(shape);
                    if (shape is IUiAdapterShape<Text>)
                    {
                        TextInteractionLayer.Remove(shape as IUiAdapterShape<Text>);
                    }
                }
                // Processing order: additions, then updates, then removals.
                ShapeRenderer shapeRenderer = new ShapeRenderer(this);
                shapeRenderer.Mode = ChangeType.Added;
                foreach (IUiAdapterShape shape in _currentAdditionalView.AllNewShapes)
                {
                    shape.Visit(shapeRenderer);
                }
                shapeRenderer.Mode = ChangeType.Updated;
                foreach (IUiAdapterShape shape in _currentAdditionalView.AllChangedShapes)
                {
                    shape.Visit(shapeRenderer);
                }

                shapeRenderer.Mode = ChangeType.Removed;
                foreach (IUiAdapterShape shape in _currentAdditionalView.AllShapesRemoved)
                {
                    shape.Visit(shapeRenderer);
                }
                // Re-sorts only if one of the calls above changed the cache.
                ShapeCache.RebuildOrder();
            }
        }

        public void Awake()
        {
            // Renderer2DObject must carry a Renderer2D component.
            TheRenderer = Renderer2DObject.GetComponent<Renderer2D>();
            PolygonCache = new TriangleCache();
            EllipseCache = new TriangleCache();
            ShapeCache = new ShapeCache();
        }

        public void SetAdditionalView(IView2D view)
        {
            // Clearing first stops cached shapes of the previous view from being drawn for the new
            // one.
            ShapeCache.Clear();
            _currentAdditionalView = view;
        }
    }
}
