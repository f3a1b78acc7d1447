/*
 * Builds a ConstructiveAperture object tree from an ApertureDescriptor. Parse picks a display
 * name, a hinge side and a door movement type, creates the aperture from the descriptor's sizes
 * and settings defaults, then walks the descriptor's element tree depth-first through AddElement.
 * AddElement has ConvertElement turn each node into a typed element by switching on ElementType,
 * sets its layout, converts its children, and then attaches it to its parent element or to the
 * aperture's root list. ConvertShape and GetMaterial resolve profile shape strings and material
 * IDs, the latter by looking them up in the descriptor's own material list. All methods are static
 * and keep no state between calls.
 */
using System.Globalization;
using System.Linq;

namespace Priteza.WP.DataModel.Apertures
{
    using System;
    using System.Collections.Generic;

    using Descriptors;

    using Priteza.WP.Shared.DataModel;
    using Priteza.WP.Shared.DataModel.Apertures;
    using Priteza.WP.Shared.DataModel.Apertures.Elements;
    using Priteza.WP.Shared.Geometry;

    using GalmeRel;
    using GalmeRel.Measurements;

    /// <summary>
    /// Converts aperture descriptor to aperture
    /// </summary>
    public sealed class DescriptorToApertureConverter
    {
        /// <summary>
        /// Parses the specified descriptor.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        public static ConstructiveAperture Parse(ApertureDescriptor descriptor)
        {
            // The name falls back in three steps: a translation for Settings.Language, else the
            // "English" one, else a new descriptor holding descriptor.Name. For example, with
            // Settings.Language "German" and only an English entry, the English text is used. If
            // several entries share a language, the first one wins.
            TranslationDescriptor translationDescriptor = descriptor.Translations.FirstOrDefault(t => t.Language == Settings.Language) ?? (descriptor.Translations.FirstOrDefault(t => t.Language == "English") ?? new TranslationDescriptor { Translation = descriptor.Name });
            // Hinges start on the Left and switch to the Right only when the descriptor allows
            // changing them.
            HingesDirections hingesDirection = HingesDirections.Left;
            if (descriptor.CanChangeHinges)
            {
                hingesDirection = HingesDirections.Right;
            }

            // Only doors get a detected movement; every other opening type keeps none.
            DoorTransformationType doorTransformationType = DoorTransformationType.none;
            if (descriptor.OpeningType == OpeningType.Door)
            {
                // Detection returns Rotate if any element at any depth has a rotate
                // transformation, and Unknown otherwise, including for translate-only doors.
                doorTransformationType = DetectTransformationType(descriptor.Elements);
            }

            // Width, height and depth are read as millimetres. Thickness and mounting depth come
            // from Settings rather than from the descriptor. The element lists are still empty at
            // this point and are filled by the loop below.
            ConstructiveAperture result = new ConstructiveAperture(new ConstructiveAperture.ApertureMetadata(descriptor.Name, translationDescriptor.Translation), descriptor.OpeningType, Distance.FromMM((float)descriptor.SizeDescriptor.FixedWidth), Distance.FromMM((float)descriptor.SizeDescriptor.FixedHeight), Distance.FromMM((float)descriptor.SizeDescriptor.Depth), descriptor.CanChangeHinges, descriptor.CanChangeDirection, Settings.DefaultApertureThickness, Settings.DefaultApertureMountingDepth, hingesDirection, doorTransformationType);
            
            foreach (var element in descriptor.Elements)
            {
                // A null parent element marks each of these as a root element, so AddElement adds
                // them to result.Elements in descriptor order.
                AddElement(element, result, null, descriptor);
            }

            return result;
        }

