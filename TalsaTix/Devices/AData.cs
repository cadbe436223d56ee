/*
 * Models one value field of a binary device packet: its names, its wire type, its database column
 * type, an offset and divider, and an optional unit conversion. Settings travel through XML in
 * three scopes: the full entry, the structure parameters (wire type, offset and divider), and the
 * structure (the measured flag). The Save and Load methods for each scope write and read the same
 * attributes. At run time the wire type must be set before FromBytes or ToBytes, because it fixes
 * both the byte width and the decoding. FromBytes stores a boxed raw value in _value, and
 * ConvertValue then rewrites that same field in place. Static helpers map the type codes to
 * display labels and SQL column types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    /// <summary>
    ///  Alapértékekkel felvétel készítéséhez.
    /// </summary>
    public class AData : EntityBase, IPacket
    {
        #region fields
        /// <summary>
        /// Multiplier from knots to km/h, used by the GPSSebesseg conversion. For example, a reading
        /// of 10 becomes 18 after truncation to Int16.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;

        #region indexes

        /// <summary>
        /// Position key of this entry. DataList.GetDataByIndex matches on this value rather than on
        /// list order, and SaveToXml writes it as the INDEX attribute.
        /// </summary>
        private byte _index;
        private string _originalName;
        private string _editedName;
        private string _dbName;
        private bool _isNameEditable;
        private bool _isDataCommunicationTypeEditable;
        private bool _isDataValueTypeEditable;
        private bool _isOffset;
        private bool _isDivider;
        private bool _isMeasured;
        private bool _isMeasureable;
        private bool _isDataConversion;
        /// <summary>
        /// Signed byte, so the offset is limited to -128..127. ConvertValue subtracts it only for
        /// Smallint and Integer columns.
        /// </summary>
        private sbyte _offset;
        /// <summary>
        /// Unsigned byte, 0..255. In ConvertValue it is a multiplier, and both 0 and 1 mean no
        /// scaling.
        /// </summary>
        private byte _divider;
        private double _dataConversionValue;
        /// <summary>
        /// Integer code of a DataCommunicationTypes member. It selects the byte width in
        /// GetDataCommunicationTypeLength and the encoding in ToBytes and FromBytes.
        /// </summary>
        private int _dataCommunicationType;
        /// <summary>
        /// Integer code of a DataDatabaseTypes member. It decides whether ConvertValue applies
        /// offset and divider, and which boxed type the conversions store.
        /// </summary>
        private int _dataDatabaseType;
        private int _dataValueType;
        private int _dataConversionType;
        
        /// <summary>
        /// Raw value from FromBytes until ConvertValue rewrites it in place. Its boxed type depends
        /// on the communication type and the conversion, so callers must not assume a single type.
        /// </summary>
        protected object _value;

        #endregion

        #endregion
        /// <summary>
        /// Divider starts at 1 so that a fresh instance leaves values unchanged in ConvertValue.
        /// Both 0 and 1 are skipped there.
        /// </summary>
        public AData()
        {
            // Strings start empty rather than null, so ToString, the name comparisons and the XML
            // writers get text even before any load.
            ToolTip = string.Empty;
            LabelName = string.Empty;
            OriginalName = string.Empty;
            EditedName = string.Empty;
            DBName = string.Empty;
            // DataValueType, DataConversionType and IsDataValueTypeEditable are not set here and
            // keep their field defaults of 0 and false.
            DataCommunicationType = 0;
            DataDatabaseType = 0;
            IsNameEditable = false;
            IsDataCommunicationTypeEditable = false;
            IsOffset = false;
            IsDivider = false;
            IsMeasureable = false;
            IsMeasured = false;
            Offset = 0;
            Divider = 1;
            IsDataConversion = false;
            DataConversionValue = 0;
        }

        /// <summary>
        /// Applies the defaults first, then overrides them with the XML attributes. A null element
        /// leaves every default in place.
        /// </summary>
        public AData(XmlExtendedElement item):this()
        {
            // Runs after the parameterless constructor, so attributes absent from the XML keep the
            // LoadFromXml fallbacks, not the constructor values. For DIVIDER that means 0 instead
            // of 1.
            LoadFromXml(item);
        }


        #region properties
        /// <summary>
        /// Every property in this region stores its value and calls OnPropertyChanged only when the
        /// new value differs, so reassigning the same value raises no notification. For the
        /// strings, != compares text, not references.
        /// </summary>
        public byte Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }
        public string OriginalName
        {
            get { return _originalName; }
            set
            {
                if (_originalName != value)
                {
                    _originalName = value;
                    OnPropertyChanged("OriginalName");
                }
            }
        }

        public string EditedName
        {
            get { return _editedName; }
            set
            {
                if (_editedName != value)
                {
                    _editedName = value;
                    OnPropertyChanged("EditedName");
                }
            }
        }

        public string DBName
        {
            get { return _dbName; }
            set
            {
                if (_dbName != value)
                {
                    _dbName = value;
                    OnPropertyChanged("DBName");
                }
            }
        }

        public bool IsNameEditable
        {
            get { return _isNameEditable; }
            set
            {
                if (_isNameEditable != value)
                {
                    _isNameEditable = value;
                    OnPropertyChanged("IsNameEditable");
                }
            }
        }

        public bool IsDataCommunicationTypeEditable
        {
            get { return _isDataCommunicationTypeEditable; }
            set
            {
                if (_isDataCommunicationTypeEditable != value)
                {
                    _isDataCommunicationTypeEditable = value;
                    OnPropertyChanged("IsDataCommunicationTypeEditable");
                }
            }
        }

        public bool IsDataValueTypeEditable
        {
            get { return _isDataValueTypeEditable; }
            set
            {
                if (_isDataValueTypeEditable != value)
                {
                    _isDataValueTypeEditable = value;
                    OnPropertyChanged("IsDataValueTypeEditable");
                }
            }
        }

        public bool IsOffset
        {
            get { return _isOffset; }
            set
            {
                if (_isOffset != value)
                {
                    _isOffset = value;
                    OnPropertyChanged("IsOffset");
                }
            }
        }

        public bool IsDivider
        {
            get { return _isDivider; }
            set
            {
                if (_isDivider != value)
                {
                    _isDivider = value;
                    OnPropertyChanged("IsDivider");
                }
            }
        }

        public bool IsMeasured
        {
            get { return _isMeasured; }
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
            get { return _isMeasureable; }
            set
            {
                if (_isMeasureable != value)
                {
                    _isMeasureable = value;
                    OnPropertyChanged("IsMeasureable");
                }
            }
        }

        public bool IsDataConversion
        {
            get { return _isDataConversion; }
            set
            {
                if (_isDataConversion != value)
                {
                    _isDataConversion = value;
                    OnPropertyChanged("IsDataConversion");
                }
            }
        }

        public sbyte Offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    _offset = value;
                    OnPropertyChanged("Offset");
                }
            }
        }       

        public byte Divider
        {
            get { return _divider; }
            set
            {
                if (_divider != value)
                {
                    _divider = value;
                    OnPropertyChanged("Divider");
                }
            }
        }

        /// <summary>
        /// For a double, NaN != NaN is true, so assigning NaN raises the notification even when the
        /// field already holds NaN.
        /// </summary>
        public double DataConversionValue
        {
            get { return _dataConversionValue; }
            set
            {
                if (_dataConversionValue != value)
                {
                    _dataConversionValue = value;
                    OnPropertyChanged("DataConversionValue");
                }
            }
        }

        public int DataCommunicationType
        {
            get { return _dataCommunicationType; }
            set
            {
                if (_dataCommunicationType != value)
                {
                    _dataCommunicationType = value;
                    OnPropertyChanged("DataCommunicationType");
                }
            }
        }

        public int DataDatabaseType
        {
            get { return _dataDatabaseType; }
            set
            {
                if (_dataDatabaseType != value)
                {
                    _dataDatabaseType = value;
                    OnPropertyChanged("DataDatabaseType");
                }
            }
        }

        public int DataValueType
        {
            get { return _dataValueType; }
            set
            {
                if (_dataValueType != value)
                {
                    _dataValueType = value;
                    OnPropertyChanged("DataValueType");
                }
            }
        }

        public int DataConversionType
        {
            get { return _dataConversionType; }
            set
            {
                if (_dataConversionType != value)
                {
                    _dataConversionType = value;
                    OnPropertyChanged("DataConversionType");
                }
            }
        }

        #endregion properties

        #region getter_setter
        /// <summary>
        /// Set only in the constructor within this class, and Refresh does not copy it, so a Copy
        /// always carries an empty tooltip.
        /// </summary>
        public string ToolTip { get; protected set; }
        public string LabelName { get; set; }
        public bool IsEnabled { get; protected set; }
        /// <summary>
        /// Not used by GetSize, which derives the width from DataCommunicationType. Within this
        /// class only Refresh assigns it.
        /// </summary>
        public int Size { get; protected set; }
        /// <summary>
        /// The != on object compares references, so assigning an equal value in a new box still
        /// raises PropertyChanged.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        #endregion getter_setter

        #region Com
        /// <summary>
        /// Sets both names together, so the edited name starts out equal to the original one.
        /// </summary>
        public void InitName(string name)
        {
            OriginalName = name;
            EditedName = name;
        }
        /// <summary>
        /// Returns the database column name, not either display name.
        /// </summary>
        public string GetName()
        {
            return DBName;
        }
        public override string ToString()
        {
            // A null Value formats as empty text, for example "Nev: Speed; Index: 3, Érték: ".
            return String.Format("Nev: {0}; Index: {1}, Érték: {2}", OriginalName, Index, Value);
        }
        #endregion Com

        #region SaveAndLoad.

        /// <summary>
        /// Every attribute falls back to a default when it is absent. A value that is present but
        /// malformed throws from Parse and leaves the fields set so far already changed.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement item)
        {
            // A null element returns before any property changes, so no PropertyChanged events
            // fire.
            if (item == null) return;

            // Byte.Parse rejects text outside 0..255. For example, "300" throws OverflowException,
            // and the later attributes are then not read.
            Index = Byte.Parse(XmlExtendedDocument.CheckAttribute(item, "INDEX", "0"));
            DataCommunicationType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_COMMUNICATION_TYPE", "0"));
            DataDatabaseType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_DATABASE_TYPE", "0"));
            DBName = XmlExtendedDocument.CheckAttribute(item, "DATABASE_NAME", "");
            DataValueType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_VALUE_TYPE", "0"));
            OriginalName = XmlExtendedDocument.CheckAttribute(item, "ORIGINAL_NAME", "");
            EditedName = XmlExtendedDocument.CheckAttribute(item, "EDITED_NAME", "");
            // An empty or missing EDITED_NAME falls back to the original name, so the edited name
            // is never empty after a load, unless ORIGINAL_NAME is empty too.
            if (String.IsNullOrEmpty(EditedName))
            {
                EditedName = OriginalName.ToString();
            }
            // Only the exact text "1" counts as true. Any other text, such as "true" or "yes",
            // reads as false.
            IsNameEditable = XmlExtendedDocument.CheckAttribute(item, "IS_NAME_EDITABLE", "0") == "1";
            IsDataCommunicationTypeEditable = XmlExtendedDocument.CheckAttribute(item, "IS_DATA_COMMUNICATION_TYPE_EDITABLE", "0") == "1";
            IsDataValueTypeEditable = XmlExtendedDocument.CheckAttribute(item, "IS_DATA_VALUE_TYPE_EDITABLE", "0") == "1";
            IsOffset = XmlExtendedDocument.CheckAttribute(item, "IS_OFFSET", "0") == "1";
            IsDivider = XmlExtendedDocument.CheckAttribute(item, "IS_DIVIDER", "0") == "1";
            IsMeasureable = XmlExtendedDocument.CheckAttribute(item, "IS_MEASUREABLE", "0") == "1";
            IsMeasured = XmlExtendedDocument.CheckAttribute(item, "IS_MEASURED", "0") == "1";
            // SByte.Parse accepts -128..127, the same range the Offset property can hold.
            Offset = SByte.Parse(XmlExtendedDocument.CheckAttribute(item, "OFFSET", "0"));
            // A missing DIVIDER loads as 0, not the constructor's 1. ConvertValue treats 0 the
            // same as 1 and skips the division step.
            Divider = Byte.Parse(XmlExtendedDocument.CheckAttribute(item, "DIVIDER", "0"));
            DataConversionType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_CONVERSION_TYPE", "0"));
            IsDataConversion = XmlExtendedDocument.CheckAttribute(item, "IS_DATA_CONVERSION", "0") == "1";
            // Dots are swapped for commas before parsing, so the text parses correctly only under
            // a culture whose decimal separator is a comma. For example, "0.5" becomes "0,5".
            DataConversionValue = Double.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_CONVERSION_VALUE", "0").Replace('.', ','));
        }

        /// <summary>
        /// Reads only the per-structure parameters. The remaining settings keep whatever values
        /// they had.
        /// </summary>
        public void LoadFromStructureParameterXml(XmlExtendedElement item)
        {
            // Unlike LoadFromXml, this version writes nothing else. Name, database and conversion
            // settings stay as they were.
            if (item == null) return;
            // A missing attribute here resets the field to 0 instead of keeping its current value.
            // For example, a DATA element without DIVIDER sets Divider to 0, which ConvertValue
            // then treats as no scaling.
            DataCommunicationType = int.Parse(XmlExtendedDocument.CheckAttribute(item, "DATA_COMMUNICATION_TYPE", "0"));
            Offset = SByte.Parse(XmlExtendedDocument.CheckAttribute(item, "OFFSET", "0"));
            Divider = Byte.Parse(XmlExtendedDocument.CheckAttribute(item, "DIVIDER", "0"));
        }

        public void LoadFromStructureXml(XmlExtendedElement item)
        {
            // A null element leaves IsMeasured unchanged. A missing IS_MEASURED attribute sets it
            // to false.
            if (item == null) return;
            IsMeasured = XmlExtendedDocument.CheckAttribute(item, "IS_MEASURED", "0") == "1";
        }

        /// <summary>
        /// Adds a new DATA child on every call. Saving twice into the same element therefore
        /// duplicates entries.
        /// </summary>
        public void SaveToXml(XmlExtendedElement item)
        {
            XmlExtendedElement data = item.AddNodeWithPath("DATA[new()]") as XmlExtendedElement;
            // Each attribute written here has a matching read in LoadFromXml, so a save followed
            // by a load restores the same settings, apart from the byte casts noted below.
            data.AddNodeWithPath("@INDEX", Index);
            data.AddNodeWithPath("@ORIGINAL_NAME", OriginalName);
            data.AddNodeWithPath("@EDITED_NAME", EditedName);
            data.AddNodeWithPath("@DATABASE_NAME", DBName);
            // The type codes are written as bytes, so values above 255 would not round-trip
            // through LoadFromXml.
            data.AddNodeWithPath("@DATA_COMMUNICATION_TYPE", (byte)DataCommunicationType);
            data.AddNodeWithPath("@DATA_DATABASE_TYPE", (byte)DataDatabaseType);
            data.AddNodeWithPath("@DATA_VALUE_TYPE", (byte)DataValueType);
            data.AddNodeWithPath("@IS_NAME_EDITABLE", IsNameEditable ? "1" : "0");
            data.AddNodeWithPath("@IS_DATA_COMMUNICATION_TYPE_EDITABLE", IsDataCommunicationTypeEditable ? "1" : "0");
            data.AddNodeWithPath("@IS_DATA_VALUE_TYPE_EDITABLE", IsDataValueTypeEditable ? "1" : "0");
            data.AddNodeWithPath("@IS_OFFSET", IsOffset ? "1" : "0");
            data.AddNodeWithPath("@IS_DIVIDER", IsDivider ? "1" : "0");
            data.AddNodeWithPath("@IS_MEASURED", IsMeasured ? "1" : "0");
            data.AddNodeWithPath("@IS_MEASUREABLE", IsMeasureable ? "1" : "0");
            // Offset and Divider are written with their own sbyte and byte types, so they parse
            // back within range through SByte.Parse and Byte.Parse.
            data.AddNodeWithPath("@OFFSET", Offset);
            data.AddNodeWithPath("@DIVIDER", Divider);
            data.AddNodeWithPath("@DATA_CONVERSION_TYPE", (byte)DataConversionType);
            data.AddNodeWithPath("@IS_DATA_CONVERSION", IsDataConversion ? "1" : "0");
            data.AddNodeWithPath("@DATA_CONVERSION_VALUE", DataConversionValue);
        }

        public void SaveToStructureParameterXml(XmlExtendedElement item)
        {
            // Writes exactly the three attributes that LoadFromStructureParameterXml reads, each
            // in its own new DATA child.
            XmlExtendedElement data = item.AddNodeWithPath("DATA[new()]") as XmlExtendedElement;
            data.AddNodeWithPath("@DATA_COMMUNICATION_TYPE", (byte)DataCommunicationType);
            data.AddNodeWithPath("@OFFSET", Offset);
            data.AddNodeWithPath("@DIVIDER", Divider);
        }

        public void SaveToStructureXml(XmlExtendedElement item)
        {
            // Counterpart of LoadFromStructureXml, and carries only the measured flag.
            XmlExtendedElement data = item.AddNodeWithPath("DATA[new()]") as XmlExtendedElement;
            data.AddNodeWithPath("@IS_MEASURED", IsMeasured ? "1" : "0");            
        }
        #endregion

        #region Numeric
        /// <summary>
        /// Runs in two stages: first the offset and divider for integer column types, then the
        /// selected unit conversion on that result. Each stage reparses _value from its string
        /// form. A failed TryParse yields 0, not the MaxValue the variable was initialised with,
        /// because the out parameter is always overwritten.
        /// </summary>
        public void ConvertValue()
        {
            // Bigint, Double and the string column types skip this stage entirely, so offset and
            // divider have no effect on them.
            switch (DataDatabaseType)
            {
                case (int)DataDatabaseTypes.Smallint:
                    // The offset is subtracted. For example, a raw 100 with an offset of -5 gives
                    // 105.
                    if (Offset != 0)
                    {
                        Int16 shortValue = Int16.MaxValue;
                        // Parsing the text form lets any boxed integer type from FromBytes be
                        // read. A value outside the Int16 range does not parse. For example, a
                        // UInt16 of 40000 becomes 0.
                        Int16.TryParse(_value.ToString(), out shortValue);
                        // Int16 minus sbyte is computed as int and cast back. For example, 32767
                        // with an offset of -1 gives 32768, which wraps to -32768.
                        _value = (Int16)(shortValue - Offset);
                    }
                    // The "divider" multiplies the value. For example, 12 with a divider of 10
                    // gives 120. The Int16 cast wraps on overflow instead of clamping.
                    if (Divider != 1 && Divider != 0)
                    {
                        Int16 shortValue = Int16.MaxValue;
                        Int16.TryParse(_value.ToString(), out shortValue);
                        _value = (Int16)(shortValue * Divider);
                    }
                    break;
                // Same two steps as Smallint, but the results are boxed as Int32. Int32 arithmetic
                // here runs unchecked, so overflow wraps rather than throwing.
                case (int)DataDatabaseTypes.Integer:
                    if (Offset != 0)
                    {
                        Int32 shortValue = Int32.MaxValue;
                        Int32.TryParse(_value.ToString(), out shortValue);
                        // Int32 minus sbyte stays Int32, so the value boxed here is an int.
                        _value = shortValue - Offset;
                    }
                    if (Divider != 1 && Divider != 0)
                    {
                        Int32 shortValue = Int32.MaxValue;
                        Int32.TryParse(_value.ToString(), out shortValue);
                        // Int32 times byte is Int32. For example, 1000 with a divider of 100 gives
                        // 100000.
                        _value = shortValue * Divider;
                    }
                    break;
                default:
                    break;
            }

            // There is no default case, so any other conversion type leaves _value exactly as the
            // first stage produced it.
            switch (DataConversionType)
            {
                // These conversions always store an Int16, whatever the database type. Non-integer
                // text therefore parses as 0.
                case (int)DataConversionTypes.GPSSebesseg:
                    {
                        // Every branch in this switch calls _value.ToString(), so _value must be
                        // non-null whenever a conversion type matches, or a NullReferenceException
                        // is thrown.
                        Int16 shortValue = 0;
                        Int16.TryParse(_value.ToString(), out shortValue);
                        // Int16 times double yields a double, and the cast truncates toward zero.
                        // For example, 25 becomes 46.3 and then 46.
                        _value = (Int16)(shortValue * KNOT_TO_KMH);
                        break;
                    }
                case (int)DataConversionTypes.GSMTerero:
                    {
                        Int16 shortValue = 0;
                        Int16.TryParse(_value.ToString(), out shortValue);
                        // Scales a value on a 0..31 range to a percentage. For example, 31 gives
                        // 100 and 15 gives 48 after truncation.
                        _value = (Int16)((shortValue * 100) / 31.0);
                        break;
                    }                
                case (int)DataConversionTypes.Kullancs2Akku:
                    {
                        // The reading is parsed as Int32 and the result is boxed as int, whatever
                        // the database column type.
                        int shortValue = 0;
                        Int32.TryParse(_value.ToString(), out shortValue);
                        _value = ConvertKullancs2Akku(shortValue);
                        break;
                    }
                case (int)DataConversionTypes.Szorzas:
                    {
                        double shortValue = 0;
                        // double.TryParse uses the current culture, so a value that was already
                        // turned into text is read with that culture's decimal separator.
                        double.TryParse(_value.ToString(), out shortValue);
                        shortValue *= DataConversionValue;
                        // The result is clamped to the column type's range, so an out-of-range
                        // product saturates instead of wrapping.
                        switch (DataDatabaseType)
                        {
                            case (int)DataDatabaseTypes.Smallint:
                                // For example, a Smallint value of 20000 with a conversion value
                                // of 2 gives 40000, which is stored as 32767.
                                if (shortValue > Int16.MaxValue) _value = Int16.MaxValue;
                                else if (shortValue < Int16.MinValue) _value = Int16.MinValue;
                                else _value = (Int16)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Integer:
                                if (shortValue > Int32.MaxValue) _value = Int32.MaxValue;
                                else if (shortValue < Int32.MinValue) _value = Int32.MinValue;
                                else _value = (Int32)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Bigint:
                                if (shortValue > Int64.MaxValue) _value = Int64.MaxValue;
                                else if (shortValue < Int64.MinValue) _value = Int64.MinValue;
                                else _value = (Int64)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Double:
                                // A Double column keeps the full-precision product, with no
                                // rounding.
                                _value = shortValue;
                                break;
                            default:
                                // The string column types get the product as text in the current
                                // culture's format.
                                _value = shortValue.ToString();
                                break;
                        }
                        break;
                    }
                case (int)DataConversionTypes.Osztas:
                    {
                        double shortValue = 0;
                        double.TryParse(_value.ToString(), out shortValue);
                        // A conversion value of 0 leaves the value unchanged instead of dividing
                        // by zero. Unlike Szorzas, the integer casts here are not clamped.
                        if (DataConversionValue != 0)
                            shortValue = shortValue / DataConversionValue;
                        switch (DataDatabaseType)
                        {
                            case (int)DataDatabaseTypes.Smallint:
                                // The cast truncates toward zero. For example, 7 with a conversion
                                // value of 2 gives 3.5 and is stored as 3.
                                _value = (Int16)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Integer:
                                _value = (Int32)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Bigint:
                                _value = (Int64)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Double:
                                _value = shortValue;
                                break;
                            default:
                                _value = shortValue.ToString();
                                break;
                        }
                        break;
                    }
                case (int)DataConversionTypes.Osztas16Szorzas10:
                    {
                        double shortValue = 0;
                        double.TryParse(_value.ToString(), out shortValue);
                        // Multiplies by 10/16. For example, 32 becomes 20.
                        shortValue = (shortValue / 16 * 10);                        
                        switch (DataDatabaseType)
                        {
                            case (int)DataDatabaseTypes.Smallint:
                                // The fraction is dropped. For example, 17 gives 10.625 and is
                                // stored as 10.
                                _value = (Int16)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Integer:
                                _value = (Int32)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Bigint:
                                _value = (Int64)shortValue;
                                break;
                            case (int)DataDatabaseTypes.Double:
                                _value = shortValue;
                                break;
                            default:
                                _value = shortValue.ToString();
                                break;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Clamps the reading to 3580..4100 and maps it linearly to 0..100. For example, 3840 gives
        /// 50, and anything at or below 3580 gives 0.
        /// </summary>
        public static int ConvertKullancs2Akku(int val)
        {
            // Readings above 4100 and below 3580 are clamped first, so the result always lies
            // within 0..100.
            if (val > 4100) val = 4100;
            else if (val < 3580) val = 3580;
            // The range 520 is 4100 minus 3580. For example, 4100 gives 100, and 3839 gives 49.8,
            // which truncates to 49.
            return (int)(((double)val - 3580.0) / 520.0 * 100);
        }
        #endregion

        #region ICloneable
        /// <summary>
        /// Copies every setting plus Value and Size. Value is copied by reference, so a mutable
        /// object would be shared between the two instances.
        /// </summary>
        public void Refresh(AData data)
        {           
            // Assignments go through the property setters, so each field that differs raises its
            // own PropertyChanged. ToolTip, LabelName and IsEnabled are not copied.
            Index = data.Index;
            OriginalName = data.OriginalName;
            EditedName = data.EditedName;
            IsNameEditable = data.IsNameEditable;
            DBName = data.DBName;
            IsOffset = data.IsOffset;
            IsDivider = data.IsDivider;
            DataCommunicationType = data.DataCommunicationType;
            DataDatabaseType = data.DataDatabaseType;
            DataValueType = data.DataValueType;
            IsDataCommunicationTypeEditable = data.IsDataCommunicationTypeEditable;
            IsDataValueTypeEditable = data.IsDataValueTypeEditable;
            IsMeasureable = data.IsMeasureable;
            IsMeasured = data.IsMeasured;
            Offset = data.Offset;
            Divider = data.Divider;
            Value = data.Value;
            Size = data.Size;
            DataConversionType = data.DataConversionType;
            IsDataConversion = data.IsDataConversion;
            DataConversionValue = data.DataConversionValue;
        }
        public AData Copy()
        {
            // Starts from the constructor defaults, then Refresh overwrites every copied field,
            // leaving only ToolTip, LabelName and IsEnabled at their defaults.
            AData A = new AData();
            A.Refresh(this);
            return A;
        }

        /// <summary>
        /// Takes over the measured flag only when this instance allows measuring. Otherwise it
        /// ignores the source.
        /// </summary>
        public void CloneStructure(AData data)
        {
            // The gate reads this instance's IsMeasureable, not the source's, so the target
            // decides whether the flag can change.
            if (IsMeasureable)
                IsMeasured = data.IsMeasured;
        }

        /// <summary>
        /// Each parameter is copied only when its own editability flag is set here. This mirrors
        /// which fields the structure-parameter XML carries.
        /// </summary>
        public void CloneStructureParameter(AData data)
        {
            // Each gate checks this instance's flag. For example, if IsOffset is false here, the
            // source's Offset is ignored even when it differs.
            if(IsDataCommunicationTypeEditable)
            DataCommunicationType = data.DataCommunicationType;
            if(IsOffset)
            Offset = data.Offset;
            if(IsDivider)
            Divider = data.Divider;
        }
        #endregion

        #region Equelsfunctions
        /// <summary>
        /// Compares every persisted setting, but not Value, Size, ToolTip or LabelName.
        /// </summary>
        public bool IsEqual(AData data)
        {
            // Any single difference returns false. A null argument throws NullReferenceException
            // on the first member access.
            if (Index != data.Index ||
                OriginalName != data.OriginalName ||
                EditedName != data.EditedName ||
                DBName != data.DBName ||
                DataCommunicationType != data.DataCommunicationType ||
                DataDatabaseType != data.DataDatabaseType ||
                DataValueType != data.DataValueType ||
                Offset != data.Offset ||
                Divider != data.Divider ||
                IsDataCommunicationTypeEditable != data.IsDataCommunicationTypeEditable ||
                IsDataValueTypeEditable != data.IsDataValueTypeEditable ||
                IsNameEditable != data.IsNameEditable ||
                IsOffset != data.IsOffset ||
                IsDivider != data.IsDivider ||
                IsMeasureable != data.IsMeasureable ||
                IsMeasured != data.IsMeasured ||
                DataConversionType != data.DataConversionType||
                IsDataConversion != data.IsDataConversion ||
                DataConversionValue != data.DataConversionValue)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Compares only the device-defined settings. Index, names other than EditedName, the
        /// database settings and the offset and divider values are not included.
        /// </summary>
        public bool IsDeviceEqual(AData data)
        {
            if (EditedName != data.EditedName ||
                DataCommunicationType != data.DataCommunicationType ||
                DataValueType != data.DataValueType ||
                DataConversionType != data.DataConversionType ||
                IsOffset != data.IsOffset ||
                IsDivider != data.IsDivider ||
                IsDataConversion != data.IsDataConversion ||
                DataConversionValue != data.DataConversionValue)
                return false;
            else
                return true;
        }

        public bool IsStructureParameterEqual(AData data)
        {
            // Compares exactly the three fields that the structure-parameter XML carries.
            if (DataCommunicationType != data.DataCommunicationType ||
                Offset != data.Offset ||
                Divider != data.Divider)
                return false;
            else
                return true;
        }
        #endregion

        #region GlobalFuntions
        /// <summary>
        /// Factory used by DataList.LoadFromXml for each DATA element. It is equivalent to calling
        /// the XML constructor.
        /// </summary>
        public static AData GetAData(XmlExtendedElement item)
        {
            return new AData(item);
        }

        public static string GetDataValueTypesString(DataValueTypes vt)
        {
            // Gives the pair label shown for a value type. Types without a yes/no style pair
            // return an empty string.
            switch (vt)
            {
                case DataValueTypes.IgenNem:
                    return "Igen - Nem";
                case DataValueTypes.VanNincs:
                    return "Van - Nincs";
                case DataValueTypes.MagasAlacsony:
                    return "Magas - Alacsony";
                case DataValueTypes.ErvenyesErvenytelen:
                    return "Érvényes - Érvénytelen";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Any positive value maps to the first label. Zero and negatives map to the second. Types
        /// without labels return an empty string.
        /// </summary>
        public static string GetDataValueTypesString(AData data, double value)
        {
            // For example, IgenNem with 1.0 gives "Igen", and with 0 or -3 gives "Nem".
            switch (data.DataValueType)
            {
                case (int)DataValueTypes.IgenNem:
                    if (value > 0) return "Igen";
                    else return "Nem";
                case (int)DataValueTypes.VanNincs:
                    if (value > 0) return "Van";
                    else return "Nincs";
                case (int)DataValueTypes.MagasAlacsony:
                    if (value > 0) return "Magas";
                    else return "Alacsony";
                case (int)DataValueTypes.ErvenyesErvenytelen:
                    if (value > 0) return "Érvényes";
                    else return "Érvénytelen";
                default:
                    return "";
            }
        }

        public static string GetDataDatabaseTypesString(AData data)
        {
            // Maps the column code to the SQL type text used for the database column. An unknown
            // code returns "", so callers get no type name rather than an exception.
            switch (data.DataDatabaseType)
            {
                case (int)DataDatabaseTypes.Smallint:
                    return "SMALLINT";
                case (int)DataDatabaseTypes.Integer:
                    return "INTEGER";
                case (int)DataDatabaseTypes.Bigint:
                    return "BIGINT";
                case (int)DataDatabaseTypes.Double:
                    return "DOUBLE PRECISION";
                case (int)DataDatabaseTypes.String_32:
                    return "VARCHAR(32)";
                case (int)DataDatabaseTypes.String_250:
                    return "VARCHAR(250)";
                default:
                    return "";
            }
        }

        public static IEnumerable<DataCommunicationTypes> GetDataCommunicationTypes()
        {
            // Lists every declared member in the order Enum.GetValues returns them, which suits
            // filling selection lists.
            return Enum.GetValues(typeof(DataCommunicationTypes)).Cast<DataCommunicationTypes>();
        }

        public static IEnumerable<DataDatabaseTypes> GetDataDatabaseTypes()
        {
            return Enum.GetValues(typeof(DataDatabaseTypes)).Cast<DataDatabaseTypes>();
        }

        public static IEnumerable<DataValueTypes> GetDataValueTypes()
        {
            return Enum.GetValues(typeof(DataValueTypes)).Cast<DataValueTypes>();
        }

        public static IEnumerable<DataConversionTypes> GetDataConversionTypes()
        {
            return Enum.GetValues(typeof(DataConversionTypes)).Cast<DataConversionTypes>();
        }
        #endregion
        /// <summary>
        /// Builds degrees and minutes as a decimal by text. It divides the minutes value by 600000
        /// (ten-thousandths of a minute, times 60), formats the result to eight places, and splices
        /// the fractional digits after the degrees. Splitting and parsing use the invariant culture.
        /// For example, 47 and 300000 give 47.5.
        /// </summary>
        public static double FokPerc(byte fok, uint fokperc)
        {
            var s = ((float)fokperc / 600000).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);
            // Split('.')[1] keeps only the eight fractional digits. For example, fok 19 with
            // fokperc 45000 gives "0.07500000", which is spliced into "19.07500000" and parsed as
            // 19.075.
            return double.Parse(String.Format("{0}.{1}", fok.ToString(), s.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Byte width of the value on the wire. FromBytes needs at least this many bytes, and an
        /// unknown type throws here before any read.
        /// </summary>
        public byte GetDataCommunicationTypeLength()
        {
            // Time and Bool share the one-byte width of Byte and SByte, and the Analog and
            // Frekvencia variants follow their 1-byte or 2-byte suffix.
            switch (DataCommunicationType)
            {
                case (int)DataCommunicationTypes.Byte:
                case (int)DataCommunicationTypes.SByte:
                    return 1;
                case (int)DataCommunicationTypes.Time:
                    return 1;
                case (int)DataCommunicationTypes.Int16:
                    return 2;

                case (int)DataCommunicationTypes.Int32:
                    return 4;
                case (int)DataCommunicationTypes.Int64:
                    return 8;
                case (int)DataCommunicationTypes.Bool:
                    return 1;

                case (int)DataCommunicationTypes.UInt16:
                    return 2;
                case (int)DataCommunicationTypes.UInt32:
                    return 4;
                // Four bytes: three for the minutes value plus the sign bit, and one for the
                // degrees, as ToBytes and FromBytes lay them out.
                case (int)DataCommunicationTypes.GPSKoordinata:
                    return 4;
                case (int)DataCommunicationTypes.Analog1Byte:
                    return 1;
                case (int)DataCommunicationTypes.Analog2Byte:
                    return 2;
                case (int)DataCommunicationTypes.Frekvencia2Byte:
                    return 2;
                case (int)DataCommunicationTypes.Frekvencia1Byte:
                    return 1;
                default:
                    throw new NotImplementedException("Ismeretlen adat tipus");
            }
        }

        /// <summary>
        /// Returns false when the wire type can exceed the chosen integer column, or is a GPS
        /// coordinate. All other database types accept any wire type.
        /// </summary>
        public bool CheckIsDataCommunicationTypeValid()
        {
            // Smallint rejects the two-byte unsigned types, whose values reach 65535 and exceed
            // 32767, as well as every wider type. The one-byte types, Int16, Bool and Time pass.
            switch (DataDatabaseType)
            {
                case (int)DataDatabaseTypes.Smallint:
                    switch (DataCommunicationType)
                    {
                        case (int)DataCommunicationTypes.UInt16:                            
                        case (int)DataCommunicationTypes.UInt32:
                        case (int)DataCommunicationTypes.Int32:
                        case (int)DataCommunicationTypes.Int64:
                        case (int)DataCommunicationTypes.GPSKoordinata:      
                        case (int)DataCommunicationTypes.Frekvencia2Byte:
                        case (int)DataCommunicationTypes.Analog2Byte:
                            return false;
                    }
                        break;
                // Integer rejects UInt32 and Int64, whose values can exceed Int32, and the GPS
                // coordinate, which decodes to a double.
                case (int)DataDatabaseTypes.Integer:
                    switch (DataCommunicationType)
                    {
                        case (int)DataCommunicationTypes.UInt32:
                        case (int)DataCommunicationTypes.Int64:
                        case (int)DataCommunicationTypes.GPSKoordinata:
                            return false;
                    }
                    break;
                case (int)DataDatabaseTypes.Bigint:
                    switch (DataCommunicationType)
                    {
                        case (int)DataCommunicationTypes.GPSKoordinata:
                            return false;
                    }
                    break;                
            }
            return true;
        }

        #region IPacket
        /// <summary>
        /// Both size methods throw NotImplementedException for an unknown wire type, because they
        /// call GetDataCommunicationTypeLength.
        /// </summary>
        public int GetSize()
        {
            return GetDataCommunicationTypeLength();
        }

        public int GetSizeFromBytes()
        {
            return GetDataCommunicationTypeLength();
        }

        /// <summary>
        /// Writes the value in the layout FromBytes reads.
        /// </summary>
        public byte[] ToBytes()
        {
            // The capacity is only a starting size. ToArray returns just the bytes written, which
            // match GetSize for every listed type.
            using (MemoryStream s = new MemoryStream(GetSize()))
            {
                // BinaryWriter writes little-endian, the same order BinaryReader uses in
                // FromBytes.
                BinaryWriter writer = new BinaryWriter(s);
                // Convert.ToX on a null _value returns 0, so an unset value encodes as zero bytes.
                // Text that is not a number throws FormatException, and an out-of-range number
                // throws OverflowException.
                switch ((DataCommunicationTypes)DataCommunicationType)
                {
                    case DataCommunicationTypes.SByte:
                        writer.Write(Convert.ToSByte(_value));
                        break;
                    case DataCommunicationTypes.UInt16:
                    case DataCommunicationTypes.Analog2Byte:
                    case DataCommunicationTypes.Frekvencia2Byte:
                        writer.Write(Convert.ToUInt16(_value));
                        break;
                    case DataCommunicationTypes.Int16:
                        writer.Write(Convert.ToInt16(_value));
                        break;
                    case DataCommunicationTypes.UInt32:
                        writer.Write(Convert.ToUInt32(_value));
                        break;
                    case DataCommunicationTypes.Int32:
                        writer.Write(Convert.ToInt32(_value));
                        break;
                    case DataCommunicationTypes.Int64:
                        writer.Write(Convert.ToInt64(_value));
                        break;
                    case DataCommunicationTypes.GPSKoordinata:
                        // Encodes a signed decimal coordinate. The sign goes into a flag bit, and
                        // the magnitude is split into whole degrees and ten-thousandths of a
                        // minute.
                        double ertek = Convert.ToDouble(_value);
                        double abs = Math.Abs(ertek);
                        byte fok = (byte)abs;
                        // For example, 47.5 gives fok 47 and fokperc round(0.5 × 600000) = 300000,
                        // which is 0x0493E0.
                        uint fokperc = (uint)Math.Round((abs - fok) * 600000);
                        // BitConverter uses the machine byte order, which must match
                        // BitConverter.ToUInt32 in FromBytes. For 300000 on little-endian hardware
                        // the bytes are E0 93 04 00.
                        byte[] gps_ker = BitConverter.GetBytes(fokperc);
                        if (ertek >= 0)
                            gps_ker[2] |= 0x80;
                        // Overwrites the top byte of the minutes value with the degrees, giving E0
                        // 93 84 2F for 47.5. This stays lossless while fokperc fits in 23 bits.
                        gps_ker[3] = fok;
                        writer.Write(gps_ker);
                        break;
                    default:
                        // Covers Byte, Time, Bool, Analog1Byte and Frekvencia1Byte. Convert.ToByte
                        // maps true to 1 and throws OverflowException for values above 255.
                        writer.Write(Convert.ToByte(_value));
                        break;
                }
                writer.Flush();
                return s.ToArray();
            }
        }

        /// <summary>
        /// Reads with BinaryReader, which is little-endian. Only the first GetSize() bytes are
        /// read, and any extra bytes are ignored.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            // Computing the size first means an unknown wire type throws NotImplementedException
            // before anything is read. A null array throws NullReferenceException.
            if (data.Length < GetSizeFromBytes())
                throw new Exception("A csomag mérete túl kicsi.");
            using (Stream s = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(s);
                // There is no default case, but every type that reaches this switch has already
                // passed the size check, so each one has a branch.
                switch ((DataCommunicationTypes)DataCommunicationType)
                {
                    case DataCommunicationTypes.Byte:
                    case DataCommunicationTypes.Time:
                    case DataCommunicationTypes.Bool:
                        // Boxed as byte. Later steps in ConvertValue reparse it from text, so the
                        // boxed type does not need to match the database column.
                        _value = reader.ReadByte();
                        break;
                    case DataCommunicationTypes.SByte:
                        _value = reader.ReadSByte();
                        break;
                    case DataCommunicationTypes.UInt16:
                        _value = reader.ReadUInt16();
                        break;
                    case DataCommunicationTypes.Int16:
                        _value = reader.ReadInt16();
                        break;
                    case DataCommunicationTypes.UInt32:
                        _value = reader.ReadUInt32();
                        break;
                    case DataCommunicationTypes.Int32:
                        _value = reader.ReadInt32();
                        break;
                    case DataCommunicationTypes.Int64:
                        _value = reader.ReadInt64();
                        break;
                    case DataCommunicationTypes.GPSKoordinata:
                        // Layout: bytes 0–2 hold the minutes value, with the top bit of byte 2 as
                        // the hemisphere sign, and byte 3 holds the degrees. The sign bit is
                        // masked off before the 24-bit value is read.
                        byte[] gps_ker = reader.ReadBytes(4);
                        byte fok = gps_ker[3];
                        byte[] fokmsb = new byte[4];
                        // Copies only bytes 0–2. Byte 3 of fokmsb stays zero, so the degrees do
                        // not leak into the minutes value.
                        Buffer.BlockCopy(gps_ker, 0, fokmsb, 0, 3);
                        byte elojel = (byte)(fokmsb[2] & 0x80);
                        fokmsb[2] &= 0x7F;
                        // For example, E0 93 84 2F gives elojel 0x80, the masked bytes E0 93 04 00
                        // give fokperc 300000, and fok is 47.
                        uint fokperc = BitConverter.ToUInt32(fokmsb, 0);
                        // FokPerc(47, 300000) returns 47.5. The set sign bit keeps it positive,
                        // which mirrors the encoding in ToBytes.
                        double res = FokPerc(fok, fokperc);
                        // A clear sign bit yields a negative coordinate.
                        if (elojel == 0)
                            res *= -1;
                        // Boxed as double, unlike the integer types. ConvertValue reparses it, and
                        // the integer database stages would then fail to parse the decimal text.
                        _value = res;
                        break;
                    case DataCommunicationTypes.Analog1Byte:
                        // The Analog and Frekvencia variants decode the same way as Byte and
                        // UInt16 of equal width. They differ only in their type code.
                        _value = reader.ReadByte();
                        break;
                    case DataCommunicationTypes.Analog2Byte:
                        _value = reader.ReadUInt16();
                        break;
                    case DataCommunicationTypes.Frekvencia2Byte:
                        _value = reader.ReadUInt16();
                        break;
                    case DataCommunicationTypes.Frekvencia1Byte:
                        _value = reader.ReadByte();
                        break;
                }
            }
        }
        #endregion
    }
}
