/*
 * Holds the configuration of the GSM alarm device as 17 named parameters and converts it to and
 * from a byte packet. The constructor registers each parameter with a default value, a position
 * index from 1 to 17 and a display group, keyed by its DBName. ToBytes writes a 2-byte version
 * followed by the parameters in index order. FromBytes reads the same layout back after checking
 * the minimum length from GetSizeFromBytes. Copy and the copy constructor deep-copy the dictionary
 * and rebuild ListAzonosErtekuParameterek so that it points into the new dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using TalsaTix.Communications;

namespace TalsaTix.Devices.GsmAtjelzo
{
    [DataContract]
    public class ParametersGSMAtjelzo : AParameters
    {
        private const int MIN_PARAMETER_COUNT = 17;

        /// <summary>
        /// Registers all 17 parameters under the name their enum value gives. Group 4 holds the
        /// connection and alarm-server settings and group 6 holds the log settings. A repeated name
        /// would make Dictionary.Add throw ArgumentException.
        /// </summary>
        public ParametersGSMAtjelzo()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();

            AParameter p = new ParameterString(ParameterNameGSMAtjelzo.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím:",
                    "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_PORT.ToString(), 2, "19902", ParameterType.UInt16,
                "Szerver Port:", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte,
                "GSM TCP vagy UDP:", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>{"TCP", "UDP"});
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterString(ParameterNameGSMAtjelzo.GSM_APN.ToString(), 4, "DEVAPN", "GSM APN",
                "Gprs Apn neve (Max 32 karakter):", VisualType.TextBox, true, 33);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterString(ParameterNameGSMAtjelzo.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó:",
                    "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterString(ParameterNameGSMAtjelzo.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó:",
                    " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            // The trailing numbers are the lower and upper bounds, so this counter accepts 10 to
            // 255 and defaults to 20.
            p = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte,
                    "GSM Max hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "40", ParameterType.Byte,
                    "GSM Total hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterString(ParameterNameGSMAtjelzo.MNG_TEL.ToString(), 9, "+36301234567", "Admin Telefonszám:",
                    "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_MAX_COUNT.ToString(), 10, "10", ParameterType.Byte,
                    "Log file eseményeinek maximális száma [db]:", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_CLOSE_PERIOD_TIME.ToString(), 11, "600", ParameterType.UInt16,
                    "Log file lezárásának időlimitje [másodperc]:", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_STATUSZ_PERIOD_TIME.ToString(), 12, "60", ParameterType.UInt16,
                    "Státusz mentésének periódusideje [másodperc]:", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            p.ParameterGroup = 6;
            DictParameters.Add(p.DBName, p);

            p = new ParameterString(ParameterNameGSMAtjelzo.ENIGMA_IP_CIM.ToString(), 13, "203.0.113.10", "Enigma Szerver IP Cím:",
                    "Enigma Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_PORT.ToString(), 14, "19502", ParameterType.UInt16,
                "Enigma Szerver Port:", "Enigma Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_TCP_UDP.ToString(), 15, "0", ParameterType.Byte,
                "Enigma GSM TCP vagy UDP:", "Enigma Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string> { "TCP", "UDP" });
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_KEEP_ALIVE.ToString(), 16, "1440", ParameterType.UInt16,
                    "Enigma életjel periódusidő[másodperc]:", "Ennyi időnként küld életjelet az eszköz az enigma központnak", VisualType.NumBox, true, 60, 1440);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);

            // Its index is MIN_PARAMETER_COUNT, so the last parameter's index equals the count at
            // which the ToBytes and FromBytes loops stop.
            p = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_ANSWER_TIMEOUT.ToString(), MIN_PARAMETER_COUNT, "8", ParameterType.Byte,
                    "Enigma nyugtázási időlimit[másodperc]:", "Ennyi időt kap az enigma központ hogy nyugtázza a kiküldött üzenetet", VisualType.NumBox, true, 8, 255);
            p.ParameterGroup = 4;
            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Each parameter is copied into a new dictionary. The list is then refilled by name, so
        /// its entries are the copies and not the source's objects. Every list entry's DBName must
        /// exist in the dictionary, or the lookup throws KeyNotFoundException.
        /// </summary>
        public ParametersGSMAtjelzo(ParametersGSMAtjelzo p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in p.DictParameters.Values)
            {
                DictParameters.Add(ap.DBName, ap.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
            }
        }

        /// <summary>
        /// The key is the enum's ToString. The getter throws KeyNotFoundException for a name that
        /// was never registered. The setter replaces only the dictionary entry, so
        /// ListAzonosErtekuParameterek keeps the old object.
        /// </summary>
        public AParameter this[ParameterNameGSMAtjelzo dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        public override IParameters Copy()
        {
            // The default constructor builds a fresh default set that is replaced at once by
            // copies of this instance's parameters.
            ParametersGSMAtjelzo dnc = new ParametersGSMAtjelzo();
            dnc.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in DictParameters.Values)
            {
                dnc.DictParameters.Add(ap.DBName, ap.Copy());
            }
            dnc.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in this.ListAzonosErtekuParameterek)
            {
                dnc.ListAzonosErtekuParameterek.Add(dnc.DictParameters[ap.DBName]);
            }
            return dnc;
        }

        public override int GetSize()
        {
            // The 2 bytes are the UInt16 version that FromBytes reads first.
            int bytesCount = 2;
            foreach (AParameter ap in DictParameters.Values)
            {
                bytesCount += ap.GetSize();
            }
            return bytesCount;
        }

        /// <summary>
        /// Sums the sizes of at most 17 dictionary values plus the version. With exactly 17
        /// registered this equals GetSize. FromBytes uses the result as the smallest packet it
        /// accepts.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int bytesCount = 2;
            int i = 1;
            foreach (AParameter ap in DictParameters.Values)
            {
                bytesCount += ap.GetSize();
                if (i == MIN_PARAMETER_COUNT) break;
                i++;
            }
            return bytesCount;
        }

        public override byte[] ToBytes()
        {
            // The capacity is preset to GetSize. GetBuffer returns the internal array, whose
            // length is that capacity as long as the writes don't exceed it.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    // Casting i to the enum relies on each value from 1 to 17 naming a registered
                    // parameter. This loop order defines the wire layout.
                    AParameter ap = this[(ParameterNameGSMAtjelzo)((byte)i)];
                    bw.Write(ap.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // A packet shorter than the version plus all parameter sizes is rejected. Bytes past
            // that length are never read.
            int minSize = GetSizeFromBytes();
            if (data.Length < minSize)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, minSize));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Verzio = br.ReadUInt16();
                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter ap = this[(ParameterNameGSMAtjelzo)((byte)i)];
                    // Each parameter consumes exactly its own GetSize bytes, so the order and
                    // sizes here must match ToBytes.
                    ap.FromBytes(br.ReadBytes(ap.GetSize()));
                }
            }
        }
    }
}
