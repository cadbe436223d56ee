/*
 * Represents one reader log entry for display and sorting, built either from a database row or
 * from a received BaseLogPacket. The packet path switches on the log type, casts the packet's ILog
 * payload to the class that type carries and copies its values into flat properties. The row path
 * reads the common columns, and SetEszkozNaploSpecFromRow adds card data and decodes the hex
 * ADAT_STRING for some log types. Status and error words become boolean flags only when the
 * matching _refresh method is called after the word is set. CompareTo orders entries by DatumIdo.
 */
using System;
using System.Data;

using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Classes;

using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4DBNaploRekord
        : EntityBase
        ,IComparable
        ,IDBLog
        ,IDatumIdo
    {
        #region Constructors
        public RFIDReader4DBNaploRekord() { }

        public RFIDReader4DBNaploRekord(DataRow dr) : this()
        {
            // This constructor leaves the card fields and AdatString unset;
            // SetEszkozNaploSpecFromRow fills them for rows that carry them.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);

            // Status
            SetAllapotFromRow(dr);
            // Each _refresh call must follow its Set call, because the flags are computed from the
            // current word and are not updated when the word changes later.
            _refreshAllapot();

            // Error
            SetHibaFromRow(dr);
            _refreshError();

            SetRiasztasFromRow(dr);
            _refreshRiasztas();
        }

        public RFIDReader4DBNaploRekord(BaseLogPacket blp) : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(34, blp.LogTipus);
            // Each case casts with as, so an ILog whose type does not match the log type gives
            // null, and the next member access throws NullReferenceException.
            switch (blp.LogTipus)
            {
                // Debug packet
                //
                case 9:
                    DebugPacket dp = blp.ILog as DebugPacket;
                    AdatString = dp.UzenetString;
                    break;

                case 1:
                case 2:
                case 3:
                    // InitComplete, ParamsChanged, PowerOn
                    //
                    PacketResetLog lp = blp.ILog as PacketResetLog;
                    ParancsRekordId = lp.RekordId;
                    InicializalasFileSorszam = lp.InicializalasFileSorszam;
                    break;

                case 7:
                    PacketDatumIdo pdi = blp.ILog as PacketDatumIdo;
                    System.DateTime dtPontositas = pdi.DatumIdo.ToDateTime();
                    // This path converts to local time before formatting, while
                    // SetEszkozNaploSpecFromRow formats the decoded time as it is.
                    dtPontositas = dtPontositas.ToLocalTime();
                    DatumIdoPontositasString = dtPontositas.ToString("G");
                    break;
                
                case 20:
                    RFIDReader4FullStatusPacket fs = blp.ILog as RFIDReader4FullStatusPacket;

                    Riasztas = fs.Riasztas;
                    _refreshRiasztas();

                    // Error
                    Hiba = fs.Error;
                    _refreshError();

                    // Status
                    Allapot = fs.Allapot;
                    _refreshAllapot();
                    break;

                case 100:
                case 101:
                case 102:
                case 110:
                case 120:
                case 125:
                    PacketKartyaSzam pks = blp.ILog as PacketKartyaSzam;
                    // Only cards whose standard equals the MIFARE code keep 56 bits of number;
                    // GetKartyaSzam cuts all others to 32 bits.
                    KartyaSzam = pks.GetKartyaSzam(DBKartya.MIFARE.Tipus);
                    KartyaSzabvany = pks.GetKartyaSzabvany();
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                    break;
            }
        }

        #endregion
        #region Properties
        public uint Id { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString
        {
            get
            {
                return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
        public int LogTipus { get; set; }
        public string LogTipusString
        {
            get
            {
                return LogType.GetErtesitesTipusNev(LogTipus);
            }
        }
        public short Allapot { get; set; }
        public string AllapotHexString
        {
            get
            {
                // X2 pads to at least two hex digits: 0x0123 shows as 123, and a negative short
                // prints all four digits, so -1 shows as FFFF.
                return Allapot.ToString("X2");
            }
        }
        /// <summary>
        /// Bits 0-7 map in order to Led1, Led2, Zummer, Rele, In1, In2, Out1 and Out2; for example,
        /// Allapot 0x0005 sets only IsLed1 and IsZummer.
        /// </summary>
        private void _refreshAllapot()
        {
            IsLed1 = (Allapot & (short)0x0001) > 0;
            IsLed2 = (Allapot & (short)0x0002) > 0;
            IsZummer = (Allapot & (short)0x0004) > 0;
            IsRele = (Allapot & (short)0x0008) > 0;
            IsIn1 = (Allapot & (short)0x0010) > 0;
            IsIn2 = (Allapot & (short)0x0020) > 0;
            IsOut1 = (Allapot & (short)0x0040) > 0;
            IsOut2 = (Allapot & (short)0x0080) > 0;
        }
        public bool IsLed1 { get; set; }
        public bool IsLed2 { get; set; }
        public bool IsZummer { get; set; }
        public bool IsRele { get; set; }
        public bool IsIn1 { get; set; }
        public bool IsIn2 { get; set; }
        public bool IsOut1 { get; set; }
        public bool IsOut2 { get; set; }

        public short Hiba { get; set; }
        public string HibaHexString
        {
            get
            {
                return Hiba.ToString("X2");
            }
        }
        private void _refreshError()
        {
            // Bit 0 is the RTC flag and bit 1 the flash flag; Hiba 0x0003 sets both, and higher
            // bits are ignored.
            IsRTCHiba = (Hiba & (short)0x0001) > 0;
            IsFlashHiba = (Hiba & (short)0x0002) > 0;
        }
        public bool IsRTCHiba { get; set; }
        public bool IsFlashHiba { get; set; }

        public short Riasztas { get; set; }
        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }
        private void _refreshRiasztas()
        {
        }

        public long KartyaSzam { get; set; }
        public short KartyaSzabvany { get; set; }
        public string KartyaSzabvanyString { get; set; }
        public uint ParancsRekordId { get; set; }
        public uint InicializalasFileSorszam { get; set; }
        public string DatumIdoPontositasString
        {
            get;
            set;
        }
        public string AdatString { get; set; }

        public long FileSorszam { get; set; }
        public int Index { get; set; }

        #endregion
        #region Method
        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue<uint>(dr, "ID", 0);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parsed with the current culture; a DBNull column becomes an empty string, which
            // makes Parse throw FormatException.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetLogTipusFromRow(DataRow dr)
        {
            // A DBNull or non-numeric LOG_TIPUS throws FormatException here.
            int p = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = p;
        }
        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = DataRowValue.GetRowValue<short>(dr, "STATUSZ_BITEK", 0);
        }
        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = DataRowValue.GetRowValue<short>(dr, "HIBA_BYTE", 0);
        }
        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = DataRowValue.GetRowValue<short>(dr, "RIASZTAS_BITEK", 0);
        }
        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue<long>(dr, "KARTYA_SZAM", 0);
        }
        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue<short>(dr, "KARTYA_SZABVANY", 0);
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

            // The int.Parse round trip only widens the short KartyaSzabvany to int.
            KartyaSzabvanyString = TalsaTix.DatabaseManager.Entities.DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));
            switch (LogTipus)
            {
                // InitComplete, ParamsChanged, PowerOn
                case 1:
                case 2:
                case 3:
                    byte[] data = Packets.GetByteArrayFromHexText(AdatString);
                    // Uses the same 8-byte layout as PacketResetLog: bytes 0-3 hold the record id
                    // and bytes 4-7 the file number. Fewer than 8 decoded bytes make ToUInt32
                    // throw.
                    ParancsRekordId = BitConverter.ToUInt32(data, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(data, 4);
                    break;

                case 7:
                    byte[] data_dtp = Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime mdtp = new MicroDateTime();
                    mdtp.FromBytes(data_dtp);
                    DatumIdoPontositasString = mdtp.ToDateTime().ToString("G");
                    break;

                default:
                    break;
            }
        }
        public int CompareTo(object obj)
        {
            RFIDReader4DBNaploRekord that = obj as RFIDReader4DBNaploRekord;
            // obj must be an RFIDReader4DBNaploRekord. Anything else, including null, makes that
            // null, and the comparison throws NullReferenceException.
            if (this.DatumIdo < that.DatumIdo)
                return -1;
            else if (this.DatumIdo == that.DatumIdo)
                return 0;
            else
                return 1;
        }
        #endregion
    }
}
