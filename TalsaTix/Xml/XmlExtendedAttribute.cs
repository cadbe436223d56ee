/*
 * Attribute node that reports its own path relative to the document. When it has not been
 * validated, it borrows schema info from the node at the same unindexed path in the owner
 * document's sample. The casts require the owner element and owner document to be the extended
 * types.
 */
using System.Xml;

namespace TalsaTix.Xml
{
    public class XmlExtendedAttribute : XmlAttribute
    {

        protected internal XmlExtendedAttribute(string prefix, string localName, string namespaceURI, XmlDocument doc)
            : base(prefix, localName, namespaceURI, doc)
        {

        }


        public override XmlNode ParentNode
        {
            get
            {
                return base.ParentNode;
            }
        }

        public string XPath(bool WithIndexes)
        {
            if (OwnerElement == null)
                return null;
            // Appends the attribute to the owner element's path, for example "root/a[2]" with
            // attribute id gives "root/a[2]/@id".
            return ((XmlExtendedElement)OwnerElement).XPath(WithIndexes) + "/@" + Name;
        }

        public override System.Xml.Schema.IXmlSchemaInfo SchemaInfo
        {
            get
            {
                if (base.SchemaInfo == null || base.SchemaInfo.SchemaType == null)
                {
                    try
                    {
                        XmlNode node = ((XmlExtendedDocument)OwnerDocument).NullXml.SelectSingleNode(XPath(false));
                        return node.SchemaInfo;
                    }
                    catch { }

                    // Any exception during the sample lookup also ends here, so it yields null.
                    return null;
                }
                return base.SchemaInfo;
            }
        }




    }
}
