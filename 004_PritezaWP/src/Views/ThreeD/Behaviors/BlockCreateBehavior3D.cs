/*
 * Places a new Mural block: a preview mural from the factory follows the pointer, sitting on the
 * first wall hit or on the floor plane z = 0 and turned to the angle of the nearest wall, and a
 * CreateBlockCommand commits it on a left mouse-up or the end of a drag. OnActivate resets the
 * state and creates the transform helper, the preview material and the material loader that
 * CreatePreview needs, so it has to run before any pointer move. The preview scene object is built
 * once, on the first move that passes the movement threshold; after that, only its position and
 * transform are updated. A right mouse-up removes the preview and pushes a deactivate event. After
 * a commit, the new block is queued for selection.
 */
using System;
using Alpha;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Presentation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.Input;
using GalmeRel;
using GalmeRel._2d;
using GalmeRel._2d.Shapes2;
using static GalmeRel.Intersect;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Priteza.WP.Drawing.Shapes;
using Distance = GalmeRel.Measurements.Distance;
using Distance2 = GalmeRel.Measurements.Distance2;
using SimpleGeomTools = Priteza.Geom2D.Shapes.Tools.SimpleGeomTools;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public class BlockCreateBehavior3D : ToolBehaviorBase3D
    {
        /// <summary>
        /// Created once and reused for the lifetime of the tool; its Position is what CreateBlock
        /// hands to the command.
        /// </summary>
        private readonly Mural _previewBlock;
        private readonly SimpleDrawingLayer3D _overlay = new SimpleDrawingLayer3D("Block create drawing layer");
        private bool _isCreated;
        private MaterialLoaderHelper _materialLoaderHelper;

        /// <summary>
        /// The last pointer position that was acted on; moves shorter than one native unit from it
        /// are ignored.
        /// </summary>
        private Distance2 _mousePrevPosition;
        private Mural _newBlock;
        private readonly MuralFactory _factory;
        private Material _previewMaterial;
        private SceneObject _previewSceneObject;
        private BoxObjectTransformHelper3D _transformHelper;

        public BlockCreateBehavior3D(MuralFactory factory)
        {
            _factory = factory;
            _previewBlock = factory.CreateMural(true);
            // Location is the box centre, so putting Z at half the height rests the base on z = 0;
            // for example, a height of 3 gives a location Z of 1.5.
            _previewBlock.Position.Location = new Distance3(Distance.Zero, Distance.Zero, _previewBlock.Position.Scale.Z / 2);

        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _isCreated = false;
            Context.IsSelectionLocked = true;
            Context.IsOneFingerOffsetLocked = true;
            _transformHelper = new BoxObjectTransformHelper3D(Context.Room);
            _previewMaterial = new Material();
            _previewMaterial.Boolean["core_material"] = true;
            _previewMaterial.String["preset"] = "PLACE_PREVIEW";
            _materialLoaderHelper = new MaterialLoaderHelper(Context.Framework.ResourceDownloadManager.MakeResourceProvider());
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
            if (e.ChangedButton.Has(MouseButton.Right))
            {
                if (_previewSceneObject != null)
                {
                    _overlay.RemoveItemWithChildren(_previewSceneObject);
                    _previewSceneObject = null;
                }

                PushEvent(new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent(null));
            }

            // CreateBlock runs first so that _newBlock is set before it is sent with the event and
            // queued for selection.
            if (e.ChangedButton.Has(MouseButton.Left))
            {
                CreateBlock();
                PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(_newBlock));
                Context.SelectionManager.QueueForSelection(_newBlock);
            }
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);
            UpdatePreviewBlockPosition(e.World2DPosition, e.PixelPosition);
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);
            if (e.Phase == TouchPhase2.Move)
            {
                UpdatePreviewBlockPosition(e.World2DPosition, e.PixelPosition);
            }
            else if (e.Phase == TouchPhase2.End)
            {
                CreateBlock();
                PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(_newBlock));
                Context.SelectionManager.QueueForSelection(_newBlock);
            }
        }

        private void UpdatePreviewBlockPosition(Distance2 world2DPosition, Float2 pixelPosition)
        {
            var position = Float3.NaN;
            // The first hit whose carried item is a Wall supplies the 3D point; walls take
            // priority over the floor plane.
            foreach (var hit in Context.View.HitTestResults3D)
            {
                var wall = hit.BoundObject.GetComponentOfType<ItemCarrierComponent>().DatamodelItem as Wall;

                if (wall != null)
                {
                    position = hit.IntersectionPoint;
                    break;
                }
            }

            // The threshold is checked after the hit test, so a skipped move still costs a
            // hit-test pass but changes nothing.
            if ((world2DPosition - _mousePrevPosition).ToNativeUnits().Length() < 1)
            {
                return;
            }

            _mousePrevPosition = world2DPosition;

            // With no wall hit, the pick ray is intersected with the plane through the origin
            // whose normal is -Z, which is the floor at z = 0; if the ray misses it, the preview
            // is left where it was.
            if (Float3.IsNaN(position))
            {
                var plane = new Plane(Float3.Zero, -Float3.UnitZ);
                var ray = PickHelper.CalculatePickRay(pixelPosition, Context.View.PixelSize, Context.View.Camera);
                if (!ray.RayPlaneIntersection(plane, out RayHitResult<Float3> hitPoint))
                {
                    return;
                }
                position = hitPoint.HitPoint;
            }

            if (!_isCreated)
            {
                _isCreated = true;
                CreatePreview();
            }

            var angle = Angle.Zero;
            // The point is projected into the floor's 2D space to find the nearest wall; with no
            // wall found, the block keeps an angle of zero.
            if (Context.Room.TryGetNearestWall(Distance2.FromNativeUnits(Context.Framework.Room.Floor.Face.CoordinateSpace.Project(position)), out Wall nearestWall))
            {
                angle = nearestWall.Angle();
            }


            _transformHelper.TryTransform(_previewBlock.Position, position, angle, false, out Distance2 translated);

            // Only X and Y change by the translation; Z stays at its current value and the scale
            // is carried over.
            _previewBlock.Position = new BoxObjectPositionInfo
            {
                Location = _previewBlock.Position.Location + new Distance3(translated, Distance.Zero),
                Rotation = angle,
                Scale = _previewBlock.Position.Scale
            };

            // The scene object is placed at the base of the box, which is the centre minus half
            // the height, and only the third angle is set, to the wall angle, with unit scale.
            UpdateSceneObjectPosition(_previewSceneObject,
                new GeometryTransform(Angle.Zero, Angle.Zero, angle, _previewBlock.Position.Location.ToNativeUnits() - new Float3(0, 0, _previewBlock.Position.Scale.Z.ToNativeUnits() / 2), new Float3(1)));
        }

        private void CreatePreview()
        {
            var so = new SceneObject();

            var scaleMM = _previewBlock.Position.Scale.ToMM();
            var scale = new Float2(scaleMM.X, scaleMM.Y);
            // The footprint rectangle is built from half its size and its full size, and its
            // corners drive one side face each.
            var polygon = PolygonBuilder.MakeRectangle(scale / 2, scale);
            var newBlockMuralArea = AreaTools.FromPolygonPoints(polygon);

            // Edge i runs from polygon[i] to the next corner, wrapping from the last corner to the
            // first, so Faces needs at least as many entries as the polygon has corners.
            for (int i = 0; i < polygon.Length; i++)
            {
                var face = _previewBlock.Faces[i];
                var end1 = polygon[i];
                float height = _previewBlock.Position.Scale.Z.ToNativeUnits();
                var end2 = (i + 1) < polygon.Length
                    ? polygon[i + 1]
                    : polygon[0];

                var wallWidth = end1.DistanceTo(end2);

                var scale2 = new Float2(wallWidth, height);
                var polygon2 = PolygonBuilder.MakeRectangle(scale2 / 2, scale2);
                var area = AreaTools.FromPolygonPoints(polygon2);
                face.Area = area;
                face.BackgroundRegion.FinalArea = area;
                face.BackgroundRegion.OriginalArea = area;
                Float3 transformOffset = _previewBlock.Position.Location.ToNativeUnits();
                Float3 scaleOffset = new Float3(_previewBlock.Position.Scale.X.ToNativeUnits() / 2, _previewBlock.Position.Scale.Y.ToNativeUnits() / 2,
                    _previewBlock.Position.Scale.Z.ToNativeUnits() / 2);
                // Corner points are shifted from corner-based to centre-based coordinates by
                // subtracting half the box size, rotated about Z by the block rotation, then moved
                // to the location; for example, with zero rotation and the block at the origin, a
                // 2×1×3 box maps top corner (2,0) to (1,-0.5,1.5).
                face.CoordinateSpace = GalmeRel.CoordinateSpace2d.FromPoints(
                    (new Float3(end2, height) - scaleOffset).RotateAround(Float3.UnitZ, _previewBlock.Position.Rotation) + transformOffset,
                    (new Float3(end1, height) - scaleOffset).RotateAround(Float3.UnitZ, _previewBlock.Position.Rotation) + transformOffset,
                    (new Float3(end2, 0) - scaleOffset).RotateAround(Float3.UnitZ, _previewBlock.Position.Rotation) + transformOffset
                );

                var bounds = face.Area.GetBounds();
                // The background region transform is scaled to the face bounds and centred on
                // them.
                face.BackgroundRegion.Transform = AffineTransform.CreateTransform(bounds.Width, bounds.Height, 0,
                    new Vector2D(bounds.CenterX, bounds.CenterY));
            }

            var spaces = _previewBlock.Position.GetSpaces();


            // The top and bottom faces share the footprint area and take their coordinate spaces
            // from the position.
            _previewBlock.TopFace.Area = newBlockMuralArea;
            _previewBlock.TopFace.BackgroundRegion.FinalArea = newBlockMuralArea;
            _previewBlock.TopFace.CoordinateSpace = spaces.Top;
            _previewBlock.BottomFace.Area = newBlockMuralArea;
            _previewBlock.BottomFace.BackgroundRegion.FinalArea = newBlockMuralArea;
            _previewBlock.BottomFace.CoordinateSpace = spaces.Bottom;


            // The collision box uses the same location, scale and rotation as the preview block,
            // so pointer hit tests can reach it.
            var obb = new OrientedBoundingBox(_previewBlock.Position.Location.ToNativeUnits(), _previewBlock.Position.Scale.ToNativeUnits(), _previewBlock.Position.Rotation);
            so.AddComponent(new OrientedBoundingBoxCollisionComponent(obb));
            so.AddComponent(new ItemCarrierComponent(_previewBlock));
            _previewSceneObject = so;
            _overlay.AddItemWithChildren(_previewSceneObject);
            var tasks = Construction3DBuilder.BuildConstruction(_previewBlock, _previewSceneObject,
                _previewMaterial,
                _materialLoaderHelper,
                _overlay.AddItemWithChildren
            );
            // The empty loop only enumerates the returned sequence, which runs any deferred work
            // in it; nothing is awaited.
            foreach (var task in tasks) { }
        }

        private void UpdateSceneObjectPosition(SceneObject sceneObject, GeometryTransform transform)
        {
            sceneObject.Transform = transform;
        }

        private void CreateBlock()
        {
            // The command receives only the preview's location and rotation plus the factory; the
            // new block is read back from it after DoAndCommit.
            var command = new CreateBlockCommand(Context.Framework.Room, _previewBlock.Position.Location, _previewBlock.Position.Rotation, _factory);
            Context.CommandsAcceptor.DoAndCommit(command);
            _newBlock = command.NewBlock;
        }

        public override IDrawingLayer<SceneObject> GetToolOverlay()
        {
            return _overlay;
        }
    }
}
