using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Priteza.WP.Presentation;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Xunit;

namespace Priteza.Tests.Views
{
    public class Scene3DTests
    {
        [Fact]
        public void EachWallBecomesAPickableBoxCarryingTheWall()
        {
            var room = ViewsTestRoom.Corner();
            var objects = room.Walls.Select(w => Scene3DBuilder.MakeWall(room, w)).ToList();

            Assert.Same(room.Walls[1], objects[1].GetComponentOfType<ItemCarrierComponent>().DatamodelItem);
            var box = objects[0].GetComponentOfType<OrientedBoundingBoxCollisionComponent>().OBB;
            Assert.True(box.Center.EpsilonEquals(new Float3(500, -50, 1250), 0.01f));

            // The walls stand on the outer side of their knots. A ray across the corner passes
            // through the first wall, then hits the second.
            var ray = new Ray<Float3>(new Float3(800, -200, 1000), new Float3(1, 1, 0).Normalize());
            var hits = PickIntersectionHelper.TryPickItem(objects, ray);
            Assert.Equal(new[] { objects[0], objects[1] }, hits.Select(h => h.BoundObject));
            Assert.True(hits[0].IntersectionPoint.EpsilonEquals(new Float3(900, -100, 1000), 0.01f));

            // A hidden wall is not picked.
            objects[0].GetComponentOfType<CollisionComponent>().CollisionEnabled = false;
            Assert.Equal(new[] { objects[1] }, PickIntersectionHelper.TryPickItem(objects, ray).Select(h => h.BoundObject));
        }

        [Fact]
        public void ChildTransformIsPlacedThroughItsParentAndChangesAreQueued()
        {
            var parent = new SceneObject { Transform = new GeometryTransform(Angle.Zero, Angle.Zero, Angle.FromDegrees(90), new Float3(10, 0, 0), new Float3(2, 2, 2)) };
            var child = new SceneObject { Transform = new GeometryTransform(Angle.Zero, Angle.Zero, Angle.Zero, new Float3(1, 0, 0), new Float3(1, 1, 1)), Parent = parent };

            var global = child.GetGlobalTransformForObject();
            Assert.True(global.Position.EpsilonEquals(new Float3(10, 2, 0), 0.001f));
            Assert.Equal(90f, global.RotationZ.ToDegrees(), 3);

            var renderer = new GeometryRendererComponent();
            Assert.Throws<System.InvalidOperationException>(() => child.AddComponent(renderer));
            child.AddComponent(new GeometryFilterComponent(new TriangleMesh()));
            child.AddComponent(renderer);
            child.GetChangedComponents();
            renderer.Mode = GeometryRendererComponent.RenderingMode.Off;
            Assert.IsType<ComponentUpdated>(child.GetChangedComponents().Single());
        }

        [Fact]
        public void CameraTiltAndPanSurviveTheRoundTrip()
        {
            Float3 up, forward;
            CameraHelper.CalculateUpForward(Angle.FromDegrees(-30), Angle.FromDegrees(40), out up, out forward);
            float tilt, pan;
            CameraHelper.CalculateTiltPan(up, forward, out tilt, out pan);

            Assert.Equal(-30f, Angle.FromRadians(tilt).ToDegrees(), 3);
            Assert.Equal(40f, Angle.FromRadians(pan).ToDegrees(), 3);
            Assert.Equal(0f, Float3.Dot(up, forward), 4);
        }
    }
}