        /// <summary>
        /// Adds the element to result aperture and vice versa
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="parentAperture">The parent aperture.</param>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="apertureDescriptor">The aperture descriptor.</param>
        private static void AddElement(ElementDescriptor d, ConstructiveAperture parentAperture, ConstructiveElement parentElement, ApertureDescriptor apertureDescriptor)
        {
            // The parent is passed in for the new element's own use. The element itself is
            // attached to that parent only at the end of this method, after all of its children
            // are done.
            ConstructiveElement element = ConvertElement(d, parentAperture, parentElement, apertureDescriptor);

            // Fill Aditional Properties
            element.SetIsTransformable(d.IsTransformable);
            element.SetDestinationOrientation(d.DestinationOrientation);

            // The relative width becomes 100 only when both the relative and the absolute widths
            // are within 1e-05 of zero. For example, WidthRel 0 with WidthAbs 0 gives 100, while
            // WidthRel 0 with WidthAbs 250 keeps 0 and relies on the 250 mm absolute width.
            var widthRel = (float)(Math.Abs(d.WidthRel) < 1e-05 && Math.Abs(d.WidthAbs) < 1e-05 ? 100.0f : d.WidthRel);
            var heightRel = (float)(Math.Abs(d.HeightRel) < 1e-05 && Math.Abs(d.HeightAbs) < 1e-05 ? 100.0f : d.HeightRel);
            // Every absolute value is converted from millimetres, and every relative value is
            // passed on as a float. The arguments go in pairs: edge shift, X shift, Y shift,
            // width, height and normal shift.
            element.SetLayout(new ElementLayout(Distance.FromMM((float)d.EdgeShiftAll), (float)d.ShiftXRel, Distance.FromMM((float)d.ShiftXAbs), (float)d.ShiftYRel, Distance.FromMM((float)d.ShiftYAbs), widthRel, Distance.FromMM((float)d.WidthAbs), heightRel, Distance.FromMM((float)d.HeightAbs), (float)d.ShiftNormalRel, Distance.FromMM((float)d.ShiftNormalAbs)));
            // Each child is built and added to this element's ChildElements before this element
            // joins its own parent. The recursion goes as deep as the descriptor tree does.
            foreach (var elementDescriptor in d.ChildElements)
            {
                AddElement(elementDescriptor, parentAperture, element, apertureDescriptor);
            }

            // Nesting is handled here: only root elements go into the aperture's list, and nested
            // ones go into their parent element's list.
            if (parentElement != null)
            {
                parentElement.ChildElements.Add(element);
            }
            else
            {
                parentAperture.Elements.Add(element);
            }
        }

        /// <summary>
        /// Detects the type of the transformation applied to elements list.
        /// </summary>
        /// <param name="d">The d.</param>
        private static DoorTransformationType DetectTransformationType(IEnumerable<ElementDescriptor> d)
        {
            // The search is depth-first and returns at the first rotate transformation it finds,
            // so the rest of the tree is skipped.
            foreach (ElementDescriptor elementDescriptor in d)
            {
                if (elementDescriptor.Transformation is RotateTransformDescriptor)
                {
                    return DoorTransformationType.Rotate;
                }

                // The recursive call returns only Rotate or Unknown, so checking for Rotate is
                // enough to pass a nested hit upward.
                if (DetectTransformationType(elementDescriptor.ChildElements) == DoorTransformationType.Rotate)
                {
                    return DoorTransformationType.Rotate;
                }
            }

            // Unknown, not none, marks a door with no rotation anywhere, including one with no
            // elements.
            return DoorTransformationType.Unknown;
        }

