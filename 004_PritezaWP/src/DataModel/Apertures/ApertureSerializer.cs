/*
 * Turns an XML string into an object through XmlSerializer. LoadAperture reads an
 * ApertureDescriptor this way and passes it to DescriptorToApertureConverter, returning the
 * resulting ConstructiveAperture.
 */
using System.IO;
using System.Xml.Serialization;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.DataModel.Apertures
{
    public static class ApertureSerializer
    {
        public static ConstructiveAperture LoadAperture(string data)
        {
            var apertureDescriptor = Open<ApertureDescriptor>(data);
            var aperture = DescriptorToApertureConverter.Parse(apertureDescriptor);
            return aperture;
        }

        private static T Deserialize<T>(StringReader dataIn)
        {
            // The empty default namespace makes the serializer expect and read elements with no
            // XML namespace.
            var serializer = new XmlSerializer(typeof(T), string.Empty);
            var data = serializer.Deserialize(dataIn);
            return (T)data;
        }

        /// <summary>
        /// Works for any type XmlSerializer can handle; malformed XML or a root element not
        /// matching T makes Deserialize throw.
        /// </summary>
        public static T Open<T>(string data)
        {
            var dataIn = new StringReader(data);
            var value = Deserialize<T>(dataIn);
            dataIn.Close();

            return value;
        }
    }
}
