/*
 * Hosts the 3D scene: a camera, a composite of the view's own drawing layer and a tool overlay
 * layer, and a tool manager whose behaviors handle input. On each tick the change tracker compares
 * the current layer items with what it saw before and forwards additions, removals and changes to
 * Listener in hierarchy order. Pointer events become pick rays tested against all scene objects.
 * Visibility requests are mapped to scene objects through their ItemCarrierComponent and applied
 * to the whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Alpha.HierarchicalContainer;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Priteza.WP.Drawing;
using Priteza.WP.Views.ThreeD.Behaviors;
using Priteza.WP.Views.ThreeD.Helpers;
using static Priteza.WP.Views.ThreeD.Helpers.PickHelper;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.Input;

namespace Priteza.WP.Views.ThreeD
{
    /// <summary>
    ///     Container for ThreeDViewRenderer and other 3D elements
    /// </summary>
    public class View3D : ViewBase<View3D>, IView3D
    {
        private readonly ChangeTracker<SceneObject> _changeTracker;
        /// <summary>
        /// Datamodel objects hidden through ProcessObjectsVisibility, each held once.
        /// </summary>
        private readonly List<object> _hiddenObjects = new List<object>();
        private readonly AllLayers _layers;
        private readonly View3DDrawingLayer _ownLayer;
        private readonly ToolManager<View3D, ToolBehaviorBase3D> _toolManager;
        private Camera _currentCamera;
        private Float2 _pixelSize;

        public View3D(Framework framework, IUiAdapter uiAdapter)
            : base(framework, uiAdapter)
        {
            _toolManager = new ToolManager<View3D, ToolBehaviorBase3D>();


            Handle = new WeakEventHandle();

            // The camera must exist before the drawing layer below, which is constructed with
            // _currentCamera.
            Camera = new Camera();

            Camera.AssignFrom(ViewpointHelper.GetTopViewpoint(framework.Room));

            _ownLayer = new View3DDrawingLayer(this,
                framework,
                _currentCamera,
                framework.ResourceDownloadManager.MakeResourceProvider());

            _layers = new AllLayers(_ownLayer);

            _changeTracker = new ChangeTracker<SceneObject>(null);
            _ownLayer.RebuildScene();

            
            _toolManager.EventBus.EventPushed += EventBusOnEventPushed;

            _toolManager.OnActivate(GetToolContext());

            // Builds the tool overlay layer from the behaviors active at this point.
            UpdateToolsOverlay();
        }

        internal IEnumerable<SceneObject> AllSceneObjects
        {
            get { return _layers.Items; }
        }

        public override ToolManager<View3D> ToolManager
        {
            get { return _toolManager; }
        }

        public HitTestResult3D[] HitTestResults3D { get; private set; }

        public SceneUpdatesListener Listener { get; set; }

        public override void Deactivate()
        {
            base.Deactivate();
            // Undoes the EventPushed subscription made in the constructor, then tells the layer
            // the view is inactive.
            _toolManager.EventBus.EventPushed -= EventBusOnEventPushed;
            _ownLayer.NotifyDeactivated();
        }

        public Camera Camera
        {
            get { return _currentCamera; }
            private set
            {
                _currentCamera = value;
                _currentCamera.ScreenSizeChanged(PixelSize);
            }
        }

        public override void OnTick()
        {
            base.OnTick();
            // Added items are reported parents first, removed items children first, and changed
            // items parents first. Listener must be set whenever the tracker reports items,
            // because it is called without a null check.
            _changeTracker.Update(_layers.Items, info =>
                {
                    foreach (var sceneObject in info.AddedItems.OrderBy(t => t, new SceneObjectComparer()))
                    {
                        Listener.SceneObjectAdded(sceneObject);
                    }

                    foreach (var sceneObject in info.RemovedItems.OrderByDescending(t => t, new SceneObjectComparer()))
                    {
                        Listener.SceneObjectRemoved(sceneObject);
                    }

                    foreach (var sceneObject in info.ChangedItems.OrderBy(t => t, new SceneObjectComparer()))
                    {
                        Listener.SceneObjectUpdated(sceneObject);
                    }
                });
        }

        public override Float2 PixelSize
        {
            get { return _pixelSize; }
            set
            {
                _pixelSize = value;
                // Forwards each new size to the camera.
                Camera.ScreenSizeChanged(value);
            }
        }

        public override PointEventPosition CalculateWorldPosition(Distance3 worldSpacePosition)
        {
            throw new NotSupportedException();
        }

        public override PointEventPosition CalculateWorldPosition(Distance2 world2DSpacePosition)
        {
            // Treats the 2D position as screen space, converts it to pixels, and leaves the 3D
            // position at zero.
            return new PointEventPosition(world2DSpacePosition, Distance3.Zero,
                                          CoordinateSpaceConverter.ScreenToPixel(world2DSpacePosition));
        }

        public override PointEventPosition CalculateWorldPosition(Float2 pixelSpacePosition)
        {
            // Pixel input converts the other way, from pixels to screen space, again with a zero
            // 3D position.
            return new PointEventPosition(CoordinateSpaceConverter.PixelToScreen(pixelSpacePosition), Distance3.Zero,
                                          pixelSpacePosition);
        }

        public override void UpdateHitTest(ToolMouseEvent e)
        {
            // Mouse and touch share one path keyed only on pixel position.
            UpdateHitTestImpl(e.PixelPosition);
        }

        public override void UpdateHitTest(TouchEvent e)
        {
            UpdateHitTestImpl(e.PixelPosition);
        }

        public WeakEventHandle Handle { get; private set; }

        private void EventBusOnEventPushed(IEvent @event) {}

        /// <summary>
        /// Orders scene objects for OnTick so that parents come before their descendants.
        /// </summary>
        private class SceneObjectComparer : IComparer<SceneObject>
        {
            #region IComparer<SceneObject> Members

            /// <summary>
            /// Places a descendant after its ancestor; other pairs go by depth.
            /// </summary>
            public int Compare(SceneObject x, SceneObject y)
            {
                if (ReferenceEquals(x, y)) return 0;

                var probableParent = y;
                // Places x after its ancestor y; when y descends from x instead, y is deeper and
                // the depth comparison below orders it after x.
                if (x.HasParent(probableParent)) return 1;

                // Unrelated objects go by depth, so the order is consistent for the sort.
                return Depth(x).CompareTo(Depth(y));
            }

            private static int Depth(SceneObject sceneObject)
            {
                // A root has depth 0, its child 1, a grandchild 2.
                return sceneObject.Parent == null ? 0 : Depth(sceneObject.Parent) + 1;
            }

            #endregion
        }

        public void ProcessObjectsVisibility(List<object> showObjects, List<object> hideObjects)
        {
            // Hides run before shows, so an object in both lists ends visible and is removed from
            // the hidden list.
            foreach (var obj in hideObjects)
            {
                if (!_hiddenObjects.Contains(obj))
                {
                    _hiddenObjects.Add(obj);
                }
                // Throws FalseAssertException through ChangeObjectVisibility if no scene object
                // carries obj.
                ChangeObjectVisibility(obj, false);
            }

            foreach (var obj in showObjects)
            {
                _hiddenObjects.Remove(obj);
                ChangeObjectVisibility(obj, true);
            }
        }

        public bool IsCurrentlyHidden(object co)
        {
            return _hiddenObjects.Contains(co);
        }

        private void UpdateToolsOverlay()
        {
            // Cast throws InvalidCastException if any behavior is not a ToolBehaviorBase3D; the
            // old tool layer is replaced, not merged.
            _layers.ToolLayer = new CompositeDrawingLayer3D(_toolManager.GetAllBehaviors().Cast<ToolBehaviorBase3D>().Select(t => t.GetToolOverlay()));
        }

        public override void ReplaceBehaviors(params ToolBehaviorBase<View3D>[] tools){
            _toolManager.ReplaceBehaviors(tools);
            // The overlay is rebuilt because it is derived from the set of behaviors.
            UpdateToolsOverlay();
        }

        public void ChangeObjectVisibility(object datamodelObject, bool visibility)
        {
            var sceneObject = FindBoundObject(datamodelObject);
            if (sceneObject == null)
            {
                throw new FalseAssertException();
            }
            // Applies to the bound object and every descendant, one component of each type per
            // object: rendering switches between Surface and Off, and collision follows
            // visibility.
            sceneObject.ApplyToAllChildrenOfType<GeometryRendererComponent>(comp =>
                {
                    comp.Mode = (visibility
                                       ? GeometryRendererComponent.RenderingMode.Surface
                                       : GeometryRendererComponent.RenderingMode.Off);
                });
            sceneObject.ApplyToAllChildrenOfType<CollisionComponent>(
                comp => comp.CollisionEnabled = visibility);
        }

        public SceneObject FindBoundObject(object obj)
        {
            // Linear scan of all layer items. It matches by reference on each object's first
            // ItemCarrierComponent and returns the first hit, or null.
            foreach (var obj3D in _layers.Items)
            {
                var itemCarrier = obj3D.GetComponentOfType<ItemCarrierComponent>();
                if (itemCarrier == null)
                {
                    continue;
                }
                if (ReferenceEquals(itemCarrier.DatamodelItem, obj))
                {
                    return obj3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Each enumeration creates four new behavior instances.
        /// </summary>
        public override IEnumerable<ToolBehaviorBase<View3D>> GetStaticBehaviors() 
        {
            yield return new EntitySelectBehavior3D();
            yield return new EntityHighlightBehavior3D();
            yield return new CameraMoveBehavior();
            yield return new EntityHideBehavior();
        }

        private void UpdateHitTestImpl(Float2 pixelSpaceMousePosition)
        {
            // Builds a ray from the pixel position, viewport size and camera, then replaces
            // HitTestResults3D with the hits across every scene object.
            var pickRay = PickHelper.CalculatePickRay(pixelSpaceMousePosition, PixelSize, Camera);
            HitTestResults3D = PickIntersectionHelper.TryPickItem(AllSceneObjects, pickRay);
        }

        private class AllLayers : CompositeDrawingLayer3D
        {
            /// <summary>
            /// The view's own layer goes into slot 1 at construction; the tool slot stays empty
            /// until UpdateToolsOverlay fills it.
            /// </summary>
            public AllLayers(IDrawingLayer<SceneObject> viewDrawingLayer)
            {
                Name = "3d view all layers";
                BaseLayer = viewDrawingLayer;
            }

            /// <summary>
            /// Slot 1 holds the base layer and slot 2 the tool layer. Assigning removes whatever
            /// occupies the slot, and null just empties it.
            /// </summary>
            public IDrawingLayer<SceneObject> BaseLayer
            {
                get { return GetChildNode(1); }
                set
                {
                    if (GetChildNode(1) != null)
                    {
                        RemoveChildNode(1);
                    }
                    if (value != null)
                    {
                        AddChildNode(1, value);
                    }
                }
            }

            public IDrawingLayer<SceneObject> ToolLayer
            {
                get { return GetChildNode(2); }
                set
                {
                    if (GetChildNode(2) != null)
                    {
                        RemoveChildNode(2);
                    }
                    if (value != null)
                    {
                        AddChildNode(2, value);
                    }
                }
            }
        }
    }

    
}
