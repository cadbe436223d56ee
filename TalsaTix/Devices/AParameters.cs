/*
 * Holds a device's named parameters in a dictionary and moves them to and from XML, leaving the
 * binary packet form to subclasses. LoadFromXml finds a PARAMETERS child under the given element,
 * walks its PARAMETER elements and hands each one to the dictionary entry whose key equals its
 * NAME attribute. SaveToXml and SaveToXmlDocument add a PARAMETERS element and let every parameter
 * write itself into it. DictParameters is only set by subclasses and must be assigned before any
 * of these calls.
 */
namespace TalsaTix.Devices
{
    using System.Collections.Generic;
    using System.Xml;
    using TalsaTix.Xml;
    using TalsaTix.Communications;

    public abstract class AParameters : IParameters, IPacket
    {
        public const string XML_NODE_NAME = "PARAMETERS";

        public ushort Verzio { get; set; }

        public Dictionary<string, AParameter> DictParameters { get; protected set; }

        public List<AParameter> ListAzonosErtekuParameterek { get; protected set; }

        public abstract IParameters Copy();

        /// <summary>
        /// Subclasses define the byte layout used when the parameter set is sent as a packet.
        /// </summary>
        public abstract int GetSize();
        public abstract int GetSizeFromBytes();

        public abstract byte[] ToBytes();
        public abstract void FromBytes(byte[] data);

        /// <summary>
        /// Getting a name that is not a key throws KeyNotFoundException, while setting either adds
        /// the entry or replaces the existing one.
        /// </summary>
        public AParameter this[string s]
        {
            get
            {
                return DictParameters[s];
            }
            set
            {
                DictParameters[s] = value;
            }
        }

        public void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null)
                return;

            XmlElement xmlRoot = element.SelectSingleNode(XML_NODE_NAME) as XmlElement;
            if (xmlRoot == null)
                return;

            XmlNodeList xnl = xmlRoot.SelectNodes("PARAMETER");

            // The foreach casts each selected node to XmlExtendedElement.
            foreach (XmlExtendedElement xec in xnl)
            {
                string paramName = XmlExtendedDocument.CheckAttribute(xec, "NAME", "");

                if (!string.IsNullOrEmpty(paramName))
                {
                    // An element with a missing, empty or unknown NAME is skipped, and so is a
                    // disabled parameter, which keeps its current value.
                    if (DictParameters.ContainsKey(paramName) && DictParameters[paramName].IsEnabled)
                    {
                        DictParameters[paramName].LoadFromXml(xec);
                    }
                }
            }
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            XmlExtendedElement xmlParamRoot = parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME)) as XmlExtendedElement;
            foreach (var p in DictParameters.Values)
            {
                p.SaveToXml(xmlParamRoot);
            }
        }

        public Dictionary<string, AParameter> GetParameterGroup(int parameterGroup)
        {
            Dictionary<string, AParameter> dict = new Dictionary<string, AParameter>();
            foreach (var p in DictParameters.Values)
            {
                // Entries are keyed by DBName, so two parameters in one group with the same DBName
                // make Add throw ArgumentException.
                if (p.ParameterGroup == parameterGroup)
                    dict.Add(p.DBName, p);
            }
            return dict;
        }

        public XmlExtendedDocument SaveToXmlDocument()
        {
            XmlExtendedDocument doc = new XmlExtendedDocument(false);
            XmlExtendedElement xmlParamRoot = doc.AddNodeWithPath(string.Format("{0}", XML_NODE_NAME)) as XmlExtendedElement;
            foreach (var p in DictParameters.Values)
            {
                p.SaveToXml(xmlParamRoot);
            }
            return doc;
        }
    }
}
