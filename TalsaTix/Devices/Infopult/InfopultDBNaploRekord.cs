/*
 * Builds one displayable log entry of an Infopult device, either from a database row or from a
 * decoded BaseLogPacket. Both routes store the raw status, error and alarm words and then decode
 * their bits into menu numbers and '●' or '◌' flag characters through the private refresh methods,
 * which must run after the raw value is set. Most fields are typed object so that a value absent
 * for a given log type stays null, and the hex-string properties turn that null into an empty
 * string. Card, message and command details are filled from a row by SetEszkozNaploSpecFromRow,
 * which the row constructor does not call, and records sort by DatumIdo through CompareTo.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.Infopult
{
    public class InfopultDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        #region Konstruktor
        public InfopultDBNaploRekord()
        {
        }

        /// <summary>
        /// Reads the status, error and alarm columns and the analog channels. Each (Int16) cast
        /// below unboxes, so the preceding setter has to leave an Int16 in the property. Card and
        /// message columns are not read here.
        /// </summary>
        public InfopultDBNaploRekord(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            // Needs a parseable DATUM_IDO value; a DBNull turns into an empty string, and
            // DateTime.Parse throws on it.
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            _refreshStatuszBitek((Int16)Allapot);
            SetHibaFromRow(dr);
            _refreshError((Int16)Hiba);
            SetRiasztasFromRow(dr);
            _refreshRiasztas((Int16)Riasztas);
            SetMMLiter1AnalogFromRow(dr);
            SetMMLiter2AnalogFromRow(dr);
            SetMMLiter1KonvertaltFromRow(dr);
            SetMMLiter2KonvertaltFromRow(dr);
            SetMMLiter3AnalogFromRow(dr);
            SetMMLiter3KonvertaltFromRow(dr);
            SetMMFordulatAnalogFromRow(dr);
            SetMMFordulatKonvertaltFromRow(dr);
        }

        /// <summary>
        /// Switches on the device's raw log code, not on the mapped LogTipus. Each case casts ILog
        /// with 'as', so an ILog of another type yields null and the member access throws. Codes
        /// not listed leave the object and string fields null.
        /// </summary>
        public InfopultDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(24, blp.LogTipus);
            switch (blp.LogTipus)
            {
                case   9:;
                    DebugPacket dp = blp.ILog as DebugPacket;
                    AdatString = dp.UzenetString;
                    break;
                case 1:
                case 2:
                case 3:
                    PacketResetLog prl = blp.ILog as PacketResetLog;
                    ParancsRekordId = prl.RekordId;
                    InicializalasFileSorszam = prl.InicializalasFileSorszam;
                    break;
                case  7:;
                    PacketDatumIdo lpdi = blp.ILog as PacketDatumIdo;
                    // Device time is converted to local time and shown in the current culture's
                    // general date and time format.
                    DateTime dt1 = lpdi.DatumIdo.ToDateTime();
                    dt1 = dt1.ToLocalTime();
                    DatumIdoPontositasString = dt1.ToString("G");
                    break;

                case 20:
                    // The two status packet versions share the first fields; only the second one
                    // fills the third analog channel and the revolution values, which otherwise
                    // stay null.
                    if (blp.ILog is InfopultFullStatusPacket)
                    {
                        InfopultFullStatusPacket ifsp = blp.ILog as InfopultFullStatusPacket;
                        Riasztas = (Int16)ifsp.Riasztas;
                        _refreshRiasztas((Int16)Riasztas);
                        Hiba = (Int16)ifsp.Error;
                        _refreshError((Int16)Hiba);
                        Allapot = ifsp.Allapot;
                        _refreshStatuszBitek((Int16)Allapot);
                        MMLiter1Analog = ifsp.MMLiter1Analog;
                        MMLiter2Analog = ifsp.MMLiter2Analog;
                        MMLiter1Konvertalt = ifsp.MMLiter1Konvertalt;
                        MMLiter2Konvertalt = ifsp.MMLiter2Konvertalt;
                    }
                    else if (blp.ILog is InfopultFullStatusPacket2)
                    {
                        InfopultFullStatusPacket2 ifsp = blp.ILog as InfopultFullStatusPacket2;
                        Riasztas = (Int16)ifsp.Riasztas;
                        _refreshRiasztas((Int16)Riasztas);
                        Hiba = (Int16)ifsp.Error;
                        _refreshError((Int16)Hiba);
                        Allapot = ifsp.Allapot;
                        _refreshStatuszBitek((Int16)Allapot);
                        MMLiter1Analog = ifsp.MMLiter1Analog;
                        MMLiter2Analog = ifsp.MMLiter2Analog;
                        MMLiter1Konvertalt = ifsp.MMLiter1Konvertalt;
                        MMLiter2Konvertalt = ifsp.MMLiter2Konvertalt;
                        MMLiter3Analog = ifsp.MMLiter3Analog;
                        MMLiter3Konvertalt = ifsp.MMLiter3Konvertalt;
                        MMFordulatAnalog = ifsp.MMFordulatAnalog;
                        MMFordulatKonvertalt = ifsp.MMFordulatKonvertalt;
                    }
                    break;
                case 102: 
                case 103:
                    PacketKartya pKartya = blp.ILog as PacketKartya;
                    KartyaSzam = pKartya.KartyaSzam;
                    KartyaSzabvany = pKartya.KartyaSzabvany;
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(pKartya.KartyaSzabvany);
                    break;
                case 81:
                    PacketMenuSelect pMenuSelect = blp.ILog as PacketMenuSelect;
                    Gomb = pMenuSelect.Key;
                    // The low nibble is Menu1 and the high nibble is Menu2, so a menu byte of 0x32
                    // gives Menu1 2 and Menu2 3.
                    Menu1 = pMenuSelect.Menu & 0x0f;
                    Menu2 = (pMenuSelect.Menu & 0xf0) >> 4;
                    break;
            }
        }
        #endregion

        #region IDBLog
        public uint Id { get; set; }

        #endregion

        #region IDatumIdo
        public DateTime DatumIdo { get; set; }

        public string DatumIdoString
        {
            // Fixed year.month.day and 24-hour time layout used for display.
            get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        #endregion

        public int LogTipus { get; set; }

        public string LogTipusString
        {
            get { return LogType.GetErtesitesTipusNev(LogTipus); }
        }

        public object Allapot { get; set; }

        /// <summary>
        /// X2 pads to at least two uppercase hex digits, so 0x0321 shows as 321 and 0x05 as 05; a
        /// null Allapot gives an empty string.
        /// </summary>
        public object AllapotHexString
        {
            get
            {
                if (Allapot != null)
                    return ((Int16)Allapot).ToString("X2");
                else
                    return ("");
            }
        }

        public object Hiba { get; set; }

        public object HibaHexString
        {
            get { if (Hiba != null) return ((Int16)Hiba).ToString("X2"); else return ""; }
        }

        public object IsRTCHiba { get; set; }

        public object IsEPROMHiba { get; set; }

        public object IsRS485Hiba { get; set; }

        public object Riasztas { get; set; }

        public object RiasztasHexString
        {
            get
            {
                if (Riasztas != null)
                    return ((Int16)Riasztas).ToString("X2");
                else
                    return ("");
            }
        }

        public object IsFekRiasztas { get; set; }

        #region StatuszBitek
        public object Menu1 { get; set; }

        public object Menu2 { get; set; }

        public object Gomb { get; set; }

        public object IsBekapcsolva { get; set; }

        public object IsRele { get; set; }
        #endregion

        public object MMLiter1Analog { get; set; }
        public object MMLiter2Analog { get; set; }
        public object MMLiter1Konvertalt { get; set; }
        public object MMLiter2Konvertalt { get; set; }
        public object MMLiter3Analog { get; set; }
        public object MMLiter3Konvertalt { get; set; }
        public object MMFordulatAnalog { get; set; }
        public object MMFordulatKonvertalt { get; set; }
        public object KartyaSzam { get; set; }
        public object KartyaSzabvany { get; set; }
        
        public string KartyaSzabvanyString { get; set; }
        
        public object ParancsRekordId { get; set; }
        
        public object InicializalasFileSorszam { get; set; }

        public string DatumIdoPontositasString { get; set; }
        
        public string AdatString { get; set; }

        public object FileSorszam { get; set; }
        
        public object Index { get; set; }

        /// <summary>
        /// Bits 0–3 are Menu1, bits 4–7 are Menu2, bit 8 is IsBekapcsolva and bit 9 is IsRele. For
        /// example, 0x0321 gives Menu1 1, Menu2 2 and both flags '●'. Flags are stored as
        /// characters for display.
        /// </summary>
        private void _refreshStatuszBitek(Int16 allapot)
        {
            Menu1 = allapot & 0x0f;
            Menu2 = (allapot & 0xf0) >> 4;
            IsBekapcsolva = ((allapot & 0x0100) > 0 ? '●' : '◌');
            IsRele = ((allapot & 0x0200) > 0 ? '●' : '◌');
        }

        /// <summary>
        /// Bit 0 is the RTC error, bit 1 EPROM and bit 2 RS485; an error byte of 0x05 sets
        /// IsRTCHiba and IsRS485Hiba to '●' and IsEPROMHiba to '◌'.
        /// </summary>
        private void _refreshError(Int16 error)
        {
            IsRTCHiba = ((error & 0x01) > 0 ? '●' : '◌');
            IsEPROMHiba = ((error & 0x02) > 0 ? '●' : '◌');
            IsRS485Hiba = ((error & 0x04) > 0 ? '●' : '◌');
        }

        /// <summary>
        /// Only bit 0 of the alarm word is decoded, into IsFekRiasztas; higher bits are visible
        /// only through RiasztasHexString.
        /// </summary>
        private void _refreshRiasztas(Int16 riasztas)
        {
            IsFekRiasztas = ((riasztas & 0x01) > 0 ? '●' : '◌');
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue(dr, "ID", (UInt32)0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws on an empty or non-numeric LOG_TIPUS, so the row must carry a
            // value.
            int lt = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = lt;
        }

        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0);
        }

        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (Int16)0);
        }

        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (Int16)0);
        }

        public void SetMMLiter1AnalogFromRow(DataRow dr)
        {
            MMLiter1Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_1");
        }

        public void SetMMLiter2AnalogFromRow(DataRow dr)
        {
            MMLiter2Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_2");
        }

        public void SetMMLiter1KonvertaltFromRow(DataRow dr)
        {
            MMLiter1Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_1_KONVERTALT");
        }

        public void SetMMLiter2KonvertaltFromRow(DataRow dr)
        {
            MMLiter2Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_2_KONVERTALT");
        }

        public void SetMMLiter3AnalogFromRow(DataRow dr)
        {
            MMLiter3Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_3");
        }

        public void SetMMLiter3KonvertaltFromRow(DataRow dr)
        {
            MMLiter3Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_3_KONVERTALT");
        }

        public void SetMMFordulatAnalogFromRow(DataRow dr)
        {
            MMFordulatAnalog = DataRowValue.GetObjectRowValue(dr, "FORDULATSZAM_1");
        }

        public void SetMMFordulatKonvertaltFromRow(DataRow dr)
        {
            MMFordulatKonvertalt = DataRowValue.GetObjectRowValue(dr, "FORDULATSZAM_1_KONVERTALT");
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZAM");
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZABVANY");
        }

        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = dr["ADAT_STRING"].ToString();
        }

        /// <summary>
        /// Fills the card number, card standard and raw data string, then decodes AdatString
        /// according to LogTipus. Its case values follow the stored LogTipus and are not
        /// interchangeable with the raw device codes used in the packet constructor.
        /// </summary>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetAdatStringFromRow(dr);

            // The standard name is looked up only when the column had a value; KartyaSzabvany goes
            // through its string form because its boxed type comes from the row.
            if (KartyaSzabvany != null) KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));

            switch (LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    // AdatString is hex text of the reset payload. Bytes 0–3 are the command
                    // record id and bytes 4–7 the initialisation file sequence number, read by
                    // BitConverter in the platform's byte order, so at least eight bytes are
                    // needed.
                    Byte[] rd = Packets.GetByteArrayFromHexText(AdatString);
                    ParancsRekordId = BitConverter.ToUInt32(rd, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(rd, 4);
                    break;
                case 7:
                    Byte[] ld = Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime mdt = new MicroDateTime();
                    // The hex payload holds a MicroDateTime, shown in local time like code 7 of
                    // the packet constructor.
                    mdt.FromBytes(ld);
                    DateTime dt1 = mdt.ToDateTime();
                    dt1 = dt1.ToLocalTime();
                    DatumIdoPontositasString = dt1.ToString("G");
                    break;
                case 528:
                    Byte[] ld1 = Packets.GetByteArrayFromHexText(AdatString);
                    // Byte 0 carries the menu nibbles as in code 81 of the packet constructor, and
                    // byte 1 carries the key, so at least two bytes are required.
                    Menu1 = ld1[0] & 0x0f;
                    Menu2 = (ld1[0] & 0xf0) >> 4;
                    Gomb = ld1[1];
                    break;
            }
        }

        /// <summary>
        /// Orders records by DatumIdo ascending. obj must be an InfopultDBNaploRekord, because a
        /// null from the 'as' cast makes the comparison throw.
        /// </summary>
        public int CompareTo(object obj)
        {
            InfopultDBNaploRekord dbnr = obj as InfopultDBNaploRekord;
            if (DatumIdo < dbnr.DatumIdo)return -1;
            else if (DatumIdo == dbnr.DatumIdo)return 0;
            else return 1;
        }
    }
}
