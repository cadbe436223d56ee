/*
 * Defines the device's configuration parameter set and its binary form. RFIDReader4PinParameters
 * fills a dictionary with sixteen parameters keyed by name, each with a default, a label, limits
 * and a display type. It serialises them as a version number followed by each parameter's bytes.
 * Two ParameterNumber subclasses translate between consecutive stored values and the codes written
 * on the wire for device function and synchronisation. Copies are deep: every parameter is
 * duplicated through its Copy, and the list of linked parameters is rebuilt to point at the new
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    // Function class
    public class ParameterRFIDReader4PinFunkcio : ParameterNumber
    {
        /// <summary>
        /// All three constructors pass their arguments straight to ParameterNumber; this subclass
        /// only changes copying and byte conversion.
        /// </summary>
        public ParameterRFIDReader4PinFunkcio(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible,
            long minValue,
            long maxValue) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        { }
        public ParameterRFIDReader4PinFunkcio(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        { }
        public ParameterRFIDReader4PinFunkcio(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible,
            List<string> comboboxItems) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        { }

        #region IParameter member

        public override AParameter Copy()
        {
            // Rebuilds through the combo-box constructor and then copies limits, converter, group
            // and enabled state, so the copy keeps this subclass and its code mapping.
            return new ParameterRFIDReader4PinFunkcio(
                this.DBName, this.Index, this.Value, this.ParameterType, this.LabelName, this.ToolTip, this.VisualType, this.IsVisible, this.ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled
            };
        }

        // Csomggá alakítás
        public override byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                // Memória stream létrehozása
                BinaryWriter writer = new BinaryWriter(memStream);
                // Stored values 0-4 become codes 0, 1, 2, 4, 8, e.g. 3 (Átjáró) is sent as 4; any
                // other value falls back to 0, and only one byte is written.
                ushort eszkozfunkcio = (ushort)_value;
                byte val = 0; // Default: 0 = Ismeretlen
                switch (eszkozfunkcio)
                {
                    case 0: // Ismeretlen
                        val = 0;
                        break;
                    case 1: // Beléptető
                        val = 1;
                        break;
                    case 2: // Kiléptető
                        val = 2;
                        break;
                    case 3: // Átjáró
                        val = 4;
                        break;
                    case 4: // Zárt
                        val = 8;
                        break;
                }
                writer.Write(val);
                writer.Flush();
                return memStream.GetBuffer();
            }
        }
        // Belerakás csomagból
        public override void FromBytes(byte[] data)
        {
            // Throws when data is shorter than GetSize(); bytes beyond what is read are ignored.
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // Reads a little-endian 16-bit code and maps 0, 1, 2, 4, 8 back to 0-4, e.g. 8
                // becomes 4; any code outside the table becomes 0.
                ushort wegenes = reader.ReadUInt16();
                switch (wegenes)
                {
                    case 0: // Ismeretlen
                        _value = 0;
                        break;
                    case 1: // Beléptető
                        _value = 1;
                        break;
                    case 2: // Kiléptető
                        _value = 2;
                        break;
                    case 4: // Átjáró
                        _value = 3;
                        break;
                    case 8: // Zárt
                        _value = 4;
                        break;
                    default:
                        _value = 0;
                        break;
                }
            }
        }

        #endregion IParameter member
    }

    // Szinkronizálás class
    public class ParameterRFIDReader4PinSzinkronizalas : ParameterNumber
    {
        public ParameterRFIDReader4PinSzinkronizalas(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible,
            long minValue,
            long maxValue) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
        { }
        public ParameterRFIDReader4PinSzinkronizalas(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
        { }
        public ParameterRFIDReader4PinSzinkronizalas(
            string name,
            byte index,
            string value,
            ParameterType pt,
            string labelName,
            string tooltip,
            VisualType dt,
            bool IsVisible,
            List<string> comboboxItems) :
            base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
        { }

        #region IParameter member

        public override AParameter Copy()
        {
            // Same copying scheme as the function parameter, keeping the synchronisation mapping
            // on the copy.
            return new ParameterRFIDReader4PinSzinkronizalas(
                this.DBName, this.Index, this.Value, this.ParameterType, this.LabelName, this.ToolTip, this.VisualType, this.IsVisible, this.ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled
            };
        }

        // Csomggá alakítás
        public override byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                // Memória stream létrehozása
                BinaryWriter writer = new BinaryWriter(memStream);
                // Stored values 0-3 become codes 0, 1, 2, 6, so Slave 2 is sent as 6; other values
                // give 0.
                byte szinkronizalas = (byte)_value;
                byte val = 0; // Default: 0 = Kikapcsolva
                switch (szinkronizalas)
                {
                    case 0: // 0=Kikapcsolva
                        val = 0;
                        break;
                    case 1: // 1=master_eszköz_1
                        val = 1;
                        break;
                    case 2: // 2=Slave_eszköz_1
                        val = 2;
                        break;
                    case 3: // 3=Slave_eszköz_2
                        val = 6;
                        break;
                }
                writer.Write(val);
                writer.Flush();
                return memStream.GetBuffer();
            }
        }
        // Belerakás csomagból
        public override void FromBytes(byte[] data)
        {
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // A single byte is read; 6 maps back to 3 and any code not in the table becomes 0.
                byte szinkronizalas = reader.ReadByte();
                switch (szinkronizalas)
                {
                    case 0: // 0=Kikapcsolva
                        _value = 0;
                        break;
                    case 1: // 1=master_eszköz_1
                        _value = 1;
                        break;
                    case 2: // 2=Slave_eszköz_1
                        _value = 2;
                        break;
                    case 6: // 3=Slave_eszköz_2
                        _value = 3;
                        break;
                    default:
                        _value = 0;
                        break;
                }
            }
        }

        #endregion IParameter member
    }

    // --------------------------------------------------------------------------------

    public class RFIDReader4PinParameters : AParameters
    {
        /// <summary>
        /// GetSizeFromBytes stops when its counter reaches this value, so the minimum size covers
        /// the version and the first 13 parameters.
        /// </summary>
        const int MIN_PARAMETER_COUNT = 14;

        #region Konstruktorok

        public RFIDReader4PinParameters()
        {
            // Lista inicializálása
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // Dictionary inicializálás
            this.DictParameters = new Dictionary<string, AParameter>();
            // 1
            AParameter param = new ParameterNumber(RFIDReader4PinParameterName.RekordDarabszam.ToString(), 1, "10", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true, 1, 254);
            this.DictParameters.Add(param.DBName, param);
            // 2
            param = new ParameterNumber(RFIDReader4PinParameterName.FileLezarasHatarido.ToString(), 2, "2", ParameterType.UInt16, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", VisualType.NumBox, true, 1, 254);
            this.DictParameters.Add(param.DBName, param);
            // 3
            param = new ParameterNumber(RFIDReader4PinParameterName.LedVillogasPeriodusIdeje.ToString(), 3, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            this.DictParameters.Add(param.DBName, param);
            // 4
            param = new ParameterNumber(RFIDReader4PinParameterName.KartyaMegtartasIdeje.ToString(), 4, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            this.DictParameters.Add(param.DBName, param);
            // 5
            param = new ParameterRFIDReader4PinFunkcio(RFIDReader4PinParameterName.EszkozFunkcio.ToString(), 5, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető vagy átjáró ", VisualType.ComboBox, false, new List<string> { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró" });
            this.DictParameters.Add(param.DBName, param);
            // 6
            param = new ParameterNumber(RFIDReader4PinParameterName.ReleIdo.ToString(), 6, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            this.DictParameters.Add(param.DBName, param);
            // 7
            param = new ParameterNumber(RFIDReader4PinParameterName.ZummerIdejeOk.ToString(), 7, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            this.DictParameters.Add(param.DBName, param);
            // 8
            param = new ParameterNumber(RFIDReader4PinParameterName.ZummerIdejeHiba.ToString(), 8, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            this.DictParameters.Add(param.DBName, param);
            // 9
            param = new ParameterNumber(RFIDReader4PinParameterName.SorosPortSebesseg.ToString(), 9, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true, new List<string> { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "1152000" });
            this.DictParameters.Add(param.DBName, param);
            // 10
            param = new ParameterNumber(RFIDReader4PinParameterName.Uzemmod.ToString(), 10, "2", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true, new List<string> { "Normál üzemmód", "Automatikus küldés", "Autonóm üzemmód" });
            this.DictParameters.Add(param.DBName, param);
            // 11
            param = new ParameterRFIDReader4PinSzinkronizalas(RFIDReader4PinParameterName.Szinkronizalas.ToString(), 11, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true, new List<string> { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            this.DictParameters.Add(param.DBName, param);
            // 12
            param = new ParameterNumber(RFIDReader4PinParameterName.ReleInvertalas.ToString(), 12, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true, new List<string> { "Nem", "Igen" });
            this.DictParameters.Add(param.DBName, param);
            // 13
            param = new ParameterNumber(RFIDReader4PinParameterName.PinVarakozasiIdo.ToString(), 13, "10", ParameterType.Byte, "Várakozás a PIN megadására [s]", "", VisualType.NumBox, true, 2, 30);
            this.DictParameters.Add(param.DBName, param);
            // 14
            param = new ParameterNumber(RFIDReader4PinParameterName.NyitasErzekeles.ToString(), 14, "0", ParameterType.Byte, "Nyitás érzékelés [0=Kikapcsolva , 1=Multi IO 1, 2=Multi IO 2]", "", VisualType.ComboBox, true, new List<string> { "Kikpacsolva", "Multi IO 1", "Multi IO 2" });
            this.DictParameters.Add(param.DBName, param);
            // 15
            param = new ParameterNumber(RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo.ToString(), 15, "60", ParameterType.UInt16, "Nyitás érzékelés tűrési idő [0.1 s]", "", VisualType.NumBox, true, 20, 1200);
            this.DictParameters.Add(param.DBName, param);
            // 16
            param = new ParameterNumber(RFIDReader4PinParameterName.KulcsAtadasTuresiIdo.ToString(), 16, "0", ParameterType.Byte, "Kulcs átadás tűrési idő [s]", "", VisualType.NumBox, true, 0, 255);
            this.DictParameters.Add(param.DBName, param);
        }

        // Másoló konstruktor
        public RFIDReader4PinParameters(RFIDReader4PinParameters p)
        {
            // Every parameter is replaced by its own Copy, so edits on the new set do not reach
            // the source.
            this.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in p.DictParameters.Values)
            {
                this.DictParameters.Add(param.DBName, param.Copy());
            }
            // Lista inicializálása
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in p.ListAzonosErtekuParameterek)
            {
                // List entries are looked up by DBName in the new dictionary, so the list shares
                // instances with this copy's dictionary; a name missing from the dictionary throws
                // KeyNotFoundException.
                this.ListAzonosErtekuParameterek.Add(DictParameters[param.DBName]);
            }
        }

        #endregion Konstruktorok

        #region IParameters member

        public override IParameters Copy()
        {
            // Starts from the default constructor, whose sixteen defaults are then discarded when
            // a fresh dictionary is assigned.
            RFIDReader4PinParameters rfidReader4PinParameters = new RFIDReader4PinParameters();
            rfidReader4PinParameters.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in this.DictParameters.Values)
            {
                rfidReader4PinParameters.DictParameters.Add(param.DBName, param.Copy());
            }
            rfidReader4PinParameters.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in this.ListAzonosErtekuParameterek)
            {
                rfidReader4PinParameters.ListAzonosErtekuParameterek.Add(rfidReader4PinParameters.DictParameters[param.DBName]);
            }
            return (rfidReader4PinParameters);
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter param in this.DictParameters.Values)
            {
                // Produces "P: " followed by the parameter text for each parameter, in dictionary
                // order.
                sb.Append(string.Format("P: {0} ", param.ToString()));
            }
            return (sb.ToString());
        }

        // Indexelő v.1
        public AParameter this[RFIDReader4PinParameterName dpn]
        {
            get
            {
                // Get throws KeyNotFoundException for a name not in the dictionary; set replaces
                // or adds the entry without touching ListAzonosErtekuParameterek.
                return (this.DictParameters[dpn.ToString()]);
            }
            set
            {
                this.DictParameters[dpn.ToString()] = value;
            }
        }

        // Teljes méret, ami lefoglalódik
        public override int GetSize()
        {
            // Two bytes for the version plus the size of every parameter.
            int ret = 2;
            foreach (AParameter param in this.DictParameters.Values)
            {
                ret += param.GetSize();
            }
            return (ret);
        }

        // Kiolvasott csomagból a valós méret
        public override int GetSizeFromBytes()
        {
            int ret = 2;
            // The counter starts at 1 and breaks on reaching 14, so 13 parameters are summed; e.g.
            // thirteen one-byte parameters would give 2 + 13 = 15.
            int i = 1;
            foreach (AParameter param in this.DictParameters.Values)
            {
                if (i == MIN_PARAMETER_COUNT)
                    break;
                ret += param.GetSize();
                ++i;
            }
            return (ret);
        }

        // Csomggá alakítás
        public override byte[] ToBytes()
        {
            // Capacity is GetSize(); GetBuffer returns the whole internal array, so while the
            // written bytes fit the result is exactly that long.
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                // Memória stream létrehozása
                BinaryWriter writer = new BinaryWriter(memStream);
                // Verziószám
                writer.Write(this.Verzio);
                // Paraméterek ittírása
                foreach (AParameter param in this.DictParameters.Values)
                {
                    // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, and
                    // FromBytes reads the parameters by name in order 1 to 16, so this enumeration
                    // must yield them in that order.
                    writer.Write(param.ToBytes());
                }
                writer.Flush();
                return (memStream.GetBuffer());
            }
        }
        // Belerakás csomagból
        public override void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            // Only the version and the first 13 parameters must be present; the last three may be
            // missing from the array.
            if (data.Length < minSize)
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // The version is read as a 16-bit value.
                this.Verzio = reader.ReadUInt16();
                AParameter param;
                // Parameters 1 to 13 are looked up by casting the counter to
                // RFIDReader4PinParameterName, and each receives exactly GetSize() bytes;
                // ReadBytes returns fewer only at the end of the stream.
                for (int i = 1; i <= 13; ++i)
                {
                    param = this[(RFIDReader4PinParameterName)((byte)i)];
                    param.FromBytes(reader.ReadBytes(param.GetSize()));
                }
                // 14 Nyitás érzékelés
                param = this[RFIDReader4PinParameterName.NyitasErzekeles];
                // Parameters 14 to 16 go through Packets.ReadFromReaderCheckLength instead of a
                // fixed ReadBytes, matching their exclusion from the minimum size.
                Packets.ReadFromReaderCheckLength(reader, param);
                // 15
                param = this[RFIDReader4PinParameterName.NyitasErzekelesTuresiIdo];
                Packets.ReadFromReaderCheckLength(reader, param);
                // 16
                param = this[RFIDReader4PinParameterName.KulcsAtadasTuresiIdo];
                Packets.ReadFromReaderCheckLength(reader, param);
            }
        }

        #endregion IParameters member
    }
}
