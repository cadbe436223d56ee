/*
 * Represents one device log entry for a Patrol unit, filled either from a database row or from a
 * decoded log packet. Three raw bit fields, Allapot, Error and Riasztas, are each expanded into
 * named boolean flags by a private refresh method, which must run after the raw value is set.
 * Several string properties format stored values for display. The packet constructor chooses which
 * fields to fill by the mapped log type, while SetEszkozNaploSpecFromRow fills card and command
 * details by decoding a hex text column. CompareTo orders records by DatumIdo.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// 
    /// </summary>
    /// <LastUpdate>2014.06.04.</LastUpdate>
    public class PatrolDBNaploRekord : EntityBase, IDBLog, IDatumIdo, IDatumIdoGPS, IComparable
    {
        /// <summary>
        /// 
        /// </summary>
        public PatrolDBNaploRekord()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public PatrolDBNaploRekord(DataRow dr)
            : this()
        {
            // Each setter reads one column; each refresh call sits right after its matching raw
            // value so the boolean flags agree with it.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            // Without this call, the status flags would stay false even when STATUSZ_BITEK has
            // bits set.
            this._refreshAllapot();
            SetHibaFromRow(dr);
            _refreshError();
            SetRiasztasFromRow(dr);
            _refreshRiasztas();
            // The remaining columns are plain values with no derived flags.
            SetGSMTereroFromRow(dr);
            SetAkkuSzintSzazalekFromRow(dr);
            SetTapfeszultsegFromRow(dr);
            SetGPSSebessegFromRow(dr);
            SetGPSMuholdakSzamaFromRow(dr);
            SetGPSSzelessegFromRow(dr);
            SetGPSHosszusagFromRow(dr);
            // Card number, card standard and the data string are not read here;
            // SetEszkozNaploSpecFromRow fills those.
            SetKilometeroraFromRow(dr);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="blp"></param>
        public PatrolDBNaploRekord(BaseLogPacket blp)
            :this()
        {

            // DatumIdo is taken from the packet envelope for every log type; the other fields
            // depend on the mapped type below.
            DatumIdo = blp.DTDatumIdo;
            // The device code in blp.LogTipus is mapped to the common log type for Patrol devices;
            // the case numbers below refer to that mapped value.
            LogTipus = LogType.GetEszkozLogTipus((int)EszkozTipus.Patrol, blp.LogTipus);
            // Types that are not listed leave every other field at its default.
            switch (LogTipus)
            {
                case 9:
                    // Each case casts blp.ILog with 'as'. If the payload is not the expected type,
                    // the cast gives null and the next member access throws
                    // NullReferenceException.
                    DebugPacket dp = blp.ILog as DebugPacket;
                    this.AdatString = dp.UzenetString;
                    break;
                case 1:
                case 2:
                case 3:
                    PacketResetLog prl = blp.ILog as PacketResetLog;
                    // These are the same two values that SetEszkozNaploSpecFromRow decodes from
                    // the first 8 bytes of ADAT_STRING for types 1-3.
                    this.ParancsRekordId = prl.RekordId;
                    this.InicializalasFileSorszam = prl.InicializalasFileSorszam;
                    break;
                case 7:
                    PacketDatumIdo pdi = blp.ILog as PacketDatumIdo;
                    DateTime dt = pdi.DatumIdo.ToDateTime();
                    // ToLocalTime treats a value whose Kind is not Local as UTC; "G" then formats
                    // it with the current culture's general date and long time pattern.
                    dt = dt.ToLocalTime();
                    this.DatumIdoPontositasString = dt.ToString("G");
                    break;      
                case 20:
                case 60:
                case 61:
                case 62:
                case 63:
                case 64:
                case 65:
                case 66:
                    // Eight log types share the full status payload, and each raw bit field is
                    // copied and immediately expanded into its flags.
                    PatrolFullStatusPacket pfsp = blp.ILog as PatrolFullStatusPacket;
                    this.Allapot = pfsp.Allapot;
                    this._refreshAllapot();
                    this.Riasztas = pfsp.Riasztas;
                    this._refreshRiasztas();
                    this.Error = pfsp.Error;
                    this._refreshError();
                    this.GSMTerero = pfsp.GSMTereroSzazalek;
                    this.AkkuSzintSzazalek = pfsp.AkkuSzintSzazalek;
                    this.Tapfeszultseg = pfsp.TapFeszultseg;
                    this.GPSSebesseg = pfsp.GPSSebessegKMH;
                    this.GPSMuholdakSzama = pfsp.GPSMuholdakSzama;
                    this.GPSSzelesseg = pfsp.GPSSzelessegDouble;
                    this.GPSHosszusag = pfsp.GPSHosszusagDouble;
                    // AkkuSzint takes the battery voltage, which is separate from the percentage
                    // stored above.
                    this.AkkuSzint = pfsp.AkkuFeszultseg;
                    break;
                case 102:
                    PacketKartyaSzam pks = blp.ILog as PacketKartyaSzam;
                    // The card number is masked by standard (56 bits for Mifare, 32 bits
                    // otherwise), and the standard byte is widened to short.
                    this.KartyaSzam = pks.GetKartyaSzam();
                    this.KartyaSzabvany = pks.GetKartyaSzabvany();
                    // The display name is looked up from the standard code just stored.
                    this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public DateTime DatumIdo { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string DatumIdoString
        { 
            get
            {
                // The digit order is fixed regardless of culture, but ':' is still replaced by the
                // current culture's time separator.
                return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            } 
        }

        /// <summary>
        /// 
        /// </summary>
        public int LogTipus { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string LogTipusString
        {
            get
            {
                // The name lookup uses the mapped LogTipus value.
                return LogType.GetErtesitesTipusNev(LogTipus);
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public short Allapot { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string AllapotHexString
        { 
            get
            {
                // At least two hex digits: Allapot 0x15 gives "15" and 5 gives "05".
                return Allapot.ToString("X2");
            } 
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsTap { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGSMTap { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGSMKapcsolat { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGPRSKapcsolat { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGPSValos { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string IsGPSValosString
        {
            get
            {
                // Reflects bit 4 of Allapot once _refreshAllapot has run.
                return IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsRFIDBekapcsolva { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsMozgas { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsWatchdogJelzes { get; set; }
        
        /// <summary>
        /// 
        /// </summary>
        public short Error { get; set; }
        
        /// <summary>
        /// 
        /// </summary>
        public string HibaHexString
        {
            get
            {
                // Same two-digit minimum hex format as AllapotHexString.
                return Error.ToString("X2");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGSzenzorHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsRTCHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsSDHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsW1HomeroHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGPSHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsGSMHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsFlashHiba { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short Riasztas { get; set; }
        
        /// <summary>
        /// 
        /// </summary>
        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsMozgasRiasztas { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsTapfeszultsegMegvaltozottRiasztas { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsHivasRiasztas { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsPanikRiasztas { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public ushort AkkuSzint { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short GSMTerero { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short AkkuSzintSzazalek { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Tapfeszultseg { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short GPSSebesseg { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short GPSMuholdakSzama { get; set; }
        
        /// <summary>
        /// 
        /// </summary>
        public double GPSSzelesseg { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string GPSSzelessegString
        {
            get
            {
                // Uses the current culture, so a decimal comma may appear, as in "47,5".
                return GPSSzelesseg.ToString();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string GPSSzelessegStringJS
        {
            get
            {
                // Replaces a decimal comma with a dot for script use, so "47,5" becomes "47.5"; a
                // string that already uses a dot passes through unchanged.
                return GPSSzelessegString.Replace(",", ".");
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public double GPSHosszusag { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string GPSHosszusagString
        {
            get
            {
                return GPSHosszusag.ToString();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string GPSHosszusagStringJS
        {
            get
            {
                // The same comma-to-dot conversion as the latitude string.
                return GPSHosszusagString.Replace(",", ".");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public long KartyaSzam { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public short KartyaSzabvany { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string KartyaSzabvanyString { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public uint ParancsRekordId { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public uint InicializalasFileSorszam { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string DatumIdoPontositasString { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string AdatString { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public long FileSorszam { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public double Kilometerora { get; set; }

        #region Riasztás

        /// <summary>
        /// 
        /// </summary>
        private void _refreshRiasztas()
        {
            // Bits 0-3 set IsMozgasRiasztas, IsTapfeszultsegMegvaltozottRiasztas, IsHivasRiasztas
            // and IsPanikRiasztas in that order; for example, Riasztas 0x09 sets only the first
            // and the last.
            IsMozgasRiasztas = ((this.Riasztas & (1 << 0)) > 0);
            IsTapfeszultsegMegvaltozottRiasztas = ((this.Riasztas & (1 << 1)) > 0);
            IsHivasRiasztas = ((this.Riasztas & (1 << 2)) > 0);
            IsPanikRiasztas = ((this.Riasztas & (1 << 3)) > 0);
        }

        #endregion

        #region Hiba

        /// <summary>
        /// 
        /// </summary>
        private void _refreshError()
        {
            // Bits 0-6 feed the seven error flags in the order written, and higher bits are
            // ignored; for example, Error 0x30 sets only IsGPSHiba and IsGSMHiba.
            IsGSzenzorHiba = ((Error & (1 << 0)) > 0);
            IsRTCHiba = ((Error & (1 << 1)) > 0);
            IsSDHiba = ((Error & (1 << 2)) > 0);
            IsW1HomeroHiba = ((Error & (1 << 3)) > 0);
            IsGPSHiba = ((Error & (1 << 4)) > 0);
            IsGSMHiba = ((Error & (1 << 5)) > 0);
            IsFlashHiba = ((Error & (1 << 6)) > 0);
        }

        #endregion

        #region Állapot

        /// <summary>
        /// 
        /// </summary>
        private void _refreshAllapot()
        {
            // Bits 0-7 feed the eight status flags in the order written, and higher bits of the
            // short are ignored; for example, Allapot 0x15 (bits 0, 2 and 4) sets IsTap,
            // IsGSMKapcsolat and IsGPSValos.
            IsTap = ((Allapot & (1 << 0)) > 0);
            IsGSMTap = ((Allapot & (1 << 1)) > 0);
            IsGSMKapcsolat = ((Allapot & (1 << 2)) > 0);
            IsGPRSKapcsolat = ((Allapot & (1 << 3)) > 0);
            IsGPSValos = ((Allapot & (1 << 4)) > 0);
            IsRFIDBekapcsolva = ((Allapot & (1 << 5)) > 0);
            IsMozgas = ((Allapot & (1 << 6)) > 0);
            IsWatchdogJelzes = ((Allapot & (1 << 7)) > 0);
        }

        #endregion

        #region From Row

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetIdFromRow(DataRow dr)
        {
            // The typed default argument (uint here) selects which form of
            // DataRowValue.GetRowValue is used and supplies the fallback value.
            Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse uses the current culture; a DBNull column turns into an empty string,
            // and Parse then throws FormatException.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws FormatException for a DBNull column (an empty string) or for
            // non-numeric text.
            int tip = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = tip;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetHibaFromRow(DataRow dr)
        {
            // Read as a short so that _refreshError can test its bits.
            Error = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetRiasztasFromRow(DataRow dr)
        {
            // Read as a short so that _refreshRiasztas can test its bits.
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetGSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue(dr, "GSM_TERERO", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetAkkuSzintSzazalekFromRow(DataRow dr)
        {
            AkkuSzintSzazalek = DataRowValue.GetRowValue(dr, "AKKU_SZINT_SZAZALEK", (short)0);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetTapfeszultsegFromRow(DataRow dr)
        {
            // The plain 0 makes the default an int, matching the int property.
            Tapfeszultseg = DataRowValue.GetRowValue(dr, "TAPFESZULTSEG", 0);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetGPSSebessegFromRow(DataRow dr)
        {
            GPSSebesseg = DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", (short)0);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetGPSMuholdakSzamaFromRow(DataRow dr)
        {
            GPSMuholdakSzama = DataRowValue.GetRowValue(dr, "GPS_MUHOLDAK_SZAMA", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            // 0.0 makes the default a double.
            GPSSzelesseg = DataRowValue.GetRowValue(dr, "GPS_SZELESSEG", 0.0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            GPSHosszusag = DataRowValue.GetRowValue(dr, "GPS_HOSSZUSAG", 0.0);
        }

        /// <summary>
        /// Méterben tárolt értéket tárol a Kilometer-órában
        /// </summary>
        /// <param name="dr"></param>
        public void SetKilometeroraFromRow(DataRow dr)
        {
            // A DBNull value is skipped, which leaves Kilometerora unchanged (0 on a new record).
            if (dr["KILOMETERORA"] is DBNull == false)
            {
                uint kmMMO = DataRowValue.GetRowValue(dr, "KILOMETERORA", (uint)0);
                // Dividing by 1000.0 is floating-point division, so 12345 metres becomes 12.345
                // km; dividing by the integer 1000 would truncate the result to 12.
                Kilometerora = (double)(kmMMO / 1000.0);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetKartyaSzamFromRow(DataRow dr)
        {
            // Read with a uint default and stored in the long property.
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", (uint)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            // The standard code that SetEszkozNaploSpecFromRow turns into a display name.
            KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (short)0);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetAdatStringFromRow(DataRow dr)
        {
            // A DBNull value converts to an empty string here, which then decodes to no bytes in
            // the cases below.
            this.AdatString = dr["ADAT_STRING"].ToString();
        }

        #endregion
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            // An alternative fill path for card and command entries; status bit fields and GPS
            // values are not read here.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetAdatStringFromRow(dr);
            // This lookup must come after SetKartyaSzabvanyFromRow, which supplies the code.
            KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev((int)KartyaSzabvany);

            // Only types 1-3 and 7 decode ADAT_STRING further; every other type keeps it only as
            // text.
            switch (LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    // ADAT_STRING holds hex text. With fewer than 8 decoded bytes,
                    // BitConverter.ToUInt32 throws. On a little-endian machine, the bytes 05 00 00
                    // 00 02 00 00 00 give ParancsRekordId 5 and InicializalasFileSorszam 2.
                    byte[] offPattern = Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                    ParancsRekordId = BitConverter.ToUInt32(offPattern, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(offPattern, 4);
                    break;
                case 7:
                    byte[] rtcData = Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                    // The decoded bytes are parsed as a MicroDateTime and formatted as in the
                    // packet constructor's type 7 case, so both paths produce the same text.
                    MicroDateTime dateTimeRTC = new MicroDateTime();
                    dateTimeRTC.FromBytes(rtcData);
                    DateTime dt = dateTimeRTC.ToDateTime();
                    dt = dt.ToLocalTime();
                    this.DatumIdoPontositasString = dt.ToString("G");
                    break;
            }
        }

        /// <summary>
        /// DatumIdo szerint
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // obj must be a PatrolDBNaploRekord; any other value, including null, leaves data
            // null, and the comparison throws NullReferenceException.
            PatrolDBNaploRekord data = obj as PatrolDBNaploRekord;

            // An earlier DatumIdo sorts first, and equal timestamps compare as 0 whatever the
            // other fields hold.
            if (this.DatumIdo < data.DatumIdo)
                return -1;
            else if (this.DatumIdo == data.DatumIdo)
                return 0;
            else
                return 1;
        }
    }
}
