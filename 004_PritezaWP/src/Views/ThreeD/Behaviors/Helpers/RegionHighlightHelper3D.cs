/*
 * Highlights a selected surface region with a stroke along its outline on the owning construction
 * face. The region and the face's 2D coordinate space are captured on selection. The stroke is
 * built from the region's final area split into rings, and every ring and nested inner ring gets a
 * path stroke plus a border. Both depend on the camera location, so camera changes rebuild the
 * mesh.
 */
using System.Linq;
using Alpha;
using Priteza.Geom2D;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class RegionHighlightHelper3D : SceneObjectHighlightHelper3D, IWeakEventHandleOwner
    {
        readonly View3D _view;

        Float3          _currentRegionPosition;
        SurfaceRegion   _region;
        float           _scale;
        CoordinateSpace2d _space;

        public WeakEventHandle Handle { get; private set; }

        public RegionHighlightHelper3D(View3D view)
        {
            Handle = new WeakEventHandle();

            _view = view;

            _scale = 1f;
            _currentRegionPosition = Float3.Zero;

            // Subscriptions go through the weak event handle, and each camera change recomputes
            // the scale and replaces the highlight mesh; HighlightObject already exists here
            // because the base constructor created it.
            this.SubscribeTo(_view.Camera.OnFieldOfViewChanged, _ => ScaleUpdate());
            this.SubscribeTo(_view.Camera.OnLocationChanged,     _ => ScaleUpdate());
            this.SubscribeTo(_view.Camera.OnPanChanged,          _ => ScaleUpdate());
            this.SubscribeTo(_view.Camera.OnTiltChanged,         _ => ScaleUpdate());
        }

        /// <summary>
        /// Called from the base constructor before this constructor's body runs, so it may use
        /// static settings but not instance fields.
        /// </summary>
        protected override void CreateHighlightMaterial()
        {
            SceneObjectHighlightMaterial = new WP.Shared.Geometry.Material();

            SceneObjectHighlightMaterial.String["shader"] = "Unlit/Color Overlay";
            SceneObjectHighlightMaterial.Color["diffuse"] = Settings.RegionSelectedStrokeColor;
        }

        protected override TriangleMesh CreateHighlightMesh(SceneObject sceneObject)
        {
            ScaleUpdate();

            _currentRegionPosition = sceneObject.Transform.Position;

            _region = sceneObject.GetComponents().
                OfType<ItemCarrierComponent>().
                GetItemCarrierDatamodelOfType<SurfaceRegion>();

            ConstructionFace face = sceneObject.GetComponents().
                OfType<ItemCarrierComponent>().
                GetItemCarrierDatamodelOfType<ConstructionFace>();

            // Without a face, the previously captured coordinate space is kept.
            if (face != null)
                _space = face.CoordinateSpace;

            return GetStrokeMesh();
        }

        TriangleMesh GetStrokeMesh()
        {
            // Until both a region and a space are known, the highlight is an empty mesh.
            if(_region == null || _space == null)
                return new TriangleMesh();

            TriangleMesh mesh = new TriangleMesh();

            var shape = _region.FinalArea;
            RingCollection ringCollection = Priteza.Geom2D.Shapes.Tools.RingTools.ShapeToRings(shape, 5d);
            
            foreach (Ring ring in ringCollection)
            {
                mesh = mesh.Combine(GetRingStrokeMesh(ring));
            }

            return mesh;
        }

        TriangleMesh GetRingStrokeMesh(Ring ring)
        {
            Float2[] outer =  ring.Points.ToWebPlannerPointCollection();

            TriangleMesh rimMesh = MeshBuilder.BuildStrokeOnPath(_view.Camera.Location, outer, _space);

            // The border needs the same path in global coordinates, converted point by point from
            // the face's 2D space.
            var globalPath = outer.Select(t => _space.ToGlobalSpace(t)).ToArray();

            TriangleMesh borderMesh = MeshBuilder.BuildBorder(globalPath, _view.Camera.Location,
                _space.Normal);

            foreach (Ring innerRing in ring.InnerRings)
            {
                rimMesh = rimMesh.Combine(GetRingStrokeMesh(innerRing));
            }

            rimMesh = rimMesh.Combine(borderMesh);

            return rimMesh;
        }

        void ScaleUpdate()
        {
            var distance = (_view.Camera.Location - _currentRegionPosition).Length();

            // For example, a distance of 2500 gives a scale of 2.5.
            _scale = distance / 1000f;

            HighlightObject.GetComponentOfType<GeometryFilterComponent>().Mesh = GetStrokeMesh();
        }
    }
}
