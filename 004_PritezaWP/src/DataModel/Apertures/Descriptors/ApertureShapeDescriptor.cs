/*
 * Holds an aperture shape read from XML: the shape type as an attribute and the shape data as the
 * plain text of a ShapeDescriptor element.
 */
using System.Xml.Serialization;

namespace Priteza.WP.DataModel.Apertures.Descriptors
{
    [XmlRoot("ApertureShapeDescriptor")]
    public sealed class ApertureShapeDescriptor
    {
        public ApertureShapeDescriptor()
        {

        }

        [XmlAttribute("OpeningShapeType")]
        public OpeningShapeType OpeningShapeType { get; set; }

        [XmlElement("ShapeDescriptor")]
        public string ShapeDescriptor { get; set; }
    }
}
