/*
 * Holds one RFID reader log entry, filled either from a database row or from a decoded device log
 * packet. It exposes the raw status, error and alarm words both as hex text and as individual bit
 * flags. Every path that assigns Allapot or Hiba then calls the matching _refresh method to
 * recompute the derived booleans; setting a word through its property alone leaves the flags as
 * they were. The log type code decides which payload fields are filled. Entries compare by
 * DatumIdo, so sorting them gives chronological order.
 */
using TalsaTix.Communications;
using TalsaTix.Classes;
using System;
using System.Data;
using TalsaTix.Interfaces;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4DBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        #region constructors
        public RFIDReader4DBNaploRekord()
        {
        }
        /// <summary>
        /// Each word is assigned before its refresh call, because each refresh reads the property
        /// that was just set.
        /// </summary>
        public RFIDReader4DBNaploRekord(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            _refreshAllapot();
            SetHibaFromRow(dr);
            _refreshError();
            SetRiasztasFromRow(dr);
            _refreshRiasztas();
        }
        /// <summary>
        /// blp.LogTipus decides which concrete ILog packet type is expected and which properties
        /// are copied from it; codes not listed leave the payload properties at their defaults.
        /// </summary>
        public RFIDReader4DBNaploRekord(BaseLogPacket blp) : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(34, blp.LogTipus);
            switch (blp.LogTipus)
            {
                // Type 9 is read as a DebugPacket, and only its message text is kept.
                case 9:
                    var deb = blp.ILog as DebugPacket;
                    AdatString = deb.UzenetString;
                    break;
                // Types 1 to 3 share the PacketResetLog payload: the command record id and the
                // initialisation file number.
                case 1:
                case 2:
                case 3:
                    var plog = blp.ILog as PacketResetLog;
                    ParancsRekordId = plog.RekordId;
                    InicializalasFileSorszam = plog.InicializalasFileSorszam;
                    break;
                case 7:
                    // Type 7 converts the packet's time to DateTime, shifts it to local time, and
                    // stores it as general date-time text in the current culture.
                    var pdt = blp.ILog as PacketDatumIdo;
                    var kdt = pdt.DatumIdo.ToDateTime();
                    kdt = kdt.ToLocalTime();
                    DatumIdoPontositasString = kdt.ToString("G");
                    break;
                case 20:
                    // Type 20 copies all three status words from the full status packet and
                    // refreshes each word's flags right after assigning it.
                    var fullPacket = blp.ILog as RFIDReader4FullStatusPacket;
                    Riasztas = fullPacket.Riasztas;
                    _refreshRiasztas();
                    Hiba = fullPacket.Error;
                    _refreshError();
                    Allapot = fullPacket.Allapot;
                    _refreshAllapot();
                    break;
                case 100:
                case 101:
                case 102:
                case 110:
                case 120:
                case 125:
                    // Card event types read the card number, passing the MIFARE type code, plus
                    // the card standard and its display name.
                    var ksPacket = blp.ILog as PacketKartyaSzam;
                    KartyaSzam =  ksPacket.GetKartyaSzam(DBKartya.MIFARE.Tipus); 
                    KartyaSzabvany = ksPacket.GetKartyaSzabvany(); 
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                    break;
            }
        }
        #endregion
        #region properties
        public uint Id
        {
            get;
            set;
        }
        public DateTime DatumIdo
        {
            get;
            set;
        }
        public string DatumIdoString
        {
            get => DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
        }
        public int LogTipus
        {
            get;
            set;
        }
        public string LogTipusString
        {
            get => LogType.GetErtesitesTipusNev(LogTipus);
        }
        public Int16 Allapot
        {
            get;
            set;
        }
        public string AllapotHexString
        {
            // At least two uppercase hex digits, so Allapot 9 shows as "09".
            get => Allapot.ToString("X2");
        }
        public bool IsLed1
        {
            get;
            set;
        }
        public bool IsLed2
        {
            get;
            set;
        }
        public bool IsZummer
        {
            get;
            set;
        }
        public bool IsRele
        {
            get;
            set;
        }
        public bool IsIn1
        {
            get;
            set;
        }
        public bool IsIn2
        {
            get;
            set;
        }
        public bool IsOut1
        {
            get;
            set;
        }
        public bool IsOut2
        {
            get;
            set;
        }
        public Int16 Hiba
        {
            get;
            set;
        }
        public string HibaHexString
        {
            get => Hiba.ToString("X2");
        }
        public bool IsRTCHiba
        {
            get;
            set;
        }
        public bool IsFlashHiba
        {
            get;
            set;
        }
        public Int16 Riasztas
        {
            get;
            set;
        }
        public string RiasztasHexString
        {
            get => Riasztas.ToString("X2");
        }
        public Int64 KartyaSzam
        {
            get;
            set;
        }
        public Int16 KartyaSzabvany
        {
            get;
            set;
        }
        public string KartyaSzabvanyString
        {
            get;
            set;
        }
        public uint ParancsRekordId
        {
            get;
            set;
        }
        public uint InicializalasFileSorszam
        {
            get;
            set;
        }
        public string DatumIdoPontositasString
        {
            get;
            set;
        }
        public string AdatString
        {
            get;
            set;
        }
        public long FileSorszam
        {
            get;
            set;
        }

        public int Index { get; set; }
        #endregion
        #region private const methods
        private void _refreshRiasztas()
        {
        }
        private void _refreshError()
        {
            // Bit 0 marks an RTC fault and bit 1 a flash fault; for example, Hiba 0x03 sets both
            // flags and 0x02 sets only IsFlashHiba.
            IsRTCHiba = (Hiba & 0x01) > 0;
            IsFlashHiba = (Hiba & 0x02) > 0;
        }
        private void _refreshAllapot()
        {
            // 0x01 IsLed1, 0x02 IsLed2, 0x04 IsZummer, 0x08 IsRele, 0x10 IsIn1, 0x20 IsIn2, 0x40
            // IsOut1, 0x80 IsOut2; for example, 0x29 sets IsLed1, IsRele and IsIn2 and clears the
            // rest.
            IsLed1 = (Allapot & 0x01) > 0;
            IsLed2 = (Allapot & 0x02) > 0;
            IsZummer = (Allapot & 0x04) > 0;
            IsRele = (Allapot & 0x08) > 0;
            IsIn1 = (Allapot & 0x10) > 0;
            IsIn2 = (Allapot & 0x20) > 0;
            IsOut1 = (Allapot & 0x40) > 0;
            IsOut2 = (Allapot & 0x80) > 0;
        }
        #endregion
        #region IDBLog
        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parses the column's text with the current culture, so text that the culture cannot
            // read throws FormatException.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetLogTipusFromRow(DataRow dr)
        {
            int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = logTipus;
        }
        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
        }
        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
        }
        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
        }
        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", (long)0);
        }
        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (Int16)0);
        }
        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = dr["ADAT_STRING"].ToString();
        }
        #endregion
        #region IDevice
        /// <summary>
        /// Loads the common columns, the card columns and the raw ADAT_STRING, then decodes that
        /// hex text by log type; unlike the DataRow constructor, it does not load the status, error
        /// or alarm words.
        /// </summary>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetAdatStringFromRow(dr);
            // Widens the short standard code to int through its text form before looking up its
            // name.
            KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));
            switch (LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    // Types 1 to 3 hold eight bytes: bytes 0 to 3 are ParancsRekordId and bytes 4
                    // to 7 are InicializalasFileSorszam, in the machine's byte order; fewer than
                    // eight bytes makes BitConverter throw.
                    byte[] ba1 = Packets.GetByteArrayFromHexText(AdatString);
                    ParancsRekordId = BitConverter.ToUInt32(ba1, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(ba1, 4);
                    break;
                case 7:
                    // Type 7 decodes a MicroDateTime and formats it as general date-time text,
                    // without the local-time shift that the packet constructor applies.
                    byte[] ba2 = Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime mdt = new MicroDateTime();
                    mdt.FromBytes(ba2);
                    DatumIdoPontositasString = mdt.ToDateTime().ToString("G");
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Orders by DatumIdo only; equal timestamps compare as 0 whatever the type or id.
        /// </summary>
        public int CompareTo(object obj)
        {
            var RFIDReader4DBNaploRekord = obj as RFIDReader4DBNaploRekord;
            if (this.DatumIdo < RFIDReader4DBNaploRekord.DatumIdo)
                return -1;
            else if (this.DatumIdo == RFIDReader4DBNaploRekord.DatumIdo)
                return 0;
            else
                return 1;
        }
        #endregion
    }
}
