/*
 * Holds the whole Kullancs2 configuration as parameter objects and turns it into the device's
 * binary packet and back. The default constructor registers each parameter in DictParameters,
 * keyed by its Kullancs2ParameterName name, with its default, range and display settings, and the
 * indexer reaches them through that enum. ToBytes writes Verzio and then the parameters in index
 * order, packing the on/off flags into two bit bytes. FromBytes reads the same layout back: it
 * requires everything up to MM_ID_3 and reads each later field only while data remains. GetSize
 * and GetSizeFromBytes give the full length and the minimum accepted length that these two methods
 * rely on.
 */
using TalsaTix.Communications;
using System;
using System.Collections.Generic;
using System.IO;


namespace TalsaTix.Devices.Kullancs2
{   
    /// <summary>
    /// The packet is not one field per parameter: indices 24 to 29 and 37 are bits of one byte, and
    /// 38 and 43 are bits of a second byte, so the size and read/write methods below all depend on
    /// that packing.
    /// </summary>
    public class Kullancs2Parameters : AParameters
    {
        #region Consts
        /// <summary>
        /// Number of parameters whose sizes make up the minimum packet in GetSizeFromBytes;
        /// FromBytes also uses it as the last index (MM_ID_3) that is always read.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 33;
        /// <summary>
        /// Subtracted from the summed parameter sizes in both GetSize and GetSizeFromBytes.
        /// </summary>
        public const int SIZE_DIFF = 7;         
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the default set; the serialisation loops cast the numbers 1 to 46 to
        /// Kullancs2ParameterName, so each member's numeric value has to line up with the index
        /// given here for the packet order to hold.
        /// </summary>
        public Kullancs2Parameters()
        {
            // Starts empty here; only the copy constructor and Copy fill it, mirroring the source
            // object's list.
            ListAzonosErtekuParameterek = new List<AParameter>();

            // Keyed by DBName, the enum member's name; Dictionary.Add throws on a duplicate key,
            // so each member can be registered only once.
            DictParameters = new Dictionary<string, AParameter>();

            AParameter ap = new ParameterString(Kullancs2ParameterName.GSM_IP_CIM.ToString(), 1, "203.0.113.10", "Szerver IP Cím", "Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);

            // For ParameterNumber the arguments after the visibility flag are either a minimum and
            // maximum (as in GSM_MAX_HIBA_SZAM, 10 to 255) or a list of combo box items; with
            // neither, the overload without limits is used, as for this port.
            ap = new ParameterNumber(Kullancs2ParameterName.GSM_PORT.ToString(), 2, "18688", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox,true);
            DictParameters.Add(ap.DBName, ap);

            // Registered with isVisible false, like GPS_ALERT_DISTANCE below.
            ap = new ParameterNumber(Kullancs2ParameterName.GSM_TCP_UDP.ToString(), 3, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox,false, new List<string> { "TCP", "UDP" });
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterString(Kullancs2ParameterName.GSM_APN.ToString(), 4, "internet.vodafone.net", "GSM APN", "Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterString(Kullancs2ParameterName.GSM_PPP_FELHASZNALO.ToString(), 5, "", "GSM PPP Felhasználó", "Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterString(Kullancs2ParameterName.GSM_PPP_JELSZO.ToString(), 6, "", "GSM PPP Jelszó", " Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GSM_MAX_HIBA_SZAM.ToString(), 7, "20", ParameterType.Byte, "GSM Max hiba szám [darab]", "Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox,true, 10, 255);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 8, "60", ParameterType.Byte, "GSM Total hiba szám [darab]", "Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox,true, 20, 255);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterString(Kullancs2ParameterName.MNG_TEL.ToString(), 9, "+36301234567", "Admin Telefonszám", "Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox,true, 20);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_WAKE_PERIOD_TIME.ToString(), 10, "600", ParameterType.UInt16, "Aktív állapotba lépési időköz [perc]", "Ennyi időnként biztosan aktív állapotba lép ", VisualType.NumBox,true, 1, 14400);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_ACTIVE_PERIOD_TIME.ToString(),11, "6000", ParameterType.UInt16, "Aktív állapotban töltött idő [perc]", " Aktív állapotban ennyi ideig van, ha nem jön alert ", VisualType.NumBox, true, 1, 14400);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_SLEEP_PERIOD_TIME.ToString(), 12, "10", ParameterType.UInt16, "Alvás maximális ideje [perc]", "Ennyi időközönként felébred az eszköz és önellenőrzést végez", VisualType.NumBox,true,1, 14400);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_STANDBY_PERIOD_TIME.ToString(), 13, "2000", ParameterType.UInt16, "Készenlét maximális ideje [ms]", "Legfeljebb ennyi ideig végzi az önellenőrzést", VisualType.NumBox,true, 2, 65535);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.LOG_MAX_COUNT.ToString(), 14, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox,true, 1, 250);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 15, "40", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox,true, 10, 65535);
            DictParameters.Add(ap.DBName, ap);
            // No minimum or maximum is passed, so the limitless ParameterNumber overload applies.
            ap = new ParameterNumber(Kullancs2ParameterName.KEEP_ALIVE_TIME.ToString(), 16, "15000", ParameterType.UInt16, "Kommunikáció fentartási idő [ms]", "Kommunikáció fentartási idő ha nem jön újabb csomag [ms]", VisualType.NumBox, true);
            DictParameters.Add(ap.DBName, ap);


            ap = new ParameterNumber(Kullancs2ParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(), 17, "10", ParameterType.Byte, "GPS újraindítás időköz [másodperc]", " GPS resetelési időköze, ha nincsmegfelelő adat", VisualType.NumBox, true, 10, 255);
            DictParameters.Add(ap.DBName, ap);

            // Built as ParameterGPSAlertDistance rather than ParameterNumber, with UInt16 type and
            // no range, and not visible.
            ap = new ParameterGPSAlertDistance(Kullancs2ParameterName.GPS_ALERT_DISTANCE.ToString()
                , 18, "500", ParameterType.UInt16, "Területriasztás határértéke [méter]", "Ha az eszköz ennyi méterrel eltávolodik attól a helytől, ahol aktiválva lett a területriasztás, akkor hibát fog jelezni", VisualType.NumBox, false);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GSENS_TRESHOLD.ToString(), 19, "18", ParameterType.Byte, "G szenzor küszöbérték [0,063 g]", " G szenzor érzékenységi küszöbszint", VisualType.NumBox,true, 1, 127);
            DictParameters.Add(ap.DBName, ap);
            ap = new ParameterNumber(Kullancs2ParameterName.GSENS_DEBOUNCE.ToString(), 20, "1", ParameterType.Byte, "G szenzor pergésmentesítés [darab]", "G szenzor pergésmentesítés", VisualType.NumBox,true);
            DictParameters.Add(ap.DBName, ap);
            // The range 0 to 7 covers the eight settings listed in the tooltip.
            ap = new ParameterNumber(Kullancs2ParameterName.GSENS_PERIOD.ToString(), 21, "3", ParameterType.Byte, "G szenzor üzemmód [speciális]", "Gsensor mérési időköz 0-7 [speciális] 0 = 1,25 ms , 1 = 2,5 ms , 2 = 5 ms , 3 = 10 ms , 4 = 20 ms , 5 = 80 ms , 6 = 160 ms , 7 = 640 ms", VisualType.NumBox,true, 0, 7);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_ONLINE_MOD_ON.ToString(), 22, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban folyamatosan küldi a státusz adatokat.", VisualType.CheckBox,true);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MNG_OFF_MODE.ToString(), 23, "0", ParameterType.Byte, "Off üzemmód", "", VisualType.CheckBox,true);
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_GSENSOR.ToString(), 24, "0", ParameterType.Byte, "G szenzor kikapcsolása", "", VisualType.CheckBox,true);
            // Flag parameters start here: both firstDeviceIndex and this IndexOnDevice become 24,
            // and parameters 25 to 29 reuse 24 because ToBytes packs them into the same flag byte.
            var firstDeviceIndex = ap.IndexOnDevice = 24;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_TEMP_W1.ToString(), 25, "0", ParameterType.Byte, "W1 Hőmérő kikapcsolása", "", VisualType.CheckBox,true);
            ap.IndexOnDevice = firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_TEMP_TCN75.ToString(), 26, "0", ParameterType.Byte, "TCN 75 Hőmérő kikapcsolása", "", VisualType.CheckBox,true);
            ap.IndexOnDevice = firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_LED.ToString(), 27, "0", ParameterType.Byte, "Led kikapcsolása", "", VisualType.CheckBox,true);
            ap.IndexOnDevice = firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_GPS.ToString(), 28, "0", ParameterType.Byte, "GPS kikapcsolása", "", VisualType.CheckBox,true);
            ap.IndexOnDevice = firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_SD.ToString(), 29, "0", ParameterType.Byte, "SD kártya kikapcsolása", "", VisualType.CheckBox, true);
            ap.IndexOnDevice = firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            // The default 4294967295 is the UInt32 maximum and also the upper end of the allowed
            // range starting at 1.
            ap = new ParameterNumber(Kullancs2ParameterName.MM_ID_0.ToString(), 30, "4294967295", ParameterType.UInt32, "Mérő modul 1 gyári száma", "Mérő modul 1 gyári száma", VisualType.NumBox, true, 1, 4294967295);
            // From MM_ID_0 on, IndexOnDevice counts up again from the flag byte: 30 gets 25, 31
            // gets 26, and so on until 36 gets 31.
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MM_ID_1.ToString(), 31, "4294967295", ParameterType.UInt32, "Mérő modul 2 gyári száma", "Mérő modul 2 gyári száma", VisualType.NumBox, true, 1, 4294967295);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MM_ID_2.ToString(), 32, "4294967295", ParameterType.UInt32, "Mérő modul 3 gyári száma", "Mérő modul 3 gyári száma", VisualType.NumBox, true, 1, 4294967295);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MM_ID_3.ToString(), 33, "4294967295", ParameterType.UInt32, "Mérő modul 4 gyári száma", "Mérő modul 4 gyári száma", VisualType.NumBox, true, 1, 4294967295);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            //34asik index
            ap = new ParameterNumber(Kullancs2ParameterName.STRUKTURA_INICIALIZALAS_IDO.ToString()
                , 34, "10", ParameterType.Byte, "Struktúra inicializálási idő [másodperc]", "Bekapcsolás után ennyi ideig nem gyűjti a struktúrákban beállított adatokat az eszköz", VisualType.NumBox,true, 2, 255);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GSM_ON_PERIOD_TIME.ToString()
                , 35, "10", ParameterType.UInt16, "Bekapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true,2, 14400);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GSM_OFF_PERIOD_TIME.ToString()
                , 36, "10", ParameterType.UInt16, "Kikapcsolt gsm periódus idő aktív állapotban [perc]", "", VisualType.NumBox, true, 0, 14400);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.DISABLE_RS485.ToString()
                , 37, "0", ParameterType.Byte, "RS485 kikapcsolása", "", VisualType.CheckBox, true);
            // Set back to 24 without touching firstDeviceIndex, so it joins the flag byte (bit 6
            // in ToBytes) while the counter continues from 31.
            ap.IndexOnDevice = 24;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterErtesites(Kullancs2ParameterName.MOZGAS_RIASZTAS.ToString()
                , 38, "0", "Mozgás riasztás bekapcsolása", "", true, new List<int> { 44, 45 });
            // ParameterGroup is set to 2 here and for SZAKADO_SZAL_RIASZTAS, on no other
            // parameter.
            ap.ParameterGroup = 2;
            // IndexOnDevice continues at 32 here and reaches 40 at MM_W1_TRESHOLD.
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO.ToString()
                , 39, "60", ParameterType.UInt16, "Mozgás riasztás fenntartási idő [másodperc]", "Ha mozgást érzékelt az eszköz, akkor ennyi másodpercig nem riasztja az újabb mozgás érzékelést", VisualType.NumBox, true, 15, 65535);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GPS_HIBERNATE.ToString()
              , 40, "0", ParameterType.Byte, "GPS hibernálás mód bekapcsolása", "GPS modul hibárnálása, kikapcsolás helyett. Ezáltal gyorsabban lehet újra éleszteni a modult, visszont nővekszik a fogyasztás.", VisualType.CheckBox, true);
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MOZGAS_RIASZTAS_SMS.ToString()
              , 41, "0", ParameterType.Byte, "Riasztás SMS-ben eszközről", "Ha riasztást érzékel az eszköz, akkor SMS-t küld az admin telefonszámra (pl: mozgás riasztás, szakadó szál riasztás)", VisualType.ComboBox, true, new List<string> { "Nincs", "Riasztáskor", "Riasztás megszűnésekor", "Mindkét esetben" });
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.GPS_VALOS_LED.ToString()
        , 42, "0", ParameterType.Byte, "Ha a GPS adatok valósak a Zöld LED folyamatosan világít", "", VisualType.ComboBox, true, new List<string> { "Nem", "Igen" });
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterErtesites(Kullancs2ParameterName.SZAKADO_SZAL_RIASZTAS.ToString()
      , 43, "0", "Szakadó szál riasztás bekapcsolása", "", true, new List<int> { 60, 61 });
            ap.ParameterGroup = 2;
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MM_POWER.ToString()
      , 44, "1", ParameterType.Byte, "Mérő modul külső táp vezérlés", "", VisualType.ComboBox, true, new List<string> { "Nincs", "Van", "A megadott küszöb hőmérséklet felett", "A megadott küszöb hőmérséklet alatt" });
            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            // Int16 is the only signed type in the set, and its range is the full Int16 span.
            ap = new ParameterNumber(Kullancs2ParameterName.MM_W1_LEVEL.ToString()
      , 45, "1", ParameterType.Int16, "Mérő modul hőmérséklet küszöbszint", "", VisualType.NumBox, true, -32768, 32767);

            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(Kullancs2ParameterName.MM_W1_TRESHOLD.ToString()
     , 46, "3", ParameterType.Byte, "Mérő modul hőmérséklet tűrés [°C]", "", VisualType.NumBox, true, 0, 30);

            ap.IndexOnDevice = ++firstDeviceIndex;
            DictParameters.Add(ap.DBName, ap);
        }

        /// <summary>
        /// Deep copy: each parameter is cloned with Copy(), and ListAzonosErtekuParameterek is
        /// rebuilt by DBName so it points at the new clones, not at p's objects; a list entry whose
        /// DBName is missing from p's dictionary throws KeyNotFoundException.
        /// </summary>
        public Kullancs2Parameters(Kullancs2Parameters p)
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
        #endregion

        #region Properties
        /// <summary>
        /// Lookup goes through the enum member's name, so a member absent from DictParameters
        /// throws KeyNotFoundException on get; set stores the value under that name without
        /// checking the value's own DBName.
        /// </summary>
        public AParameter this[Kullancs2ParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }
        #endregion

        #region Public Function

        /// <summary>
        /// Starts from a fully built default instance, then discards its dictionary and list and
        /// replaces them with clones of this object's entries, so the copy's key set follows this
        /// one's; Verzio is copied as well.
        /// </summary>
        public override IParameters Copy()
        {
            Kullancs2Parameters c = new Kullancs2Parameters();

            c.DictParameters = new Dictionary<string, AParameter>();

            foreach (AParameter ap in this.DictParameters.Values)
            {
                c.DictParameters.Add(ap.DBName, ap.Copy());
            }

            c.ListAzonosErtekuParameterek = new List<AParameter>();

            foreach (AParameter ap in this.ListAzonosErtekuParameterek)
            {
                // Re-links each list entry to the matching clone so the copy shares no parameter
                // objects with the source.
                c.ListAzonosErtekuParameterek.Add(c.DictParameters[ap.DBName]);
            }
            c.Verzio = this.Verzio;

            return c;
        }

        /// <summary>
        /// Full packet length: 2 for Verzio, plus the GetSize of every parameter, less SIZE_DIFF;
        /// ToBytes uses it as the MemoryStream's initial capacity.
        /// </summary>
        public override int GetSize()
        {
            int ret = 2;

            foreach (AParameter ap in DictParameters.Values)
            {
                ret += ap.GetSize();
            }

            // 7el kell csökkenteni, mert a flag önmagában 7 bájt a nem bitek változóban
            return ret - SIZE_DIFF;
        }

        /// <summary>
        /// Minimum length FromBytes accepts: 2 plus the GetSize of the first 33 parameters the
        /// dictionary enumerates, less SIZE_DIFF. Because i is tested after adding, the 33rd size
        /// is included before the break; a dictionary with fewer entries simply sums them all.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int ret = 2;
            int i = 1;

            foreach (AParameter ap in DictParameters.Values)
            {
                ret += ap.GetSize();

                if (i == MIN_PARAMETER_COUNT)
                {
                    break;
                }

                i++;
            }

            // 7el kell csökkenteni, mert a flag önmagában 7 bájt a nem bitek változóban
            return ret - SIZE_DIFF;
        }

        public override byte[] ToBytes()
        {
            // The returned array is the stream's internal buffer, so its length is the stream's
            // capacity (starting at GetSize(), larger if it grew), and it may differ from the
            // number of bytes written.
            using (MemoryStream m = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(m);

                br.Write(Verzio);

                // Parameters 1 to 23 are written one after another in index order; from 24 on the
                // flags are packed below instead.
                for (int i = 1; i < 24; i++) // GSM_IP_CIM = 1  // MNG_OFF_MODE = 23
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    br.Write(ap.ToBytes());
                }

                // DISABLE_* values become bits 0 to 6 of one byte, ORed in after shifting, so each
                // must be 0 or 1. Example: DISABLE_GSENSOR=1 and DISABLE_GPS=1 give 1 | 16 = 17.
                byte tempByte1 = 0;
                tempByte1 |= (byte)((ParameterNumber)this[Kullancs2ParameterName.DISABLE_GSENSOR]).GetValue();
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_TEMP_W1]).GetValue()) << 1);
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_TEMP_TCN75]).GetValue()) << 2);
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_LED]).GetValue()) << 3);
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_GPS]).GetValue()) << 4);
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_SD]).GetValue()) << 5);
                tempByte1 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.DISABLE_RS485]).GetValue()) << 6);
                br.Write(tempByte1);

                // Stops at 36 because 37 (DISABLE_RS485) is already in the flag byte and 38 goes
                // into the next bit byte.
                for (int i = 30; i <= 36; i++) // MM_ID_0 = 30  // GSM_OFF_PERIOD_TIME = 36
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    br.Write(ap.ToBytes());
                }



                // MOZGAS_RIASZTAS is bit 0 and SZAKADO_SZAL_RIASZTAS (index 43) bit 1; this byte
                // precedes 39 to 42, matching the order FromBytes reads.
                byte tempByte2 = 0;
                tempByte2 |= (byte)((ParameterNumber)this[Kullancs2ParameterName.MOZGAS_RIASZTAS]).GetValue();
                tempByte2 |= (byte)((((ParameterNumber)this[Kullancs2ParameterName.SZAKADO_SZAL_RIASZTAS]).GetValue()) << 1);
                br.Write(tempByte2);

                for (int i = 39; i <= 42; i++) // MOZGAS_RIASZTAS_FENNTARTASI_IDO = 39  // GPS_VALOS_LED = 42
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    br.Write(ap.ToBytes());
                }
                // Index 43 is left out of the sequence because it already went out in the bit
                // byte.
                for (int i = 44; i <= 46; i++) // MM_POWER = 44  // MM_W1_TRESHOLD = 46
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    br.Write(ap.ToBytes());
                }

                br.Flush();

                return m.GetBuffer();
            }
        }

        /// <summary>
        /// Reads into the existing parameter objects, so any optional trailing field absent from
        /// data keeps the value it had before the call, which on a fresh instance is the
        /// constructor default.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int size = this.GetSizeFromBytes();

            // Data shorter than GetSizeFromBytes() is rejected before any parameter is changed.
            if (data.Length < size) throw new PacketException(string.Format("A csomag mérete túl kicsi. csaomg mérete: {0}, min méret: {1}", data.Length, size));


            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);

                // The read order must mirror ToBytes exactly: Verzio, 1 to 23, flag byte, 30
                // onward, alarm bit byte, then the rest.
                this.Verzio = br.ReadUInt16();

                //i: GSM_IP_CIM = 1  // MNG_OFF_MODE = 23
                for (int i = 1; i < 24; i++)
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    // Each parameter consumes exactly its own GetSizeFromBytes() bytes, so a wrong
                    // size shifts every later field.
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                // Each bit becomes the string "1" or "0" through Value; for example 17 sets
                // DISABLE_GSENSOR and DISABLE_GPS to "1" and the other five to "0".
                byte tempByte1 = br.ReadByte();
                this[Kullancs2ParameterName.DISABLE_GSENSOR].Value = (tempByte1 & (1 << 0)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_TEMP_W1].Value = (tempByte1 & (1 << 1)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_TEMP_TCN75].Value = (tempByte1 & (1 << 2)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_LED].Value = (tempByte1 & (1 << 3)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_GPS].Value = (tempByte1 & (1 << 4)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_SD].Value = (tempByte1 & (1 << 5)) > 0 ? "1" : "0";
                this[Kullancs2ParameterName.DISABLE_RS485].Value = (tempByte1 & (1 << 6)) > 0 ? "1" : "0";

                // MIN_PARAMETER_COUNT doubles as the last mandatory index, so the four MM_ID
                // values 30 to 33 are always read and everything after them is optional.
                for (int i = 30; i <= MIN_PARAMETER_COUNT; i++) // MM_ID_0 = 30  // MM_ID_3 = 33
                {
                    AParameter ap = this[(Kullancs2ParameterName)((byte)i)];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }
                // From here each field is read only if the stream still has data; a packet ending
                // right after MM_ID_3 leaves all later parameters unchanged.
                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    //felhasználói hozzáadás indexe 34.
                    AParameter ap = this[Kullancs2ParameterName.STRUKTURA_INICIALIZALAS_IDO];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }
                // Two-byte fields test Position < Length - 1, so they need two bytes left: with 2
                // left, Length-2 < Length-1 passes; with 1 left the field is skipped.
                if (br.BaseStream.Position < br.BaseStream.Length - 1)
                {
                    AParameter ap = this[Kullancs2ParameterName.GSM_ON_PERIOD_TIME];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }
                if (br.BaseStream.Position < br.BaseStream.Length - 1)
                {
                    AParameter ap = this[Kullancs2ParameterName.GSM_OFF_PERIOD_TIME];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                // Needs one remaining byte; it carries both alarm bits, in the same positions as
                // tempByte2 in ToBytes.
                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    byte tempByte = br.ReadByte();
                    this[Kullancs2ParameterName.MOZGAS_RIASZTAS].Value = (tempByte & (1 << 0)) > 0 ? "1" : "0";
                    this[Kullancs2ParameterName.SZAKADO_SZAL_RIASZTAS].Value = (tempByte & (1 << 1)) > 0 ? "1" : "0";
                }
                // Two-byte field, so it uses the same two-bytes-left test as the GSM period times.
                if (br.BaseStream.Position < br.BaseStream.Length - 1)
                {
                    AParameter ap = this[Kullancs2ParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }
                // The remaining fields are read in index order, each checked separately, so the
                // packet may end after any of them.
                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.GPS_HIBERNATE];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.MOZGAS_RIASZTAS_SMS];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.GPS_VALOS_LED];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.MM_POWER];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.MM_W1_LEVEL];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }

                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    AParameter ap = this[Kullancs2ParameterName.MM_W1_TRESHOLD];
                    ap.FromBytes(br.ReadBytes(ap.GetSizeFromBytes()));
                }
            }
            
        }
        #endregion

        

       
    }
}
