using System.Linq;
using Alpha;
using GalmeRel.Measurements;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Xunit;

namespace Priteza.Tests.Views
{
    public class RegionEditTests
    {
        private class Zoom : IZoomChangeNotifier
        {
            float IZoomChangeNotifier.Zoom { get; set; } = 1f;
            public WeakEvent<System.Action<float>> ZoomChanged { get; } = new WeakEvent<System.Action<float>>();
        }

        /// <summary>An empty 600 x 400 region centred on (cx, cy), as the rectangle tool makes it.</summary>
        private static EmptyRegion Region(float cx, float cy)
        {
            var area = new Area(new Rectangle2D(cx - 300, cy - 200, 600, 400));
            return new EmptyRegion(area, AffineTransform.CreateTransform(600, 400, 0, new Vector2D(cx, cy)));
        }

        /// <summary>What the view's hit test reports for the helper's size handle (mx, my).</summary>
        private static HitTestResult2D[] SizeHandle(RegionEditHelperBase helper, float mx, float my)
        {
            var layer = (SimpleDrawingLayer2D)helper.GetDrawingLayer();
            return layer.Items
                .SelectMany(shape => shape.Tags.OfType<PickableShapeTag>().Select(tag => new HitTestResult2D(tag.DatamodelObject, shape)))
                .Where(hit => hit.DatamodelItem is AttachableGizmo<SizeGizmo> g && g.Gizmo.MultiplierX == mx && g.Gizmo.MultiplierY == my)
                .ToArray();
        }

        [Fact]
        public void ResizingByAnEdgeKeepsTheOppositeEdgeAndStopsAtTheMinimumSize()
        {
            var region = Region(1000, 1000);
            var face = new Room(Distance.FromMM(2500)).Floor.Face;
            new CommandsManager(new UpdatesManager()).DoAndCommit(new CreateRegionCommand(region, face, false));
            var helper = new RectangularEmptyRegionEditHelper(face, region, new Zoom());

            // Right edge dragged 100 out: 700 wide, the left edge stays at 700.
            Assert.True(helper.TryStartDragTransforming(SizeHandle(helper, 1, 0), ViewsTestRoom.At(1300, 1000)));
            Assert.Equal(TransformState.Sizing, helper.TryEndDragTransforming(ViewsTestRoom.At(1400, 1050)));
            var grown = AffineTransform.MultiplyTransform(region.Transform, helper.GetResultTransformDelta().Width,
                helper.GetResultTransformDelta().Height, helper.GetResultTransformDelta().Angle, helper.GetResultTransformDelta().Offset);
            Assert.Equal(700, grown.Width, 3);
            Assert.Equal(400, grown.Height, 3);
            Assert.Equal(700, grown.OffsetX - grown.Width / 2, 3);

            // Dragged past the left edge: the step is refused and the width is kept.
            Assert.True(helper.TryStartDragTransforming(SizeHandle(helper, 1, 0), ViewsTestRoom.At(1300, 1000)));
            helper.TryEndDragTransforming(ViewsTestRoom.At(690, 1000));
            Assert.Equal(1, helper.GetResultTransformDelta().Width, 3);
        }

        [Fact]
        public void ARegionMovedPartlyOffItsFaceKeepsOnlyThePartInsideIt()
        {
            var room = RoomsMaker.MakeRectangleCm(300, 200);
            var updates = new UpdatesManager();
            var commands = new CommandsManager(updates);
            updates.InvalidateRoom();
            updates.UpdateConnectorsAndRaiseEvents(room);
            var face = room.Floor.Face;
            var bounds = face.Area.GetBounds();
            var region = Region((float)bounds.CenterX, (float)bounds.CenterY);
            commands.DoAndCommit(new CreateRegionCommand(region, face, false));

            // Dragging the body moves the region so that it reaches 200 past the face's right side.
            var helper = new RectangularEmptyRegionEditHelper(face, region, new Zoom());
            var grab = ViewsTestRoom.At((float)bounds.CenterX, (float)bounds.CenterY);
            var shift = (float)(bounds.Width / 2) - 300 + 200;
            Assert.True(helper.TryStartDragTransforming(new[] { new HitTestResult2D(region, null) }, grab));
            Assert.Equal(TransformState.Moving, helper.TryEndDragTransforming(grab + ViewsTestRoom.At(shift, 0)));
            commands.DoAndCommit(new RegionEditCommand(face, region, helper.GetResultTransformDelta()));
            updates.UpdateConnectorsAndRaiseEvents(room);

            Assert.Equal(bounds.MaxX + 200, region.OriginalArea.GetBounds().MaxX, 1);
            // The floor face reaches under the walls; the region keeps the part inside them.
            Assert.Equal(3000, region.FinalArea.GetBounds().MaxX, 1);
            Assert.Equal(600 * 400 - 350 * 400, region.FinalArea.CalculateArea(), 0);
        }
    }
}
