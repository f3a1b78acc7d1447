using System.Collections.Generic;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.Tests.ViewModel;
using Priteza.WP;
using Priteza.WP.Commands;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Xunit;

namespace Priteza.Tests.Views
{
    public class ToolManagerTests
    {
        /// <summary>Writes its name and the world position of each mouse press to a shared log.</summary>
        private class Recorder : ToolBehaviorBase2D<TestView>
        {
            private readonly string _name;
            private readonly List<string> _log;

            public Recorder(string name, List<string> log)
            {
                _name = name;
                _log = log;
            }

            public Distance2 LastPosition;

            public override void OnMouseDown(ToolMouseEvent e)
            {
                _log.Add(_name);
                LastPosition = e.World2DPosition;
            }

            public override void OnDeactivate()
            {
                base.OnDeactivate();
                _log.Add(_name + " off");
            }
        }

        /// <summary>A bare 2D view whose one static behaviour is a recorder.</summary>
        private class TestView : View2DBase<TestView>
        {
            public readonly List<string> Log = new List<string>();
            public Recorder Static;

            public TestView(Framework framework, IUiAdapter uiAdapter) : base(framework, uiAdapter)
            {
            }

            public override IEnumerable<ToolBehaviorBase<TestView>> GetStaticBehaviors()
            {
                Static = new Recorder("static", Log);
                yield return Static;
            }

            public override EntityHighlightBehaviorBase<TestView> GetHighlightBehavior() { return null; }

            public override CoordinateSpace2d GetCoordinateSpace() { return CoordinateSpace2d.XYSpace; }

            protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer() { return new SimpleDrawingLayer2D("test"); }
        }

        [Fact]
        public void AMousePressReachesTheStaticBehaviourThenTheActiveOneAtTheWorldPosition()
        {
            var updates = new UpdatesManager();
            var framework = new Framework(new CommandsManager(updates), updates, null, null);
            var view = new TestView(framework, new ProxyFixture.ViewsOnlyAdapter());
            var first = new Recorder("first", view.Log);
            var second = new Recorder("second", view.Log);
            var pixel = new Float2(120, 80);
            var press = new FrontendMouseEvent(MouseButton.Left, MouseButton.Left, pixel, view);

            view.ReplaceBehaviors(first);
            // The swap waits for the next update.
            view.ToolManager.OnMouseDown(press);
            updates.UpdateConnectorsAndRaiseEvents(framework.Room);
            view.ToolManager.OnMouseDown(press);
            view.ReplaceBehaviors(second);
            updates.UpdateConnectorsAndRaiseEvents(framework.Room);
            view.ToolManager.OnMouseDown(press);

            Assert.Equal(new[] { "static", "static", "first", "first off", "static", "second" }, view.Log);
            Assert.Equal(view.CalculateWorldPosition(pixel).World2DPosition, second.LastPosition);
            Assert.Equal(second.LastPosition, view.Static.LastPosition);
        }
    }
}
