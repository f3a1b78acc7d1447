using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FrontEnd.UnityGL;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.UI.CustomControls;
using GalmeRel;
using Priteza.Host;
using Priteza.WP;
using Priteza.WP.Drawing;
using Priteza.WP.Resources;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.ViewModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.WallView;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 17 to 32: the floor, wall and 3D views, the mini-map, zoom, the 3D camera, the 3D
    /// screenshot, undo, the clipboard, delete, stepping through items, centring and selecting,
    /// on the default 4 m x 3 m room, its first wall selected.
    /// </summary>
    [Collection("Program")]
    public class ViewJobTests
    {
        private static readonly string[] PlaceWindow =
        {
            "click AperturesTabButton", "wait 10 \"Window 100x120\"", "dclick \"Window 100x120\"", "move 450 78", "tap 450 78",
        };

        private static Framework Framework(ProgramRun program)
        {
            return (Framework)typeof(UiProxy).GetField("_framework", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(program.Proxy);
        }

        private static object Selection(ProgramRun program)
        {
            return Framework(program).SelectionManager.Selection;
        }

        private static Priteza.WP.Views.ThreeD.Camera Camera3D(ProgramRun program)
        {
            return ((IView3D)program.Proxy.CurrentView).Camera;
        }

        /// <summary>
        /// Runs the program as on a handheld device. SetHandheld can't be undone, so the settings
        /// it changes are put back afterwards.
        /// </summary>
        private static void OnHandheldDevice(Action<ProgramRun> test)
        {
            var fields = typeof(Settings).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsInitOnly && !f.IsLiteral).ToArray();
            var saved = fields.Select(f => f.GetValue(null)).ToArray();
            Engine.MobilePlatform = true;
            try
            {
                using (var program = new ProgramRun())
                {
                    test(program);
                }
            }
            finally
            {
                Engine.MobilePlatform = false;
                for (var i = 0; i < fields.Length; i++)
                {
                    fields[i].SetValue(null, saved[i]);
                }
            }
        }

        private static bool Held(string button)
        {
            return Session.Find(button).GetComponent<TextureColorToggle>().State;
        }

        [Fact]
        public void FloorViewButtonBringsBackThePlan()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallViewButton", "click FloorViewButton");

                Assert.IsType<FloorView>(program.Proxy.CurrentView);
                Assert.True(Held("FloorViewButton"));
                Assert.False(Held("WallViewButton"));
            }
        }

        [Fact]
        public void WallViewButtonShowsTheSelectedWall()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click WallViewButton");

                var view = Assert.IsType<WallView>(program.Proxy.CurrentView);
                Assert.Same(program.Proxy.Room.Walls[0], view.Wall);
                Assert.True(Held("WallViewButton"));
            }
        }

        [Fact]
        public void ArrowsBesideTheWallStepToTheNextAndPreviousWall()
        {
            using (var program = new ProgramRun())
            {
                // The arrows sit 30 cm beyond the wall's sides: the 3 m wall fills pixels 327 to
                // 953, the 4 m one 327 to 1161.
                program.Run("click WallViewButton", "tap 1015 321");
                Assert.Same(program.Proxy.Room.Walls[1], ((WallView)program.Proxy.CurrentView).Wall);

                program.Run("tap 265 321");
                Assert.Same(program.Proxy.Room.Walls[0], ((WallView)program.Proxy.CurrentView).Wall);
            }
        }

        /// <summary>
        /// The objects under 3dHelper, by the ids of the scene objects they stand for.
        /// </summary>
        private static Transform[] DrawnObjects()
        {
            return Session.Find("3dHelper").GetComponentsInChildren<Transform>(true).Where(t => t.name != "3dHelper").ToArray();
        }

        /// <summary>
        /// 3dHelper holds one object for each object of the current 3D view's scene, and no more.
        /// </summary>
        private static void AssertDrawnSceneIsTheView(ProgramRun program)
        {
            var view = program.Proxy.CurrentView;
            var sceneObjects = (System.Collections.Generic.IEnumerable<Priteza.WP.Views.ThreeD.Scene.SceneObject>)view.GetType()
                .GetProperty("AllSceneObjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            Assert.Equal(sceneObjects.Select(o => o.Id.ToString()).OrderBy(n => n), DrawnObjects().Select(t => t.name).OrderBy(n => n));
        }

        [Fact]
        public void View3DButtonBuildsTheSceneAsMeshes()
        {
            using (var program = new ProgramRun())
            {
                // One tiled wall, whose tile texture the 3D view loads.
                program.Run("click WallViewButton", "click TileTabButton", "wait 10 \"Bianco (30x60)\"",
                    "drag \"Bianco (30x60)\" DropCollider 640 320", "move 645 320", "release");
                program.Run("click View3DButton", "frames 2");

                Assert.IsAssignableFrom<IView3D>(program.Proxy.CurrentView);
                Assert.True(Session.Find("ThreeDViewUI").activeInHierarchy);
                var meshes = Session.Find("3dHelper").GetComponentsInChildren<MeshFilter>();
                Assert.True(meshes.Count(m => m.mesh != null && m.mesh.vertices.Length > 0) >= 4);
                Assert.All(meshes.Select(m => m.GetComponent<MeshRenderer>()), r => Assert.NotNull(r.material));
                AssertDrawnSceneIsTheView(program);
                program.Run("wait 2");
                Assert.Contains(meshes, m => m.GetComponent<MeshRenderer>().material.mainTexture is Texture2D);

                // The first viewpoint is from above, where the ceiling is hidden.
                var ceilingId = ((View3D)program.Proxy.CurrentView).FindBoundObject(program.Proxy.Room.Ceiling).Id.ToString();
                var ceiling = DrawnObjects().Single(t => t.name == ceilingId).GetComponentsInChildren<MeshRenderer>();
                Assert.NotEmpty(ceiling);
                Assert.All(ceiling, r => Assert.False(r.enabled));

                // The drawn camera follows the core camera, z-up in millimetres.
                program.Run("click FrontViewButton", "frames 30", "type FieldOfViewInputContainer 70");
                var camera = Session.Find("Main Camera").GetComponent<UnityEngine.Camera>();
                var location = Camera3D(program).Location;
                Assert.Equal(new UnityEngine.Vector3(location.X, location.Z, -location.Y) / 1000f, camera.transform.position);
                Assert.Equal(70f, camera.fieldOfView, 2);

                // A second visit, and one after a wall was deleted, show the room as it is.
                program.Run("click FloorViewButton", "click View3DButton", "frames 2");
                AssertDrawnSceneIsTheView(program);
                program.Run("click FloorViewButton", "click WallTabButton", "tap 1016 400", "click DeleteSelectionButton", "click View3DButton", "frames 2");
                Assert.Equal(3, program.Proxy.Room.Walls.Count);
                AssertDrawnSceneIsTheView(program);
            }
        }

        [Fact]
        public void NavigationMapIsToggledAndAClickOnItMovesThe3DCamera()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click NavigationViewButton");
                Assert.True(Session.Find("NavigationView").activeSelf);
                program.Run("click NavigationViewButton");
                Assert.False(Session.Find("NavigationView").activeSelf);

                program.Run("click NavigationViewButton");

                // The map refits in a 300 ms zoom animation that runs on real time.
                program.Run("click View3DButton", "wait 1");
                var before = Camera3D(program).Location;
                // The map (240 x 180 pixels, its centre at the screen's) shows the camera over the
                // room's centre in its centre; its view-angle wedge starts there and points up, so
                // the camera's dot is taken just below the centre and dragged to the left.
                program.Run("move 640 364", "drag NavigationView NavigationView 600 330", "release", "wait 1");
                Assert.True(Camera3D(program).Location.X < before.X);
            }
        }

        [Fact]
        public void ZoomButtonsScrollAndFrameAllChangeOnlyTheView()
        {
            using (var program = new ProgramRun())
            {
                var view = (IView2D)program.Proxy.CurrentView;
                var framed = view.Zoom;
                var room = program.Run("room");

                program.Run("click ZoomInButton", "wait 1", "click ZoomInButton", "wait 1");
                var zoomed = view.Zoom;
                Assert.True(zoomed > framed);
                program.Run("click ZoomOutButton", "wait 1");
                Assert.True(view.Zoom < zoomed);
                program.Run("click FrameAllButton", "wait 1");
                Assert.InRange(view.Zoom, framed * 0.98f, framed * 1.02f);
                program.Run("scroll 1", "wait 1");
                Assert.NotEqual(framed, view.Zoom);
                program.Run("key f", "wait 1");
                Assert.InRange(view.Zoom, framed * 0.98f, framed * 1.02f);

                // With the pan tool the point under the pressed pointer follows it.
                var grabbed = CoordinateSpaceConverter.PixelToWorld(new Float2(600, 300), view.Zoom, view.ViewOffset);
                var offset = view.ViewOffset;
                program.Run("click PanToolButton", "move 600 300", "press", "move 700 340", "release");
                var moved = CoordinateSpaceConverter.WorldToPixel(grabbed, view.Zoom, view.ViewOffset);
                Assert.Equal(700f, moved.X, 0);
                Assert.Equal(340f, moved.Y, 0);
                Assert.Equal(room, program.Run("room"));

                // Replayed on the view as it was, the recorded move points at the same pixel.
                var move = program.Proxy.GetExecutedEvents().Last(e => e.Command.GetType().Name == "UMouseMoveCommand").Command;
                view.ViewOffset = offset;
                program.Proxy.TryGetMouseEvent(InteractionCommand.Deserialize(move.Serialize()), out var replayed);
                Assert.Equal(700f, replayed.X, 0);
                Assert.Equal(340f, replayed.Y, 0);
            }
        }

        [Fact]
        public void AnOffsetTweenToLeftAndRightKeepsTheBottomAndTop()
        {
            var widget = new GameObject("Tweened").AddComponent<UIWidget>();
            widget.bottomAnchor.absolute = 5;
            widget.topAnchor.absolute = 7;
            TweenOffset.Begin(widget.gameObject, 0f, new Vector2(1, 2));
            Assert.Equal(new[] { 1, 2, 5, 7 }, new[] { widget.leftAnchor.absolute, widget.rightAnchor.absolute, widget.bottomAnchor.absolute, widget.topAnchor.absolute });
        }

        [Fact]
        public void PinchingApartZoomsInAndTogetherZoomsOut()
        {
            OnHandheldDevice(program =>
            {
                program.Run("wait 1");
                var view = (IView2D)program.Proxy.CurrentView;
                var framed = view.Zoom;
                program.Run("pinch 640 360 100 400");
                Assert.True(view.Zoom > framed);
                program.Run("pinch 640 360 400 100");
                Assert.InRange(view.Zoom, framed * 0.98f, framed * 1.02f);
            });
        }

        [Fact]
        public void KeysFlyAndTheDraggedPointerTurnsThe3DCamera()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click View3DButton", "frames 2");
                var camera = Camera3D(program);
                var location = camera.Location;
                program.Run("keydown w", "frames 10", "keyup w");
                Assert.NotEqual(location, camera.Location);

                var pan = camera.Pan;
                program.Run("move 600 300", "press", "move 700 300", "move 800 300", "release");
                Assert.NotEqual(pan, camera.Pan);
            }
        }

        [Fact]
        public void ThreeFingersDragRaisesThe3DCameraOnAHandheldDevice()
        {
            OnHandheldDevice(program =>
            {
                program.Run("click View3DButton", "frames 2");
                var location = Camera3D(program).Location;
                // Both deltas raise it; the two-finger pan would move it sideways.
                program.Run("fingers 3 500 400 20 20");
                Assert.True(Camera3D(program).Location.Z > location.Z);
                Assert.Equal(location.X, Camera3D(program).Location.X, 0);
                Assert.Equal(location.Y, Camera3D(program).Location.Y, 0);
            });
        }

        [Fact]
        public void AFingerDragsAWindowsArrowIn3DAsFarAsItGoesOnAHandheldDevice()
        {
            OnHandheldDevice(program =>
            {
                // A handheld device drops catalog items on the work area; this window lands on the
                // top wall, its X arrow seen from the front running right from pixel (588, 319).
                program.Run("click AperturesTabButton", "wait 10 \"Window 100x120\"", "drag \"Window 100x120\" DropCollider 560 80", "move 560 85",
                    "release", "click View3DButton", "frames 2", "click FrontViewButton", "frames 30");
                var window = program.Proxy.Room.Apertures.Single();
                var x = window.Position.Location.X.ToMM();
                // The finger takes the arrow 52 pixels along and goes 40 pixels, 336 mm at the wall.
                program.Run("fingers 1 640 319 40 0");
                Assert.Equal(336f, window.Position.Location.X.ToMM() - x, 0);
            });
        }

        [Fact]
        public void AChromeObjectsReflectionBoxTurnsWithItIn3D()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click SaniTabButton", "wait 10 \"WC 100 (Toilet)\"", "dclick \"WC 100 (Toilet)\"", "wait 1", "move 640 120", "tap 640 120", "wait 1");
                var toilet = program.Proxy.Room.Objects.Single();
                // The bundled toilet is white; its loaded geometry is made chrome, as a chrome
                // catalog item's is.
                var geometry = Framework(program).ResourceDownloadManager.MakeResourceProvider().StartLoadingGeometry(toilet);
                program.Run("wait 1");
                ((IGeometry)geometry.Result).Visit(m => m.Material.String["preset"] = "CHROME");
                program.Run("click View3DButton", "frames 2", "type RotationInputContainer 90");

                // The 380 x 560 mm toilet turned a quarter turn spans 560 mm along X.
                var box = ((View3D)program.Proxy.CurrentView).FindBoundObject(toilet).GetComponentsInChildren<ReflectionProbeComponent>().Single().ReflectionProbeBox;
                Assert.Equal(560f, box.Maximum.X - box.Minimum.X, 1);
            }
        }

        [Fact]
        public void ViewpointButtonsPlaceThe3DCamera()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click View3DButton", "frames 2", "click TopViewButton", "frames 30");
                var top = Camera3D(program).Location;
                program.Run("click FrontViewButton", "frames 30");
                Assert.NotEqual(top, Camera3D(program).Location);
                Assert.True(top.Z > Camera3D(program).Location.Z);
            }
        }

        [Fact]
        public void FieldOfViewAndCameraHeightAreSetFromThe3DStrip()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click View3DButton", "frames 2", "type FieldOfViewInputContainer 70");
                Assert.Equal(70f, Camera3D(program).FieldOfView.ToDegrees(), 2);

                var height = Camera3D(program).Location.Z;
                program.Run("click IncreaseCameraHightButton");
                Assert.True(Camera3D(program).Location.Z > height);
                program.Run("slide CameraHightSlider 0.3");
                Assert.Equal(3000f, Camera3D(program).Location.Z, 0);
            }
        }

        [Fact]
        public void SavePictureButtonPutsAScreenshotInTheGallery()
        {
            using (var program = new ProgramRun())
            {
                var printed = program.Run("click View3DButton", "frames 2", "click SavePictureButton");

                var line = printed.Split('\n').Single(l => l.StartsWith("Gallery: saved Screenshot as "));
                var file = line.Substring("Gallery: saved Screenshot as ".Length).Trim();
                Assert.StartsWith("ViPlan_1280x720_", Path.GetFileName(file));
                Assert.True(File.Exists(file));
                File.Delete(file);
            }
        }

        [Fact]
        public void UndoAndRedoByButtonsAndKeys()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click DeleteSelectionButton");
                Assert.Equal(3, program.Proxy.Room.Walls.Count);

                program.Run("click UndoButton");
                Assert.Equal(4, program.Proxy.Room.Walls.Count);
                program.Run("click RedoButton");
                Assert.Equal(3, program.Proxy.Room.Walls.Count);
                program.Run("key ctrl+z");
                Assert.Equal(4, program.Proxy.Room.Walls.Count);
                // Unity marks arrows and F-keys as function keys; that is no Ctrl.
                Assert.Equal(Modifier.None, UKeyboardShortcuts.GetModifier(EventModifiers.FunctionKey));
                program.Run("key ctrl+y");
                Assert.Equal(3, program.Proxy.Room.Walls.Count);
            }
        }

        [Fact]
        public void CopiedWindowIsPastedWhereTheUserTapsAndACopiedBackgroundLeavesTheRegions()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceWindow);
                program.Run("click CopyButton", "click PasteButton", "move 900 78", "tap 900 78");
                Assert.Equal(2, program.Proxy.Room.Apertures.Count);

                program.Run("key ctrl+c", "key ctrl+v", "move 1016 400", "tap 1016 400");
                Assert.Equal(3, program.Proxy.Room.Apertures.Count);

                // The floor's background is copied as its content, which the Region tab does not paste.
                program.Run("click RegionTabButton", "click \"Rectangular region\"", "move 500 300", "press", "move 600 420", "release");
                var region = program.Proxy.Room.Floor.Face.Regions.Single();
                program.Run("tap 300 100", "key ctrl+c", "key ctrl+v", "move 800 300", "tap 800 300");
                Assert.Same(region, program.Proxy.Room.Floor.Face.Regions.Single());
            }
        }

        [Fact]
        public void DeleteKeyAndButtonRemoveTheSelection()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceWindow);
                program.Run("key Delete");
                Assert.Empty(program.Proxy.Room.Apertures);

                program.Run("tap 1016 400", "click DeleteSelectionButton");
                Assert.Equal(3, program.Proxy.Room.Walls.Count);
            }
        }

        [Fact]
        public void NextAndPreviousButtonsStepTheSelection()
        {
            using (var program = new ProgramRun())
            {
                program.Run("click NextButton");
                Assert.Same(program.Proxy.Room.Walls[1], Selection(program));
                program.Run("click PreviousButton");
                Assert.Same(program.Proxy.Room.Walls[0], Selection(program));
            }
        }

        [Fact]
        public void CentreButtonMovesTheWindowToTheMiddleOfItsWall()
        {
            using (var program = new ProgramRun())
            {
                program.Run(PlaceWindow);
                Assert.NotEqual("150 cm", program.Run("show AperturesContainerObject/DistanceInput").Trim());

                program.Run("click AperturesContainerObject/CenterSelectionButton");
                Assert.Equal("150 cm", program.Run("show AperturesContainerObject/DistanceInput").Trim());
            }
        }

        [Fact]
        public void TapSelectsAndEscapeEndsTheCreateTool()
        {
            using (var program = new ProgramRun())
            {
                program.Run("tap 1016 400");
                Assert.Same(program.Proxy.Room.Walls[2], Selection(program));

                program.Run("click AperturesTabButton", "wait 10 \"Window 100x120\"", "dclick \"Window 100x120\"", "key Escape", "move 450 78", "tap 450 78");
                Assert.Empty(program.Proxy.Room.Apertures);
            }
        }

        [Fact]
        public void TouchesTapDoubleTapDrawARoomAndMeasureOnAHandheldDevice()
        {
            OnHandheldDevice(program =>
            {
                var before = program.Proxy.GetExecutedEvents().Count();
                program.Run("touch 640 360", "touch 640 360");
                var taps = program.Proxy.GetExecutedEvents().Skip(before).Select(e => e.Command.GetType().Name).Where(n => n.Contains("Tap"));
                Assert.Equal(new[] { "UTapCommand", "UDoubleTapCommand" }, taps);

                // Taps are no drags, so the wall drawing and the ruler keep their state between them.
                program.Run("click NewDocumentButton", "click MessageboxDecline", "click WallTabButton", "click \"Draw walls\"",
                    "touch 400 200", "touch 800 200", "touch 800 500", "touch 400 500", "touch 400 200");
                Assert.Contains("walls: 4, closed", program.Run("room"));
                var texts = program.Run("click RulerToolButton", "texts").Split('\n').Length;
                program.Run("touch 500 300", "touch 700 300");
                Assert.Equal(texts + 1, program.Run("texts").Split('\n').Length);
            });
        }
    }
}