        /// <summary>
        /// Converts the element.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="parentAperture">The parent aperture.</param>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="apertureDescriptor">The aperture descriptor.</param>
        /// <exception cref="System.NotImplementedException">The element type is not supported.</exception>
        private static ConstructiveElement ConvertElement(ElementDescriptor descriptor, ConstructiveAperture parentAperture, ConstructiveElement parentElement, ApertureDescriptor apertureDescriptor)
        {
            // Each case casts the descriptor to the subclass that matches its ElementType. A
            // descriptor whose runtime type does not match its ElementType throws
            // InvalidCastException. Types without a case, such as Sanitary and SanitaryAnimated,
            // reach the default and throw NotImplementedException.
            switch (descriptor.ElementType)
            {
                case ConstructiveElementType.DoubleSidedFrame:
                    {
                        DoubleSideFrameDescriptor d = (DoubleSideFrameDescriptor)descriptor;
                        // An unparsable profile shape throws here. An unknown material ID, by
                        // contrast, gives a null material that is passed into the element's
                        // constructor.
                        IndexedShape shape = ConvertShape(d.ProfileShape);
                        Material innerMaterial = GetMaterial(d.InnerMaterialID, apertureDescriptor);
                        Material outerMaterial = GetMaterial(d.OuterMaterialID, apertureDescriptor);
                        // BottomFrame is set to true in the descriptor's constructor, so a
                        // descriptor without the attribute keeps a bottom frame.
                        bool hasBottom = d.BottomFrame;
                        return new DoubleSideFrameElement(parentAperture, parentElement, shape, innerMaterial, outerMaterial, Distance.FromMM((float)d.FrameWidthAbs), (float)d.FrameWidthRel, Distance.FromMM((float)d.FrameThicknessAbs), (float)d.FrameThicknessRel, hasBottom);
                    }
                case ConstructiveElementType.SingleProfile:
                    {
                        SingleProfileDescriptor d = (SingleProfileDescriptor)descriptor;
                        IndexedShape shape = ConvertShape(d.Profile);
                        Material material = GetMaterial(d.MaterialID, apertureDescriptor);
                        double profileWidth = d.ProfileWidth;
                        double profileThickness = d.ProfileThickness;
                        double shiftZ = d.ShiftZ;
                        double shiftZRel = d.ShiftZRel;
                        
                        // Rotation
                        Float3 rotation = d.Rotation.GetPoint3D();

                        // Length
                        var widthRel = d.Length.WidthRelative;
                        var heightRel = d.Length.HeightRelative;
                        var lengthAbs = d.Length.LengthAbsolute;
                        return new SingleProfileElement(
                            parentAperture, 
                            parentElement,
                            rotation,
                            Distance.FromMM((float)shiftZ),
                            (float)shiftZRel,
                            (float)widthRel,
                            (float)heightRel,
                            Distance.FromMM((float)lengthAbs),
                            shape, 
                            material, 
                            Distance.FromMM((float)profileWidth), 
                            Distance.FromMM((float)profileThickness));
                    }

                case ConstructiveElementType.ProfileFrame:
                    FrameElementDescriptor d1 = (FrameElementDescriptor)descriptor;
                    Material material1 = GetMaterial(d1.MaterialID, apertureDescriptor);
                    IndexedShape profileShape1 = ConvertShape(d1.ProfileShape);
                    FrameElement element = new FrameElement(parentAperture, parentElement, profileShape1, material1);
                    return element;
                case ConstructiveElementType.Glass:
                    GlassElementDescriptor d3 = (GlassElementDescriptor)descriptor;
                    Material material3 = GetMaterial(d3.MaterialID, apertureDescriptor);
                    // Thickness is the whole glass pack and GlassThickness is a single pane.
                    // GlassNumber is passed through unchanged as the pane count.
                    GlassElement glassElement = new GlassElement(parentAperture, parentElement, material3, Distance.FromMM((float)d3.Thickness), d3.GlassNumber, Distance.FromMM((float)d3.GlassThickness));
                    return glassElement;
                case ConstructiveElementType.Handle:
                    HandleElementDescriptor d4 = (HandleElementDescriptor)descriptor;
                    // HandleID is a uint. Values above int.MaxValue turn negative in this cast
                    // under the default unchecked context.
                    HandleElement handleElement = new HandleElement(parentAperture, parentElement, (int)d4.HandleID);
                    return handleElement;
                case ConstructiveElementType.HorizontalProfile:
                    HorizontalProfileDescriptor d5 = (HorizontalProfileDescriptor)descriptor;
                    // Only Length is converted from millimetres. TransformY and TransformZ are
                    // passed through as plain floats.
                    HorizontalProfileElement horizontalProfile = new HorizontalProfileElement(parentAperture, parentElement, ConvertShape(d5.ProfileShape), Distance.FromMM((float)d5.Length), (float)d5.TransformY, (float)d5.TransformZ, GetMaterial(d5.MaterialID, apertureDescriptor));
                    return horizontalProfile;
                case ConstructiveElementType.RubberSealant:
                    RubberElementDescriptor d6 = (RubberElementDescriptor)descriptor;
                    Material material6 = GetMaterial(d6.MaterialID, apertureDescriptor);
                    IndexedShape profileShape = ConvertShape(d6.ProfileShape);
                    RubberSealantElement rs = new RubberSealantElement(parentAperture, parentElement, material6, profileShape, Distance.FromMM((float)d6.ProfileWidth), Distance.FromMM((float)d6.ProfileThickness));
                    return rs;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Converts the shape.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <exception cref="System.InvalidOperationException">Can't parse provided shape!</exception>
        private static IndexedShape ConvertShape(string shape)
        {
            // A null result means the string could not be parsed. Turning it into an exception
            // means callers never receive a null shape.
            IndexedShape result = IndexedShape.TryParseFromString(shape);
            if (result != null)
            {
                return result;
            }

            throw new InvalidOperationException("Can't parse provided shape!");
        }

        /// <summary>
        /// Gets the material.
        /// </summary>
        /// <param name="materialID">The material ID.</param>
        private static Material GetMaterial(int materialID, ApertureDescriptor descriptor)
        {
            // The search is a linear scan, and the first material with a matching ID wins if IDs
            // repeat.
            foreach (var md in descriptor.Materials)
            {
                if (materialID == md.MaterialID)
                {
                    // Match!
                    return new Material() { Boolean = { ["core_material"] = true }, String = { ["preset"] = md.Template.ToUpper(CultureInfo.InvariantCulture) } };
                }
            }

            // An ID that matches no material returns null instead of throwing.
            return null;
        }
    }
}
