/*
 * Base for selection highlights. One highlight scene object is built once and added to its own
 * drawing layer; it holds a geometry filter, a renderer without reflection or shadows, and a
 * highlight material. Selecting an object only swaps that object's mesh for the one
 * CreateHighlightMesh returns, so subclasses override that method and, optionally, the material.
 */
using System;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class SceneObjectHighlightHelper3D : ISelectableHighlightHelper3D
    {
        protected Material          SceneObjectHighlightMaterial;
        protected SceneObject       HighlightObject;

        readonly  SimpleDrawingLayer3D _overlay = new SimpleDrawingLayer3D("Box object selected highlight drawing layer");

        /// <summary>
        /// Builds the highlight object with an empty mesh and calls the virtual material method
        /// before any subclass constructor body runs.
        /// </summary>
        protected SceneObjectHighlightHelper3D()
        {
            CreateSelectObject(new TriangleMesh());
        }

        /// <summary> Creates and applies the highlight mesh for the selected scene object. </summary>
        public void HighlightSelected(SceneObject selectedObject)
        {
            TriangleMesh mesh = CreateHighlightMesh(selectedObject);
            // A null mesh from a subclass clears the highlight by showing TriangleMesh.Empty.
            if(mesh != null)
            {
                HighlightObject.GetComponentOfType<GeometryFilterComponent>().Mesh = mesh;
            }
            else
            {
                HighlightObject.GetComponentOfType<GeometryFilterComponent>().Mesh = TriangleMesh.Empty;
            }
            
        }

        public SimpleDrawingLayer3D GetDrawingLayer()
        {
            return _overlay;
        }

        protected virtual void CreateHighlightMaterial()
        {
            SceneObjectHighlightMaterial = new Material();
            SceneObjectHighlightMaterial.Boolean["core_material"] = true;
            SceneObjectHighlightMaterial.String["preset"] = "SELECTION";
        }

        /// <summary>
        /// Returns null here, so the base class alone always shows an empty highlight.
        /// </summary>
        protected virtual TriangleMesh CreateHighlightMesh(SceneObject sceneObject)
        {
            return null;
        }

        void CreateSelectObject(TriangleMesh mesh)
        {
            // The material must exist before the MaterialComponent below is constructed with it.
            CreateHighlightMaterial();
            
            var component = new GeometryRendererComponent
                            {
                                RenderWithReflection = false,
                                Mode = GeometryRendererComponent.RenderingMode.NoShadows
                            };

            HighlightObject = new SceneObject();

            HighlightObject.AddComponent(new GeometryFilterComponent (mesh));
            HighlightObject.AddComponent(component);
            HighlightObject.AddComponent(new MaterialComponent(SceneObjectHighlightMaterial));

            _overlay.AddItem(HighlightObject);            
        }
    }
}
