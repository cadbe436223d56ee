/*
 * Holds the settings of an RFID access terminal as a dictionary of typed parameter objects keyed
 * by name, and converts them to and from a byte packet. The default constructor fills the
 * dictionary with 18 parameters, each with a value string, display texts, a group and either two
 * trailing numbers or a list of options. The copy constructor and Copy make deep copies and point
 * ListAzonosErtekuParameterek at the copied objects. ToBytes writes Verzio and then the parameters
 * for enum values 1 to MIN_PARAMETER_COUNT in that order, and FromBytes reads them back in the
 * same order after a length check, so the packet layout follows the enum numbering rather than
 * dictionary order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Beléptető eszköz paraméterei
    /// </summary>
    public class RFIDTerminalParameters : AParameters
    {
        /// <summary>
        /// Number of parameters in the packet: ToBytes and FromBytes walk enum values 1 through
        /// this, and GetSizeFromBytes stops after this many dictionary entries; the default
        /// constructor adds exactly 18.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 18;

        /// <summary>
        /// Default konstruktor
        /// </summary>
        public RFIDTerminalParameters()
        {
            // A default instance starts with no linked parameters in this list; only the copy
            // paths fill it, from a source instance.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<String, AParameter>();
            AParameter p;
            // Each entry follows the same pattern: build the parameter from the enum's name and
            // byte value, set its group, then add it under its DBName. Dictionary.Add throws if a
            // DBName is repeated.
            p = new ParameterNumber(RFIDTerminalParameterName.LOG_MAX_COUNT.ToString(), (byte)RFIDTerminalParameterName.LOG_MAX_COUNT, "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            p.ParameterGroup = (byte)ParameterGroups.Log;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)RFIDTerminalParameterName.LOG_CLOSE_PERIOD_TIME, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            p.ParameterGroup = (byte)ParameterGroups.Log;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)RFIDTerminalParameterName.LOG_STATUSZ_PERIOD_TIME, "0", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            p.ParameterGroup = (byte)ParameterGroups.Log;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDTerminalParameterName.LED_VILLOGAS.ToString(), (byte)RFIDTerminalParameterName.LED_VILLOGAS, "5", ParameterType.UInt16, "Led villogás periódus ideje [tizedmásodperc]", "", VisualType.NumBox, true, 1, 10);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.KARTYA_MEGTARTAS_IDEJE.ToString(), (byte)RFIDTerminalParameterName.KARTYA_MEGTARTAS_IDEJE, "10", ParameterType.UInt16, "Ennyi ideig tartja meg a beolvasott kártya számát [tizedmásodperc]", "", VisualType.NumBox, true, 10, 100);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            // FUNKCIO uses its own parameter class and a five-entry option list instead of numeric
            // bounds, and its flag argument is false where most others pass true.
            p = new ParameterRFIDTerminalFunkcio(RFIDTerminalParameterName.FUNKCIO.ToString(), (byte)RFIDTerminalParameterName.FUNKCIO, "0", ParameterType.UInt16, "Eszköz funkció", "Az eszköz funkciója. Az eszköz lehet beléptető, kiléptető, átjáró vagy fizető", VisualType.ComboBox, false,
                                                new List<string>() { "Ismeretlen", "Beléptető", "Kiléptető", "Átjáró", "Fizető" });
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RFIDTerminalParameterName.RELE_IDO.ToString(), (byte)RFIDTerminalParameterName.RELE_IDO, "10", ParameterType.UInt16, "Relé meghúzás ideje [tizedmásodperc]", "Relé meghúzás ideje", VisualType.NumBox, true, 0, 100);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.ZUMMER_IDO_OK.ToString(), (byte)RFIDTerminalParameterName.ZUMMER_IDO_OK, "2", ParameterType.UInt16, "Hangjelzés időtartama elfogadás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.ZUMMER_IDO_HIBA.ToString(), (byte)RFIDTerminalParameterName.ZUMMER_IDO_HIBA, "5", ParameterType.UInt16, "Hangjelzés időtartama elutasítás esetén [tizedmásodperc]", "", VisualType.NumBox, true, 0, 10);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.KEPERNYO_IDO_OK.ToString(), (byte)RFIDTerminalParameterName.KEPERNYO_IDO_OK, "15", ParameterType.UInt16, " Érvényes képernyő jelzés ideje [tizedmásodperc]", "", VisualType.NumBox, true, 0, 100);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.KEPERNYO_IDO_HIBA.ToString(), (byte)RFIDTerminalParameterName.KEPERNYO_IDO_HIBA, "20", ParameterType.UInt16, " Érvénytelen képernyő jelzés ideje [tizedmásodperc]", "", VisualType.NumBox, true, 0, 100);
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.SOROS_PORT_SEBESSEG.ToString(), (byte)RFIDTerminalParameterName.SOROS_PORT_SEBESSEG, "7", ParameterType.Byte, "Soros porti sebesség", "Soros porti sebesség", VisualType.ComboBox, true, new List<String>() { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.UZEMMOD.ToString(), (byte)RFIDTerminalParameterName.UZEMMOD, "4", ParameterType.Byte, "Üzemmód", "Normál üzemmód: Nincs hang és fényjelzés; Automatikus küldés: automatikusan küldi a kártyaszámot, illetve a piros led zöldre vált kártya beolvasásakor; Autonóm üzemmód: Van fény és hangjelzés", VisualType.ComboBox, true, new List<String>() { "Normál üzemmód", "Automatikus küldés", "Autonóm", "KeyPad", "Kötelező jogcím választás"});
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            // SZINKRONIZALAS also uses a dedicated parameter class; the description ties the
            // chosen option to the device's role on a shared RS485 line.
            p = new ParameterRFIDTerminalSzinkronizalas(RFIDTerminalParameterName.SZINKRONIZALAS.ToString(), (byte)RFIDTerminalParameterName.SZINKRONIZALAS, "0", ParameterType.Byte, "Szinkronizálás", "Kapunként 2 darab eszköz egy pár. Eltérő értékeket kell beállítani egy eszközpárnak. 1 RS485-ös vonalon 1 darab Master lehet mindig 1 az azonosítója, a többi Slave", VisualType.ComboBox, true,
                                                new List<String>() { "Kikapcsolva", "Master eszköz 1", "Slave eszköz 1", "Slave eszköz 2" });
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.RELE_INVERTALAS.ToString(), (byte)RFIDTerminalParameterName.RELE_INVERTALAS, "0", ParameterType.Byte, "Relé invertálás", "", VisualType.ComboBox, true, new List<String>() { "Nem", "Igen", "" });
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            // TEMPLATE is the only byte-array parameter here; it, VILAGITAS_IDO and MENU_IDO are
            // the only entries whose IsEnabled is set to false.
            p = new ParameterByteArray(RFIDTerminalParameterName.TEMPLATE.ToString(), (byte)RFIDTerminalParameterName.TEMPLATE, "7F", "Template HEX", "", VisualType.TextBox, true, 1);
            p.IsEnabled=false;
            p.ParameterGroup = (byte)ParameterGroups.Biometria;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.VILAGITAS_IDO.ToString(), (byte)RFIDTerminalParameterName.VILAGITAS_IDO, "200", ParameterType.UInt16, "Képernyő háttérfény bekapcsolási határidő [tizedmásodperc]", "Kártya beolvasás után ennyi ideig lesz a háttérfény bekapcsolva. 0 = Mindig bekapcsolva", VisualType.TextBox, true, 0, 10000);
            p.IsEnabled = false;
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            DictParameters.Add(p.DBName, p);
            p = new ParameterNumber(RFIDTerminalParameterName.MENU_IDO.ToString(), (byte)RFIDTerminalParameterName.MENU_IDO, "400", ParameterType.UInt16, "Menü megjelenés határidő [tizedmásodperc]", "Autonóm jogcím választós üzemmódban Kártya beolvasás után a menü ennyi ideig jelenik meg", VisualType.TextBox, true, 10, 10000);
            p.IsEnabled = false;
            p.ParameterGroup = (byte)ParameterGroups.Altalanos;
            // After this the dictionary holds 18 entries, matching MIN_PARAMETER_COUNT, so every
            // enum value that ToBytes and FromBytes look up is present.
            DictParameters.Add(p.DBName, p);            
        }

        /// <summary>
        /// Copy konstruktor
        /// </summary>
        /// <param name="p"></param>
        public RFIDTerminalParameters(RFIDTerminalParameters p)
        {
            // Each parameter is copied with its own Copy, so editing the new instance leaves the
            // source's parameter objects untouched.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in p.DictParameters.Values)
            {
                DictParameters.Add(ap.DBName, ap.Copy());
            }
            // The list is rebuilt from the new dictionary by DBName rather than copied, so its
            // items are the same objects as the new dictionary's values. An item whose DBName is
            // not in the dictionary throws KeyNotFoundException.
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
            }
        }

        /// <summary>
        /// RFIDTerminalParameterName alapján kezeli a paramétereket
        /// </summary>
        /// <param name="dpn"></param>
        /// <returns></returns>
        public AParameter this[RFIDTerminalParameterName dpn]
        {
            // Looks up by the enum's name, the same string the constructor passes as each
            // parameter's first argument. An enum value with no entry throws KeyNotFoundException.
            get { return DictParameters[dpn.ToString()]; }
            // Assigning replaces or adds the dictionary entry only; ListAzonosErtekuParameterek
            // keeps referring to whatever object it held before.
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Másoló metódus amely mélyen másolja a paramétereket.
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            // The new instance's default dictionary is thrown away and replaced by copies of this
            // instance's parameters, so the copy carries current values, not defaults.
            RFIDTerminalParameters p = new RFIDTerminalParameters();
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in DictParameters.Values)
            {
                p.DictParameters.Add(ap.DBName, ap.Copy());
            }
            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[ap.DBName]);
            }
            return p;
        }

        /// <summary>
        /// Visszaadja a paraméterek méretét bájtban
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // Two bytes for Verzio, the same width FromBytes reads with ReadUInt16.
            int meret = 2; //Verzió méret
            foreach (var p in DictParameters.Values)
            {
                meret += p.GetSize();
            }
            return meret;
        }


        /// <summary>
        /// Visszaadja azon paraméterek méretét bájtban amelyek a byte tömbban benne vannak
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            // Same sum as GetSize but capped at MIN_PARAMETER_COUNT dictionary entries. With the
            // 18 entries the constructor adds, both methods give the same total; extra entries
            // would count only in GetSize.
            int meret = 2; //Verzió méret
            byte index = 1; //Az enum 1-től indul

            foreach (var p in DictParameters.Values)
            {
                meret += p.GetSize();
                // index is compared before it is incremented, so the loop exits right after
                // summing the 18th entry.
                if (index == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                index++;
            }
            return meret;
        }

        /// <summary>
        /// Átalakítja a paramétereket bájt tömbé
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The capacity is preset to GetSize because GetBuffer below returns the stream's whole
            // internal buffer, whose length is its capacity, not just the bytes written.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Verzio goes first so that FromBytes can read it back before any parameter.
                bw.Write(Verzio);

                // Parameters are written by enum value from 1 upward, not in dictionary order, so
                // FromBytes reads them back in the same order.
                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter p = this[(RFIDTerminalParameterName)(byte)i];
                    bw.Write(p.ToBytes());
                }
                // Flushes the writer so that every written byte is in the stream before its buffer
                // is taken.
                bw.Flush();

                return ms.GetBuffer();
            }
        }


        /// <summary>
        /// Átalakítja a bájt tömböt paraméterekké
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="PacketException"></exception>
        public override void FromBytes(byte[] data)
        {
            // Rejects short input before anything is read. For example, if the computed size is
            // 40, a 39-byte array throws PacketException, while a 45-byte array is accepted and
            // its last 5 bytes are never read.
            int paraminfoMeret = GetSizeFromBytes();
            if (data.Length < paraminfoMeret)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, paraminfoMeret));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // BinaryReader reads little-endian, matching the BinaryWriter in ToBytes.
                Verzio = br.ReadUInt16();


                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter p = this[(RFIDTerminalParameterName)(byte)i];

                    // Each parameter consumes exactly its own GetSize bytes, so the offset of
                    // every later parameter depends on the sizes of all earlier ones; a size
                    // mismatch with the sender shifts every following value.
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                }
            }
        }
    }
}
