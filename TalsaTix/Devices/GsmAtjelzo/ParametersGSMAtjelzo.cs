/*
 * Holds the configuration of a GSM signalling device as seventeen named parameters and converts
 * them to and from a byte packet. The default constructor fills the dictionary with default
 * values, each assigned to display group 4 or 6. The copy constructor and Copy make deep copies
 * and rebuild the list of linked parameters so it points at the copied objects. ToBytes and
 * FromBytes walk the parameters in enum numeric order after a 2-byte version field, and FromBytes
 * first checks the packet length against GetSizeFromBytes.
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
        /// <summary>
        /// Used three ways: as the last enum value that ToBytes and FromBytes serialize, as the
        /// entry cap in GetSizeFromBytes, and as the last ParameterString argument wherever the
        /// description says 16 characters maximum.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 17;

        #region Konstruktor(ok)
        /// <summary>
        /// Builds every parameter with its default value and adds it to the dictionary under its
        /// DBName; Dictionary.Add throws if two parameters share a DBName. The list of linked
        /// parameters starts empty.
        /// </summary>
        public ParametersGSMAtjelzo()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            AParameter param;

            param = new ParameterString(ParameterNameGSMAtjelzo.GSM_IP_CIM.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_IP_CIM,
                "203.0.113.10", "Szerver IP Cím:", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_PORT.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_PORT,
                "19902", ParameterType.UInt16, "Szerver Port:", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_TCP_UDP.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_TCP_UDP,
                "0", ParameterType.Byte, "GSM TCP vagy UDP:", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<String> { "TCP", "UDP" });
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterString(ParameterNameGSMAtjelzo.GSM_APN.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_APN,
                "QUARINOR", "GSM APN", "Gprs Apn neve (Max 32 karakter):", VisualType.TextBox, true, 33);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterString(ParameterNameGSMAtjelzo.GSM_PPP_FELHASZNALO.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_PPP_FELHASZNALO,
                "", "GSM PPP Felhasználó:", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterString(ParameterNameGSMAtjelzo.GSM_PPP_JELSZO.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_PPP_JELSZO,
                "", "GSM PPP Jelszó:", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_MAX_HIBA_SZAM.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_MAX_HIBA_SZAM,
                "20", ParameterType.Byte, "GSM Max hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.GSM_TOTAL_HIBA_SZAM.ToString(), (byte)ParameterNameGSMAtjelzo.GSM_TOTAL_HIBA_SZAM,
                "40", ParameterType.Byte, "GSM Total hiba szám [darab]:", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterString(ParameterNameGSMAtjelzo.MNG_TEL.ToString(), (byte)ParameterNameGSMAtjelzo.MNG_TEL,
                "+36701234567", "Admin Telefonszám:", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            // The three log parameters go into group 6; all other parameters use group 4.
            param = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_MAX_COUNT.ToString(), (byte)ParameterNameGSMAtjelzo.LOG_MAX_COUNT,
                "10", ParameterType.Byte, "Log file eseményeinek maximális száma [db]:", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            param.ParameterGroup = 6;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)ParameterNameGSMAtjelzo.LOG_CLOSE_PERIOD_TIME,
                "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]:", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            param.ParameterGroup = 6;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)ParameterNameGSMAtjelzo.LOG_STATUSZ_PERIOD_TIME,
                "60", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]:", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            param.ParameterGroup = 6;
            DictParameters.Add(param.DBName, param);

            param = new ParameterString(ParameterNameGSMAtjelzo.ENIGMA_IP_CIM.ToString(), (byte)ParameterNameGSMAtjelzo.ENIGMA_IP_CIM,
                "203.0.113.10", "Enigma Szerver IP Cím:", "Enigma Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, MIN_PARAMETER_COUNT);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_PORT.ToString(), (byte)ParameterNameGSMAtjelzo.ENIGMA_PORT,
                "19502", ParameterType.UInt16, "Enigma Szerver Port:", "Enigma Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_TCP_UDP.ToString(), (byte)ParameterNameGSMAtjelzo.ENIGMA_TCP_UDP,
                "0", ParameterType.Byte, "Enigma GSM TCP vagy UDP:", "Enigma Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<String> { "TCP", "UDP" });
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_KEEP_ALIVE.ToString(), (byte)ParameterNameGSMAtjelzo.ENIGMA_KEEP_ALIVE,
                "1440", ParameterType.UInt16, "Enigma életjel periódusidő[másodperc]:", "Ennyi időnként küld életjelet az eszköz az enigma központnak", VisualType.NumBox, true, 60, 1440);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParameterNameGSMAtjelzo.ENIGMA_ANSWER_TIMEOUT.ToString(), (byte)ParameterNameGSMAtjelzo.ENIGMA_ANSWER_TIMEOUT,
                "8", ParameterType.Byte, "Enigma nyugtázási időlimit[másodperc]:", "Ennyi időt kap az enigma központ hogy nyugtázza a kiküldött üzenetet", VisualType.NumBox, true, 8, 255);
            param.ParameterGroup = 4;
            DictParameters.Add(param.DBName, param);
        }

        /// <summary>
        /// Deep copy: each parameter is copied with ap.Copy(). The linked list is then rebuilt by
        /// looking up DBName in the new dictionary, so it references the copies rather than p's
        /// objects. A listed parameter whose DBName is not in the dictionary throws
        /// KeyNotFoundException.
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
        #endregion Konstruktor(ok)

        #region Properties
        /// <summary>
        /// The key is the enum member's name, so a lookup works only for parameters stored under
        /// that name. A missing key throws on get. The setter stores under the enum name whatever
        /// value.DBName is.
        /// </summary>
        public AParameter this[ParameterNameGSMAtjelzo dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }
        #endregion Properties

        #region Methods

        #region Public methods
        /// <summary>
        /// The defaults built by the parameterless constructor are discarded here: the dictionary
        /// and the linked list are replaced with copies of this instance's parameters. The list
        /// entries are re-pointed to the new copies, as in the copy constructor.
        /// </summary>
        public override IParameters Copy()
        {
            ParametersGSMAtjelzo new_param = new ParametersGSMAtjelzo();
            new_param.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in DictParameters.Values)
            {
                new_param.DictParameters.Add(ap.DBName, ap.Copy());
            }

            new_param.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in ListAzonosErtekuParameterek)
            {
                new_param.ListAzonosErtekuParameterek.Add(new_param.DictParameters[ap.DBName]);
            }
            return new_param;
        }
        #region GetSize
        /// <summary>
        /// Full serialized length: the 2-byte version field plus the size of every parameter in the
        /// dictionary.
        /// </summary>
        public override int GetSize()
        {
            int size = 2;
            foreach (AParameter ap in DictParameters.Values)
            {
                size += ap.GetSize();
            }

            return size;
        }

        /// <summary>
        /// Like GetSize, but it stops after the first 17 dictionary entries in enumeration order.
        /// It starts with x at 1 and breaks once the 17th size has been added. With exactly 17
        /// entries, as the default constructor creates, the result equals GetSize.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int size = 2;
            int x = 1;
            foreach (AParameter ap in DictParameters.Values)
            {
                size += ap.GetSize();
                if (x == MIN_PARAMETER_COUNT)
                    break;
                x++;
            }

            return size;
        }
        #endregion
        #region ToBytes/FromBytes
        /// <summary>
        /// The stream's initial capacity is GetSize(). GetBuffer returns the whole internal buffer
        /// rather than a trimmed copy, so its length matches the data only when the parameters
        /// write exactly the bytes GetSize counts.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Version first; FromBytes reads it back as a UInt16, which GetSize counts as 2
                // bytes.
                bw.Write(this.Verzio);
                // The order on the wire comes from the enum's numeric values, not from dictionary
                // order. Each integer is cast to the enum, so a value with no stored parameter
                // throws in the indexer.
                for (int i = (byte)ParameterNameGSMAtjelzo.GSM_IP_CIM; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter p = this[(ParameterNameGSMAtjelzo)i];
                    bw.Write(p.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Throws PacketException when data is shorter than GetSizeFromBytes. Bytes past the last
        /// parameter are ignored.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data.Length < size)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, size));
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);
                // Replaces this instance's version with the first two bytes of the packet.
                this.Verzio = br.ReadUInt16();
                for (int i = (byte)ParameterNameGSMAtjelzo.GSM_IP_CIM; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter p = this[(ParameterNameGSMAtjelzo)i];
                    // Each parameter takes exactly its own GetSize() bytes from the stream. It is
                    // read in place, so the objects in the dictionary and in the linked list are
                    // updated directly.
                    p.FromBytes(br.ReadBytes(p.GetSize()));
                }
            }
        }
        #endregion ToBytes/FromBytes
        #endregion Public methods

        #endregion Methods
    }
}
