/*
 * Defines the terminal's configurable parameter set and its binary image.
 * MunkaidoTerminalParameters builds eighteen parameters keyed by name, with indexes 1 to 18, and
 * copies them through each parameter's Copy. It serialises a version value followed by each
 * parameter's bytes in enum order 1 to 18. FromBytes reads them back in that order, handing each
 * parameter exactly GetSize() bytes. Two parameter types translate a combo-box position into a
 * device code and back: the function setting uses single-bit codes, and the synchronisation
 * setting has its own table.
 */
namespace TalsaTix.Devices.MunkaidoTerminal
{
    using TalsaTix.Communications;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Numeric parameter whose value is a position 0–4 in its combo list and whose byte form is a
    /// code from the maskok table.
    /// </summary>
    public class ParameterMunkaidoTerminalFunkcio : ParameterNumber
    {
        public ParameterMunkaidoTerminalFunkcio(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }
        public ParameterMunkaidoTerminalFunkcio(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        {
        }
        public ParameterMunkaidoTerminalFunkcio(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }
        /// <summary>
        /// Rebuilt through the combo-box constructor. The limits, converter, group and enabled
        /// state are set afterwards because that constructor takes none of them.
        /// </summary>
        public override AParameter Copy()
        {
            return new ParameterMunkaidoTerminalFunkcio(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
            {
                MaxValue = MaxValue,
                MinValue = MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled,
            };
        }

        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);

                // Position-to-code table: 0, 1 and 2 pass through, 3 becomes 4 and 4 becomes 8, so
                // "Fizető" at position 4 goes out as 8.
                var maskok = new byte[] { 0, 1, 2, 4, 8 };
                var data = (UInt16)_value;
                byte val = 0;
                // A value outside 0–4 matches no case and is sent as 0. Only one byte is written.
                switch (data)
                {
                    case 0: val = maskok[0]; break;
                    case 1: val = maskok[1]; break;
                    case 2: val = maskok[2]; break;
                    case 3: val = maskok[3]; break;
                    case 4: val = maskok[4]; break;
                }
                bw.Write(val);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Rejects input shorter than GetSize() before anything is read.
            if (data.Length < this.GetSize())
                throw new Exception("A csomag mérete túl kicsi.");
            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                // Reads a little-endian two-byte value and maps codes back to positions: bytes 04
                // 00 give 4, stored as position 3. Any code not listed falls back to 0.
                var val = br.ReadUInt16();
                switch (val)
                {
                    case 0: this._value = 0; break;
                    case 1: this._value = 1; break;
                    case 2: this._value = 2; break;
                    case 4: this._value = 3; break;
                    case 8: this._value = 4; break;
                    default: this._value = 0; break;
                }
            }
        }
    }
    /// <summary>
    /// Same scheme as the function parameter, but with a one-byte code table of its own.
    /// </summary>
    public class ParameterMunkaidoTerminalSzinkronizalas : ParameterNumber
    {
        public ParameterMunkaidoTerminalSzinkronizalas(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }
        public ParameterMunkaidoTerminalSzinkronizalas(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        {
        }
        public ParameterMunkaidoTerminalSzinkronizalas(string name, Byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }
        public override AParameter Copy()
        {
            return new ParameterMunkaidoTerminalSzinkronizalas(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
            {
                MaxValue = MaxValue,
                MinValue = MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled,
            };
        }

        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // Position 3, "Slave eszköz 2", is sent as 6; positions 0–2 pass through, and any
                // other value is sent as 0.
                var maskok = new byte[] { 0, 1, 2, 6 };
                var data = (byte)_value;
                byte val = 0;
                switch (data)
                {
                    case 0: val = maskok[0]; break;
                    case 1: val = maskok[1]; break;
                    case 2: val = maskok[2]; break;
                    case 3: val = maskok[3]; break;
                }
                bw.Write(val);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data.Length < this.GetSize())
                throw new Exception("A csomag mérete túl kicsi.");
            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);
                // Reads one byte: 6 maps back to position 3, 0–2 map to themselves, and any other
                // code gives 0.
                var val = br.ReadByte();
                switch (val)
                {
                    case 0: this._value = 0; break;
                    case 1: this._value = 1; break;
                    case 2: this._value = 2; break;
                    case 6: this._value = 3; break;
                    default: this._value = 0; break;
                }
            }
        }
    }

    /// <summary>
    /// Munkaidőterminál paraméterek
    /// </summary>
    public class MunkaidoTerminalParameters : AParameters
    {
        /// <summary>
        /// The number of parameters written and read, and also the index of the last one, MENU_IDO.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 18;

        /// <summary>
        /// Every parameter is stored under its DBName, and Dictionary.Add throws ArgumentException
        /// if two share one. The indexes passed here run 1 to 18, while ToBytes and FromBytes look
        /// parameters up by enum value 1 to 18. Each name's enum value therefore has to equal its
        /// index here for the byte order to line up.
        /// </summary>
        public MunkaidoTerminalParameters()
        {
            // Starts empty; the copy paths rebuild it from the source's list.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            // Stored as a single byte and limited to 1–250. Most of the others below are UInt16
            // with their own limits.
            AParameter paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.LOG_MAX_COUNT.ToString(), (byte)1, "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            paramTemp.ParameterGroup = 6;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)2, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, ushort.MaxValue);
            paramTemp.ParameterGroup = 6;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)3, "0", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, ushort.MaxValue);
            paramTemp.ParameterGroup = 6;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.LED_VILLOGAS.ToString(), (byte)4, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.KARTYA_MEGTARTAS_IDEJE.ToString(), (byte)5, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            // Built as the function type and hidden. Its default 0 is the first of the five combo
            // entries, within the 0–4 range ToBytes maps.
            paramTemp = new ParameterMunkaidoTerminalFunkcio(MunkaidoTerminalParameterName.FUNKCIO.ToString(), (byte)6, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető", VisualType.ComboBox, false, new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.RELE_IDO.ToString(), (byte)7, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.ZUMMER_IDO_OK.ToString(), (byte)8, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.ZUMMER_IDO_HIBA.ToString(), (byte)9, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.KEPERNYO_IDO_OK.ToString(), (byte)10, "15", ParameterType.UInt16, " Érvényes képernyő jelzés ideje [tizedmásodperc]", "", VisualType.NumBox, true, 0, 100);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.KEPERNYO_IDO_HIBA.ToString(), (byte)11, "20", ParameterType.UInt16, " Érvénytelen képernyő jelzés ideje [tizedmásodperc]", "", VisualType.NumBox, true, 0, 100);
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            // Default 7 is the last position in the eight-entry speed list.
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.SOROS_PORT_SEBESSEG.ToString(), (byte)12, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true, new List<string>() { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.UZEMMOD.ToString(), (byte)13, "4", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true, new List<string>() { "Normál üzemmód", "Automatikus küldés", "Autonóm", "KeyPad", "Kötelező jogcím választás" });
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            // Uses the synchronisation type, so its four combo positions go through that type's
            // code table.
            paramTemp = new ParameterMunkaidoTerminalSzinkronizalas(MunkaidoTerminalParameterName.SZINKRONIZALAS.ToString(), (byte)14, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true, new List<string>() { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.RELE_INVERTALAS.ToString(), (byte)15, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true, new List<string>() { "Nem", "Igen", "" });
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            // Created disabled, as are VILAGITAS_IDO and MENU_IDO below.
            paramTemp = new ParameterByteArray(MunkaidoTerminalParameterName.TEMPLATE.ToString(), (byte)16, "7F", "Template HEX", "", VisualType.TextBox, true, 1);
            paramTemp.IsEnabled = false;
            paramTemp.ParameterGroup = 8;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.VILAGITAS_IDO.ToString(), (byte)17, "200", ParameterType.UInt16, "Képernyő háttérfény bekapcsolási határidő [tizedmásodperc]", "Kártya beolvasás után ennyi ideig lesz a háttérfény bekapcsolva. 0 = Mindig bekapcsolva", VisualType.TextBox, true, 0, 10000);
            paramTemp.IsEnabled = false;
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            // MIN_PARAMETER_COUNT doubles as this parameter's index, 18, which makes it the last
            // one serialised.
            paramTemp = new ParameterNumber(MunkaidoTerminalParameterName.MENU_IDO.ToString(), MIN_PARAMETER_COUNT, "400", ParameterType.UInt16, "Menü megjelenés határidő [tizedmásodperc]", "Autonóm jogcím választós üzemmódban Kártya beolvasás után a menü ennyi ideig jelenik meg", VisualType.TextBox, true, 10, 10000);
            paramTemp.IsEnabled = false;
            paramTemp.ParameterGroup = 1;
            DictParameters.Add(paramTemp.DBName, paramTemp);
            
        }

        /// <summary>
        /// Paraméterek másolatot készít magáról
        /// </summary>
        public MunkaidoTerminalParameters(MunkaidoTerminalParameters p)
        {
            // The dictionary is new, and each entry is taken through that parameter's own Copy.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var para in p.DictParameters.Values)
            {
                DictParameters.Add(para.DBName, para.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in p.ListAzonosErtekuParameterek)
            {
                // List entries are looked up by DBName in the new dictionary, so they refer to the
                // copies rather than p's parameters. A list item whose name is missing throws
                // KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
            }
        }

        public AParameter this[MunkaidoTerminalParameterName dpn]
        {
            get
            {
                // Looks up by the enum's name string, and a missing entry throws
                // KeyNotFoundException. The setter adds or replaces the entry under that key.
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        /// <summary>
        /// Paraméterek másolatot készít magáról
        /// </summary>
        /// <returns>Másolat.</returns>
        public override IParameters Copy()
        {
            // The default constructor first builds the full default set, which is then replaced by
            // copies of this instance's parameters. List entries are remapped to those copies, as
            // in the copy constructor.
            MunkaidoTerminalParameters dp = new MunkaidoTerminalParameters();

            dp.DictParameters = new Dictionary<string, AParameter>();
            foreach (var para in DictParameters.Values)
            {
                dp.DictParameters.Add(para.DBName, para.Copy());
            }

            dp.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in ListAzonosErtekuParameterek)
            {
                dp.ListAzonosErtekuParameterek.Add(dp.DictParameters[item.DBName]);
            }
            return dp;
        }

        /// <summary>
        /// Paraméterek mérete.
        /// </summary>
        /// <returns>Méret.</returns>
        public override int GetSize()
        {
            // Two bytes for the version value, then the size of every parameter the dictionary
            // holds.
            int iSize = 0x02; // VersionNum
            foreach (var para in DictParameters.Values)
            {
                iSize += para.GetSize();
            }
            return iSize;
        }

        /// <summary>
        /// Byte csomagból a paraméterek méretének minimális értéke.
        /// </summary>
        /// <returns>Méret.</returns>
        public override int GetSizeFromBytes()
        {
            // Sums the version and the first MIN_PARAMETER_COUNT parameters met while enumerating
            // the dictionary. With the eighteen the constructor builds, every one is counted and
            // this equals GetSize. With more entries, the extra ones are left out, and which ones
            // depends on enumeration order, which Dictionary does not specify.
            int iSize = sizeof(ushort);
            int para_count = 1;
            foreach (var para in DictParameters.Values)
            {
                iSize += para.GetSize();

                if (para_count == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                para_count++;
            }
            return iSize;
        }

        /// <summary>
        /// Az objektumból byte tömböt készít.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);

                // VERSION
                bw.Write(Verzio);

                // Parameters go out by enum value 1 to 18, not in dictionary order, each as its
                // own ToBytes result. A value with no matching entry throws KeyNotFoundException
                // from the indexer. GetBuffer returns the whole internal array, which matches
                // GetSize() when the writes fill that capacity exactly.
                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    var p = this[(MunkaidoTerminalParameterName)(byte)i];
                    bw.Write(p.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A paraméterek értékeit beállítja byte tömbből.
        /// Hiba esetén Exception.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            var minSize = GetSizeFromBytes();
            // Only the minimum length is checked; bytes beyond what the parameters consume are
            // left unread.
            if (data.Length < minSize)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minSize));

            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);
                // The first two bytes are read as the version value.
                this.Verzio = br.ReadUInt16();

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    var p = this[(MunkaidoTerminalParameterName)(byte)i];
                    // Each parameter receives exactly its GetSize() bytes from the current
                    // position, in the same enum order ToBytes writes. ReadBytes returns fewer
                    // only when the stream ends, and the parameter's own FromBytes then handles
                    // the short array.
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                }
            }
        }
    }
}
