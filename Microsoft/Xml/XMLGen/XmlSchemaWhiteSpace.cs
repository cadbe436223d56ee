/*
 * XML Schema whiteSpace values 0–2; a default value is Preserve.
 */
namespace Microsoft.Xml.XMLGen
{
    internal enum XmlSchemaWhiteSpace
    {
        Preserve,
        Replace,
        Collapse
    }
}
