/*
 * Text parameter whose length is limited to Size for packets and XML import. ToBytes encodes the
 * text into a Size-byte field through Packets.GetBytesFromString, and FromBytes decodes Size bytes
 * back through Packets.GetStringFromBytes. The XML methods keep the text in the VALUE attribute of
 * a PARAMETER element.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Xml;
using System.Collections.Generic;


namespace TalsaTix.Devices
{
    public class ParameterString : AParameter
    {
        private string _value;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="labelName"></param>
        /// <param name="tooltip"></param>
        /// <param name="dt"></param>
        /// <param name="isVisible"></param>
        /// <param name="size"></param>
        public ParameterString(string name, byte index, string value, string labelName, string tooltip, VisualType dt, bool isVisible, int size)
            : base(name, index, value, labelName, tooltip, dt, isVisible)
        {
            // Set after the base constructor has already assigned the initial Value, so that value
            // is not checked against Size.
            Size = size;
        }

        public ParameterString(string name, byte index, string value, string labelName, string tooltip, VisualType dt, bool isVisible, int size, List<string> comboboxItems)
            : base(name, index, value, labelName, tooltip, dt, isVisible, comboboxItems)
        {
            Size = size;
        }

        /// <summary>
        /// Érték
        /// </summary>
        public override string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Plain string comparison, so notifications fire only on a real change; no length
                // limit is applied here.
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                    this.RaiseValueChangedEvent(this);
                }
            }
        }

        /// <summary>
        /// Paraméter informatív szövege
        /// </summary>
        public override string ValueToolTip
        {
            get
            {
                return string.Format("Max hossz: {0}; Alapérték: {1}", Size, DefaultValue);
            }
        }

        #region Interface members

        public override AParameter Copy()
        {
            // The constructor sets DefaultValue to the current Value passed in, so DefaultValue is
            // reassigned below. The combo-box list is shared with the copy, not duplicated.
            AParameter p = new ParameterString(this.DBName, this.Index, this.Value, LabelName, ToolTip, this.VisualType, IsVisible, Size, this.ComboBoxItems);
            p.IsDeleted = this.IsDeleted;
            p.DefaultValue = this.DefaultValue;
            p.IsDefault = this.IsDefault;
            p.ProgramModulId = this.ProgramModulId;
            p.ParameterGroup = this.ParameterGroup;
            p.IsEnabled = this.IsEnabled;
            p.IsEditable = this.IsEditable;
            return p;
        }

        #region expXml

        /// <summary>
        /// Paraméter beolvasása expXml fájlból
        /// </summary>
        /// <param name="element"></param>
        public override void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null)
                return;

            if (IsVisible && IsEnabled && IsEditable)
            {
                string val = element.CheckAttribute("VALUE", "");
                // Text longer than Size characters is cut to its first Size characters, e.g. Size
                // 4 turns "ABCDEF" into "ABCD". The gate matches SaveToXml, so parameters skipped
                // on save are also left alone on load.
                if (val.Length > Size)
                    Value = val.Substring(0, Size);
                else
                    Value = val;
            }
        }

        /// <summary>
        /// Paraméter mentése expXml fájlba
        /// </summary>
        /// <param name="parent"></param>
        public override void SaveToXml(XmlExtendedElement parent)
        {
            if (IsVisible && IsEnabled && IsEditable)
            {
                XmlExtendedElement param = parent.AddNodeWithPath(string.
                    Format("{0}[new()]", XML_NODE_NAME)) as XmlExtendedElement;
                param.AddNodeWithPath("@NAME", this.DBName);
                param.AddNodeWithPath("@VALUE", this.Value);
                param.AddNodeWithPath("@LABEL", this.LabelName);
            }
        }
        #endregion

        #endregion

        #region IPacket Members

        /// <summary>
        /// IPacket csomag mérete
        /// </summary>
        /// <returns>Méret</returns>
        public override int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// IPacket csomag mérete csomagból olvasáskor
        /// </summary>
        /// <returns>Méret</returns>
        public override int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// IPacket csomag tömbje
        /// </summary>
        /// <returns>Csomag tömbje</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                // The width handed to Packets.GetBytesFromString is Size, the same figure GetSize
                // reports for this packet part.
                writer.Write(Packets.GetBytesFromString(_value, Size));
                writer.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// IPacket csomag feldolgozása
        /// </summary>
        /// <param name="data">csomag tömbje</param>
        public override void FromBytes(byte[] data)
        {
            // Needs at least Size bytes and uses exactly Size bytes from the start. The field is
            // assigned directly, without a change notification.
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                _value = Packets.GetStringFromBytes(reader.ReadBytes(Size), 0);
            }
        }
        #endregion
    }
}
