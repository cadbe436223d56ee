/*
 * Holds one mode's name and two flags: whether it can be measured and whether it is measured.
 * Changes are announced through EntityBase. The full XML form carries all three values, while the
 * structure form carries only the measured flag. CloneStructure copies that flag only onto
 * measurable modes, and Refresh and Copy move all three values between instances.
 */
using System;
using TalsaTix.Classes;
using System.Xml.Serialization;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    public class Mode : EntityBase
    {
        private String _originalName;

        private bool _isMeasured;

        private bool _isMeasureable;

        /// <summary>
        /// Starts with an empty name rather than null. The XML constructor does not do this, so a
        /// null element leaves the name null.
        /// </summary>
        public Mode()
        {
            OriginalName = "";
        }

        public Mode(XmlExtendedElement item)
        {
            LoadFromXml(item);
        }

        public string OriginalName
        {
            get
            {
                return _originalName;
            }
            set
            {
                // A notification is raised only on a real change, and setting the same value again
                // is silent; the other two setters follow the same rule.
                if (_originalName != value)
                {
                    _originalName = value;
                    OnPropertyChanged("OriginalName");
                }
            }
        }

        public bool IsMeasured
        {
            get
            {
                return _isMeasured;
            }
            set
            {
                if (_isMeasured != value)
                {
                    _isMeasured = value;
                    OnPropertyChanged("IsMeasured");
                }
            }
        }

        public bool IsMeasureable
        {
            get
            {
                return _isMeasureable;
            }
            set
            {
                if (_isMeasureable != value)
                {
                    _isMeasureable = value;
                    OnPropertyChanged("IsMeasureable");
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Nev: {0};", OriginalName);
        }

        public void Refresh(Mode mode)
        {
            // Each assignment goes through a property setter, so only the values that differ raise
            // change notifications.
            OriginalName = mode.OriginalName;
            IsMeasureable = mode.IsMeasureable;
            IsMeasured = mode.IsMeasured;
        }

        public void CloneStructure(Mode mode)
        {
            // Only a measurable mode takes the other mode's measured flag, and this mode keeps its
            // own name and measurability.
            if (IsMeasureable)
                IsMeasured = mode.IsMeasured;
        }

        public Mode Copy()
        {
            Mode result = new Mode();

            result.OriginalName = OriginalName;
            result.IsMeasureable = IsMeasureable;
            result.IsMeasured = IsMeasured;

            return result;
        }

        public void LoadFromXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            OriginalName = XmlExtendedDocument.CheckAttribute(item, "ORIGINAL_NAME", "");
            // Only the exact string "1" counts as true. A missing attribute falls back to "0", so
            // it reads as false.
            IsMeasureable = XmlExtendedDocument.CheckAttribute(item, "IS_MEASUREABLE", "0") == "1";
            IsMeasured = XmlExtendedDocument.CheckAttribute(item, "IS_MEASURED", "0") == "1";
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            XmlExtendedElement modeElement = (XmlExtendedElement)item.AddNodeWithPath("MODE[new()]");
            modeElement.AddNodeWithPath("@ORIGINAL_NAME", OriginalName);
            // Flags are written as "1" or "0", the form LoadFromXml reads back.
            modeElement.AddNodeWithPath("@IS_MEASURED", IsMeasured ? "1" : "0");
            modeElement.AddNodeWithPath("@IS_MEASUREABLE", IsMeasureable ? "1" : "0");
        }

        public void SaveToStructureXml(XmlExtendedElement item)
        {
            if (item == null)
                return;

            // Only the measured flag is written, with no name, so ModeList.LoadFromStructureXml
            // can match entries only by their position.
            XmlExtendedElement modeElement = (XmlExtendedElement)item.AddNodeWithPath("MODE[new()]");
            modeElement.AddNodeWithPath("@IS_MEASURED", IsMeasured ? "1" : "0");
        }
    }
}
