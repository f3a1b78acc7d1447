/*
 * Models aperture types as a tree of constructive elements. ConstructiveAperture holds an aperture
 * type's metadata, base dimensions, which settings the user may change, its defaults, and a list
 * of top-level elements. ConstructiveElement is the tree node: it tracks its owning aperture and
 * parent element, an enabled flag that can spread to children, a layout, a transformable flag and
 * a destination orientation parsed from text. The sealed subclasses carry geometry and material
 * data for each element kind and report a ConstructiveElementType. Each Accept calls
 * visitor.Visit(this), and searches walk the tree depth-first, matching either by CLR type or by
 * ElementType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using Priteza.WP.Shared.Geometry;
using GalmeRel.Measurements;
using Priteza.WP.Shared.WebProtocol;
using Shape2D = Priteza.Geom2D.Shapes.Shape;
using System.Runtime.CompilerServices;
using Priteza.WP.Shared.DataModel.Apertures.Elements;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.Geom2D;

namespace Priteza.WP.Shared.DataModel.Apertures
{
	/// <summary>
	/// Describes an aperture type rather than a placed instance. Its settings are readonly fields,
	/// while its element tree is filled afterwards through the Elements list.
	/// </summary>
	public class ConstructiveAperture
	{
        public readonly ApertureMetadata Metadata;

        /// <summary>
        /// Stores width as X, thickness as Y and height as Z, which the BaseWidth, BaseThickness
        /// and BaseHeight properties read back.
        /// </summary>
        public readonly Distance3 BaseScale;

        public readonly bool CanChangeHinges;
        public readonly bool CanChangeOpeningDirection;

        public readonly HingesDirections DefaultHingesDirection;
        public readonly DoorTransformationType DoorTransformationType;

        public readonly Distance DefaultMountingDepth;

        public readonly string Description;

        public readonly OpeningType OpeningType;

        public Distance BaseThickness { get { return BaseScale.Y; } }
        public Distance BaseWidth { get { return BaseScale.X; } }
        public Distance BaseHeight { get { return BaseScale.Z; } }

	    private readonly List<ConstructiveElement> _elements = new List<ConstructiveElement>();

		/// <summary>
		/// BaseScale takes its thickness from defaultThickness; depth is optional and only chooses
		/// the default mounting depth.
		/// </summary>
		public ConstructiveAperture(ApertureMetadata metadata, OpeningType openingType, Distance width, Distance height, Distance? depth, bool canChangeHinges, bool canChangeOpeningDirection, Distance defaultThickness, Distance defaultDepth, HingesDirections defaulHingesDirection, DoorTransformationType transformationType)
        {
            this.Metadata = metadata;
            CanChangeHinges = canChangeHinges;
            CanChangeOpeningDirection = canChangeOpeningDirection;
            BaseScale = new GalmeRel.Measurements.Distance3(width, defaultThickness, height);
            this.OpeningType = openingType;

			// A null depth falls back to defaultDepth, so passing null with some defaultDepth
			// value makes that value the default mounting depth.
			DefaultMountingDepth = (depth != null) ? depth.Value : defaultDepth;
            this.DefaultHingesDirection = defaulHingesDirection;
            this.DoorTransformationType = transformationType;
        }

	    /// <summary>
	    /// Returns the live list, not a copy, so adding or removing here changes the aperture's
	    /// top-level elements directly.
	    /// </summary>
	    public List<ConstructiveElement> Elements { get { return _elements; } }

	    /// <summary>
	    /// Walks the tree depth-first. It adds each top-level element whose runtime type is T or
	    /// derives from T, then that element's matching descendants, so a matching parent comes
	    /// before its matching descendants.
	    /// </summary>
	    public List<T> GetElementsOfType<T>() where T : ConstructiveElement
	    {
	        var ret = new List<T>();
            foreach (var element in Elements)
            {
                var ec = element as T;
                if (ec != null)
                {
                    ret.Add(ec);
                }

                // Descendants are searched even when the element itself does not match, so matches
                // nested under other kinds of element are found too.
                ret.AddRange(element.GetChildElementsOfType<T>());
            }

	        return ret;
	    }

		/// <summary>
		/// Uses the same traversal but matches by ElementType instead of CLR type. sampleElement is
		/// read only for its ElementType, so any instance of the wanted kind works; a null sample
		/// throws NullReferenceException.
		/// </summary>
		public List<ConstructiveElement> GetElementsOfType(ConstructiveElement sampleElement)
		{
            var tmpEleType = sampleElement.ElementType;
            var ret = new List<ConstructiveElement>();
            foreach (var element in Elements)
            {
                if (element.ElementType == tmpEleType)
                {
                    ret.Add(element);
                }

                ret.AddRange(element.GetChildElementsOfType(sampleElement));
            }

            return ret;
		}



        /// <summary>
        /// Identifies the aperture type for previews. identificationName is stored as OrderNumber,
        /// and the manufacturer name and id are fixed strings.
        /// </summary>
        public class ApertureMetadata : IPreviewableMetadata, IPrevievableItem
		{
            public ApertureMetadata(string identificationName, string name)
            {
                this.OrderNumber = identificationName;
            	Name = name;
            }
            
            public string Description { get; private set; }
            public string ManufacturerName { get { return "Priteza apertures"; } }
            public string ManufacturerId { get { return "Priteza apertures"; } }
            public string Name { get; private set; }
            public string OrderNumber { get; private set; }

            #region IPrevievableItem Members

		    /// <summary>
		    /// Pairs the order number with the fixed manufacturer id.
		    /// </summary>
		    public PrevievableItemInfo GetInfo()
		    {
		        return new PrevievableItemInfo(OrderNumber, ManufacturerId);
		    }

		    #endregion
		}
	}

    /// <summary>
    /// Node of an aperture's element tree. Each node holds its own ChildElements list, links to a
    /// parent element and an owning aperture, and an id taken from a counter shared by every
    /// subclass.
    /// </summary>
    public abstract class ConstructiveElement
    {
        /// <summary>
        /// Shared by all element kinds. Each constructor increments it before reading it, so the
        /// first element created gets id 2 and the next gets 3.
        /// </summary>
        private static int m_startingID = 1;
        private readonly int m_id;

        /// <summary>
        /// Leaves ParentAperture and ParentElement null; they can be set later with
        /// SetParentAperture and SetParentElement.
        /// </summary>
        protected ConstructiveElement()
        {
            m_startingID++;
            this.m_id = ConstructiveElement.m_startingID;
            ChildElements = new List<ConstructiveElement>(); 
        }

        /// <summary>
        /// Only stores the two links. It does not add this element to parentElement's
        /// ChildElements; that takes a separate AddChildElement call on the parent.
        /// </summary>
        protected ConstructiveElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement)
        {
            ChildElements = new List<ConstructiveElement>();
            ParentAperture = parentAperture;
            ParentElement = parentElement;

            m_startingID++;
            this.m_id = ConstructiveElement.m_startingID;
        }

        /// <summary>
        /// Each subclass calls visitor.Visit(this), so the visitor receives the overload for its
        /// concrete element type.
        /// </summary>
        public abstract void Accept(IConstructiveElementVisitor visitor);

        public List<ConstructiveElement> ChildElements { get; private set; }

        private bool m_enabled = true;
        /// <summary>
        /// Assigning runs this setter on every child, which repeats it on their children, so the
        /// value reaches the whole subtree. SetEnabled can instead change only this element.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                foreach (var elem in ChildElements)
                {
                    elem.Enabled = m_enabled;
                }
            }
        }

        public bool IsTransformable { get; private set; }

        public ElementLayout Layout { get; private set; }

        public ConstructiveAperture ParentAperture { get; protected set; }

        public ConstructiveElement ParentElement { get; private set; }

        public TransformOrientation DestinationOrientation { get; private set; }

        /// <summary>
        /// Appends without checking for duplicates and without updating the child's ParentElement
        /// or ParentAperture. A null element throws ArgumentNullException.
        /// </summary>
        public void AddChildElement(ConstructiveElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            if (ChildElements == null) ChildElements = new List<ConstructiveElement>();
            ChildElements.Add(element);
        }

        /// <summary>
        /// Removes matching direct children only; children of the kept children are not searched.
        /// </summary>
        public void DeleteChildElementsOfType(ConstructiveElementType eType)
        {
            for (int i = 0; i < ChildElements.Count; i++)
            {
                if (ChildElements[i].ElementType != eType) continue;
                ChildElements.RemoveAt(i);
                // Stepping back after RemoveAt rechecks the index the next element shifted into.
                // For example, deleting Glass from [Glass, Glass, Frame] removes both glasses and
                // keeps Frame; without this step the second Glass would be skipped.
                i--;
            }
        }

        public abstract ConstructiveElementType ElementType { get; }

        /// <summary>
        /// Returns all descendants in depth-first order, each parent before its own children, and
        /// leaves out this element itself. An element with no children gives an empty list.
        /// </summary>
        public List<ConstructiveElement> GetAllChildElements()
        {
            List<ConstructiveElement> ret = new List<ConstructiveElement>();
            foreach (var elem in ChildElements)
            {
                ret.Add(elem);
                ret.AddRange(elem.GetAllChildElements());
            }

            return ret;
        }

        /// <summary>
        /// Uses the same depth-first walk as GetAllChildElements but keeps only elements whose
        /// runtime type is T or derives from T. The recursion continues past elements that do not
        /// match.
        /// </summary>
        public List<T> GetChildElementsOfType<T>() where T : ConstructiveElement
        {
            List<T> ret = new List<T>();
            foreach (var elem in ChildElements)
            {
                var elem2 = elem as T;
                if (elem2 != null)
                    ret.Add(elem2);

                ret.AddRange(elem.GetChildElementsOfType<T>());
            }

            return ret;
        }

		/// <summary>
		/// Matches by the sample's ElementType instead of CLR type. It walks the whole subtree
		/// below this element but does not test this element itself.
		/// </summary>
		public List<ConstructiveElement> GetChildElementsOfType(ConstructiveElement sampleElement)
		{
			List<ConstructiveElement> ret = new List<ConstructiveElement>();
			ConstructiveElementType type = sampleElement.ElementType;
			foreach(var elem in ChildElements)
			{
				if (elem.ElementType == type)
				{
					ret.Add(elem);
				}

				ret.AddRange(elem.GetChildElementsOfType(sampleElement));
			}

			return ret;
		}

        public object GetGeometryWithChildren()
        {
            return null;
        }

        /// <summary>
        /// With setChildren false only this element changes, unlike the Enabled setter; with true
        /// the value is applied down the whole subtree.
        /// </summary>
        public void SetEnabled(bool value, bool setChildren)
        {
			m_enabled = value;
			if (setChildren)
			{
				foreach (ConstructiveElement childElement in ChildElements)
				{
					childElement.SetEnabled(value, setChildren);
				}
			}
        }

        public void SetIsTransformable(bool value)
        {
            IsTransformable = value;
        }

        public void SetLayout(ElementLayout layout)
        {
            Layout = layout;
        }

        /// <summary>
        /// Sets the aperture on this element and, recursively, on every descendant.
        /// </summary>
        public void SetParentAperture(ConstructiveAperture aperture)
        {
            ParentAperture = aperture;
            if (ChildElements != null)
                foreach (var child in ChildElements)
                    child.SetParentAperture(aperture);
        }

        /// <summary>
        /// Sets this element's parent, then makes this element the parent of each direct child. The
        /// recursion repeats this one level down, so every parent link in the subtree is rebuilt to
        /// match the current child lists.
        /// </summary>
        public void SetParentElement(ConstructiveElement element)
        {
            ParentElement = element;
            foreach (var elem in ChildElements)
            {
                elem.SetParentElement(this);
            }
        }

        /// <summary>
        /// Parses the text case-insensitively through ToLowerInvariant. "Left" or "LEFT" gives Left
        /// and "right" gives Right; null, empty or any other text, such as " left" with a leading
        /// space, gives Undefined.
        /// </summary>
        public void SetDestinationOrientation(string destinationOrientation)
        {
            if (string.IsNullOrEmpty(destinationOrientation))
                this.DestinationOrientation = TransformOrientation.Undefined;
            else
                switch (destinationOrientation.ToLowerInvariant())
                {
                    case "left": 
                        this.DestinationOrientation = TransformOrientation.Left; 
                        break;
                    case "right":
                        this.DestinationOrientation = TransformOrientation.Right;
                        break;
                    default:
                        this.DestinationOrientation = TransformOrientation.Undefined;
                        break;
                }
        }

		/// <summary>
		/// Produces text such as "Glass: 5" from the element kind and its counter id.
		/// </summary>
		public override string ToString()
		{
			return ElementType + ": " + m_id;
		}
	}
}

namespace Priteza.WP.Shared.DataModel.Apertures.Elements
{
	/// <summary>
	/// Frame with separate inner and outer materials. Width and thickness are each kept both as an
	/// absolute Distance and as a relative float, and the BottomFrame flag is stored as given.
	/// </summary>
	public sealed class DoubleSideFrameElement : ConstructiveElement
    {
        /// <summary>
        /// Every element constructor passes both parent links to the base constructor, which only
        /// stores them.
        /// </summary>
        public DoubleSideFrameElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, IndexedShape profile, Material innerMaterial, Material outerMaterial, Distance frameWidthAbs, float frameWidthRel, Distance frameThicknessAbs, float frameThicknessRel, bool bottomFrame) : base(parentAperture, parentElement)
        {
            Profile = profile;
            OuterMaterial = outerMaterial;
            InnerMaterial = innerMaterial;
            FrameWidthAbs = frameWidthAbs;
            FrameWidthRel = frameWidthRel;
            FrameThicknessAbs = frameThicknessAbs;
            FrameThicknessRel = frameThicknessRel;
            this.BottomFrame = bottomFrame;
        }

        public bool BottomFrame { get; private set; }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.DoubleSidedFrame; }
        }

        public Distance FrameThicknessAbs { get; private set; }

        public float FrameThicknessRel{ get; private set; }

        public Distance FrameWidthAbs { get; private set; }

        public float FrameWidthRel { get; private set; }

        public Material InnerMaterial { get; private set; }

        public Material OuterMaterial { get; private set; }

        public IndexedShape Profile { get; private set; }
    }

	/// <summary>
	/// Frame made from a single profile; unlike the profile, its Material can be replaced after
	/// construction.
	/// </summary>
	public sealed class FrameElement : ConstructiveElement
    {
        public FrameElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, IndexedShape profile, Material material) : base(parentAperture, parentElement)
        {
            Material = material;
            Profile = profile;
        }

        public IndexedShape Profile { get; private set; }

        public Material Material { get; set; }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.ProfileFrame; }
        }
    }

	/// <summary>
	/// Glass pane data: Thickness and GlassThickness are stored as two separate values, and
	/// GlassNumber is a byte, so its range is 0 to 255.
	/// </summary>
	public sealed class GlassElement : ConstructiveElement
    {
        public GlassElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, Material material, Distance thickness, byte glassNumber, Distance glassThickness) : base(parentAperture, parentElement)
        {
            Thickness = thickness;
            GlassThickness = glassThickness;
            GlassNumber = glassNumber;
            Material = material;
        }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.Glass; }
        }

        public byte GlassNumber { get; private set; }

        public Distance GlassThickness { get; private set; }

        public Material Material { get; set; }

        public Distance Thickness { get; private set; }
    }

	/// <summary>
	/// Carries only an integer handle id beyond the tree links.
	/// </summary>
	public sealed class HandleElement : ConstructiveElement
    {
        public HandleElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, int handleID) : base(parentAperture, parentElement)
        {
            this.HandleID = handleID;
        }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.Handle; }
        }

        public int HandleID { get; private set; }
    }

	/// <summary>
	/// Profile with a Length and with Y and Z transform values stored as plain floats; Profile and
	/// Material stay settable.
	/// </summary>
	public sealed class HorizontalProfileElement : ConstructiveElement
    {
        public HorizontalProfileElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, IndexedShape profile, Distance length, float transformY, float transformZ, Material material) : base(parentAperture, parentElement)
        {
            Profile = profile;
            Length = length;
            TransformY = transformY;
            TransformZ = transformZ;
            Material = material;
        }

        public Distance Length { get; private set; }

        public float TransformY { get; private set; }

        public float TransformZ { get; private set; }

        public IndexedShape Profile { get; set; }

        public Material Material { get; set; }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.HorizontalProfile; }
        }
    }

	/// <summary>
	/// Width and Thickness are public fields, so they can be changed freely, unlike the read-only
	/// Profile.
	/// </summary>
	public sealed class RubberSealantElement : ConstructiveElement
    {
        public RubberSealantElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, Material material, IndexedShape profile, Distance width, Distance thickness) : base(parentAperture, parentElement)
        {
            Material = material;
            Profile = profile;
            Width = width;
            Thickness = thickness;
        }

        public IndexedShape Profile { get; private set; }

        public Material Material { get; set; }

        public Distance Width;

        public Distance Thickness;

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.RubberSealant; }
        }
    }

	/// <summary>
	/// Profile placed by a rotation, an absolute and a relative Z shift, a relative width and
	/// height, and an absolute length. These placement values stay settable, while the profile,
	/// material and profile dimensions are fixed at construction.
	/// </summary>
	public sealed class SingleProfileElement : ConstructiveElement
    {
        public SingleProfileElement(ConstructiveAperture parentAperture, ConstructiveElement parentElement, Float3 rotation, Distance shiftZ, float shiftZRelative, float widthRel, float heightRel, Distance lengthAbs, IndexedShape profile, Material material, Distance profileWidth, Distance profileThickness) : base(parentAperture, parentElement)
        {
            Rotation = rotation;
            ShiftZ = shiftZ;
            ShiftZRelative = shiftZRelative;
            WidthRelative = widthRel;
            HeightRelative = heightRel;
            this.LengthAbs = lengthAbs;
            this.Profile = profile;
            this.Material = material;
            this.ProfileWidth = profileWidth;
            this.ProfileThickness = profileThickness;
        }

        public override void Accept(IConstructiveElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override ConstructiveElementType ElementType
        {
            get { return ConstructiveElementType.SingleProfile; }
        }

        public float HeightRelative{get; set;}

        public Distance LengthAbs { get; set; }

        public Material Material { get; private set; }

        public IndexedShape Profile { get; private set; }

        public Distance ProfileThickness { get; private set; }

        public Distance ProfileWidth { get; private set; }

        public Float3 Rotation{get; set;}

        public Distance ShiftZ{get; set;}

        public float ShiftZRelative{get; set;}

        public float WidthRelative{get; set;}
    }
}
