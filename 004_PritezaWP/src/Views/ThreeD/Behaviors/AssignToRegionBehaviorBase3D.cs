/*
 * Highlights the surface region under the pointer in the 3D view and, on a left mouse-up, the end
 * of a drag or a tap, passes the construction face and region it finds to a subclass through
 * PlaceToThisRegion. UpdatePreviewShapes and AssignToThisRegion both walk
 * Context.View.HitTestResults3D in order and act on the first hit whose bound object carries both
 * a ConstructionFace and a T item. The _hoveredRegion field is shared between moves, so the
 * highlight mesh is rebuilt only when the hovered region changes. The nested ToolDrawingLayer owns
 * at most one preview object and is exposed through GetToolOverlay. If a commit finds no
 * qualifying hit, the highlight is cleared and a deactivate event is pushed instead.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.Input;
using GalmeRel;
using SimpleGeomTools = Priteza.Geom2D.Shapes.Tools.SimpleGeomTools;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public abstract class AssignToRegionBehaviorBase3D<T> : ToolBehaviorBase3D
        where T : SurfaceRegion
    {
        private readonly ToolDrawingLayer _drawingLayer;
        /// <summary>
        /// The region currently highlighted, compared by reference; null when the last update found
        /// no qualifying hit.
        /// </summary>
        private SurfaceRegion _hoveredRegion;


        /// <summary>
        /// Called once per successful commit, with a face and region taken from the same hit
        /// object, after the highlight has been cleared.
        /// </summary>
        protected abstract void PlaceToThisRegion(ConstructionFace face, T region);


        protected AssignToRegionBehaviorBase3D(Material highlightMaterial)
        {
            _drawingLayer = new ToolDrawingLayer(highlightMaterial);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Both locks are held while the tool is active so taps and drags go to region
            // assignment; OnDeactivate releases them again.
            Context.IsSelectionLocked = true;
            Context.IsOneFingerOffsetLocked = true;
        }

        public override void OnDeactivate()
        {
            base.OnDeactivate();
            Context.IsSelectionLocked = false;
            Context.IsOneFingerOffsetLocked = false;
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);
            if (e.ChangedButton.Has(MouseButton.Left))
                AssignToThisRegion();
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);
            UpdatePreviewShapes();
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);

            // Move phases refresh the highlight and the End phase commits just like a left
            // mouse-up; other phases do nothing here.
            if (e.Phase == TouchPhase2.Move)
            {
                UpdatePreviewShapes();
            }
            else if (e.Phase == TouchPhase2.End)
            {
                AssignToThisRegion();
            }
        }

        public override void OnTap(TouchEvent e)
        {
            AssignToThisRegion();
        }

        private void UpdatePreviewShapes()
        {
            IEnumerable<HitTestResult3D> hitTestResult3Ds = Context.View.HitTestResults3D;
            foreach (HitTestResult3D hitTestResult3D in hitTestResult3Ds)
            {
                // Both items are looked up among the same object's ItemCarrierComponents, so the
                // face and region always belong to one hit.
                IEnumerable<ItemCarrierComponent> componentsOfType = hitTestResult3D.BoundObject.GetComponents().OfType<ItemCarrierComponent>();
                ConstructionFace constructionFace = componentsOfType.GetItemCarrierDatamodelOfType<ConstructionFace>();
                T region = componentsOfType.GetItemCarrierDatamodelOfType<T>();
                if (region != null && constructionFace != null)
                {
                    // While the pointer stays inside one region, the existing preview is kept
                    // instead of triangulating the area again on every move.
                    if (!ReferenceEquals(_hoveredRegion, region))
                    {
                        _drawingLayer.ClearHighlight();
                        _drawingLayer.ShowHighlightRegion(constructionFace, region, hitTestResult3D.BoundObject);
                    }

                    _hoveredRegion = region;
                    return;
                }
            }
            // Reached only when no hit qualifies; resetting the field makes the next qualifying
            // hit rebuild the highlight even if it is the region seen before.
            _hoveredRegion = null;
            _drawingLayer.ClearHighlight();
        }

        private void AssignToThisRegion()
        {
            IEnumerable<HitTestResult3D> hitTestResult3Ds = Context.View.HitTestResults3D;
            foreach (HitTestResult3D hitTestResult3D in hitTestResult3Ds)
            {
                IEnumerable<ItemCarrierComponent> componentsOfType = hitTestResult3D.BoundObject.GetComponents().OfType<ItemCarrierComponent>();
                T region = null;
                ConstructionFace face = null;

                // An item that is a ConstructionFace is never taken as the region because of the
                // else-if; when several components match, the last face and the last region win.
                foreach (var itemCarrierComponent in componentsOfType)
                {
                    ConstructionFace constructionFace = itemCarrierComponent.DatamodelItem as ConstructionFace;
                    T componentRegion = itemCarrierComponent.DatamodelItem as T;

                    if (constructionFace != null)
                    {
                        face = constructionFace;
                    }
                    else if (componentRegion != null)
                    {
                        region = componentRegion;
                    }
                }

                if (region != null && face != null)
                {
                    _drawingLayer.ClearHighlight();
                    PlaceToThisRegion(face, region);
                    return;
                }
                
            }

            _drawingLayer.ClearHighlight();
            PushEvent(new CrossBehaviorInteractionEvents.GroutColorAssignBehaviorDeactivateEvent(null));
        }

        public override IDrawingLayer<SceneObject> GetToolOverlay()
        {
            return _drawingLayer;
        }

        private class ToolDrawingLayer : SimpleDrawingLayer3D
        {
            private readonly Material _previewMaterial;
            private SceneObject _regionPreview;

            public ToolDrawingLayer(Material previewMaterial)
            {
                _previewMaterial = previewMaterial;
            }

            public void ShowHighlightRegion(ConstructionFace face, SurfaceRegion region, SceneObject parent)
            {
                // The mesh is built in the face's coordinate space and attached under the scene
                // object that was hit.
                var mesh = CreateRegionMesh(region, face.CoordinateSpace);
                CreateHighlightObject(mesh, parent);
            }

            public void ClearHighlight()
            {
                if (_regionPreview != null)
                {
                    // Removing the object from the layer and detaching it from its parent leaves
                    // nothing behind, so the next ShowHighlightRegion starts from an empty layer.
                    RemoveItemWithChildren(_regionPreview);
                    _regionPreview.Parent = null;
                    _regionPreview = null;
                }
            }

            private TriangleMesh CreateRegionMesh(SurfaceRegion sregion, CoordinateSpace2d space)
            {
                // A null region yields an empty mesh rather than failing.
                if (sregion == null)
                    return new TriangleMesh();
                TriangleMesh mesh = new TriangleMesh();
                Shape area =
                    sregion.FinalArea;

                // The region's final 2D shape is turned into rings and triangulated, then lifted
                // into 3D through the face's coordinate space.
                RingCollection flatTrajectoryRings = RingTools.ShapeToRings(area, 5);

                var flatTriangles = Triangulation.Triangulate(flatTrajectoryRings);
                TriangleMesh regionMesh = flatTriangles.ToMesh3d(space);
                // Each vertex is pushed along the face normal by six times its length, so the
                // highlight lies in front of the surface instead of coinciding with it; the
                // indices are reused unchanged.
                TriangleMesh preview = new TriangleMesh(regionMesh.Points
                    .Select(t => t + space.Normal.Scale(6))
                    .ToArray(), regionMesh.Indices);
                mesh = mesh.Combine(preview);
                return mesh;
            }

            private void CreateHighlightObject(TriangleMesh mesh, SceneObject parent)
            {
                // The preview is drawn without reflections or shadows.
                var renderer =
                    new GeometryRendererComponent
                    {
                        RenderWithReflection = false,
                        Mode = GeometryRendererComponent.RenderingMode.NoShadows
                    };
                _regionPreview = new SceneObject();
                _regionPreview.AddComponent(new GeometryFilterComponent(mesh));
                _regionPreview.AddComponent(renderer);
                _regionPreview.AddComponent(new MaterialComponent(_previewMaterial));
                _regionPreview.Parent = parent;
                AddItem(_regionPreview);
            }
        }
    }
}
