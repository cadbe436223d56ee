/*
 * Defines the reader's configuration as sixteen named parameters and converts it to and from a
 * byte block: a two-byte version followed by each parameter's own bytes. The constructor fills
 * DictParameters keyed by DBName, and serialisation walks DictParameters.Values, so the byte order
 * follows that enumeration. Reading handles the first nine parameters in a counted loop and the
 * remaining seven by name. Two ParameterNumber subclasses translate a combo-box index into a
 * device code and back for the function and synchronisation settings. Copies are deep: every
 * parameter is copied and the linked-parameter list is rebuilt to point at the copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Communications;
using System.Text;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4Parameters : AParameters
    {
        public RFIDReader4Parameters()
        {
            // ListAzonosErtekuParameterek starts empty here. Copy and the copy constructor carry
            // over whatever it holds, matched by DBName.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            AParameter newparameter;


            // The arguments are name, index, default value text, wire type, label, tooltip, editor
            // kind, visibility, and either a min/max range or combo items. Dictionary.Add throws
            // on a duplicate DBName, so each enum name can be registered only once.
            newparameter = new ParameterNumber(RFIDReader4ParameterName.RekordDarabszam.ToString(), 1, "10", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.FileLezarasHatarido.ToString(), 2, "2", ParameterType.UInt16, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.LedVillogasPeriodusIdeje.ToString(), 3, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.KartyaMegtartasIdeje.ToString(), 4, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            DictParameters.Add(newparameter.DBName, newparameter);

            // Uses the subclass so the stored combo index is translated to a device code on write
            // and back on read. This parameter is created hidden.
            newparameter = new ParameterRFIDReader4Funkcio(RFIDReader4ParameterName.EszkozFunkcio.ToString(), 5, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető vagy átjáró ", VisualType.ComboBox, false, new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró" });
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.ReleIdo.ToString(), 6, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.ZummerIdejeOk.ToString(), 7, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.ZummerIdejeHiba.ToString(), 8, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.SorosPortSebesseg.ToString(), 9, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true, new List<string>() { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "1152000" });
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.Uzemmod.ToString(), 10, "2", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true, new List<string>() { "Normál üzemmód", "Automatikus küldés", "Autonóm üzemmód" });
            DictParameters.Add(newparameter.DBName, newparameter);

            // Uses the subclass so combo index 3, the second slave, is sent as code 6 and read
            // back as 3.
            newparameter = new ParameterRFIDReader4Szinkronizalas(RFIDReader4ParameterName.Szinkronizalas.ToString(), 11, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true, new List<string>() { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.ReleInvertalas.ToString(), 12, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true, new List<string>() { "Nem", "Igen" });
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.PinVarakozasiIdo.ToString(), 13, "10", ParameterType.Byte, "Várakozás a PIN megadására [s]", "", VisualType.NumBox, true, 2, 30);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.NyitasErzekeles.ToString(), 14, "0", ParameterType.Byte, "Nyitás érzékelés [0=Kikapcsolva , 1=Multi IO 1, 2=Multi IO 2]", "", VisualType.ComboBox, true, new List<string>() { "Kikpacsolva", "Multi IO 1", "Multi IO 2" });
            DictParameters.Add(newparameter.DBName, newparameter);

            // The range 20 to 1200 tenths of a second is 2 to 120 seconds; the default 60 is 6
            // seconds.
            newparameter = new ParameterNumber(RFIDReader4ParameterName.NyitasErzekelesTuresiIdo.ToString(), 15, "60", ParameterType.UInt16, "Nyitás érzékelés tűrési idő [0.1 s]", "", VisualType.NumBox, true, 20, 1200);
            DictParameters.Add(newparameter.DBName, newparameter);

            newparameter = new ParameterNumber(RFIDReader4ParameterName.KulcsAtadasTuresiIdo.ToString(), 16, "0", ParameterType.Byte, "Kulcs átadás tűrési idő [s]", "", VisualType.NumBox, true, 0, 255);
            DictParameters.Add(newparameter.DBName, newparameter);
        }

        /// <summary>
        /// Each parameter is copied through its own Copy, so subclass behaviour is kept. List
        /// entries are then looked up by DBName so they point at the new copies; a name missing
        /// from the dictionary throws KeyNotFoundException.
        /// </summary>
        public RFIDReader4Parameters(RFIDReader4Parameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var item in p.DictParameters.Values)
            {
                DictParameters.Add(item.DBName, item.Copy());
            }
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
            }
        }

        /// <summary>
        /// Starts from the default constructor, then replaces its dictionary and list with copies
        /// of this instance's, relinking the list by name in the same way as the copy constructor.
        /// </summary>
        public override IParameters Copy()
        {
            var result = new RFIDReader4Parameters();
            result.DictParameters = new Dictionary<string, AParameter>();
            foreach (var item in DictParameters.Values)
            {
                result.DictParameters.Add(item.DBName, item.Copy());
            }
            result.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in this.ListAzonosErtekuParameterek)
            {
                result.ListAzonosErtekuParameterek.Add(result.DictParameters[item.DBName]);
            }
            return result;
        }

        /// <summary>
        /// The counter starts at 1 and the loops break when it reaches this value, so the counted
        /// loops handle only nine parameters.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 10;

        /// <summary>
        /// Concatenates each parameter's text as "P: ... " in enumeration order.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var item in DictParameters.Values)
            {
                sb.Append(string.Format("P: {0} ", item.ToString()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks a parameter up by the enum member's name, which matches the DBName used as key in
        /// the constructor. The getter throws KeyNotFoundException for a missing name; the setter
        /// adds or replaces the entry without checking the value's DBName.
        /// </summary>
        public AParameter this[RFIDReader4ParameterName dpn]
        {
            get
            {
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        public override int GetSize()
        {
            // Two bytes for Verzio plus the sum of every parameter's size.
            int size = 2; //Verzio
            foreach (var item in DictParameters.Values)
            {
                size += item.GetSize();
            }
            return size;
        }

        public override int GetSizeFromBytes()
        {
            // Minimum accepted length: two bytes for Verzio plus the first nine parameters. Trace:
            // i runs from 1 to 9, adding each size, and at i = 10 the loop stops before adding a
            // tenth.
            int size = 2; //Verzio
            int i = 1;
            foreach (var item in DictParameters.Values)
            {
                if (i == MIN_PARAMETER_COUNT) break;
                size += item.GetSize();
                i++;
            }
            return size;
        }

        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // Verzio comes first, then each parameter in DictParameters.Values order;
                // FromBytes relies on this same order.
                bw.Write(Verzio);
                foreach (var item in DictParameters.Values)
                {
                    bw.Write(item.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int i = GetSizeFromBytes();
            // This check covers only the version and the first nine parameters.
            if (data.Length < i) throw new Exception("A csomag mérete túl kicsi.");
            using (Stream s = new MemoryStream(data))
            {
                var br = new BinaryReader(s);
                // Read as UInt16, matching the two bytes counted for the version in GetSize.
                Verzio = br.ReadUInt16();
                i = 1;
                foreach (var item in DictParameters.Values)
                {
                    if (i == MIN_PARAMETER_COUNT) break;
                    // Each of the first nine parameters gets exactly GetSizeFromBytes bytes from
                    // the stream, so one wrong size would shift every later read.
                    item.FromBytes(br.ReadBytes(item.GetSizeFromBytes()));
                    i++;
                }
                // The seven later parameters are read by name, in the order they were added in the
                // constructor, through the helper that takes the reader and the parameter.
                var p = this[RFIDReader4ParameterName.Uzemmod];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.Szinkronizalas];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.ReleInvertalas];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.PinVarakozasiIdo];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.NyitasErzekeles];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
                p = this[RFIDReader4ParameterName.KulcsAtadasTuresiIdo];
                Communications.Packets.ReadFromReaderCheckLength(br, p);
            }
        }
    }

    /// <summary>
    /// Device-function parameter whose stored value is a combo index; on the wire, indexes 0, 1, 2,
    /// 3 and 4 become codes 0, 1, 2, 4 and 8.
    /// </summary>
    public class ParameterRFIDReader4Funkcio : ParameterNumber
    {
        public ParameterRFIDReader4Funkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }
        public ParameterRFIDReader4Funkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        { }
        public ParameterRFIDReader4Funkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }

        /// <summary>
        /// Returns this subclass rather than a plain ParameterNumber, so the code translation in
        /// ToBytes and FromBytes survives copying.
        /// </summary>
        public override AParameter Copy()
        {
            return new ParameterRFIDReader4Funkcio(this.DBName, this.Index, this.Value, this.ParameterType, this.LabelName, this.ToolTip, this.VisualType, this.IsVisible, this.ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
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

                // SAJÁT
                UInt16 value = (UInt16)this._value;
                // Index 3 (Átjáró) is written as 4 and index 4 as 8. Any value outside 0 to 4
                // leaves newValue at 0.
                byte newValue = 0;
                switch (value)
                {
                    case 0:
                        newValue = 0;
                        break;
                    case 1:
                        newValue = 1;
                        break;
                    case (2):
                        newValue = 2;
                        break;
                    case (3):
                        newValue = 4;
                        break;
                    case (4):
                        newValue = 8;
                        break;
                    default:
                        break;
                }
                // One byte holds the translated code.
                bw.Write(newValue);
                // VÉGE
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Data shorter than GetSize is rejected before anything is read.
            if (data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using (var stream = new MemoryStream(data))
            {
                var br = new BinaryReader(stream);

                // SAJÁT
                UInt16 value = br.ReadUInt16();
                // Two bytes are read as a little-endian UInt16. Codes 4 and 8 map back to 3 and 4,
                // and any unknown code, such as 3, falls back to index 0.
                switch (value)
                {
                    case 0:
                        _value = 0;
                        break;
                    case 1:
                        _value = 1;
                        break;
                    case (2):
                        _value = 2;
                        break;
                    case (4):
                        _value = 3;
                        break;
                    case (8):
                        _value = 4;
                        break;
                    default:
                        _value = 0;
                        break;
                }
                // VÉGE
            }
        }
    }

    /// <summary>
    /// Synchronisation parameter whose combo index 3 (second slave) is sent as device code 6;
    /// indexes 0, 1 and 2 pass through unchanged.
    /// </summary>
    public class ParameterRFIDReader4Szinkronizalas : ParameterNumber
    {
        public ParameterRFIDReader4Szinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        {
        }
        public ParameterRFIDReader4Szinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        { }
        public ParameterRFIDReader4Szinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        {
        }

        /// <summary>
        /// Keeps the subclass type, so the translation survives copying.
        /// </summary>
        public override AParameter Copy()
        {
            return new ParameterRFIDReader4Szinkronizalas(this.DBName, this.Index, this.Value, this.ParameterType, this.LabelName, this.ToolTip, this.VisualType, this.IsVisible, this.ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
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

                // SAJÁT
                byte value = (byte)this._value;
                byte newValue = 0;
                // Index 3 is written as 6. Anything outside 0 to 3 leaves newValue at 0.
                switch (value)
                {
                    case 0:
                        newValue = 0;
                        break;
                    case 1:
                        newValue = 1;
                        break;
                    case (2):
                        newValue = 2;
                        break;
                    case (3):
                        newValue = 6;
                        break;
                    default:
                        break;
                }
                bw.Write(newValue);
                // VÉGE
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Data shorter than GetSize is rejected before anything is read.
            if (data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using (var stream = new MemoryStream(data))
            {
                var br = new BinaryReader(stream);

                // SAJÁT
                byte value = br.ReadByte();
                // One byte is read. Code 6 maps back to index 3, and any other unknown code, such
                // as 3 or 4, becomes 0.
                switch (value)
                {
                    case 0:
                        _value = 0;
                        break;
                    case 1:
                        _value = 1;
                        break;
                    case (2):
                        _value = 2;
                        break;
                    case (6):
                        _value = 3;
                        break;
                    default:
                        _value = 0;
                        break;
                }
                // VÉGE
            }
        }
    }
}
