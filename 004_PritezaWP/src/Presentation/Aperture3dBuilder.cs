/*
 * Turns an aperture's tree of constructive elements into one grouped 3D geometry. MakeAperture
 * walks the element tree depth first, parent before children, and runs a fresh ApertureBuilder
 * visitor on each element, which returns exactly one geometry, an empty mesh when the element is
 * skipped. The visitor derives each element's 2D box and work plane recursively from its parent
 * element, or at the root from the aperture's frontal wall bounds and position, so nested elements
 * inherit their parent's placement and right-hinge mirroring. Frames, seals and profiles are made
 * by extruding fitted 2D profiles along box edges, glass panes by adding box faces, and handles by
 * moving a database model onto a socket on the element's box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.Geom3D.Objects3d;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Apertures.Elements;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol.Apertures;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Presentation
{
    public class Aperture3dBuilder
    {
        public Aperture3dBuilder()
        {
        }

        /// <summary>
        /// Each top-level element and every descendant contributes one geometry to the group, in
        /// pre-order.
        /// </summary>
        public IGeometry MakeAperture(Aperture aperture)
        {
            var collection = Make(aperture.Data.Elements, aperture);
            var result = new GeometryGroup(collection);
            return result;
        }

        private IEnumerable<IGeometry> Make(IEnumerable<ConstructiveElement> elements, Aperture aperture)
        {
            foreach (var element in elements)
            {
                foreach (var geometryElement in Make(element, aperture))
                {
                    yield return geometryElement;
                }
            }
            yield break;
        }

        /// <summary>
        /// Yields the element's own geometry before recursing into its children, so a parent always
        /// precedes its subtree in the sequence.
        /// </summary>
        private IEnumerable<IGeometry> Make(ConstructiveElement element, Aperture aperture)
        {
            yield return ApertureBuilder.Make(element, aperture);
            foreach (var childElement in element.ChildElements)
            {
                foreach (var geometryElement in Make(childElement, aperture))
                {
                    yield return geometryElement;
                }
            }

            yield break;
        }


        /// <summary>
        /// Visitor that fills _result for a single element; Make creates a new instance per element
        /// so a result never carries over to the next element.
        /// </summary>
        private class ApertureBuilder : IConstructiveElementVisitor
        {
            private readonly Aperture _parent;
            /// <summary>
            /// Default result is an empty mesh with a default material; visits that return early,
            /// and the empty FrameElement and HorizontalProfileElement visits, leave this in place.
            /// </summary>
            private IGeometry _result = new MaterialObject(new TriangleMesh(), new Material());

            public ApertureBuilder(Aperture parent)
            {
                _parent = parent;
            }

            public void Visit(DoubleSideFrameElement element)
            {
                if (Global.Flags.SkipDoubleSideFrame)
                {
                    return;
                }

                // Side-specific elements are only drawn on the matching hinge side: a Left element
                // needs Left hinges and a Right element needs Right hinges, while any other
                // orientation is always drawn.
                if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Left)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Right)
                {
                    return;
                }

                var workPlane = GetPlane(element, _parent);
                var bbox = GetBBox(element, _parent);

                // Absolute part plus a percentage of the aperture base scale, e.g. FrameWidthAbs
                // 10 with FrameWidthRel 5 and BaseScale.X 1000 gives 10 + 5 * 1000 / 100 = 60.
                Distance frameWidth = element.FrameWidthAbs + (element.FrameWidthRel) * element.ParentAperture.BaseScale.X / 100;
                Distance frameThickness = element.FrameThicknessAbs + (element.FrameThicknessRel) * element.ParentAperture.BaseScale.Y / 100;

                // The whole doubled frame gets InnerMaterial as its material, and texture
                // coordinates come from box mapping over the combined mesh.
                var result = ConstructDoubledFrameGeometry(_parent, workPlane, bbox, frameWidth, frameThickness, element.Profile, element.InnerMaterial, element.OuterMaterial, element.BottomFrame);
                result = TextureCoordinateBuilder.ApplyBoxMapping(result);
                var geometry = new MaterialObject(result, element.InnerMaterial);
                _result = geometry;
            }

            public void Visit(FrameElement element)
            {
            }

            public void Visit(GlassElement element)
            {
                if (Global.Flags.SkipGlass)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Left)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Right)
                {
                    return;
                }

                // Panes are spread evenly across the element's total thickness.
                var total = element.GlassThickness * element.GlassNumber;
                // One pane needs no gap, and the n - 1 divisor would be zero. Example: Thickness
                // 24 mm with two 4 mm panes gives total 8 and spacing (24 - 8) / 1 = 16.
                var spacing = element.GlassNumber == 1
                                     ? Distance.Zero
                                     : (element.Thickness - total) / (element.GlassNumber - 1);

                var currentPlane = GetPlane(element, _parent);
                var faceSet = new TriangleMeshBuilder();
                var bbox = GetBBox(element, _parent);
                for (int i = 0; i < element.GlassNumber; i++)
                {
                    AddGlassBarToFaceset(element, faceSet, currentPlane, bbox);
                    // Each following pane starts one pane thickness plus one gap further back,
                    // i.e. 20 mm per step in the example above; a GlassNumber of zero adds no
                    // panes.
                    currentPlane = currentPlane.Shift(-(spacing + element.GlassThickness));
                }

                var result = faceSet.BuildMesh();
                result = TextureCoordinateBuilder.ApplyBoxMapping(result, bbox.GetMinExtent());
                var geometry = new MaterialObject(result, element.Material);
                _result = geometry;
            }

            public void Visit(HandleElement element)
            {
                if (Global.Flags.SkipHandles)
                {
                    return;
                }
                // For inward-opening apertures the handle side is flipped relative to the hinges:
                // a Left handle is drawn only with Right hinges and vice versa. Outward-opening
                // ones use the same matching rule as the other elements.
                if (_parent.OpeningDirection == OpeningDirections.Inside)
                {
                    if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Right)
                    {
                        return;
                    }

                    if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Left)
                    {
                        return;
                    }
                }
                else
                {
                    if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Left)
                    {
                        return;
                    }

                    if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Right)
                    {
                        return;
                    }
                }

                var handle = AperturesDatabase.Instance.GetHandle(element.HandleID);
                // Moves the handle model so its bounding-box minimum sits at the origin before the
                // pin-to-socket transform is composed onto it.
                var handleTransform = Float4x4.Translation((-handle.Geometry.Geometry.GetBoundingBox().Minimum));
                var socket = CalculateSocket(element, _parent);
                var pin = handle.Geometry.Pin;
                // Builds the transform that maps the handle's pin onto the socket computed from
                // the element's box and plane.
                var transformation = Punkt.BuildTransform(pin, socket);
                var result = handle.Geometry.Geometry.Transform(handleTransform * transformation);

                _result = result;
            }

            public void Visit(HorizontalProfileElement element)
            {
            }

            public void Visit(RubberSealantElement element)
            {
                if (Global.Flags.SkipRubberSealant)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Left)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Right)
                {
                    return;
                }

                var workPlane = GetPlane(element, _parent);
                var bbox = GetBBox(element, _parent);

                // The seal profile is fitted to Width by Thickness and run around all four sides
                // of the element box (bottom stripe on, not reversed).
                var result = ConstructFrameExtrusion(FitProfileShape(element.Width, element.Thickness, element.Profile), bbox, element.Width.ToMM(), workPlane, false, true);
                var geometry = new MaterialObject(result, element.Material);
                _result = geometry;
            }

            public void Visit(SingleProfileElement element)
            {
                if (Global.Flags.SkipSingleProfile)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Left && _parent.HingesDirection != HingesDirections.Left)
                {
                    return;
                }

                if (element.DestinationOrientation == TransformOrientation.Right && _parent.HingesDirection != HingesDirections.Right)
                {
                    return;
                }

                var shape = FitProfileShape(element.ProfileWidth, element.ProfileThickness, element.Profile);
                // Extrusion length is a percentage of the aperture width plus a percentage of its
                // height plus an absolute length, e.g. Scale.X 1200 with WidthRelative 100,
                // HeightRelative 0 and LengthAbs 0 gives 1200.
                Distance extrudeLength = _parent.Position.Scale.X * element.WidthRelative / 100;
                extrudeLength += _parent.Position.Scale.Z * element.HeightRelative / 100;
                extrudeLength += element.LengthAbs;
                // The profile is extruded from 0 to that length along the axis normal to the X/Y
                // space it is drawn in.
                var maker = new ExtrudeMaker(new CoordinateSpace2d(Float3.Zero, Float3.UnitX, Float3.UnitY), 0f, extrudeLength.ToMM());
                var faceSet = maker.Extrude(shape);
                faceSet = faceSet.Normalize();

                var rotationX = element.Rotation.X;
                var rotationY = element.Rotation.Y;
                var rotationZ = element.Rotation.Z;
                // The element's rotations are applied negated and in X, Y, Z order; changing the
                // order changes the final orientation.
                faceSet = faceSet.Transform(Float4x4.RotationX(-rotationX));
                faceSet = faceSet.Transform(Float4x4.RotationY(-rotationY));
                faceSet = faceSet.Transform(Float4x4.RotationZ(-rotationZ));
                faceSet = faceSet.Normalize();

                var workPlane = GetPlane(element, _parent);
                // Angle of the work plane's X direction from world X around world Z, used below to
                // turn the profile to follow the wall.
                var rotation = workPlane.DirectionX.AngleTo(Float3.UnitX, Float3.UnitZ);

                // Vertical offset as a percentage of the aperture's Z scale plus an absolute
                // shift; it is applied along the work plane's Y direction.
                Distance shiftZ = _parent.Position.Scale.Z * element.ShiftZRelative / 100 + element.ShiftZ;
                // The profile is placed at the world position of the element box's minimum corner.
                var world = workPlane.ToGlobalSpace(GetBBox(element, _parent).Minimum);
                world += workPlane.DirectionY * shiftZ.ToMM();
                faceSet = faceSet.Transform(Float4x4.RotationZ(-rotation.ToRadians()));
                faceSet = faceSet.Transform(Float4x4.Translation(world));
                faceSet = TextureCoordinateBuilder.ApplyBoxMapping(faceSet);
                var geometry = new MaterialObject(faceSet, element.Material);
                _result = geometry;
            }

            public static IGeometry Make(ConstructiveElement element, Aperture aperture)
            {
                var builder = new ApertureBuilder(aperture);
                element.Accept(builder);
                return builder._result;
            }

            /// <summary>
            /// Adds one pane as a closed box: the four corners of the 2D box on the work plane, the
            /// same corners pushed back along the reversed plane normal by the glass thickness, and
            /// six rectangles for front, back and the four sides.
            /// </summary>
            private static void AddGlassBarToFaceset(GlassElement element, TriangleMeshBuilder faceSet, CoordinateSpace2d workPlane, BoundingBoxN<Float2> bbox)
            {
                var pInner = workPlane.ToGlobalSpace(bbox.Minimum);
                var pInnerRight = workPlane.ToGlobalSpace(bbox.MinXMaxY());
                var pOuter = workPlane.ToGlobalSpace(bbox.Maximum);
                var pOuterLeft = workPlane.ToGlobalSpace(bbox.MaxXMinY());
                var normal = -workPlane.Normal;
                var glassThickness = (float) (element.GlassThickness.ToMM());

                var pInnerZ = pInner + normal * glassThickness;
                var pInnerRightZ = pInnerRight + normal * glassThickness;
                var pOuterZ = pOuter + normal * glassThickness;
                var pOuterLeftZ = pOuterLeft + normal * glassThickness;

                faceSet.AddRectangle(pInner, pOuterLeft, pOuter, pInnerRight);
                faceSet.AddRectangle(pInnerZ, pInnerRightZ, pOuterZ, pOuterLeftZ);
                faceSet.AddRectangle(pInnerRight, pOuter, pOuterZ, pInnerRightZ);
                faceSet.AddRectangle(pInner, pInnerZ, pOuterLeftZ, pOuterLeft);
                faceSet.AddRectangle(pOuter, pOuterLeft, pOuterLeftZ, pOuterZ);
                faceSet.AddRectangle(pInnerRight, pInnerRightZ, pInnerZ, pInner);

            }

            /// <summary>
            /// Computes the element's box in the work plane's 2D coordinates; child boxes are built
            /// inside their parent's already finished box, and root boxes inside the aperture's
            /// frontal wall bounds.
            /// </summary>
            private static BoundingBoxN<Float2> GetBBox(ConstructiveElement element, Aperture parent)
            {
                BoundingBoxN<Float2> frame =
                    element.ParentElement != null ? 
                    GetBBox(element.ParentElement, parent) :
                    parent.GetFrontalWallBounds().ToNative();

                var layout = element.Layout;
                var outerLayout = layout.EdgeShiftAll;
                // The frame is first shrunk on all sides by EdgeShiftAll, and all relative values
                // below refer to the shrunk size.
                frame = frame.ShrinkBy(outerLayout.ToNativeUnits());
                var framebbox = frame;

                // Each value is a percentage of the frame plus an absolute amount, e.g. frame
                // width 1000, ShiftXRel 10 and ShiftXAbs 5 give shiftX 105; WidthRel 50 and
                // WidthAbs 0 give width 500.
                float shiftX = framebbox.Width() * element.Layout.ShiftXRel / 100 + element.Layout.ShiftXAbs.ToNativeUnits();
                float shiftY = framebbox.Height() * element.Layout.ShiftYRel / 100 + element.Layout.ShiftYAbs.ToNativeUnits();
                float width = element.Layout.WidthRel * framebbox.Width() / 100 + element.Layout.WidthAbs.ToNativeUnits();
                float height = element.Layout.HeightRel * framebbox.Height() / 100 + element.Layout.HeightAbs.ToNativeUnits();

                if (element.ParentElement != null)
                {
                    //! Belongs to parent box so default calculation is OK
                    return BoundingBoxN.FromStartAndDimensions(framebbox.Minimum.X + shiftX, framebbox.Minimum.Y + shiftY, width, height);
                }
                else
                {
                    // Only root boxes are mirrored for right hinges; children inherit the
                    // mirroring through their parent's box and must not be mirrored again.
                    if (parent.HingesDirection == HingesDirections.Right)
                    {
                        // Measures the shifts from the maximum corner instead. With frame X
                        // 0..1000, shiftX 105 and width 500 the box starts at 395 instead of 105.
                        // The Y start is clamped to the frame bottom, e.g. Y 0..2000, shiftY 100,
                        // height 2500 gives max(-600, 0) = 0.
                        return BoundingBoxN.FromStartAndDimensions(framebbox.Maximum.X - shiftX - width, Math.Max(framebbox.Maximum.Y - shiftY - height, framebbox.Minimum.Y), width, height);
                    }
                    else
                    {
                        return BoundingBoxN.FromStartAndDimensions(framebbox.Minimum.X + shiftX, framebbox.Minimum.Y + shiftY, width, height);
                    }
                }
            }

            /// <summary>
            /// Work planes are chained like the boxes: a child starts from its parent's plane, and
            /// each level adds its own normal shift, so shifts accumulate down the tree.
            /// </summary>
            private static CoordinateSpace2d GetPlane(ConstructiveElement element, Aperture parent)
            {
                CoordinateSpace2d result;
                if (element.ParentElement != null)
                {
                    result = GetPlane(element.ParentElement, parent);
                }
                else
                {
                    // The position is cloned so adding the opening rotation does not alter the
                    // aperture's own position; inward-opening apertures are turned by 180 degrees.
                    var starting = parent.Position.Clone();
                    Angle rotation = Angle.Zero;
                    if (parent.OpeningDirection == OpeningDirections.Inside)
                    {
                        rotation = Angle.FromDegrees(180);
                    }

                    starting.Rotation += rotation; 
                    result = starting.GetCoordinateSpace2D(parent.MountingDepth);
                }

                // Depth offset as a percentage of the aperture's base thickness plus an absolute
                // amount, e.g. BaseThickness 70, ShiftNormalRel 50 and ShiftNormalAbs 2 give 37,
                // and the plane moves by -37.
                Distance normal = element.Layout.ShiftNormalRel * element.ParentAperture.BaseThickness / 100 + element.Layout.ShiftNormalAbs;
                result = result.Shift(-normal);

                return result;
            }

            private static Punkt CalculateSocket(HandleElement element, Aperture parent)
            {
                var plane = ApertureBuilder.GetPlane(element, parent);
                var bbox = GetBBox(element, parent);
                // The socket sits on the box's right edge (maximum X), halfway up, facing along
                // the reversed plane normal.
                var position = plane.ToGlobalSpace(new Float2(bbox.Maximum.X, bbox.GetCenter().Y));
                var result = new Punkt(position,plane.DirectionX, -plane.Normal, Punkt.PunktType.Socket, -1, Punkt.ConnectionType.Unknown);
                return result;
            }

                /// <summary>
                /// Builds a two-layer frame: the plane is shifted by half the frame thickness for
                /// the first layer and by another half for the second, and each layer extrudes one
                /// half of the split profile with the full frame width.
                /// </summary>
                private static TriangleMesh ConstructDoubledFrameGeometry(Aperture aperture, CoordinateSpace2d plane,
                                                         BoundingBoxN<Float2> bbox,
                                                         Distance frameWidth, Distance frameThickness,
                                                          IndexedShape profile, Material innerMaterial, Material outerMaterial, bool bottomFrame)
            {
                var outerPlane = plane.Shift(frameThickness / 2);
                var innerPlane = outerPlane.Shift(frameThickness / 2);

                var profileShape = FitProfileShape(frameWidth, frameThickness, profile);
                Area innerProfile, outerProfile;
                // The profile is copied before splitting so the fitted shape itself is not
                // consumed by the subtraction.
                SeparateProfile(profileShape.Copy(), out innerProfile, out outerProfile);

                TriangleMesh outerMesh = ConstructFrameExtrusion(innerProfile, bbox, frameWidth.ToNativeUnits(), outerPlane, false, bottomFrame);
                TriangleMesh innerMesh = ConstructFrameExtrusion(outerProfile, bbox, frameWidth.ToNativeUnits(), innerPlane, false, bottomFrame);

                return outerMesh.Combine(innerMesh);
            }

                /// <summary>
                /// Builds a rectangular frame from stripes along the box edges: left (min X), top
                /// (max Y), right (max X) and, when bottomStripe is set, bottom (min Y). The inner
                /// corners are inset by width so adjacent stripes meet along diagonal cut lines.
                /// </summary>
                private static TriangleMesh ConstructFrameExtrusion(Area profileShape, BoundingBoxN<Float2> rect, 
                                                        float width, 
                                                        CoordinateSpace2d plane, bool reversed, 
                                                        bool bottomStripe)
            {

                var shape = new Area(profileShape);
                if (reversed)
                {
                    // Reversed profiles are turned by 180 degrees and moved back so their bounds
                    // start at the origin again.
                    shape.Transform(AffineTransform.GetRotateInstance(Math.PI));
                    var areaBounds = shape.GetBounds();
                    shape.Transform(AffineTransform.GetTranslateInstance(-areaBounds.MinX, -areaBounds.MinY));
                }
                var pInner = plane.ToGlobalSpace(rect.Minimum);
                var pInnerRight = plane.ToGlobalSpace(new Float2(rect.Minimum.X, rect.Maximum.Y));
                var pOuter = plane.ToGlobalSpace(new Float2(rect.Maximum.X, rect.Maximum.Y));
                var pOuterLeft = plane.ToGlobalSpace(new Float2(rect.Maximum.X, rect.Minimum.Y));
                // Without a bottom stripe the lower inner points stay on the box bottom, so the
                // side stripes run square down to it. Example: box 0..1000 by 0..2000 and width 60
                // give pInnerAux (940, 0), or (940, 60) with a bottom stripe.
                var pInnerAux = plane.ToGlobalSpace(bottomStripe ? new Float2(rect.Maximum.X - width, rect.Minimum.Y + width) : new Float2(rect.Maximum.X - width, rect.Minimum.Y));
                var pOuterAux = plane.ToGlobalSpace(new Float2(rect.Maximum.X - width, rect.Maximum.Y - width));
                var pOuterLeftAux = plane.ToGlobalSpace(new Float2(rect.Minimum.X + width, rect.Maximum.Y - width));
                var pInnerLeftAux = plane.ToGlobalSpace(bottomStripe ? new Float2(rect.Minimum.X + width, rect.Minimum.Y + width) : new Float2(rect.Minimum.X + width, rect.Minimum.Y));

                var result = new TriangleMesh();
                // Each call passes the outer edge as p1 to p2 and the matching inner corners as p3
                // and p4, which define the cut lines at the stripe's two ends.
                var stripe1 = Build4PointExtrusionWithCut(plane, shape, pInner, pInnerRight, pOuterLeftAux, pInnerLeftAux, true);
                var stripe2 = Build4PointExtrusionWithCut(plane, shape, pInnerRight, pOuter, pOuterAux, pOuterLeftAux, false);
                var stripe3 = Build4PointExtrusionWithCut(plane, shape, pOuter, pOuterLeft, pInnerAux, pOuterAux, true);
                result = result.Combine(stripe1).Combine(stripe2).Combine(stripe3);

                if (bottomStripe)
                {
                    var stripe4 = Build4PointExtrusionWithCut(plane, shape, pOuterLeft, pInner, pInnerLeftAux, pInnerAux, false);
                    result = result.Combine(stripe4);
                }
                return result;
            }

            /// <summary>
            /// Extrudes a profile along the edge p1 to p2 and cuts its ends with two planes that
            /// run through the lines p1 to p4 and p2 to p3 and also contain the wall normal.
            /// </summary>
            public static TriangleMesh Build4PointExtrusionWithCut(CoordinateSpace2d plane, Area area, Float3 p1, Float3 p2, Float3 p3, Float3 p4, bool isVertical)
            {
                // The factor 10 only has to be nonzero: it gives each cut plane a third point off
                // the wall plane along the normal.
                var z = -plane.Normal * 10;
                var p1z = p1 + z;
                var p2z = p2 + z;

                var plane1 = new Plane(p1, p4, p1z);
                var plane2 = new Plane(p2, p3, p2z);

                // The edge is projected into the plane's 2D space, and its counter-clockwise
                // perpendicular, mapped back to world space, becomes the profile's second axis,
                // with its first axis along the reversed plane normal.
                var p1p = plane.Project(p1);
                var p2p = plane.Project(p2);
                var pDir = p2p - p1p;
                var pDirWorld = plane.ToGlobalSpaceNormal(pDir.CcwOrt());
                // Coincident projected end points give a zero direction, so no usable extrusion
                // frame exists and an empty mesh is returned.
                if (System.Math.Abs(pDirWorld.Length()) < 0.00001f)
                {
                    return new TriangleMesh();
                }
                var normal = -plane.Normal;

                var extruderSpace = new CoordinateSpace2d(p1, normal, pDirWorld);
                var extruder = new ExtrudeMaker(extruderSpace, plane2, plane1);
                var result = extruder.Extrude(area);
                return result;
            }

            /// <summary>
            /// Rotates the profile by 90 degrees, moves its bounds to the origin and scales it so
            /// it is the given thickness along X and the given width along Y.
            /// </summary>
            private static Area FitProfileShape(Distance width, Distance thickness, IndexedShape profile)
            {
                // Swaps width and thickness to match the axes of the rotated profile.
                var correctedWidth = width;
                width = thickness;
                thickness = correctedWidth;
                profile = profile.Rotate(Angle.FromDegrees(90));
                var bbox = BoundingBoxN.FromPoints(profile.Coords);
                // Scales come from the rotated bounds, e.g. bounds 70 by 50 fitted to thickness 80
                // and width 60 give scaleX 80 / 70 and scaleY 60 / 50.
                var scaleX = width.ToMM() / bbox.Width();
                var scaleY = thickness.ToMM() / bbox.Height();
                profile = profile.Translate(-bbox.Minimum);
                profile = profile.Scale(new Float2(scaleX, scaleY));

                var area = profile.GetArea();
                return area;
            }

            /// <summary>
            /// Splits the profile at its vertical centre line. innerProfile keeps the right half,
            /// moved left by half the width to start where the profile starts; outerProfile keeps
            /// the left half where it is.
            /// </summary>
            private static void SeparateProfile(Shape profileShape, out Area innerProfile, out Area outerProfile)
            {
                var area = new Area(profileShape);
                var bounds = area.GetBounds();
                // Both cutting rectangles reach 1 unit past the outer bounds so the profile's
                // edges on the bounds are removed completely.
                var inner = new Area(bounds.MinX - 1, bounds.MinY, bounds.Width / 2 + 1, bounds.Height);
                var outer = new Area(bounds.CenterX, bounds.MinY, bounds.Width / 2 + 1, bounds.Height);

                innerProfile = area.Clone();
                innerProfile.Subtract(inner);
                innerProfile = innerProfile.Transform(AffineTransform.GetTranslateInstance(-bounds.Width / 2, 0));
                outerProfile = area.Clone();
                outerProfile.Subtract(outer);
            }
        }
    }
}
