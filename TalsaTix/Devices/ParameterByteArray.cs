/*
 * Parameter whose value is a fixed-length byte buffer of Size bytes, exposed through Value as a
 * hex string. The Value setter decodes hex into the existing buffer. ToBytes and FromBytes move
 * the raw buffer to and from a device packet. The XML methods keep the hex text in the VALUE
 * attribute of a PARAMETER element. Size is fixed by the constructor and sets the buffer length,
 * the packet length and the XML truncation.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Xml;
using System.Collections.Generic;

namespace TalsaTix.Devices
{
    public class ParameterByteArray : AParameter
    {
        private byte[] _value;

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
        public ParameterByteArray(string name, byte index, string value, string labelName, string tooltip, VisualType dt, bool isVisible, int size)
            : base(name, index, value, labelName, tooltip, dt, isVisible)
        {
            // The base constructor has already run the Value setter while Size was still 0, which
            // left a zero-length buffer. Size is set here, the real buffer is allocated and the
            // value is applied again.
            Size = size;
            _value = new byte[Size];
            Value = value;
        }

        public ParameterByteArray(string name, byte index, string value, string labelName, string tooltip, VisualType dt, bool isVisible, int size, List<string> comboboxItems)
            : base(name, index, value, labelName, tooltip, dt, isVisible, comboboxItems)
        {
            Size = size;
            _value = new byte[Size];
            Value = value;
        }

        /// <summary>
        /// Get érték
        /// </summary>
        public override string Value
        {
            get
            {
                return _value.GetHexStringFromByteArray();
            }
            set
            {
                // Reached when the base constructor calls this setter before the subclass has
                // allocated its buffer.
                if (_value == null) _value = new byte[Size];

                // At most Size decoded bytes are copied and later bytes keep their contents. For
                // example, with Size 4 and a buffer of 11 22 33 44, setting "AABB" yields AA BB 33
                // 44; longer input is cut to Size bytes.
                byte[] temp = value.GetByteArrayFromHexText();
                int ln = Size;

                if (temp.Length < ln)
                    ln = temp.Length;

                if (ln > 0)
                    Buffer.BlockCopy(temp, 0, _value, 0, ln);

                // Notifications fire on every assignment, even when the bytes did not change.
                OnPropertyChanged("Value");
                this.RaiseValueChangedEvent(this);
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
            // copied again afterwards. The combo-box list is passed by reference and is shared
            // with the copy.
            ParameterByteArray p = new ParameterByteArray(this.DBName, this.Index, this.Value, LabelName, ToolTip, this.VisualType, IsVisible, Size, this.ComboBoxItems);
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
                // Text longer than Size*2 characters, the hex length of Size bytes, is cut before
                // decoding. Parameters that are hidden, disabled or not editable are skipped here,
                // just as SaveToXml skips them.
                if (val.Length > Size * 2)
                    Value = val.Substring(0, Size * 2);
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
            // Writes NAME, VALUE as hex text, and LABEL onto a new PARAMETER element under parent,
            // behind the same gate as LoadFromXml.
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
                writer.Write(_value);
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
            // Takes exactly Size bytes from the start of data and replaces the buffer with them.
            // Extra bytes are ignored and no change notification fires.
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                _value = reader.ReadBytes(Size);
            }
        }
        #endregion
    }
}
