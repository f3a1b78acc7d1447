/*
 * Holds one aperture type as read from XML: opening type, names, thumbnail path, hinge and
 * direction options, size, element, material and translation lists. ApertureSerializer.Open fills
 * it through XmlSerializer, and DescriptorToApertureConverter turns it into a
 * ConstructiveAperture. Scalar properties map to attributes and the lists map to wrapper elements
 * holding named items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Priteza.WP.DataModel.Apertures.Descriptors;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.DataModel.Apertures
{
    [XmlRoot("ApertureDescriptor")]
    [XmlInclude(typeof(ApertureDescriptor))]
    public sealed class ApertureDescriptor
    {
        /// <summary>
        /// XmlSerializer calls this constructor before reading attributes, so a missing
        /// CanChangeHinges attribute leaves it false.
        /// </summary>
        public ApertureDescriptor()
        {
            CanChangeHinges = false;
        }

        [XmlAttribute("OpeningType")]
        public OpeningType OpeningType { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("ThumbnailPath")]
        public string ThumbnailPath { get; set; }

        [XmlAttribute("CanChangeHinges")]
        public bool CanChangeHinges { get; set; }

        [XmlAttribute("CanChangeDirection")]
        public bool CanChangeDirection { get; set; }

        [XmlElement("SizeDescriptor")]
        public ApertureSizeDescriptor SizeDescriptor { get; set; }

        [XmlArray("Elements")]
        [XmlArrayItem("ElementDescriptor")]
        public List<ElementDescriptor> Elements { get; set; }

        [XmlArray("Materials")]
        [XmlArrayItem("MaterialDescription")]
        public List<MaterialDescription> Materials { get; set; }

        [XmlArray("Translations")]
        [XmlArrayItem("TranslationDescriptor")]
        public List<TranslationDescriptor> Translations { get; set; }
    }
}
