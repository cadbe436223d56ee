/*
 * Holds the configuration of an RFID reader as sixteen named parameters. It fills them with
 * defaults, copies them deeply and converts them to and from a byte packet. The default
 * constructor registers every parameter in DictParameters under its DBName, and the indexer
 * reaches them through RFIDReader4ParameterName values. ToBytes writes Verzio followed by each
 * parameter in dictionary enumeration order. FromBytes reads the version, then the first nine
 * parameters by position, then seven parameters by name one after another, so the enumeration
 * order and that named sequence must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaTix.Devices;
using System.Windows.Controls;
using System.Windows;
using TalsaTix.Devices.BluetoothEspmini;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4Parameters : AParameters
    {
        /// <summary>
        /// Loop counters in GetSizeFromBytes and FromBytes start at 1 and stop on reaching this
        /// value, so only nine parameters, not ten, are sized or read by position.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 10;

        /// <summary>
        /// Builds a fresh dictionary of default values; Dictionary.Add throws on a duplicate
        /// DBName, so each enum name can be registered only once.
        /// </summary>
        public RFIDReader4Parameters()
            : base()
        {
            // Starts empty here; only the copy paths fill it, and then only with entries taken
            // from the copied dictionary.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            // The second argument is a running number that climbs from 1 here to 16 for the last
            // parameter; defaults are passed as strings.
            AParameter p = new ParameterNumber(RFIDReader4ParameterName.RekordDarabszam.ToString(), 1, "10", ParameterType.Byte, "Napló rekordok darabszáma [darab]", "Egy napló file-ban maximum ennyi rekord lehet", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.FileLezarasHatarido.ToString(), 2, "2", ParameterType.UInt16, "Napló file lezárásának időkorlátja [másodperc]", "Egy nyitott napló file ennyi idő eltlével kerül lezárásra", VisualType.NumBox, true, 1, 254);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.LedVillogasPeriodusIdeje.ToString(), 3, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            DictParameters.Add(p.DBName, p);

            // The unit is in the label, tenths of a second, so the default of 10 means one second.
            p = new ParameterNumber(RFIDReader4ParameterName.KartyaMegtartasIdeje.ToString(), 4, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            DictParameters.Add(p.DBName, p);

            // EszkozFunkcio and Szinkronizalas use their own parameter classes; all the others are
            // ParameterNumber.
            p = new ParameterRFIDReader4Funkcio(RFIDReader4ParameterName.EszkozFunkcio.ToString(), 5, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető vagy átjáró ", VisualType.ComboBox, false, new List<string>() {"Ismeretlen","Beléptető","Kiléptető","Átjáró"});
            DictParameters.Add(p.DBName, p);
            
            p = new ParameterNumber(RFIDReader4ParameterName.ReleIdo.ToString(), 6, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.ZummerIdejeOk.ToString(), 7, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.ZummerIdejeHiba.ToString(), 8, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            DictParameters.Add(p.DBName, p);

            // For combo box parameters the stored number picks a list entry by position, as the
            // NyitasErzekeles label below spells out (0, 1, 2 for its three entries), so the
            // default 7 here selects the eighth entry.
            p = new ParameterNumber(RFIDReader4ParameterName.SorosPortSebesseg.ToString(), 9, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true,
                new List<String>() {
                    "1200",
                    "2400",
                    "4800",
                    "9600",
                    "19200",
                    "38400",
                    "57600",
                    "1152000"});
            DictParameters.Add(p.DBName, p);

            // Uzemmod is the tenth parameter and the first one that FromBytes reads by name
            // instead of by position.
            p = new ParameterNumber(RFIDReader4ParameterName.Uzemmod.ToString(), 10, "2", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true,
                new List<String>() {
                    "Normál üzemmód",
                    "Automatikus küldés",
                    "Autonóm üzemmód"});
            DictParameters.Add(p.DBName, p);

            p = new ParameterRFIDReader4Szinkronizalas(RFIDReader4ParameterName.Szinkronizalas.ToString(), 11, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true,
                new List<String>() {
                    "Kikapcsolva",
                    "Master eszköz 1",
                    "Slave eszköz 1",
                    "Slave eszköz 2"});
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.ReleInvertalas.ToString(), 12, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true,
                new List<String>() {
                    "Nem",
                    "Igen"});
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.PinVarakozasiIdo.ToString(), 13, "10", ParameterType.Byte, "Várakozás a PIN megadására [s]", "", VisualType.NumBox, true, 2, 30);
            DictParameters.Add(p.DBName, p);
           
            p = new ParameterNumber(RFIDReader4ParameterName.NyitasErzekeles.ToString(), 14, "0", ParameterType.Byte, "Nyitás érzékelés [0=Kikapcsolva , 1=Multi IO 1, 2=Multi IO 2]", "", VisualType.ComboBox, true,
                new List<String>() {
                    "Kikpacsolva",
                    "Multi IO 1",
                    "Multi IO 2",
                    });
            DictParameters.Add(p.DBName, p);

            // The label's unit is 0.1 s, so the default of 60 means six seconds.
            p = new ParameterNumber(RFIDReader4ParameterName.NyitasErzekelesTuresiIdo.ToString(), 15, "60", ParameterType.UInt16, "Nyitás érzékelés tűrési idő [0.1 s]", "", VisualType.NumBox, true, 20, 1200);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDReader4ParameterName.KulcsAtadasTuresiIdo.ToString(), 16, "0", ParameterType.Byte, "Kulcs átadás tűrési idő [s]", "", VisualType.NumBox, true, 0, 255);
            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Builds a deep copy: each parameter is cloned, and the equal-value list is rebuilt to
        /// point at the clones instead of the source's objects.
        /// </summary>
        public RFIDReader4Parameters(RFIDReader4Parameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();

            //A paraméterek másoklasa
            foreach (var parameter in p.DictParameters.Values)
            {
                DictParameters.Add(parameter.DBName, parameter.Copy());
            }

            //Az azonos értékű paraméterek, szintén másoklasra kerülnek
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var parameter in p.ListAzonosErtekuParameterek)
            {
                // Looking the entry up by DBName in the new dictionary keeps list members
                // identical to the cloned parameters; a list entry whose DBName is not in the
                // dictionary throws KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[parameter.DBName]);
            }
        }

        /// <summary>
        /// Produces the same result as the copy constructor, but starts from a default-built
        /// instance whose dictionary is then discarded and replaced.
        /// </summary>
        public override IParameters Copy()
        {
            RFIDReader4Parameters parameters = new RFIDReader4Parameters();
            parameters.DictParameters = new Dictionary<string, AParameter>();
            foreach (var parameter in this.DictParameters.Values)
            {
                parameters.DictParameters.Add(parameter.DBName, parameter.Copy());
            }

            parameters.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var parameter in this.ListAzonosErtekuParameterek)
            {
                parameters.ListAzonosErtekuParameterek.Add(parameters.DictParameters[parameter.DBName]);
            }

            return parameters;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var parameter in DictParameters.Values)
            {
                sb.Append(string.Format("P: {0} ", parameter.ToString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an unregistered name; the setter adds or
        /// overwrites the entry but does not touch ListAzonosErtekuParameterek.
        /// </summary>
        public AParameter this[RFIDReader4ParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Starts at 2 for the version that ToBytes writes first, then adds every parameter's own
        /// size; for example, nine parameters of 1 byte and seven of 2 bytes would give 2 + 9 + 14
        /// = 25.
        /// </summary>
        public override int GetSize()
        {
            int paramsSize = 2;
            foreach (var item in DictParameters.Values)
            {
                paramsSize += item.GetSize();
            }

            return paramsSize;
        }


        /// <summary>
        /// Returns the minimum packet length FromBytes accepts: the 2 version bytes plus the sizes
        /// of the first nine enumerated parameters. The counter starts at 1 and breaks on reaching
        /// 10, so items 1 through 9 are added and the later seven are left out of this check.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int paramsSize=2;

            int num = 1;
            foreach (var item in DictParameters.Values)
            {
                if (num == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                paramsSize += item.GetSize();
                num ++;
            }

            return paramsSize;

        }

        /// <summary>
        /// Writes Verzio first, then each parameter's bytes in enumeration order, which is the
        /// order FromBytes reads them.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Verzio);

                foreach (var item in DictParameters.Values)
                {
                    writer.Write(item.ToBytes());
                }

                writer.Flush();

                // GetBuffer returns the stream's internal array, whose length is the capacity
                // requested from GetSize unless more bytes than that were written.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Expects the layout that ToBytes produces and overwrites current values in place; the
        /// parameter objects themselves are kept.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            // Refuses data shorter than the version plus the nine positional parameters before any
            // value changes.
            if (data.Length < size) throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Verzio = reader.ReadUInt16();
                
                int num = 1;
                foreach (var item in DictParameters.Values)
                {
                    if (num == MIN_PARAMETER_COUNT)
                    {
                        break;
                    }

                    // Each positional parameter consumes exactly as many bytes as its
                    // GetSizeFromBytes reports, so one wrong size shifts every later field.
                    item.FromBytes(reader.ReadBytes(item.GetSizeFromBytes()));
                    num ++;
                }

                // The remaining seven parameters, from Uzemmod to KulcsAtadasTuresiIdo in
                // registration order, are passed to Packets.ReadFromReaderCheckLength one at a
                // time; the same reader continues from where the positional loop stopped.
                AParameter parameter = this[RFIDReader4ParameterName.Uzemmod];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.Szinkronizalas];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.ReleInvertalas];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.PinVarakozasiIdo];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.NyitasErzekeles];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.NyitasErzekelesTuresiIdo];
                Packets.ReadFromReaderCheckLength(reader, parameter);

                parameter = this[RFIDReader4ParameterName.KulcsAtadasTuresiIdo];
                Packets.ReadFromReaderCheckLength(reader, parameter);
            }
        }

    }
}
