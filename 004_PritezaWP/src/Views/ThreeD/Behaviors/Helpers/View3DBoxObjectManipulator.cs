/*
 * Builds an interactive 3D gizmo for a box object: translation arrows along X, Y and Z, invisible
 * pick boxes for dragging in the XY and XZ planes, and a Z rotation arc, all children of one scene
 * object placed on its own overlay drawing layer. Hit test results are matched against these child
 * objects to pick an active element. UpdateManipulatorHighlightElement does this for hovering,
 * while GetTransformState also returns the drag axis, the grab point and whether the gesture moves
 * or rotates. Colors change only through Highlight and Unhighlight, which act on whichever element
 * is currently active.
 */
using Alpha;
using System;
using System.Linq;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class View3DBoxObjectManipulator
    {
        /// <summary>
        /// Flags lets the constructor receive a combination of elements to build, but the highlight
        /// and transform methods work with one single value at a time; a combined value reaching
        /// HighlightElement or UnhighlightElement falls to the default branch and throws.
        /// </summary>
        [Flags]
        public enum ManipulatorElement
        {
            None = 0x0,
            X    = 0x1,
            Y    = 0x2,
            Z    = 0x4,
            XY   = 0x8,
            XZ   = 0x10,
            ZR   = 0x20,
        }

        /// <summary>
        /// Each arrow, plane box and rotation object stays null when its element is not requested
        /// in the constructor, and the hit test methods compare hit objects against these
        /// references.
        /// </summary>
        private readonly SceneObject _arrowObjectX;
        private readonly SceneObject _arrowObjectY;
        private readonly SceneObject _arrowObjectZ;

        private readonly SceneObject _xyPlane;
        private readonly SceneObject _xzPlane;

        /// <summary>
        /// _zRotateArrow is the pickable 0 to 90 degree arc. _zRotateArrowSecondPart is a thinner
        /// arc drawn only while ZR is highlighted, and it is shown and hidden through the rendering
        /// mode of _zRotateSpComponent.
        /// </summary>
        private readonly SceneObject _zRotateArrow;
        private readonly SceneObject _zRotateArrowSecondPart;
        private readonly GeometryRendererComponent _zRotateComponent;
        private readonly GeometryRendererComponent _zRotateSpComponent;

        /// <summary>
        /// Separate layer that holds the whole gizmo; callers reach it through GetDrawingLayer.
        /// </summary>
        private readonly SimpleDrawingLayer3D _overlay = new SimpleDrawingLayer3D("Box object maniulator drawing layer");
        private readonly SceneObject _manipulator;

        /// <summary>
        /// Starts as None and is changed only through SetActiveElement, which also restores the
        /// previous element's normal colors.
        /// </summary>
        private ManipulatorElement _activeManipulatorElement;
        
        /// <summary>
        /// angle turns the gizmo's X and Y axes around Z, and offset is measured along those turned
        /// axes. elements selects which parts are built, so a part that is left out has no scene
        /// object and can never be hit.
        /// </summary>
        public View3DBoxObjectManipulator(ManipulatorElement elements, Angle angle, Float3 offset)
        {
            _manipulator = new SceneObject();
            
            var axisX = Float3.UnitX;
            var axisY = Float3.UnitY;
            var axisZ = Float3.UnitZ;

            // Only X and Y are turned; the Z axis stays vertical, so a box rotation about Z turns
            // the arrows with it.
            axisX = axisX.RotateAround(Float3.UnitZ, angle);
            axisY = axisY.RotateAround(Float3.UnitZ, angle);
            
            var arrowSize = Settings.ManipulatorArrowSize;
            
            // Sizes passed to BuildArrowMesh: one third of the arrow's X and Y size, and
            // arrowSize.Z split into 12/15 and 3/15 parts; for Z = 1.5 that gives 1.2 and 0.3.
            var edgeDistX = arrowSize.X / 3;
            var edgeDistY = arrowSize.Y / 3;

            var height = arrowSize.Z / 15 * 12;
            var heightDistH = arrowSize.Z / 15 * 3;
            
            // Expresses the offset in the turned frame: an offset of (2, 0, 0) becomes 2 * axisX,
            // so it stays along the X arrow whatever the angle.
            var offsetAxisCombined = offset.X * axisX + offset.Y * axisY + offset.Z * axisZ;

            if (elements.Has(ManipulatorElement.X))
            {
                var geometryRendererComponentX = new GeometryRendererComponent();
                geometryRendererComponentX.RenderWithReflection = false;
                geometryRendererComponentX.Mode = GeometryRendererComponent.RenderingMode.NoShadows;
                
                var materialX = new Material();
                materialX.String["shader"] = "Unlit/Color Overlay";
                materialX.Color["diffuse"] = Settings.ThreeDManipulatorXArrowColor;

                // The pick shape is a box separate from the drawn mesh. It is arrowSize.Z long
                // along the arrow, and its width comes from arrowSize.X and arrowSize.Y scaled by
                // arrowSize.W, so a W above 1 makes the arrow easier to hit than it looks.
                var meshBoundsX = MeshBuilder.BuildCube(offsetAxisCombined, axisX, axisY, axisZ, new Float3(arrowSize.Z, arrowSize.X * arrowSize.W, arrowSize.Y * arrowSize.W));
                var meshX = MeshBuilder.BuildArrowMesh(offsetAxisCombined, axisX, axisY, axisZ, new Float3(edgeDistX, edgeDistY, height), new Float3(arrowSize.X, arrowSize.Y, heightDistH));
                
                var materialComponentX = new MaterialComponent(materialX);

                _arrowObjectX = new SceneObject();
                _arrowObjectX.AddComponent(new GeometryFilterComponent(meshX));
                _arrowObjectX.AddComponent(geometryRendererComponentX);
                _arrowObjectX.AddComponent(materialComponentX);
                _arrowObjectX.AddComponent(new HullCollisionComponent(meshBoundsX));
                _manipulator.AddChild(_arrowObjectX);
            }
            
            if (elements.Has(ManipulatorElement.Y))
            {
                var geometryRendererComponentY = new GeometryRendererComponent();
                geometryRendererComponentY.RenderWithReflection = false;
                geometryRendererComponentY.Mode = GeometryRendererComponent.RenderingMode.NoShadows;
                
                var materialY = new Material();
                materialY.String["shader"] = "Unlit/Color Overlay";
                materialY.Color["diffuse"] = Settings.ThreeDManipulatorYArrowColor;

                // Same shapes as the X arrow, built in the frame (axisY, -axisX, axisZ); using
                // -axisX keeps the frame right handed, since axisY cross -axisX equals axisZ.
                var meshBoundsY = MeshBuilder.BuildCube(offsetAxisCombined, axisY, -axisX, axisZ, new Float3(arrowSize.Z, arrowSize.X * arrowSize.W, arrowSize.Y * arrowSize.W));
                var meshY = MeshBuilder.BuildArrowMesh(offsetAxisCombined, axisY, -axisX, axisZ, new Float3(edgeDistX, edgeDistY, height), new Float3(arrowSize.X, arrowSize.Y, heightDistH));
                
                var materialComponentY = new MaterialComponent(materialY);

                _arrowObjectY = new SceneObject();
                _arrowObjectY.AddComponent(new GeometryFilterComponent(meshY));
                _arrowObjectY.AddComponent(geometryRendererComponentY);
                _arrowObjectY.AddComponent(materialComponentY);
                _arrowObjectY.AddComponent(new HullCollisionComponent(meshBoundsY));
                _manipulator.AddChild(_arrowObjectY);
            }
            
            if (elements.Has(ManipulatorElement.Z))
            {
                var geometryRendererComponentZ = new GeometryRendererComponent();
                geometryRendererComponentZ.RenderWithReflection = false;
                geometryRendererComponentZ.Mode = GeometryRendererComponent.RenderingMode.NoShadows;
                
                var materialZ = new Material();
                materialZ.String["shader"] = "Unlit/Color Overlay";
                materialZ.Color["diffuse"] = Settings.ThreeDManipulatorZArrowColor;

                // The frame (axisZ, axisY, -axisX) points the arrow up while staying right handed,
                // because axisZ cross axisY equals -axisX.
                var meshBoundsZ = MeshBuilder.BuildCube(offsetAxisCombined, axisZ, axisY, -axisX, new Float3(arrowSize.Z, arrowSize.X * arrowSize.W, arrowSize.Y * arrowSize.W));
                var meshZ = MeshBuilder.BuildArrowMesh(offsetAxisCombined, axisZ, axisY, -axisX, new Float3(edgeDistX, edgeDistY, height), new Float3(arrowSize.X, arrowSize.Y, heightDistH));

                var materialComponentZ = new MaterialComponent(materialZ);

                _arrowObjectZ = new SceneObject();
                _arrowObjectZ.AddComponent(new GeometryFilterComponent(meshZ));
                _arrowObjectZ.AddComponent(geometryRendererComponentZ);
                _arrowObjectZ.AddComponent(materialComponentZ);
                _arrowObjectZ.AddComponent(new HullCollisionComponent(meshBoundsZ));
                _manipulator.AddChild(_arrowObjectZ);
            }

            if (elements.Has(ManipulatorElement.XY))
            {
                // The XY and XZ parts get only a collision box and no renderer, so they are
                // invisible pick zones; when active, they are shown by recoloring the two arrows
                // of that plane. This box sits arrowSize.X along X and arrowSize.Z / 2 +
                // arrowSize.X along Y from the offset.
                var meshBoundsXY = MeshBuilder.BuildCube(offsetAxisCombined
                                                         +
                                                         axisX * arrowSize.X + axisY * (arrowSize.Z / 2 + arrowSize.X),
                                                         axisX, axisY, axisZ,
                                                         new Float3(arrowSize.Z, arrowSize.Z, arrowSize.X));
                _xyPlane = new SceneObject();
                _xyPlane.AddComponent(new HullCollisionComponent(meshBoundsXY));
                _manipulator.AddChild(_xyPlane);
            }

            if (elements.Has(ManipulatorElement.XZ))
            {
                // Placed arrowSize.X along X and arrowSize.X + arrowSize.Z / 2 up Z, and sized Z
                // by X by Z, so it is thin along Y and lies in the XZ plane.
                var meshBoundsXZ = MeshBuilder.BuildCube(offsetAxisCombined
                                                         +
                                                         axisX * arrowSize.X + axisZ * (arrowSize.X + arrowSize.Z / 2),
                                                         axisX, axisY, axisZ,
                                                         new Float3(arrowSize.Z, arrowSize.X, arrowSize.Z));
                _xzPlane = new SceneObject();
                _xzPlane.AddComponent(new HullCollisionComponent(meshBoundsXZ));
				_manipulator.AddChild(_xzPlane);
            }
            
            if (elements.Has(ManipulatorElement.ZR))
            {
                // Unlike the arrows, the rotation arc is built at Float3.Zero with fixed world
                // axes, so the constructor's angle and offset do not apply to it.
                _zRotateComponent = new GeometryRendererComponent();
                _zRotateComponent.RenderWithReflection = false;
                _zRotateComponent.Mode = GeometryRendererComponent.RenderingMode.NoShadows;

                // Starts with rendering mode None, which hides the second arc until
                // HighlightElement switches it to NoShadows.
                _zRotateSpComponent = new GeometryRendererComponent();
                _zRotateSpComponent.RenderWithReflection = false;
                _zRotateSpComponent.Mode = GeometryRendererComponent.RenderingMode.None;

                // The main arc uses the Y arrow color and is never recolored. Its highlight is the
                // separate second arc, which carries the highlight color permanently.
                var zRotateMaterial = new Material(Settings.ThreeDManipulatorYArrowColor);
                zRotateMaterial.String["shader"] = "Unlit/Color Overlay";
                
                var zRotateMaterialOverlay = new Material(Settings.ThreeDManipulatorHighlightedArrowColor);
                zRotateMaterialOverlay.String["shader"] = "Unlit/Color Overlay";
                
                // Pick shape for the arc: a 0 to 90 degree sector with 50 segments, built with the
                // same -UnitX * arrowSize.Z / 2 term as the drawn arc, and with a width from
                // arrowSize X and Y scaled by W.
                var meshBounds = MeshBuilder.BuildCircleSector(Angle.FromDegrees(0), Angle.FromDegrees(90), Float3.Zero, Float3.UnitZ,
                                -Float3.UnitX * arrowSize.Z / 2,
                                new Float2(arrowSize.X, arrowSize.Y) * arrowSize.W, 50);
                var zRotateMesh = MeshBuilder.BuildSectorArrow ( 
                    Angle.FromDegrees(0),
                    Angle.FromDegrees(90),
                    Float3.Zero,
                    -Float3.UnitX * arrowSize.Z / 2,
                    new Float3(arrowSize.X,
                               arrowSize.Y, heightDistH ),
                    20 );


                // Covers 110 to 360 degrees at a third of the arrow's X and Y size, which leaves a
                // 20 degree gap after the main arc.
                var zRotateMeshSecondPart =
                            MeshBuilder.BuildCircleSector(Angle.FromDegrees(110), Angle.FromDegrees(360), Float3.Zero,
                                                          Float3.UnitZ,
                                                          -Float3.UnitX * arrowSize.Z / 2,
                                                          new Float2(arrowSize.X, arrowSize.Y) / 3, 50);
                
                var zRotateMaterialComponent = new MaterialComponent(zRotateMaterial);
                var zRotateMaterialComponentOverlay = new MaterialComponent(zRotateMaterialOverlay);

                _zRotateArrow = new SceneObject();
                _zRotateArrow.AddComponent(new GeometryFilterComponent(zRotateMesh));
                _zRotateArrow.AddComponent(_zRotateComponent);
                _zRotateArrow.AddComponent(zRotateMaterialComponent);
                // Only the first arc gets a collision component, so the second part never appears
                // in hit results and is not checked for.
                _zRotateArrow.AddComponent(new HullCollisionComponent(meshBounds));
                _manipulator.AddChild(_zRotateArrow);

                _zRotateArrowSecondPart = new SceneObject();
                _zRotateArrowSecondPart.AddComponent(new GeometryFilterComponent(zRotateMeshSecondPart));
                _zRotateArrowSecondPart.AddComponent(_zRotateSpComponent);
                _zRotateArrowSecondPart.AddComponent(zRotateMaterialComponentOverlay);
                _manipulator.AddChild(_zRotateArrowSecondPart);
            }

            _overlay.AddItemWithChildren(_manipulator);
        }

        /// <summary>
        /// Hit results are examined in array order, and for each result the elements are tried in
        /// the order X, Y, Z, XY, XZ, ZR; the first match becomes active. An empty array or no
        /// match makes None active, which restores the previous element's colors. The new element's
        /// colors change only when Highlight is called.
        /// </summary>
        public void UpdateManipulatorHighlightElement(HitTestResult3D[] hitTestResults3D)
        {
            if (hitTestResults3D.Length <= 0)
            {
                SetActiveElement(ManipulatorElement.None);
                return;
            }

            foreach (var hitTestResult3D in hitTestResults3D)
            {
                SceneObject hitTestResult3DBoundObject = hitTestResult3D.BoundObject;

                // The null checks keep elements that were never built from being matched.
                if (_arrowObjectX != null && hitTestResult3DBoundObject.Equals(_arrowObjectX))
                {
                    SetActiveElement(ManipulatorElement.X);
                    return;
                }

                if (_arrowObjectY != null && hitTestResult3DBoundObject.Equals(_arrowObjectY))
                {
                    SetActiveElement(ManipulatorElement.Y);
                    return;
                }

                if (_arrowObjectZ != null && hitTestResult3DBoundObject.Equals(_arrowObjectZ))
                {
                    SetActiveElement(ManipulatorElement.Z);
                    return;
                }

                if (_xyPlane != null && hitTestResult3DBoundObject.Equals(_xyPlane))
                {
                    SetActiveElement(ManipulatorElement.XY);
                    return;
                }

                if (_xzPlane != null && hitTestResult3DBoundObject.Equals(_xzPlane))
                {
                    SetActiveElement(ManipulatorElement.XZ);
                    return;
                }

                if (_zRotateArrow != null && hitTestResult3DBoundObject.Equals(_zRotateArrow))
                {
                    SetActiveElement(ManipulatorElement.ZR);
                    return;
                }
            }

            SetActiveElement(ManipulatorElement.None);
        }

        private void SetActiveElement(ManipulatorElement activeManipulatorElement)
        {
            // Repeating the current element does nothing, so hovering the same part on every
            // update does not touch its material again.
            if (_activeManipulatorElement == activeManipulatorElement)
                return;

            // Only the old element is reset. For example, moving from X to XY recolors the X arrow
            // back to its X color, and Highlight must then run to paint both X and Y.
            UnhighlightElement(_activeManipulatorElement);
            _activeManipulatorElement = activeManipulatorElement;
        }

        /// <summary>
        /// XY and XZ have no visuals of their own, so they light up the two arrows that span that
        /// plane; ZR reveals the second arc instead of recoloring anything.
        /// </summary>
        private void HighlightElement( ManipulatorElement activeManipulatorElement )
        {
            switch(activeManipulatorElement)
            {
                case ManipulatorElement.X:
                    ChangeObjectColor(_arrowObjectX, Settings.ThreeDManipulatorHighlightedArrowColor );
                    break;
                case ManipulatorElement.Y:
                    ChangeObjectColor( _arrowObjectY, Settings.ThreeDManipulatorHighlightedArrowColor);
                    break;
                case ManipulatorElement.Z:
                    ChangeObjectColor( _arrowObjectZ, Settings.ThreeDManipulatorHighlightedArrowColor);
                    break;
                case ManipulatorElement.XY:
                    ChangeObjectColor( _arrowObjectX, Settings.ThreeDManipulatorHighlightedArrowColor);
                    ChangeObjectColor( _arrowObjectY, Settings.ThreeDManipulatorHighlightedArrowColor);
                    break;
                case ManipulatorElement.XZ:
                    ChangeObjectColor( _arrowObjectX, Settings.ThreeDManipulatorHighlightedArrowColor);
                    ChangeObjectColor( _arrowObjectZ, Settings.ThreeDManipulatorHighlightedArrowColor);
                    break;
                case ManipulatorElement.ZR:
                    _zRotateSpComponent.Mode = GeometryRendererComponent.RenderingMode.NoShadows;
                    break;
                case ManipulatorElement.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("activeManipulatorElement", activeManipulatorElement, null);
            }
        }

        /// <summary>
        /// Applies the highlight look for the active element; like Unhighlight, it leaves the
        /// active element unchanged.
        /// </summary>
        public void Highlight()
        {
            HighlightElement(_activeManipulatorElement);
        }

        public void Unhighlight()
        {
            UnhighlightElement(_activeManipulatorElement);
        }

        /// <summary>
        /// Mirror of HighlightElement: it restores each arrow's own color from Settings and hides
        /// the second rotation arc again.
        /// </summary>
        private void UnhighlightElement( ManipulatorElement activeManipulatorElement )
        {
            switch(activeManipulatorElement)
            {
                case ManipulatorElement.X:
                    ChangeObjectColor( _arrowObjectX, Settings.ThreeDManipulatorXArrowColor);
                    break;
                case ManipulatorElement.Y:
                    ChangeObjectColor( _arrowObjectY, Settings.ThreeDManipulatorYArrowColor);
                    break;
                case ManipulatorElement.Z:
                    ChangeObjectColor( _arrowObjectZ, Settings.ThreeDManipulatorZArrowColor);
                    break;
                case ManipulatorElement.XY:
                    ChangeObjectColor( _arrowObjectX, Settings.ThreeDManipulatorXArrowColor);
                    ChangeObjectColor( _arrowObjectY, Settings.ThreeDManipulatorYArrowColor);
                    break;
                case ManipulatorElement.XZ:
                    ChangeObjectColor( _arrowObjectX, Settings.ThreeDManipulatorXArrowColor);
                    ChangeObjectColor( _arrowObjectZ, Settings.ThreeDManipulatorZArrowColor);
                    break;
                case ManipulatorElement.ZR:
                    _zRotateSpComponent.Mode = GeometryRendererComponent.RenderingMode.None;
                    break;
                case ManipulatorElement.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("activeManipulatorElement", activeManipulatorElement, null);
            }
        }

        /// <summary>
        /// Edits the diffuse color of the object's material in place and then calls Touch on its
        /// component; each arrow gets a MaterialComponent in the constructor.
        /// </summary>
        private void ChangeObjectColor(SceneObject sceneObject, Float4 color)
        {
            MaterialComponent materialComponent = sceneObject.GetComponentOfType<MaterialComponent>();
            materialComponent.Material.Color["diffuse"] = color;
            materialComponent.Touch();
        }

        /// <summary>
        /// Chooses the drag gesture using the same element order as
        /// UpdateManipulatorHighlightElement. axis is a world axis, not the turned constructor
        /// axis. Plane elements return the sum of their two unit axes, for example (1, 1, 0) for
        /// XY, and ZR returns UnitZ with Rotating. If nothing matches, axis is NaN, the result is
        /// None and the active element is left as it was.
        /// </summary>
        public TransformState GetTransformState( HitTestResult3D [] hitTestResults3D, out Float3 axis, out Float3 point )
        {
            var lastPoint = Float3.Zero;
            point = lastPoint;
            
            // Select runs lazily, so the lambda stores each result's intersection point just
            // before that result is examined. point therefore holds the matched result's hit
            // point, or the last examined one when nothing matches, or zero for an empty array.
            foreach (var boundObject in hitTestResults3D.Select( hitTestResult3D =>
                                                                    {
                                                                        lastPoint =
                                                                            hitTestResult3D.IntersectionPoint;
                                                                        return hitTestResult3D.BoundObject;
                                                                    } ) )
            {
                point = lastPoint;

                if (boundObject.Equals(_arrowObjectX))
                {
                    axis = Float3.UnitX;
                    SetActiveElement(ManipulatorElement.X);
                    return TransformState.Moving;
                }
                
                if (boundObject.Equals(_arrowObjectY))
                {
                    axis = Float3.UnitY;
                    SetActiveElement(ManipulatorElement.Y);
                    return TransformState.Moving;
                }
                
                if (boundObject.Equals(_arrowObjectZ))
                {
                     axis = Float3.UnitZ;
                    SetActiveElement( ManipulatorElement.Z );
                       return TransformState.Moving;
                }
                
                if (boundObject.Equals( _xyPlane ))
                {
                    axis = (Float3.UnitX + Float3.UnitY);
                    SetActiveElement( ManipulatorElement.XY );
                    return TransformState.Moving;
                }
                
                if (boundObject.Equals( _xzPlane ))
                {
                    axis = (Float3.UnitX + Float3.UnitZ);
                    SetActiveElement( ManipulatorElement.XZ );
                    return TransformState.Moving;
                }
                
                if (boundObject.Equals( _zRotateArrow ))
                {
                    axis = (Float3.UnitZ);
                    SetActiveElement( ManipulatorElement.ZR );
                    return TransformState.Rotating;
                }
            }

            axis = Float3.NaN;
            return TransformState.None;
        }

        public SimpleDrawingLayer3D GetDrawingLayer()
        {
            return _overlay;
        }

        /// <summary>
        /// All rotation angles are zero, so only position and scale are set; the gizmo's
        /// orientation comes solely from the angle given to the constructor.
        /// </summary>
        public void SetTransform(Float3 position, Float3 scale)
        {
            var worldTransform = new GeometryTransform(Angle.Zero, Angle.Zero, Angle.Zero, position, scale);
            _manipulator.Transform = worldTransform;
        }
    }
}
