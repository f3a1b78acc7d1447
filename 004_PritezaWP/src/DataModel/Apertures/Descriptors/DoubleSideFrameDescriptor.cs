namespace Priteza.WP.DataModel.Apertures.Descriptors
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Descrybe double-side frame element with it's parameters.
    /// </summary>

    [Serializable]
    [XmlRoot("FrameElementDescriptor")]
    public sealed class DoubleSideFrameDescriptor : ElementDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleSideFrameDescriptor"/> class.
        /// </summary>
        public DoubleSideFrameDescriptor()
        {
            // BottomFrame defaults to true, so XML that omits the BottomFrame attribute still
            // yields a frame with a bottom part; an explicit false is needed to drop it.
            this.BottomFrame = true;
            // ElementType is fixed here because the converter switches on it and casts to this
            // class; a descriptor of this type with any other ElementType would be converted along
            // a different branch.
            this.ElementType = Shared.DataModel.Apertures.ConstructiveElementType.DoubleSidedFrame;
        }

        /// <summary>
        /// Gets or sets the inner material ID.
        /// </summary>
        [XmlAttribute("InnerMaterialID")]
        public int InnerMaterialID { get; set; }

        /// <summary>
        /// Gets or sets the outer material ID.
        /// </summary>
        [XmlAttribute("OuterMaterialID")]
        public int OuterMaterialID { get; set; }

        /// <summary>
        /// Absolute width of the frame.
        /// </summary>
        [XmlAttribute("FrameWidthAbs")]
        public double FrameWidthAbs { get; set; }

        /// <summary>
        /// Relative width of the frame.
        /// </summary>
        [XmlAttribute("FrameWidthRel")]
        public double FrameWidthRel { get; set; }

        /// <summary>
        /// Absolute thinkness of the frame.
        /// </summary>
        [XmlAttribute("FrameThicknessAbs")]
        public double FrameThicknessAbs { get; set; }

        /// <summary>
        /// Relative thinkness of the frame.
        /// </summary>
        [XmlAttribute("FrameThicknessRel")]
        public double FrameThicknessRel { get; set; }

        /// <summary>
        /// Dwx-shape the element was built on.
        /// </summary>
        [XmlElement("ProfileShape")]
        public string ProfileShape { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [bottom frame].
        /// </summary>
        /// <value><c>true</c> if [bottom frame]; otherwise, <c>false</c>.</value>
        [XmlAttribute("BottomFrame")]
        public bool BottomFrame { get; set; }
    }
}
