/*
 * Holds the PC-side parameter set of a device by name and moves it to and from XML under its own
 * PARAMETERS_PC element. Because that name differs from the PARAMETERS element of the device set,
 * both sets can sit under one parent without either loader picking up the other's data. Loading
 * walks the PARAMETER elements of that child and passes each one to the dictionary entry keyed by
 * its NAME attribute, and saving adds the element and lets each parameter write itself. There is
 * no binary form, and two read-only settings are left to subclasses.
 */
namespace TalsaTix.Devices
{
    using System.Collections.Generic;
    using TalsaTix.Communications;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Xml;
    using System.Xml;
    
    public abstract class AParametersPC : IParameters
    {
        public const string XML_NODE_NAME = "PARAMETERS_PC";

        public Dictionary<string, AParameter> DictParameters { get; protected set; }

        public List<AParameter> ListAzonosErtekuParameterek { get; protected set; }

        /// <summary>
        /// Subclasses supply both values, and nothing in this class reads them.
        /// </summary>
        public abstract bool IsRiasztasHaOffline { get; }
        public abstract uint RiasztasHaOfflineHatarido { get; }

        public abstract IParameters Copy();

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

            foreach (XmlExtendedElement xec in xnl)
            {
                string paramName = XmlExtendedDocument.CheckAttribute(xec, "NAME", "");

                if (!string.IsNullOrEmpty(paramName))
                {
                    // Unlike the device set's loader, this does not check IsEnabled, so disabled
                    // parameters are loaded too, while empty or unknown names are still skipped.
                    if (DictParameters.ContainsKey(paramName))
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

        public Dictionary<string, AParameter> GetParameterGroup(int parameterGroup)
        {
            Dictionary<string, AParameter> dict = new Dictionary<string, AParameter>();
            foreach (var p in DictParameters.Values)
            {
                // Entries are keyed by DBName, so a duplicate DBName within the group makes Add
                // throw ArgumentException.
                if (p.ParameterGroup == parameterGroup)
                    dict.Add(p.DBName, p);
            }
            return dict;
        }
    }
}
