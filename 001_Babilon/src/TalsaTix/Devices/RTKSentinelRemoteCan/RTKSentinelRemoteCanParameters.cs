/*
 * Defines the 16 configuration parameters of the RTKSentinelRemoteCan device, with their defaults,
 * labels, tooltips, editor types, limits and display groups, and converts them to and from a byte
 * packet. The constructor fills DictParameters keyed by each parameter's DBName, which is the enum
 * member's name, and the indexer reaches entries through that same enum-to-string key. GetSize and
 * ToBytes count and write a 2-byte version followed by the parameters in enum order 1 to 16.
 * FromBytes checks the packet against GetSizeFromBytes and reads the fields back in the same
 * order. Copy and the copy constructor deep-copy the parameters and point
 * ListAzonosErtekuParameterek at the copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class RTKSentinelRemoteCanParameters :
    AParameters
    {
        /// <summary>
        /// Upper bound on how many parameters GetSizeFromBytes counts; the 16 entries the
        /// constructor adds never reach it.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 30;
        /// <summary>
        /// Builds the default set. Each entry gets the enum name as DBName, a number from 1 to 16,
        /// a default value as text, a label, a tooltip, an editor type and a boolean flag, then a
        /// length, a numeric range or a list of option names. Adding the same DBName twice would
        /// make Dictionary.Add throw ArgumentException.
        /// </summary>
        public RTKSentinelRemoteCanParameters()
        {
            // Starts empty here; the copy paths rebuild it from a source instance.
            this.ListAzonosErtekuParameterek = new List<AParameter>();

            this.DictParameters = new Dictionary<string, AParameter>();
            AParameter p = null;

            // For string parameters the trailing number is one more than the maximum character
            // count stated in the tooltip: 17 here against 16 characters, 33 for the APN against
            // 32, and 20 for the phone number against 19.
            p = new ParameterString(RTKSentinelRemoteCanParameterName.GSM_IP_CIM.ToString(), 1,
                "203.0.113.10", "Szerver IP Cím:", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
            // Group 4 holds the first nine entries (server address and port, connection type, APN,
            // PPP login, the two AT error counters and the admin phone number); group 6 holds the
            // three log settings and group 8 the last four.
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            // UInt16 typed, but no explicit range argument is passed, unlike the Byte counters
            // below.
            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.GSM_PORT.ToString(), 2,
                "30100", ParameterType.UInt16, "Szerver Port:", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            // The stored Byte is paired with the option names TCP and UDP; the boolean argument is
            // false here, while every other entry passes true.
            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.GSM_TCP_UDP.ToString(), 3,
               "0", ParameterType.Byte, "GSM TCP vagy UDP:", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>() { "TCP", "UDP" });
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterString(RTKSentinelRemoteCanParameterName.GSM_APN.ToString(), 4,
                "kite.internet.gr.hu", "GSM APN:", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterString(RTKSentinelRemoteCanParameterName.GSM_PPP_FELHASZNALO.ToString(), 5,
                "", "GSM PPP Felhasználó:", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterString(RTKSentinelRemoteCanParameterName.GSM_PPP_JELSZO.ToString(), 6,
                "", "GSM PPP Jelszó:", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            // The last two numbers are the allowed range, here 10 to 255 with default 20; the
            // global counter below uses 20 to 255 with default 40.
            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7,
               "20", ParameterType.Byte, "GSM Max hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8,
               "40", ParameterType.Byte, "GSM Total hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterString(RTKSentinelRemoteCanParameterName.MNG_TEL.ToString(), 9,
                "+36700000000", "Admin Telefonszám:", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            p.ParameterGroup = 4;
            this.DictParameters.Add(p.DBName, p);

            // Log settings: 1 to 250 events per file (default 10), close period 10 to 65535
            // seconds (default 120), and status period 0 to 65535 seconds (default 15).
            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.LOG_MAX_COUNT.ToString(), 10,
              "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]:", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 11,
              "120", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]:", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 12,
              "15", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]:", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            p.ParameterGroup = 6;
            this.DictParameters.Add(p.DBName, p);

            // Four option names for the alarm SMS setting; the default 0 is stored as a Byte.
            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.RIASZTAS_SMS.ToString(), 13,
                  "0", ParameterType.Byte, "Értesítés SMS-ben eszközről:", "Ha riasztást érzékel az eszköz, akkor SMS-t küld az admin telefonszámra (pl: mozgás riasztás)", VisualType.ComboBox, true,
                  new List<string>() { "Nincs", "Riasztáskor", "Riasztás megszűnésekor", "Mindkét esetben" });
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);

            // Byte-array parameters: each default is 16 hex digits, which matches the declared
            // length of 8 bytes.
            p = new ParameterByteArray(RTKSentinelRemoteCanParameterName.TEMPLATE.ToString(), 14, "FFFFFFFFFFFFFFFF", "Template HEX:", "", VisualType.TextBox, true, 8);
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterByteArray(RTKSentinelRemoteCanParameterName.RIASZTAS.ToString(), 15, "0000000000000000", "Riasztás HEX:", "", VisualType.TextBox, true, 8);
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(RTKSentinelRemoteCanParameterName.UZEMMOD_TIMEOUT.ToString(), 16,
                  "2", ParameterType.Byte, "Üzemmód timeout [min]:", "Ennyi percig marad az aktuális üzemmódban, ha nem érkezik trigger jel", VisualType.NumBox, true, 1, 255);
            p.ParameterGroup = 8;
            this.DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Deep copy. Each parameter is duplicated with Copy(), then ListAzonosErtekuParameterek is
        /// rebuilt by looking up each source entry's DBName in the new dictionary. The list
        /// therefore shares objects with this instance's dictionary, not with the source's. A list
        /// entry whose DBName is missing throws KeyNotFoundException.
        /// </summary>
        public RTKSentinelRemoteCanParameters(RTKSentinelRemoteCanParameters p)
        {
            this.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in p.DictParameters.Values)
                this.DictParameters.Add(ap.DBName, ap.Copy());
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
                ListAzonosErtekuParameterek.Add(this.DictParameters[ap.DBName]);
        }
        /// <summary>
        /// Keys by the enum member's name, so the enum and the DBName strings must match. A name
        /// that is not in the dictionary makes get throw KeyNotFoundException, while set adds or
        /// replaces the entry.
        /// </summary>
        public AParameter this[RTKSentinelRemoteCanParameterName dpn]
        {
            get
            {
                return this.DictParameters[dpn.ToString()];
            }
            set
            {
                this.DictParameters[dpn.ToString()] = value;
            }
        }
        /// <summary>
        /// Runs the default constructor only to get an instance, then discards the dictionary it
        /// built and replaces it with copies of this instance's parameters. The result carries this
        /// object's values rather than the defaults. The list is re-pointed the same way as in the
        /// copy constructor.
        /// </summary>
        public override IParameters Copy()
        {
            RTKSentinelRemoteCanParameters rtn = new RTKSentinelRemoteCanParameters();

            rtn.DictParameters = new Dictionary<string, AParameter>();
            foreach (var ap in this.DictParameters.Values)
            {
                rtn.DictParameters.Add(ap.DBName, ap.Copy());
            }

            rtn.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var ap in this.ListAzonosErtekuParameterek)
            {
                rtn.ListAzonosErtekuParameterek.Add(rtn.DictParameters[ap.DBName]);
            }

            return rtn;
        }

        public override int GetSize()
        {
            // Counts 2 bytes for the version field that ToBytes writes first. Example: if the
            // parameters report 100 bytes together, the result is 102.
            int rtn = 2; //VERZIÓ is

            foreach (var ap in this.DictParameters.Values)
                rtn += ap.GetSize();
            return rtn;
        }

        #region ToBytes From Bytes

        /// <summary>
        /// Minimum packet length FromBytes accepts: 2 plus the sizes of at most the first 30
        /// parameters, in dictionary enumeration order. With the 16 constructor entries this equals
        /// GetSize.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int rtn = 2;
            int i = 1;
            foreach (var ap in this.DictParameters.Values)
            {
                rtn += ap.GetSize();
                if (i == MIN_PARAMETER_COUNT)
                    break;
                i++;
            }

            return rtn;
        }
        public override byte[] ToBytes()
        {
            // The capacity is preset to GetSize. GetBuffer below returns the stream's whole
            // internal array, so its length is that capacity when the written bytes do not exceed
            // it.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The version goes first; FromBytes reads it back as a UInt16.
                bw.Write(this.Verzio);
                // Casts 1 to 16 to the enum, so the packet order follows the enum values rather
                // than the dictionary order. Each value must name a dictionary entry, or the
                // indexer throws.
                for (byte i = 1; i <= 16; i++)
                {
                    AParameter p = this[(RTKSentinelRemoteCanParameterName)i];
                    bw.Write(p.ToBytes());
                }

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Rejects a packet shorter than the version plus all counted parameters before any
            // field is assigned, so a short packet leaves the current values untouched.
            int mingetsize = GetSizeFromBytes();

            if (data.Length < mingetsize)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, mingetsize));

            using (Stream ms = new MemoryStream(data))
            {

                BinaryReader br = new BinaryReader(ms);

                this.Verzio = br.ReadUInt16();

                for (byte i = 1; i <= 16; i++)
                {
                    AParameter p = this[(RTKSentinelRemoteCanParameterName)i];
                    // Each parameter consumes exactly its own GetSize bytes, in the same 1 to 16
                    // order that ToBytes writes; any bytes after the sixteenth are ignored.
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                }
            }
        }
        #endregion
    }
}
