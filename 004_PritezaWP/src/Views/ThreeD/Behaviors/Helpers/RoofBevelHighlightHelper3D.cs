/*
 * Builds a closed slab-shaped highlight for a selected roof bevel from its front face area. With
 * wall thickness T, the outline of the first ring is moved 0.2T along the face normal and extruded
 * 1.4T against it. Triangulated caps are added at +0.2T and -1.2T, so the side walls and both caps
 * enclose the face.
 */
using System.Linq;
using Alpha;
using Priteza.Geom2D;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class RoofBevelHighlightHelper3D : SceneObjectHighlightHelper3D, IWeakEventHandleOwner
    {
        readonly View3D _view;

        RoofBevel         _roofBevel;
        float             _scale;
        CoordinateSpace2d _space;

        public WeakEventHandle Handle { get; private set; }

        public RoofBevelHighlightHelper3D(View3D view)
        {
            Handle = new WeakEventHandle();

            _view = view;

            _scale = 1f;
        }

        protected override TriangleMesh CreateHighlightMesh(SceneObject sceneObject)
        {
            var components = sceneObject.GetComponents().
                OfType<ItemCarrierComponent>();

            RoofBevel roofBevel = components.GetItemCarrierDatamodelOfType<RoofBevel>();
            // Objects without a roof bevel, and faces that yield no rings, return null, which the
            // base class shows as an empty mesh.
            if(roofBevel == null)
                return null;

            var shape = roofBevel.FrontFace.Area;

            RingCollection ringCollection     = Priteza.Geom2D.Shapes.Tools.RingTools.ShapeToRings(shape, 5d);

            if(ringCollection.Count == 0)
                return null;

            // Only the first ring's points form the side walls; the rings are recomputed here with
            // the same parameter of 5.
            Float3[] points       = ((Geom2D.Shapes.Tools.RingTools.ShapeToRings(roofBevel.FrontFace.Area, 5d)))[0].Points.Select(
                t => roofBevel.FrontFace.CoordinateSpace.Shift( Settings.DefaultWallThickness *Distance.FromNativeUnits(0.2f) ).ToGlobalSpace(new Float2((float)t.X, (float)t.Y))).
                ToArray();

            TriangleMesh mesh = new TriangleMesh();

            mesh = mesh.Combine(MeshBuilder.ExtrudePolygon(points,
                -roofBevel.FrontFace.CoordinateSpace.Normal, Settings.DefaultWallThickness.ToNativeUnits()*1.4f));

            IndexedTriangleCollection triangleCollection = Priteza.Geom2D.Triangulation.Triangulation.Triangulate(ringCollection);

            mesh = mesh.Combine(triangleCollection.ToMesh3d(
                roofBevel.FrontFace.CoordinateSpace.Shift(Settings.DefaultWallThickness*Distance.FromNativeUnits(0.2f))));

            TriangleMesh mesh2 = triangleCollection.ToMesh3d(
                roofBevel.FrontFace.CoordinateSpace.Shift(-Settings.DefaultWallThickness * Distance.FromNativeUnits(1.2f)));
            // The back cap is inverted so that it faces the opposite way from the front cap.
            mesh = mesh.Combine(mesh2.Invert());

            return mesh;
        }
    }
}
