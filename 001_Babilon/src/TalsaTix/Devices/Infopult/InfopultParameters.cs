/*
 * Holds the Infopult device's configurable settings and converts them to and from the byte block
 * exchanged with the device. The constructor fills DictParameters with thirteen entries, each
 * keyed by its DBName, which is the name of the matching InfopultParameterName value. The enum
 * indexer uses that same string as its key, and the byte conversions go through the indexer.
 * ToBytes writes the version and then the parameters selected by enum values 1 to
 * MIN_PARAMETER_COUNT, in that order. FromBytes checks the length against GetSizeFromBytes and
 * then reads the same sequence back in the same order. The two copy paths rebuild both the
 * dictionary and ListAzonosErtekuParameterek so the copy shares no parameter objects with the
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.WPF.Controls;
using TalsaTix.Parameters;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// TalsaTix.Devices.Infopult.InfopultParameters
    /// Infopult eszköz paraméterei.
    /// </summary>
    public class InfopultParameters : AParameters
    {
        /// <summary>
        /// Minimális paraméter szám, ennyi parméter fog menni a készülékbe mikor írjuk
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 13;
        /// <summary>
        /// Konstruktor. Létrehozza a paramétereket.
        /// </summary>
        public InfopultParameters()
            : base()
        {
            //inicializálás elött deklaralni kell
            this.ListAzonosErtekuParameterek = new List<AParameter>();

            this.DictParameters = new Dictionary<string, AParameter>();

            // The constructor adds exactly MIN_PARAMETER_COUNT entries, so every parameter is
            // serialized. Dictionary.Add throws if two entries share a DBName, and the indexer can
            // only find an entry whose key is the enum name, so a new parameter must follow both
            // rules.
            AParameter ap ;
            ap = new ParameterNumber(InfopultParameterName.LOG_MAX_COUNT.ToString(), (byte)InfopultParameterName.LOG_MAX_COUNT, "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            ap.ParameterGroup = 6;
            this.DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)InfopultParameterName.LOG_CLOSE_PERIOD_TIME, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox,true, 10, UInt16.MaxValue);
            ap.ParameterGroup = 6;
            this.DictParameters.Add(ap.DBName,ap);

            ap = new ParameterNumber(InfopultParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)InfopultParameterName.LOG_STATUSZ_PERIOD_TIME, "600", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, UInt16.MaxValue);
            ap.ParameterGroup = 6;
            this.DictParameters.Add(ap.DBName,ap);

            ap = new ParameterNumber(InfopultParameterName.CMD_ALERT_TIME.ToString(), (byte)InfopultParameterName.CMD_ALERT_TIME, "3000", ParameterType.UInt16, "LED világítás ideje [millisecundum]", " Ennyi ideig világít a LED ha van kommunikáció", VisualType.NumBox,true, 100, 10000);
            ap.ParameterGroup = 7;
            this.DictParameters.Add(ap.DBName,ap);

            ap = new ParameterNumber(InfopultParameterName.STATE_SAVE.ToString(), (byte)InfopultParameterName.STATE_SAVE, "0", ParameterType.Byte, "Kikapcsolás esetén visszatöltse-e az előző állapotot", "", VisualType.CheckBox, true);
            ap.ParameterGroup = 7;
            this.DictParameters.Add(ap.DBName,ap);

            ap = new ParameterNumber(InfopultParameterName.CARD_KEEP_TIME.ToString(), (byte)InfopultParameterName.CARD_KEEP_TIME, "3000", ParameterType.UInt16, "Kártya megtartási idő [millisecundum]", "", VisualType.NumBox, true, 1000, 5000);
            ap.ParameterGroup = 7;
            this.DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.ZUMMER_TIME.ToString(), (byte)InfopultParameterName.ZUMMER_TIME, "250", ParameterType.UInt16, "Hangjelzés időtartama [millisecundum]", "", VisualType.NumBox, true, 50, 1000);
            ap.ParameterGroup = 7;
            this.DictParameters.Add(ap.DBName, ap);

            // The last argument is the byte length: 1 here and 4 for KEPERNYO. The default hex
            // text has two digits per byte. IsEnabled is set to false for both byte-array entries.
            ap = new ParameterByteArray(InfopultParameterName.TEMPLATE.ToString(),(byte)InfopultParameterName.TEMPLATE, "FF", "Template HEX", "", VisualType.TextBox, true, 1);
            ap.IsEnabled = false;
            ap.ParameterGroup = 8;
            this.DictParameters.Add(ap.DBName,ap);

            ap = new ParameterByteArray(InfopultParameterName.KEPERNYO.ToString(), (byte)InfopultParameterName.KEPERNYO, "FFFFFFFF", "Képernyő", "", VisualType.TextBox, true, 4);
            ap.IsEnabled = false;
            ap.ParameterGroup = 8;
            this.DictParameters.Add(ap.DBName, ap);

            //MM paraméterek
            ap = new ParameterNumber(InfopultParameterName.MM_ID_0.ToString(), (byte)InfopultParameterName.MM_ID_0, "4294967295", ParameterType.UInt32, "Mérő modul 1 gyári száma", "Mérő modul 1 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);
            this.DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_1.ToString(), (byte)InfopultParameterName.MM_ID_1, "4294967295", ParameterType.UInt32, "Mérő modul 2 gyári száma", "Mérő modul 2 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);
            this.DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_2.ToString(), (byte)InfopultParameterName.MM_ID_2, "4294967295", ParameterType.UInt32, "Mérő modul 3 gyári száma", "Mérő modul 3 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);
            this.DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_3.ToString(), (byte)InfopultParameterName.MM_ID_3, "4294967295", ParameterType.UInt32, "Mérő modul 4 gyári száma", "Mérő modul 4 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);
            this.DictParameters.Add(ap.DBName, ap);


        }
       

        /// <summary>
        /// Másoló konstruktor. Létrehoz egy új InfopultParameters objektumot, aminek a paraméterei megegyeznek a paraméterrel kapott objektum paramétereireivel.
        /// </summary>
        /// <param name="p">Ezt másoljuk</param>
        public InfopultParameters(InfopultParameters p)
        {
            // Version is copied first, and then every parameter is copied through its own Copy()
            // into a fresh dictionary.
            this.Verzio = p.Verzio;
            this.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in p.DictParameters.Values)
            {
                this.DictParameters.Add(ap.DBName, ap.Copy());
            }
            this.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                // List entries are looked up again by DBName in the new dictionary, so the list
                // points at the copies and not at p's objects. A listed parameter that is missing
                // from the dictionary makes this throw KeyNotFoundException.
                this.ListAzonosErtekuParameterek.Add(this.DictParameters[ap.DBName]);
            }
        }
        /// <summary>
        /// Név alapján visszaadja a hozzátartozó paramétert.
        /// Ha nem létezik a paraméter akkor kiveteltl dob!
        /// </summary>
        /// <param name="dpn"></param>
        public AParameter this[InfopultParameterName dpn]
        {
            // The getter throws KeyNotFoundException for a missing name. The setter adds the entry
            // or replaces the one already stored under that name.
            get { return this.DictParameters[dpn.ToString()]; }
            set { this.DictParameters[dpn.ToString()] = value;  }
        }
     
        /// <summary>
        /// Feladata a paraméterlista objektum pontos lemásolása. Minden elemi adat. Klonozás.
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            // The parameterless constructor builds a default set, but its dictionary is replaced
            // right away, so only the copied values survive.
            InfopultParameters ip = new InfopultParameters();
            ip.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in this.DictParameters.Values)
            {
                ip.DictParameters.Add(ap.DBName, ap.Copy());
            }
            ip.Verzio = this.Verzio;
            ip.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in this.ListAzonosErtekuParameterek)
            {
                // As in the copy constructor, list entries are resolved to the new copies by
                // DBName, so editing the clone never touches this instance.
                ip.ListAzonosErtekuParameterek.Add(ip.DictParameters[ap.DBName]);
            }

            return ip;
        }

        /// <summary>
        /// Visszaadja a byte-os méretét az eszköz paraméter összességének.
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            int size = 2; // 2b a verzió
            foreach (AParameter param in this.DictParameters.Values)
            {
                // The sum covers every dictionary entry. Because the constructor adds exactly
                // MIN_PARAMETER_COUNT entries, this equals GetSizeFromBytes until more parameters
                // are added.
                size += param.GetSize();
            }
            return size;
        }

        /// <summary>
        /// Visszadja, hogy maximum mennyi hasznos adat jő vissza és belőle.
        /// Ha nincs szükség a paraméterek teljes sorozatának visszaadására, pl infopultnál ami EEPROM-ban visszaadja ezt akkor hívjuk ezt
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            int size = 2; // 2b a verzió
            // n counts the parameters already summed. After the thirteenth is added, n equals
            // MIN_PARAMETER_COUNT and the loop stops, so at most 13 sizes are added to the 2
            // version bytes. With fewer entries, all of them are counted.
            int n = 1;
            foreach (AParameter param in this.DictParameters.Values)
            {
                size += param.GetSize();
                if (n == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                n++;
            }
            return size;
        }
        /// <summary>
        /// Egy byte vektorrá alakítja a paraméterlista
        /// eszközoldali elérhetőséget.
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The stream's initial capacity is GetSize(). GetBuffer returns the stream's whole
            // internal array, so the returned length follows that capacity rather than a trimmed
            // copy.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Verzio);
                // Parameters are written in enum-value order 1 to 13, not in dictionary order.
                // FromBytes reads in the same order, so the two loops must stay in step.
                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter ap = this[(InfopultParameterName)i];
                    writer.Write(ap.ToBytes());
                }
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Az eszköz paraméterlistáját feltölti a kapott bájtokból
        /// kiolvasott értékekkel.
        /// </summary>
        /// <param name="data">Bevitt bájttömbökből álló vektor.</param>
        public override void FromBytes(byte[] data)
        {
            var minem = this.GetSizeFromBytes();
            // Input shorter than the version plus the first 13 parameter sizes is rejected before
            // anything is changed. Longer input is accepted, and the extra bytes are ignored.
            if (data.Length < minem)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minem));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // The version is read as two bytes, which matches the 2-byte allowance in the size
                // methods.
                Verzio = reader.ReadUInt16();

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter ap = this[(InfopultParameterName)i];
                    // Each parameter takes exactly as many bytes as its own GetSize reports. A
                    // size mismatch in one parameter therefore shifts every later read.
                    ap.FromBytes(reader.ReadBytes(ap.GetSize()));
                }
            }
        }
    }
}
