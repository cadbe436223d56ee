/*
 * Holds a device's configuration as a fixed set of sixteen typed parameters (text, numeric and hex
 * byte array), each with a default value, form hints and sometimes a range, stored in a dictionary
 * keyed by each parameter's DBName. Callers reach single entries through an enum-keyed indexer
 * that looks up the enum member's name. ToBytes and FromBytes turn the set into and out of a
 * packet that starts with a two-byte Verzio and is followed by each parameter's bytes in enum
 * order, so both directions must walk the same order. Copy and the copy constructor duplicate
 * every parameter and rebind ListAzonosErtekuParameterek to the new objects.
 */
using TalsaTix.Communications;
using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan {
    public class RTKSentinelRemoteCanParameters : AParameters {

        /// <summary>
        /// Caps how many dictionary entries GetSizeFromBytes adds up. The default constructor adds
        /// sixteen, so with that set the cap is never reached.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 30;

        /// <summary>
        /// Builds the default set. Each parameter is created and then added under its DBName.
        /// Dictionary.Add throws ArgumentException on a repeated key, so every DBName must be
        /// distinct. ListAzonosErtekuParameterek starts out empty here.
        /// </summary>
        public RTKSentinelRemoteCanParameters() {

            this.ListAzonosErtekuParameterek = new List<AParameter>();
            this.DictParameters = new Dictionary<string, AParameter>();

            // The index arguments are written with leading zeros, but C# has no octal literals, so
            // 010 is ten and 008 is eight. The size of 17 is one above the 16-character limit that
            // the tooltip states.
            AParameter GSM_IP_CIM_Param = new ParameterString(
                name: RTKSentinelRemoteCanParameterName.GSM_IP_CIM.ToString(),
                index: 001,
                value: "203.0.113.10",
                labelName: "Szerver IP Cím:",
                tooltip: "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 17);
            // ParameterGroup is set after construction. This entry and the next eight share group
            // 4, the three log entries use 6, and the last four use 8.
            GSM_IP_CIM_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_IP_CIM_Param.DBName, GSM_IP_CIM_Param);

            // No minValue or maxValue is passed here, unlike the counters further down.
            AParameter GSM_PORT_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.GSM_PORT.ToString(),
                index: 002,
                value: "30100",
                pt: ParameterType.UInt16,
                labelName: "Szerver Port:",
                tooltip: "Ezen a porton csatlakozik az eszköz",
                dt: VisualType.NumBox,
                isVisible: true
                );
            GSM_PORT_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_PORT_Param.DBName, GSM_PORT_Param);

            // Hidden from the form by isVisible false, yet still added to the dictionary, so
            // GetSize, GetSizeFromBytes and Copy all include it. Its stored default is "0" against
            // a two-item list.
            AParameter GSM_TCP_UDP_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.GSM_TCP_UDP.ToString(),
                index: 003,
                value: "0",
                pt: ParameterType.Byte,
                labelName: "GSM TCP vagy UDP:",
                tooltip: "Gprs kapcsolat Tcp vagy Udp",
                dt: VisualType.ComboBox,
                isVisible: false,
                comboboxItems: new List<string>() { "TCP", "UDP" });
            GSM_TCP_UDP_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_TCP_UDP_Param.DBName, GSM_TCP_UDP_Param);

            AParameter GSM_APN_Param = new ParameterString(
                name: RTKSentinelRemoteCanParameterName.GSM_APN.ToString(),
                index: 004,
                value: "kite.internet.gr.hu",
                labelName: "GSM APN:",
                tooltip: "Gprs Apn neve (Max 32 karakter)",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 33);
            GSM_APN_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_APN_Param.DBName, GSM_APN_Param);

            AParameter GSM_PPP_FELHASZNALO_Param = new ParameterString(
                name: RTKSentinelRemoteCanParameterName.GSM_PPP_FELHASZNALO.ToString(),
                index: 005,
                value: "",
                labelName: "GSM PPP Felhasználó:",
                tooltip: "Gprs PPP felhasználói név (Max 16 karakter)",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 17);
            GSM_PPP_FELHASZNALO_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_PPP_FELHASZNALO_Param.DBName, GSM_PPP_FELHASZNALO_Param);

            AParameter GSM_PPP_JELSZO_Param = new ParameterString(
                name: RTKSentinelRemoteCanParameterName.GSM_PPP_JELSZO.ToString(),
                index: 006,
                value: "",
                labelName: "GSM PPP Jelszó:",
                tooltip: " Gprs PPP jelszó (Max 16 karakter)",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 17);
            GSM_PPP_JELSZO_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_PPP_JELSZO_Param.DBName, GSM_PPP_JELSZO_Param);

            // Byte-typed counter with a range of 10 to 255. Because 255 is also the largest value
            // a Byte holds, the upper bound adds no limit beyond the type.
            AParameter GSM_MAX_HIBA_SZAM_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.GSM_MAX_HIBA_SZAM.ToString(),
                index: 007,
                value: "20",
                pt: ParameterType.Byte,
                labelName: "GSM Max hiba szám [darab]:",
                tooltip: "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 10,
                maxValue: 255);
            GSM_MAX_HIBA_SZAM_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_MAX_HIBA_SZAM_Param.DBName, GSM_MAX_HIBA_SZAM_Param);

            // The global counter's default of 40 and minimum of 20 are twice the per-task
            // counter's 20 and 10.
            AParameter GSM_TOTAL_HIBA_SZAM_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.GSM_TOTAL_HIBA_SZAM.ToString(),
                index: 008,
                value: "40",
                pt: ParameterType.Byte,
                labelName: "GSM Total hiba szám [darab]:",
                tooltip: "Gsm AT parancs hibaszámláló (Globális)",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 20,
                maxValue: 255);
            GSM_TOTAL_HIBA_SZAM_Param.ParameterGroup = 4;
            this.DictParameters.Add(GSM_TOTAL_HIBA_SZAM_Param.DBName, GSM_TOTAL_HIBA_SZAM_Param);

            AParameter MNG_TEL_Param = new ParameterString(
                name: RTKSentinelRemoteCanParameterName.MNG_TEL.ToString(),
                index: 009,
                value: "+36700000000",
                labelName: "Admin Telefonszám:",
                tooltip: "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 20);
            MNG_TEL_Param.ParameterGroup = 4;
            this.DictParameters.Add(MNG_TEL_Param.DBName, MNG_TEL_Param);

            // Its maximum of 250 sits just below the Byte limit of 255, unlike the counters above.
            AParameter LOG_MAX_COUNT_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.LOG_MAX_COUNT.ToString(),
                index: 010,
                value: "10",
                pt: ParameterType.Byte,
                labelName: "Log file eseményeinek maximális száma [db]:",
                tooltip: "Log fájl események maximális száma 1 fájlon belül",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 1,
                maxValue: 250);
            LOG_MAX_COUNT_Param.ParameterGroup = 6;
            this.DictParameters.Add(LOG_MAX_COUNT_Param.DBName, LOG_MAX_COUNT_Param);

            // The maximum of 65535 equals the UInt16 limit, so only the minimum of 10 narrows the
            // accepted range.
            AParameter LOG_CLOSE_PERIOD_TIME_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.LOG_CLOSE_PERIOD_TIME.ToString(),
                index: 011,
                value: "120",
                pt: ParameterType.UInt16,
                labelName: "Log file lezárásának időlimitje [másodperc]:",
                tooltip: "Ennyi másodpercen belül lezárásra kerül az aktuális file",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 10,
                maxValue: 65535
                );
            LOG_CLOSE_PERIOD_TIME_Param.ParameterGroup = 6;
            this.DictParameters.Add(LOG_CLOSE_PERIOD_TIME_Param.DBName, LOG_CLOSE_PERIOD_TIME_Param);

            // The minimum here is 0, while the close period above requires at least 10.
            AParameter LOG_STATUSZ_PERIOD_TIME_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), 
                index: 012,
                value: "15",
                pt: ParameterType.UInt16,
                labelName: "Státusz mentésének periódusideje [másodperc]:",
                tooltip: "Ennyi másodpercenként ment állapot adatot az eszköz",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 0,
                maxValue: 65535);
            LOG_STATUSZ_PERIOD_TIME_Param.ParameterGroup = 6;
            this.DictParameters.Add(LOG_STATUSZ_PERIOD_TIME_Param.DBName, LOG_STATUSZ_PERIOD_TIME_Param);

            // Four-item list with a stored default of "0".
            AParameter RIASZTAS_SMS_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.RIASZTAS_SMS.ToString(),
                index: 013,
                value: "0",
                pt: ParameterType.Byte,
                labelName: "Értesítés SMS-ben eszközről:",
                tooltip: "Ha riasztást érzékel az eszköz, akkor SMS-t küld az admin telefonszámra (pl: mozgás riasztás)",
                dt: VisualType.ComboBox,
                isVisible: true,
                comboboxItems: new List<string>() { "Nincs", "Riasztáskor", "Riasztás megszűnésekor", "Mindkét esetben" });
            RIASZTAS_SMS_Param.ParameterGroup = 8;
            this.DictParameters.Add(RIASZTAS_SMS_Param.DBName, RIASZTAS_SMS_Param);

            // Sixteen hex digits at two per byte exactly fill the 8-byte size. RIASZTAS below uses
            // the same layout, filled with zeros.
            AParameter TEMPLATE_Param = new ParameterByteArray(
                name: RTKSentinelRemoteCanParameterName.TEMPLATE.ToString(),
                index: 014,
                value: "FFFFFFFFFFFFFFFF",
                labelName: "Template HEX:",
                tooltip: "",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 8
                );
            TEMPLATE_Param.ParameterGroup = 8;
            this.DictParameters.Add(TEMPLATE_Param.DBName, TEMPLATE_Param);

            AParameter RIASZTAS_Param = new ParameterByteArray(
                name: RTKSentinelRemoteCanParameterName.RIASZTAS.ToString(),
                index: 015,
                value: "0000000000000000",
                labelName: "Riasztás HEX:",
                tooltip: "",
                dt: VisualType.TextBox,
                isVisible: true,
                size: 8
                );
            RIASZTAS_Param.ParameterGroup = 8;
            this.DictParameters.Add(RIASZTAS_Param.DBName, RIASZTAS_Param);

            AParameter UZEMMOD_TIMEOUT_Param = new ParameterNumber(
                name: RTKSentinelRemoteCanParameterName.UZEMMOD_TIMEOUT.ToString(),
                index: 016,
                value: "2",
                pt: ParameterType.Byte,
                labelName: "Üzemmód timeout [min]:",
                tooltip: "Ennyi percig marad az aktuális üzemmódban, ha nem érkezik trigger jel",
                dt: VisualType.NumBox,
                isVisible: true,
                minValue: 1,
                maxValue: 255
                );
            UZEMMOD_TIMEOUT_Param.ParameterGroup = 8;
            this.DictParameters.Add(UZEMMOD_TIMEOUT_Param.DBName, UZEMMOD_TIMEOUT_Param);
        }

        /// <summary>
        /// Deep-copies another set. Each parameter is cloned through Copy into a fresh dictionary.
        /// The default constructor is not run, so afterwards only p's parameters exist.
        /// </summary>
        public RTKSentinelRemoteCanParameters(RTKSentinelRemoteCanParameters p) {
            this.DictParameters = new Dictionary<string, AParameter>();
            foreach( AParameter param in p.DictParameters.Values) {
                this.DictParameters.Add(param.DBName, param.Copy());
            }

            this.ListAzonosErtekuParameterek = new List<AParameter>();
            // Runs after the dictionary is filled because each entry is looked up by DBName among
            // the clones, so the list points at the new objects rather than p's. A list entry
            // whose DBName is missing from the dictionary makes the lookup throw
            // KeyNotFoundException.
            foreach( AParameter param in p.ListAzonosErtekuParameterek) {
                this.ListAzonosErtekuParameterek.Add(this.DictParameters[param.DBName]);
            }
        }

        /// <summary>
        /// Looks the entry up by the enum member's name, so it finds only parameters whose DBName
        /// equals that name; a missing key throws KeyNotFoundException on get. The setter replaces
        /// or adds the dictionary entry but leaves ListAzonosErtekuParameterek untouched, so the
        /// list can still hold the replaced object.
        /// </summary>
        public AParameter this[RTKSentinelRemoteCanParameterName dpn] {
            get {
                return this.DictParameters[dpn.ToString()];
            }
            set {
                this.DictParameters[dpn.ToString()] = value;
            }
        }

        /// <summary>
        /// Makes the same deep copy as the copy constructor but starts from the default
        /// constructor. The sixteen default parameters it builds are thrown away when the
        /// dictionary is replaced, so the result holds only clones of this set's parameters.
        /// </summary>
        public override IParameters Copy() {
            RTKSentinelRemoteCanParameters params2 = new RTKSentinelRemoteCanParameters();
            params2.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in this.DictParameters.Values) {
                params2.DictParameters.Add(param.DBName, param.Copy());
            }

            params2.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in this.ListAzonosErtekuParameterek) {
                params2.ListAzonosErtekuParameterek.Add(params2.DictParameters[param.DBName]);
            }
            return params2;
        }

        /// <summary>
        /// Returns the full packet length: 2 bytes for the UInt16 Verzio that FromBytes reads, plus
        /// each parameter's own size. For example, parameter sizes adding up to 100 give 102.
        /// ToBytes uses this value as the stream's starting capacity.
        /// </summary>
        public override int GetSize() {
            int size = 2;
            foreach (AParameter parameter in this.DictParameters.Values) {
                size += parameter.GetSize();
            }
            return size;
        }//GetSize

        /// <summary>
        /// Adds the 2-byte version and at most MIN_PARAMETER_COUNT parameters, taken in dictionary
        /// enumeration order. Because count starts at 1 and the check runs after adding, exactly 30
        /// are counted when there are 30 or more. With the sixteen defaults the loop ends on its
        /// own and the result equals GetSize. FromBytes uses this value as the minimum packet
        /// length it accepts.
        /// </summary>
        public override int GetSizeFromBytes() {
            int size = 2;
            int count = 1;
            foreach (AParameter param in this.DictParameters.Values) {
                size += param.GetSize();
                if (count == MIN_PARAMETER_COUNT) {
                    break;
                }
                count++;
            }
            return size;
        }//GetSizeFromBytes

        public override byte[] ToBytes() {
            using(MemoryStream stream = new MemoryStream(this.GetSize())) {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(this.Verzio);
                // Writes every parameter from GSM_IP_CIM through UZEMMOD_TIMEOUT by stepping
                // through the enum's integer values, which assumes those members are consecutive.
                // FromBytes reads them back in the same order.
                for (int index = (int) RTKSentinelRemoteCanParameterName.GSM_IP_CIM; index <= (int) RTKSentinelRemoteCanParameterName.UZEMMOD_TIMEOUT; index++) {
                    AParameter param = this[(RTKSentinelRemoteCanParameterName) index];
                    writer.Write(param.ToBytes());
                }
                // Flushes the writer before the stream's buffer is taken, so all written bytes are
                // in it.
                writer.Flush();
                // GetBuffer returns the stream's internal array rather than a trimmed copy. Since
                // the capacity was set to GetSize, its length matches the packet only while each
                // parameter writes exactly its GetSize bytes.
                return stream.GetBuffer();
            }
        }//ToBytes

        public override void FromBytes(byte[] data) {
            int sizeFromBytes = this.GetSizeFromBytes();
            // The length check runs before anything is read, so a short packet throws
            // PacketException and leaves Verzio and every parameter unchanged. For example, 50
            // bytes against a required 102 fails. Extra bytes past the last parameter are never
            // read.
            if (data.Length < sizeFromBytes) throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, sizeFromBytes));
            using (Stream stream = new MemoryStream(data)) {
                BinaryReader reader = new BinaryReader(stream);
                this.Verzio = reader.ReadUInt16();
                for (int index = (int) RTKSentinelRemoteCanParameterName.GSM_IP_CIM; index <= (int) RTKSentinelRemoteCanParameterName.UZEMMOD_TIMEOUT; index++) {
                    AParameter param = this[(RTKSentinelRemoteCanParameterName) index];
                    // Each parameter takes exactly its GetSize bytes from the stream, so if one
                    // parameter's size differs from what the sender wrote, every later field
                    // shifts.
                    param.FromBytes(reader.ReadBytes(param.GetSize()));
                }
            }
        }//FromBytes
    }
}
