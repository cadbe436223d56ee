/*
 * Numeric parameter that keeps its value as a long and shows it as a number, check box or combo
 * box. The ParameterType fixes Size in bytes (1, 2, 4 or 8), and one constructor also derives
 * MinValue and MaxValue from it. ToBytes sends the low Size bytes of the long and FromBytes reads
 * back a value of that type. Range limits are applied only when loading from XML, not in the Value
 * setter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Data;
using TalsaTix.Communications;
using TalsaTix.Xml;


namespace TalsaTix.Devices
{
    /// <summary>
    /// Szám paraméter. Numericupdown-t, checkboxot és comboboxot tud megjeleníteni.
    /// </summary>
    public class ParameterNumber : AParameter
    {
        /// <summary>
        /// One 64-bit field holds every supported type, including UInt32, whose range 0..4294967295
        /// fits inside long.
        /// </summary>
        protected long _value;

        /// <summary>
        /// CONST
        /// </summary>
        /// <param name="name"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="pt"></param>
        /// <param name="labelName"></param>
        /// <param name="tooltip"></param>
        /// <param name="dt"></param>
        /// <param name="isVisible"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public ParameterNumber(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, long minValue, long maxValue)
            : base(name, index, value, labelName, tooltip, dt, isVisible)
        {
            // Sets Size only; MinValue and MaxValue come from the arguments, unlike the
            // constructor that derives them from the type.
            this.ParameterType = pt;
            switch (this.ParameterType)
            {
                case ParameterType.Byte:
                case ParameterType.SByte:
                    Size = 1;
                    break;
                case ParameterType.UInt16:
                case ParameterType.Int16:
                    Size = 2;
                    break;
                case ParameterType.UInt32:
                case ParameterType.Int32:
                    Size = 4;
                    break;
                case ParameterType.Int64:
                    Size = 8;
                    break;
            }

            MinValue = minValue;
            MaxValue = maxValue;
        }

        /// <summary>
        /// The only constructor that sets Converter; the others leave it null.
        /// </summary>
        public ParameterNumber(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, long minValue, long maxValue, IValueConverter converter)
            : this(name, index, value, pt, labelName, tooltip, dt, isVisible, minValue, maxValue)
        {
            Converter = converter;
        }

        /// <summary>
        /// Takes the range from the limits of the chosen .NET type, e.g. SByte gives -128..127 with
        /// Size 1.
        /// </summary>
        public ParameterNumber(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible = true)
            : base(name, index, value, labelName, tooltip, dt, isVisible)
        {
            this.ParameterType = pt;

            switch (this.ParameterType)
            {
                case ParameterType.Byte:
                    MaxValue = byte.MaxValue;
                    MinValue = byte.MinValue;
                    Size = 1;
                    break;
                case ParameterType.SByte:
                    MaxValue = sbyte.MaxValue;
                    MinValue = sbyte.MinValue;
                    Size = 1;
                    break;
                case ParameterType.UInt16:
                    MaxValue = ushort.MaxValue;
                    MinValue = ushort.MinValue;
                    Size = 2;
                    break;
                case ParameterType.Int16:
                    MaxValue = Int16.MaxValue;
                    MinValue = Int16.MinValue;
                    Size = 2;
                    break;
                case ParameterType.UInt32:
                    MaxValue = UInt32.MaxValue;
                    MinValue = uint.MinValue;
                    Size = 4;
                    break;
                case ParameterType.Int32:
                    MaxValue = Int32.MaxValue;
                    MinValue = Int32.MinValue;
                    Size = 4;
                    break;
                case ParameterType.Int64:
                    MaxValue = long.MaxValue;
                    MinValue = long.MinValue;
                    Size = 8;
                    break;
            }
        }

        /// <summary>
        /// Sets Size only, so MinValue and MaxValue stay 0 unless assigned afterwards, as Copy does
        /// with an object initializer.
        /// </summary>
        public ParameterNumber(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, List<string> comboboxItems)
            : base(name, index, value, labelName, tooltip, dt, isVisible, comboboxItems)
        {
            this.ParameterType = pt;
            switch (this.ParameterType) {
                case ParameterType.Byte:
                case ParameterType.SByte:
                    Size = 1;
                    break;
                case ParameterType.UInt16:
                case ParameterType.Int16:
                    Size = 2;
                    break;
                case ParameterType.UInt32:
                case ParameterType.Int32:
                    Size = 4;
                    break;
                case ParameterType.Int64:
                    Size = 8;
                    break;
            }
        }

        /// <summary>
        /// Paraméter értéke string formátumban
        /// </summary>
        public override string Value
        {
            get
            {
                return _value.ToString();
            }
            set
            {
                // long.Parse throws FormatException for non-numeric text and ArgumentNullException
                // for null, also when the base constructor passes the initial value. Events fire
                // only when the parsed number differs, so setting "007" while the value is 7
                // raises nothing.
                if (long.Parse(value) != _value)
                {
                    _value = long.Parse(value);
                    OnPropertyChanged("Value");
                    this.RaiseValueChangedEvent(this);
                }
            }
        }

        /// <summary>
        /// Maximális érték a paraméternek
        /// </summary>
        public long MaxValue
        {
            get;
            set;
        }

        /// <summary>
        /// Minimális érték a paraméternek
        /// </summary>
        public long MinValue
        {
            get;
            set;
        }

        /// <summary>
        /// Paraméter informatív szövege
        /// </summary>
        public override string ValueToolTip
        {
            get
            {
                // A check-box default counts as checked when DefaultValue parses to a positive
                // int, e.g. "1" gives "Alapérték: igen". Text that fails to parse becomes 0 and
                // gives "nem".
                if (VisualType == VisualType.CheckBox)
                {
                    int val = 0;
                    int.TryParse(DefaultValue, out val);
                    return string.Format("Alapérték: {0}",
                        (val > 0 ? "igen" : "nem"));
                }
                else if (VisualType == VisualType.ComboBox)
                {
                    // For a combo box, DefaultValue is an index into ComboBoxItems, e.g. "1" with
                    // the base list selects "Igen". A negative or out-of-range index gives an
                    // empty tooltip.
                    int val = 0;
                    int.TryParse(DefaultValue, out val);
                    if (val >= 0 && ComboBoxItems.Count > val)
                        return string.Format("Alapérték: {0}", ComboBoxItems[val]);
                    else return "";
                }
                else
                    return string.Format("Min: {0}; Max: {1}; Alapérték: {2}",
                                    MinValue,
                                    MaxValue,
                                    DefaultValue);
            }
        }

        /// <summary>
        /// A paraméter típusa
        /// </summary>
        public ParameterType ParameterType
        {
            get;
            private set;
        }


        public IValueConverter Converter
        {
            get;
            protected set;
        }

        #region Interface members


        public override AParameter Copy()
        {
            // Built through the combo-box constructor, which sets no range, so MinValue and
            // MaxValue are carried over by the initializer. That constructor also sets
            // DefaultValue to the current value, so DefaultValue is reassigned below. The combo
            // list is shared, not duplicated.
            AParameter p = new ParameterNumber(this.DBName, this.Index, this.Value, this.ParameterType, LabelName, ToolTip, VisualType, IsVisible, this.ComboBoxItems) { MaxValue = MaxValue, MinValue = MinValue };
            p.IsDeleted = this.IsDeleted;
            p.DefaultValue = this.DefaultValue;
            p.IsDefault = this.IsDefault;
            p.ProgramModulId = this.ProgramModulId;
            p.ParameterGroup = this.ParameterGroup;
            p.IsEnabled = this.IsEnabled;
            p.IsEditable = this.IsEditable;
            return p;
        }

        /// <summary>
        /// The raw number, without the string conversion that Value goes through.
        /// </summary>
        public long GetValue()
        {
            return _value;
        }

        #region expXml
        /// <summary>
        /// Parameter beolvasása expXml fájlból
        /// </summary>
        /// <param name="element"></param>
        public override void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null)
                return;
            if (IsVisible && IsEnabled && IsEditable)
            {
                string val = element.CheckAttribute("VALUE", "");
                long val2 = 0;
                // A parsed number outside the range is clamped, e.g. with range 0..255, "300"
                // stores "255" and "-5" stores "0". Text that does not parse restores
                // DefaultValue.
                bool parsed = long.TryParse(val, out val2);

                if (parsed)
                {
                    if (val2 < MinValue)
                        Value = MinValue.ToString();
                    else if (val2 > MaxValue)
                        Value = MaxValue.ToString();
                    else
                        Value = val;
                }
                else
                {
                    Value = DefaultValue;
                }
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
                // BitConverter follows the machine byte order. On little-endian hardware the first
                // Size bytes are the low-order ones, so 300 as UInt16 gives 2C 01. Higher bits are
                // dropped: 70000 as UInt16 goes out as 70 11, which reads back as 4464.
                byte[] value = BitConverter.GetBytes(_value);
                for (int i = 0; i < Size; i++)
                {
                    writer.Write(value[i]);
                }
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
            // Data shorter than Size throws, with the actual length, the required length and the
            // parameter name in the message.
            if (data.Length < GetSizeFromBytes())
                throw new Exception(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, minszize: {1}, Paraméter: {2}"
                    , data.Length, GetSizeFromBytes(), DBName));

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // Reads the first Size bytes little-endian as the declared type. Signed types are
                // sign-extended and unsigned types zero-extended into the long, e.g. FF FF is -1
                // for Int16 but 65535 for UInt16. The field is assigned directly, so no change
                // notification fires.
                switch (this.ParameterType)
                {
                    case ParameterType.Byte:
                        _value = reader.ReadByte();
                        break;
                    case ParameterType.SByte:
                        _value = reader.ReadSByte();
                        break;
                    case ParameterType.UInt16:
                        _value = reader.ReadUInt16();
                        break;
                    case ParameterType.Int16:
                        _value = reader.ReadInt16();
                        break;
                    case ParameterType.UInt32:
                        _value = reader.ReadUInt32();
                        break;
                    case ParameterType.Int32:
                        _value = reader.ReadInt32();
                        break;
                    case ParameterType.Int64:
                        _value = reader.ReadInt64();
                        break;
                }
            }
        }
        #endregion
    }
}
