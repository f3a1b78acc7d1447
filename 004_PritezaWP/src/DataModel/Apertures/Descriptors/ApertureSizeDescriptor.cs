/*
 * Holds an aperture's size and opening options as read from XML: fixed width and height, depth,
 * mounting height, opening and hinge directions, and a nested shape descriptor. ApertureDescriptor
 * holds one in its SizeDescriptor element.
 */
using System.Xml.Serialization;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.DataModel.Apertures.Descriptors
{
    [XmlRoot("ApertureSizeDescriptor")]
    public class ApertureSizeDescriptor
    {
        /// <summary>
        /// MountingHeight starts at -1 and keeps it when the XML lacks that attribute, whereas the
        /// other numeric properties stay at 0.
        /// </summary>
        public ApertureSizeDescriptor()
        {
            MountingHeight = -1;
        }

        [XmlAttribute("FixedWidth")]
        public double FixedWidth { get; set; }

        [XmlAttribute("FixedHeight")]
        public double FixedHeight { get; set; }

        [XmlAttribute("Depth")]
        public double Depth { get; set; }

        [XmlAttribute("MountingHeight")]
        public double MountingHeight { get; set; }

        [XmlAttribute("OpeningDirection")]
        public OpeningDirections OpeningDirection { get; set; }

        [XmlAttribute("HingesDirection")]
        public HingesDirections HingesDirection { get; set; }

        /// <summary>
        /// Read from an element named ShapeDescriptor, so the same element name serves here and, as
        /// text, inside ApertureShapeDescriptor.
        /// </summary>
        [XmlElement("ShapeDescriptor")]
        public ApertureShapeDescriptor ApertureShapeDescriptor { get; set; }
    }
}
