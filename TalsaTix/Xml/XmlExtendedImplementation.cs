/*
 * Makes an XmlImplementation produce XmlExtendedDocument instances, passing itself to each new
 * document.
 */
using System.Xml;

namespace TalsaTix.Xml
{
    /// <summary>
    /// Implementation whose CreateDocument builds an XmlExtendedDocument.
    /// </summary>
    public class XmlExtendedImplementation : XmlImplementation
    {
        public XmlExtendedImplementation()
            : base()
        {
        }

        public XmlExtendedImplementation(XmlNameTable nt)
            : base(nt)
        {
        }

        public override XmlDocument CreateDocument()
        {
            return new XmlExtendedDocument(this);
        }
    }
}
