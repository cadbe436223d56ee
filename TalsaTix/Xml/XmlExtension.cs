/*
 * Wraps XmlSerializer for round trips between objects and XML strings, building the serializer for
 * the type argument T rather than the runtime type.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
namespace TalsaTix.Xml
{
    public static class XmlExtension
    {

        /// <summary>
        /// A null value gives an empty string; otherwise the result is the text written to a
        /// StringWriter, indented when asked.
        /// </summary>
        public static string Serialize<T>(T value, bool indent = false, Encoding encoding = null)
        {
            if (value == null) return string.Empty;
            if (encoding == null) encoding = Encoding.UTF8;

            var xmlserializer = new XmlSerializer(typeof(T));

            using (var stringWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = indent, Encoding = encoding }))
            {
                xmlserializer.Serialize(xmlWriter, value);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// A null string gives null; the result is typed object and the caller must cast it, while
        /// malformed XML surfaces as the serializer's exception.
        /// </summary>
        public static object Deserialize<T>(string value, bool indent = false, Encoding encoding = null)
        {
            if (value == null) return null;
            if (encoding == null) encoding = Encoding.UTF8;

            var xmlserializer = new XmlSerializer(typeof(T));

            using (var stringReader = new StringReader(value))
            {
                return xmlserializer.Deserialize(stringReader);
            }
        }

    }
}
