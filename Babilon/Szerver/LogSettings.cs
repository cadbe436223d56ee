/*
 * Keeps the levels of one log and moves them to and from an XML element. The parameterless
 * constructor sets the defaults: the log is enabled, information, warning and error are on,
 * communication, SQL and debug are off, and the name is empty. The XML constructor starts from
 * those defaults and passes each one to CheckAttribute as the fallback. SaveToXml writes all eight
 * values as attributes of a new LOG_SETTINGS child.
 */
using System;
using TalsaTix.Xml;

namespace Babilon.Szerver
{
    /// <summary>
    /// Egy napló (program vagy eszköz) menüben választott szintjei; a settings.xml LOG_SETTINGS
    /// csomópontjában tárolódik, a NAME attribútum különbözteti meg őket.
    /// </summary>
    public class LogSettings
    {
        public const string XML_NODE_NAME = "LOG_SETTINGS";

        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsInformation { get; set; }
        public bool IsCommunication { get; set; }
        public bool IsSQL { get; set; }
        public bool IsWarning { get; set; }
        public bool IsError { get; set; }
        public bool IsDebug { get; set; }

        public LogSettings()
        {
            Name = "";
            IsEnabled = true;
            IsInformation = true;
            IsWarning = true;
            IsError = true;
        }

        /// <summary>
        /// bool.Parse accepts True or False in any letter case and throws FormatException on other
        /// text, so one bad attribute stops the whole read.
        /// </summary>
        public LogSettings(XmlExtendedElement element)
            : this()
        {
            Name = XmlExtendedDocument.CheckAttribute(element, "NAME", Name);
            IsEnabled = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_ENABLED", IsEnabled.ToString()));
            IsInformation = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_INFORMATION", IsInformation.ToString()));
            IsCommunication = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_COMMUNICATION", IsCommunication.ToString()));
            IsSQL = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_SQL", IsSQL.ToString()));
            IsWarning = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_WARNING", IsWarning.ToString()));
            IsError = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_ERROR", IsError.ToString()));
            IsDebug = bool.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_DEBUG", IsDebug.ToString()));
        }

        /// <summary>
        /// No existing node is looked up or replaced, so saving twice under one parent leaves two
        /// nodes with the same NAME.
        /// </summary>
        public void SaveToXml(XmlExtendedElement parent)
        {
            // [new()]: the program and the device settings are two LOG_SETTINGS nodes side by side.
            XmlExtendedElement newNode = parent.AddNodeWithPath(XML_NODE_NAME + "[new()]") as XmlExtendedElement;
            newNode.AddNodeWithPath("@NAME", Name);
            newNode.AddNodeWithPath("@IS_ENABLED", IsEnabled);
            newNode.AddNodeWithPath("@IS_INFORMATION", IsInformation);
            newNode.AddNodeWithPath("@IS_COMMUNICATION", IsCommunication);
            newNode.AddNodeWithPath("@IS_SQL", IsSQL);
            newNode.AddNodeWithPath("@IS_WARNING", IsWarning);
            newNode.AddNodeWithPath("@IS_ERROR", IsError);
            newNode.AddNodeWithPath("@IS_DEBUG", IsDebug);
        }
    }
}
