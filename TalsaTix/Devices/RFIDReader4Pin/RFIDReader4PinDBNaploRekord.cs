/*
 * Represents one log entry of the reader, filled either from a database row or from a received
 * BaseLogPacket, and exposes its fields plus text forms for display. Status, error and alarm words
 * are stored as raw numbers. The private refresh methods expand the status and error words into
 * individual flags, so each is called right after its word changes. The packet constructor copies
 * the fields that match the log type from the nested packet, while SetEszkozNaploSpecFromRow
 * rebuilds them from stored columns and the hex text in ADAT_STRING. CompareTo orders entries by
 * DatumIdo.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using System.Data;
using TalsaTix.Devices.RFIDReader4Pin;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class RFIDReader4PinDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        public RFIDReader4PinDBNaploRekord()
            :base()
        {
        }

        /// <summary>
        /// DATUM_IDO and LOG_TIPUS must hold parseable text. Each raw word is read before its flags
        /// are refreshed, because the refresh methods work on the current property value.
        /// </summary>
        public RFIDReader4PinDBNaploRekord(DataRow dr)
            :this()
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

        public RFIDReader4PinDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // Maps the packet's generic log type to the device-specific one with the fixed
            // argument 34. The switch below still works on the generic type.
            LogTipus = LogType.GetEszkozLogTipus(34, blp.LogTipus);

            // Each branch casts blp.ILog with "as" to the packet type it expects, which yields
            // null when the payload is of another type.
            switch (blp.LogTipus)
            {
                case LogType.GenericLogType.Debug:
                    DebugPacket debugPacket = blp.ILog as DebugPacket;
                    AdatString = debugPacket.UzenetString;
                    break;
                case LogType.GenericLogType.ParamReset:
                case LogType.GenericLogType.ParamWriteAndReset:
                case LogType.GenericLogType.NaploTorles:
                    PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                    ParancsRekordId = packetResetLog.RekordId;
                    InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    break;
                case LogType.GenericLogType.ISORTC:
                    PacketDatumIdo packetDatumIdo = blp.ILog as PacketDatumIdo;
                    DateTime dt = packetDatumIdo.DatumIdo.ToDateTime();
                    // The packet's time is converted to local time before it is formatted with the
                    // "G" pattern of the current culture.
                    dt = dt.ToLocalTime();
                    DatumIdoPontositasString = dt.ToString("G");
                    break;
                case LogType.GenericLogType.FullStatus:
                    RFIDReader4PinFullStatusPacket rrfsp = blp.ILog as RFIDReader4PinFullStatusPacket;
                    // Each raw word is followed by its refresh call so that the flag properties
                    // match the new value.
                    Riasztas = rrfsp.Riasztas;
                    _refreshRiasztas();
                    Hiba = rrfsp.Error;
                    _refreshError();
                    Allapot = rrfsp.Allapot;
                    _refreshAllapot();
                    break;
                case LogType.GenericLogType.ISORAZON:
                case LogType.GenericLogType.ISOUZENET:
                case LogType.GenericLogType.ISOHBT:
                case LogType.GenericLogType.ISONA:
                case LogType.GenericLogType.ISONAV:
                case LogType.GenericLogType.ISONAVK:
                    PacketKartyaSzam psz = blp.ILog as PacketKartyaSzam;
                    // Passes the MIFARE type code, so MIFARE cards keep 56 bits of the number and
                    // other cards keep 32.
                    KartyaSzam = psz.GetKartyaSzam(DBKartya.MIFARE.Tipus);
                    KartyaSzabvany = psz.GetKartyaSzabvany();
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                    break;
                default:
                    break;
            }
        }

        #region Alap adat
        public uint Id { get; set; }

        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }

        public int LogTipus { get; set; }
        public string LogTipusString { get { return LogType.GetErtesitesTipusNev(LogTipus); } }

        public short Allapot { get; set; }

        public string AllapotHexString { get { return Allapot.ToString("X2"); } }

        public bool IsLed1 { get; set; }
        public bool IsLed2 { get; set; }
        public bool IsZummer { get; set; }
        public bool IsRele { get; set; }
        public bool IsIn1 { get; set; }
        public bool IsIn2 { get; set; }
        public bool IsOut1 { get; set; }
        public bool IsOut2 { get; set; }

        public short Hiba { get; set; }
        public string HibaHexString { get { return Hiba.ToString("X2"); } }

        public bool IsRTCHiba { get; set; }
        public bool IsFlashHiba { get; set; }

        public short Riasztas { get; set; }
        public string RiasztasHexString { get { return Riasztas.ToString("X2"); } }
        #endregion

        #region SpecificFields
        #region ISO
        public long KartyaSzam { get; set; }
        public short KartyaSzabvany { get; set; }
        public string KartyaSzabvanyString { get; set; }
        #endregion
        #region UZENET
        public string AdatString { get; set; }
        #endregion
        #region ParancsStart,
        public uint ParancsRekordId { get; set; }
        public uint InicializalasFileSorszam { get; set; }
        #endregion
        #region DateTime
        public string DatumIdoPontositasString { get; set; }
        #endregion
        #region FileNaplo
        public Int64 FileSorszam { get; set; }
        #endregion
        #endregion



        public int Index { get; set; }

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Example: Hiba 0x0003 sets both IsRTCHiba and IsFlashHiba, while 0x0002 sets only
            // IsFlashHiba.
            IsRTCHiba = (Hiba & 0x0001) > 0;
            IsFlashHiba = (Hiba & 0x0002) > 0;
        }

        private void _refreshAllapot()
        {
            // Each of the low eight bits maps to one flag. For example, Allapot 0x0019 sets
            // IsLed1, IsRele and IsIn1 and clears the rest.
            IsLed1 = (Allapot & 0x0001) > 0;
            IsLed2 = (Allapot & 0x0002) > 0;
            IsZummer = (Allapot & 0x0004) > 0;
            IsRele = (Allapot & 0x0008) > 0;
            IsIn1 = (Allapot & 0x0010) > 0;
            IsIn2 = (Allapot & 0x0020) > 0;
            IsOut1 = (Allapot & 0x0040) > 0;
            IsOut2 = (Allapot & 0x0080) > 0;
        }
        #region Set
        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue(dr, "ID", Convert.ToUInt32(0));
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse uses the current culture, so the column text must be in a format that
            // culture accepts.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws FormatException if LOG_TIPUS is empty or not numeric.
            int tipus = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = tipus;
        }

        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", Convert.ToInt16(0));
        }

        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", Convert.ToInt16(0));
        }

        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", Convert.ToInt16(0));
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", Convert.ToInt64(0));
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", Convert.ToInt16(0));
        }

        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = dr["ADAT_STRING"].ToString();
        }

        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetAdatStringFromRow(dr);

            // Converts the short to its text and back to get an int for the name lookup.
            KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));

            // Only the reset-type and RTC entries need more than the plain columns. Their values
            // are decoded from the hex in AdatString.
            switch (LogTipus)
            {
                case LogType.GenericLogType.ParamReset:
                case LogType.GenericLogType.ParamWriteAndReset:
                case LogType.GenericLogType.NaploTorles:
                    byte[] bytes = Packets.GetByteArrayFromHexText(AdatString);
                    // Uses the same layout as PacketResetLog: bytes 0-3 are the record id and
                    // bytes 4-7 the file sequence number. The hex must decode to at least 8 bytes,
                    // or BitConverter throws.
                    ParancsRekordId = BitConverter.ToUInt32(bytes, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(bytes, 4);
                    break;
                case LogType.GenericLogType.ISORTC:
                    byte[] bytes2 = Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime mdt = new MicroDateTime();
                    mdt.FromBytes(bytes2);
                    // Formatted directly with "G"; no ToLocalTime call is made on this path.
                    DatumIdoPontositasString = mdt.ToDateTime().ToString("G");
                    break;
                default:
                    break;
            }
        }
        #endregion

        public int CompareTo(object obj)
        {
            RFIDReader4PinDBNaploRekord otherRec = obj as RFIDReader4PinDBNaploRekord;
            // Only DatumIdo is compared, so entries with equal times sort as equal regardless of
            // Id.
            if(this.DatumIdo < otherRec.DatumIdo)
                return -1;
            else if (this.DatumIdo == otherRec.DatumIdo)
                return 0;
            return 1;
        }
    }
}
