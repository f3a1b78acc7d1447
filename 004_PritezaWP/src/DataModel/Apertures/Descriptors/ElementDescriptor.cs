namespace Priteza.WP.DataModel.Apertures.Descriptors
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Describes aperture element: it's orientation, data and layout.
    /// </summary>
    [Serializable]
    [XmlRoot("ElementDescriptor")]
    [XmlInclude(typeof(SingleProfileDescriptor))]
    [XmlInclude(typeof(DoubleSideFrameDescriptor))]
    [XmlInclude(typeof(GlassElementDescriptor))]
    [XmlInclude(typeof(FrameElementDescriptor))]
    [XmlInclude(typeof(HandleElementDescriptor))]
    [XmlInclude(typeof(HorizontalProfileDescriptor))]
    [XmlInclude(typeof(RubberElementDescriptor))]
    [XmlInclude(typeof(SanitaryElementDescriptor))]
    [XmlInclude(typeof(SanitaryAnimatedElementDescriptor))]
    public class ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementDescriptor"/> class.
        /// </summary>
        public ElementDescriptor()
        {
            // ChildElements starts as an empty list so the converter can iterate it without a null
            // check when XML has no ChildElements array.
            this.ChildElements = new List<ElementDescriptor>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementDescriptor"/> class.
        /// </summary>
        /// <param name="elementType">Type of the element.</param>
        /// <param name="name">The name.</param>
        public ElementDescriptor(Shared.DataModel.Apertures.ConstructiveElementType elementType, string name)
            : this()
        {
            // The element type chosen here decides which cast the converter applies, so it must
            // match the runtime class of the descriptor.
            this.ElementType = elementType;
            this.Name = name;
        }

        /// <summary>
        /// Gets or sets the (logical) type of the element.
        /// </summary>
        [XmlAttribute("ElementType")]
        public Shared.DataModel.Apertures.ConstructiveElementType ElementType { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Nested elements (if any).
        /// </summary>
        [XmlArray("ChildElements")]
        [XmlArrayItem("ElementDescriptor")]
        public List<ElementDescriptor> ChildElements { get; set; }

        /// <summary>
        /// Destination orientation as defined in corresponding generator file name
        /// </summary>
        [XmlAttribute("DestinationOrientation")]
        public string DestinationOrientation { get; set; }

        /// <summary>
        /// Determines if element should be operated possibly clip-off
        /// </summary>
        [XmlAttribute("IsTransformable")]
        public bool IsTransformable { get; set; }

        /// <summary>
        /// Describes element transformation
        /// </summary>
        [XmlElement("Transformation")]
        public TransformationDescriptor Transformation { get; set; }

        /// <summary>
        /// Shift from external aperture surface by both 
        /// inner and outer normals
        /// </summary>
        [XmlAttribute("EdgeShiftAll")]
        public double EdgeShiftAll { get; set; }

        /// <summary>
        /// Element overall offset from parent's placement point - relative
        /// </summary>
        [XmlAttribute("ShiftXRel")]
        public double ShiftXRel { get; set; }

        /// <summary>
        /// Element overall offset from parent's placement point - absolute
        /// </summary>
        [XmlAttribute("ShiftXAbs")]
        public double ShiftXAbs { get; set; }

        /// <summary>
        /// Element overall offset from parent's placement point - relative
        /// </summary>
        [XmlAttribute("ShiftYRel")]
        public double ShiftYRel { get; set; }

        /// <summary>
        /// Element overall offset from parent's placement point- absolute
        /// </summary>
        [XmlAttribute("ShiftYAbs")]
        public double ShiftYAbs { get; set; }

        /// <summary>
        /// Same as above, but outwards-only (useful for drawer handles)
        /// </summary>
        [XmlAttribute("ShiftNormalRel")]
        public double ShiftNormalRel { get; set; }

        /// <summary>
        /// Same as above, but outwards-only (useful for drawer handles)
        /// </summary>
        [XmlAttribute("ShiftNormalAbs")]
        public double ShiftNormalAbs { get; set; }

        /// <summary>
        /// Element overall width - relative
        /// </summary>
        [XmlAttribute("WidthRel")]
        public double WidthRel { get; set; }

        /// <summary>
        /// Element overall width - absolute
        /// </summary>
        [XmlAttribute("WidthAbs")]
        public double WidthAbs { get; set; }

        /// <summary>
        /// Element overall height - relative
        /// </summary>
        [XmlAttribute("HeightRel")]
        public double HeightRel { get; set; }

        /// <summary>
        /// Element overall height - absolute
        /// </summary>
        [XmlAttribute("HeightAbs")]
        public double HeightAbs { get; set; }
    }
    
    /// <summary>
    /// Descrybe frame element with it's parameters.
    /// </summary>

    [Serializable]
    [XmlRoot("FrameElementDescriptor")]
    public sealed class FrameElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameElementDescriptor"/> class.
        /// </summary>
        public FrameElementDescriptor()
        {
            // Frame descriptors always report Frame, which makes the converter cast them to
            // FrameElementDescriptor; changing this value breaks that cast.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.ProfileFrame;
        }

        /// <summary>
        /// Gets or sets the inner material ID.
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Dwx-shape the element was built on.
        /// </summary>
        [XmlElement("ProfileShape")]
        public string ProfileShape { get; set; }
    }

    /// <summary>
    /// Defines glasstopper element descriptor. Can be used for glass doors creation.
    /// </summary>
    [Serializable]
    [XmlRoot("GlassElementDescriptor")]
    public class GlassElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlassElementDescriptor"/> class.
        /// </summary>
        public GlassElementDescriptor()
        {
            // The converter reads MaterialID, Thickness, GlassNumber and GlassThickness only when
            // ElementType is Glass, so subclasses that change this type lose that handling.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.Glass;
        }

        /// <summary>
        /// Gets or sets the glass material ID.
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Gets or sets the number of glasses.
        /// </summary>
        [XmlAttribute("GlassNumber")]
        public byte GlassNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the single-glass thickness.
        /// </summary>
        [XmlAttribute("GlassThickness")]
        public double GlassThickness { get; set; }
        
        /// <summary>
        /// Gets or sets the glasspaket's thickness.
        /// </summary>
        [XmlAttribute("Thickness")]
        public double Thickness { get; set; }
    }
    
    /// <summary>
    /// Describes handle element with it's parameters.
    /// </summary>

    [Serializable]
    [XmlRoot("HandleElementDescriptor")]
    public sealed class HandleElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HandleElementDescriptor"/> class.
        /// </summary>
        public HandleElementDescriptor()
        {
            // Handle descriptors are converted by casting HandleID from uint to int, so IDs above
            // int.MaxValue wrap to negative numbers.
            ElementType = Shared.DataModel.Apertures.ConstructiveElementType.Handle;
        }

        /// <summary>
        /// Gets or sets the handle identifier.
        /// </summary>
        /// <value>The handle identifier.</value>
        [XmlAttribute("HandleID")]
        public uint HandleID { get; set; }
    }

    /// <summary>
    /// Describes horizontal profile element with it's parameters.
    /// </summary>
    [Serializable]
    [XmlRoot("HorizontalProfileDescriptor")]
    public sealed class HorizontalProfileDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalProfileDescriptor"/> class.
        /// </summary>
        public HorizontalProfileDescriptor()
        {
            // HorizontalProfile makes the converter use Length, TransformY, TransformZ, MaterialID
            // and ProfileShape; the shape must parse or conversion throws.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.HorizontalProfile;
        }

        /// <summary>
        /// Gets or sets the inner material ID.
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Length of profile.
        /// </summary>
        [XmlAttribute("Length")]
        public double Length { get; set; }

        /// <summary>
        /// Y transformation.
        /// </summary>
        [XmlAttribute("TransformY")]
        public double TransformY { get; set; }

        /// <summary>
        /// Z transformation.
        /// </summary>
        [XmlAttribute("TransformZ")]
        public double TransformZ { get; set; }

        /// <summary>
        /// dwx-shape the element is built on.
        /// </summary>
        [XmlElement("ProfileShape")]
        public string ProfileShape { get; set; }
    }

    /// <summary>
    /// Describes material instance for Materials Instances DB storing
    /// this is important for system for various variations and templates
    /// related to usage
    /// </summary>
    [Serializable]
    [XmlRoot("MaterialDescription")]
    public class MaterialDescription
    {
        /// <summary>
        /// Material identifier
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Template it belongs to
        /// </summary>
        [XmlAttribute("Template")]
        public string Template { get; set; }

        /// <summary>
        /// Contains Json-data of Priteza.WP.Shared.Geometry.Material
        /// </summary>
        [XmlElement("MaterialData")]
        public string MaterialData { get; set; }
    }

    /// <summary>
    /// Describes how 3D-plane is raised up according to XYZ coordinates
    /// </summary>
    [Serializable]
    [XmlRoot("PlaneOrientationDescriptor")]
    public sealed class PlaneOrientationDescriptor
    {
    }

    /// <summary>
    /// Describes 3D-point (absoluute or relative)
    /// </summary>
    [Serializable]
    [XmlRoot("Point3DDescriptor")]
    public sealed class Point3DDescriptor
    {
        /// <summary>
        /// X-coordinate
        /// </summary>
        [XmlAttribute("X")]
        public double X { get; set; }

        /// <summary>
        /// Y-coordinate
        /// </summary>
        [XmlAttribute("Y")]
        public double Y { get; set; }

        /// <summary>
        /// Z-coordinate
        /// </summary>
        [XmlAttribute("Z")]
        public double Z { get; set; }

        /// <summary>
        /// Returns Float3 object corresponding to the point
        /// </summary>
        /// <returns>3D-vector</returns>
        public GalmeRel.Float3 GetPoint3D()
        {
            // Coordinates are narrowed from double to float, so precision beyond float range or
            // digits is lost, e.g. 0.1 becomes roughly 0.100000001.
            return new GalmeRel.Float3((float)this.X, (float)this.Y, (float)this.Z);
        }
    }

    /// <summary>
    /// Describes how profile length is calculated
    /// </summary>
    [Serializable]
    [XmlRoot("ProfileLengthDescriptor")]
    public sealed class ProfileLengthDescriptor
    {
        /// <summary>
        /// Width relative
        /// </summary>
        [XmlAttribute("WidthRelative")]
        public double WidthRelative { get; set; }

        /// <summary>
        /// Height relative
        /// </summary>
        [XmlAttribute("HeightRelative")]
        public double HeightRelative { get; set; }

        /// <summary>
        /// Lebgth absolute
        /// </summary>
        [XmlAttribute("LengthAbsolute")]
        public double LengthAbsolute { get; set; }
    }

    /// <summary>
    /// Describes rotation transform
    /// </summary>
    [Serializable]
    [XmlRoot("RotateTransformDescriptor")]
    public class RotateTransformDescriptor : TransformationDescriptor
    {
        /// <summary>
        /// location point - absolute
        /// </summary>
        [XmlElement("LocationPointAbs")]
        public Point3DDescriptor LocationPointAbs { get; set; }

        /// <summary>
        /// location point - relative
        /// </summary>
        [XmlElement("LocationPointRel")]
        public Point3DDescriptor LocationPointRel { get; set; }

        /// <summary>
        /// Rotation vector
        /// </summary>
        [XmlElement("RotationVector")]
        public Point3DDescriptor RotationVector { get; set; }

        /// <summary>
        /// Minimal rotation angle
        /// </summary>
        [XmlAttribute("MinAngle")]
        public double MinAngle { get; set; }

        /// <summary>
        /// Maximal rotation angle
        /// </summary>
        [XmlAttribute("MaxAngle")]
        public double MaxAngle { get; set; }

        /// <summary>
        /// Length of movable part - relative
        /// </summary>
        [XmlAttribute("MovablePartLengthRel")]
        public double MovablePartLengthRel { get; set; }

        /// <summary>
        /// Length of movable part - absolute
        /// </summary>
        [XmlAttribute("MovablePartLengthAbs")]
        public double MovablePartLengthAbs { get; set; }
    }

    /// <summary>
    /// Describes rubber sealant element with it's parameters.
    /// </summary>
    [Serializable]
    [XmlRoot("RubberElementDescriptor")]
    public sealed class RubberElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RubberElementDescriptor"/> class.
        /// </summary>
        public RubberElementDescriptor()
        {
            // The converter casts to this class only under the RubberSealant element type.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.RubberSealant;
        }

        /// <summary>
        /// Gets or sets the inner material ID.
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Profile width.
        /// </summary>
        [XmlAttribute("ProfileWidth")]
        public double ProfileWidth { get; set; }

        /// <summary>
        /// Profile thickness.
        /// </summary>
        [XmlAttribute("ProfileThickness")]
        public double ProfileThickness { get; set; }

        /// <summary>
        /// dwx-shape the element is built on.
        /// </summary>
        [XmlElement("ProfileShape")]
        public string ProfileShape { get; set; }
    }

    /// <summary>
    /// Defines element of sanitary kind in addition with it's opening animation
    /// </summary>
    [Serializable]
    [XmlRoot("SanitaryAnimatedElementDescriptor")]
    public class SanitaryAnimatedElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SanitaryAnimatedElementDescriptor"/> class.
        /// </summary>
        public SanitaryAnimatedElementDescriptor()
        {
            // Sanitary3D has no branch in the converter's switch, so converting a descriptor of
            // this class throws NotImplementedException.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.SanitaryAnimated;
        }

        /// <summary>
        /// Object identifier
        /// </summary>
        [XmlAttribute("ObjectID")]
        public uint ObjectID { get; set; }

        /// <summary>
        /// Base point of turning around (relative point)
        /// </summary>
        [XmlElement("BasePoint")]
        public Point3DDescriptor BasePoint { get; set; }
    }

    /// <summary>
    /// Describes sanitary element with it's parameters.
    /// </summary>
    [Serializable]
    [XmlRoot("SanitaryElementDescriptor")]
    public sealed class SanitaryElementDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SanitaryElementDescriptor"/> class.
        /// </summary>
        public SanitaryElementDescriptor()
        {
            // Sanitary has no branch in the converter's switch, so converting a descriptor of this
            // class throws NotImplementedException.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.Sanitary;
        }

        /// <summary>
        /// Gets or sets the object ID.
        /// </summary>
        /// <value>The object ID.</value>
        [XmlAttribute("ObjectID")]
        public uint ObjectID { get; set; }
    }

    /// <summary>
    /// Describes single profile element with it's parameters.
    /// </summary>

    [Serializable]
    [XmlRoot("SingleProfileDescriptor")]
    public class SingleProfileDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleProfileDescriptor"/> class.
        /// </summary>
        public SingleProfileDescriptor()
        {
            // SingleProfile makes the converter read Rotation and Length directly, so both child
            // elements must be present in the XML or conversion fails on null.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.SingleProfile;
        }

        /// <summary>
        /// Gets or sets the shape of profile.
        /// </summary>
        [XmlElement("Profile")]
        public string Profile { get; set; }

        /// <summary>
        /// Profile length description
        /// </summary>
        [XmlElement("Length")]
        public ProfileLengthDescriptor Length { get; set; }

        /// <summary>
        /// Gets or sets the inner material ID.
        /// </summary>
        [XmlAttribute("MaterialID")]
        public int MaterialID { get; set; }

        /// <summary>
        /// Gets or sets the width of profile.
        /// </summary>
        [XmlAttribute("ProfileWidth")]
        public double ProfileWidth { get; set; }

        /// <summary>
        /// Gets or sets profile thickness.
        /// </summary>
        [XmlAttribute("ProfileThickness")]
        public double ProfileThickness { get; set; }

        /// <summary>
        /// Profile rotations in 3D-space
        /// </summary>
        [XmlElement("Rotation")]
        public Point3DDescriptor Rotation { get; set; }

        /// <summary>
        /// Shift in local Z-coordinate
        /// </summary>
        [XmlAttribute("ShiftZ")]
        public double ShiftZ { get; set; }

        /// <summary>
        /// Same as above but in relative amount
        /// </summary>
        [XmlAttribute("ShiftZRel")]
        public double ShiftZRel { get; set; }
    }

    /// <summary>
    /// Describes aperture's element transformation
    /// </summary>
    [Serializable]
    [XmlRoot("TransformationDescriptor")]
    [XmlInclude(typeof(RotateTransformDescriptor))]
    [XmlInclude(typeof(TranslateTransformDescriptor))]
    public class TransformationDescriptor
    {
    }

    /// <summary>
    /// Shifting descriptor
    /// </summary>
    [Serializable]
    [XmlRoot("TranslateTransformDescriptor")]
    public sealed class TranslateTransformDescriptor : TransformationDescriptor
    {
        /// <summary>
        /// Shifting vector
        /// </summary>
        [XmlElement("ShiftVector")]
        public Point3DDescriptor ShiftVector { get; set; }
        
        /// <summary>
        /// Maximal shift relative
        /// </summary>
        [XmlAttribute("MaxShiftRel")]
        public double MaxShiftRel { get; set; }

        /// <summary>
        /// Maximal shift absolute
        /// </summary>
        [XmlAttribute("MaxShiftAbs")]
        public double MaxShiftAbs { get; set; }
    }

    /// <summary>
    /// Allows to describe translation for current data-object
    /// </summary>
    [Serializable]
    [XmlRoot("TranslationDescriptor")]
    public class TranslationDescriptor
    {
        /// <summary>
        /// Gets or sets the supported language.
        /// </summary>
        [XmlAttribute("Language")]
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the translation key.
        /// </summary>
        [XmlAttribute("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the translation.
        /// </summary>
        [XmlAttribute("Translation")]
        public string Translation { get; set; }
    }
}
