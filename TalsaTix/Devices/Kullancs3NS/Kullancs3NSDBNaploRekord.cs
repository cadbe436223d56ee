/*
 * Holds one device log entry for display, filled either from a database row or from a decoded
 * device log packet. Both paths store the same fields, so a record looks the same whichever source
 * built it. Most values are typed as object so they can hold a raw row value or a status glyph.
 * The error byte and the alarm byte are expanded into per-bit '●' (set) or '◌' (clear) marks.
 * SetEszkozNaploSpecFromRow reads a different set of columns and decodes a hex-encoded payload for
 * some log types. CompareTo orders records by timestamp.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class Kullancs3NSDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        public Kullancs3NSDBNaploRekord()
        {
        }

        /// <summary>
        /// Builds a record from a status-style row: id, time, type, error byte, power, link and GPS
        /// flags, inputs, and measurements. The alarm bits and the card fields are not read here.
        /// </summary>
        public Kullancs3NSDBNaploRekord(DataRow dr)
            : this()
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);
            this.SetHibaFromRow(dr);
            // Must follow SetHibaFromRow: the cast unboxes the short that call stored in Hiba, and
            // the resulting bits set the seven error marks.
            this._refreshError((short)this.Hiba);
            this.SetTapFromRow(dr);
            this.SetGSMBekapcsolvaFromRow(dr);
            this.SetGSMKapcsolatAktivFromRow(dr);
            this.SetGPRSKapcsolatAktivFromRow(dr);
            this.SetGPSValosFromRow(dr);
            this.SetIn11FromRow(dr);
            this.SetIn10FromRow(dr);
            this.SetIn02FromRow(dr);
            this.SetGSMTereroFromRow(dr);
            this.SetAkkuSzintSzazalekFromRow(dr);
            this.SetTapfeszultsegFromRow(dr);
            this.SetGPSSebessegFromRow(dr);
            this.SetGPSMuholdakSzamaFromRow(dr);
            this.SetGPSSzelessegFromRow(dr);
            this.SetGPSHosszusagFromRow(dr);
            this.SetKilometeroraFromRow(dr);
        }

        /// <summary>
        /// Builds a record from a received log packet. The timestamp and type are always copied.
        /// Which other fields get filled depends on the resolved type, and each case casts ILog to
        /// the packet class it expects.
        /// </summary>
        public Kullancs3NSDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            this.DatumIdo = blp.DTDatumIdo;
            // The raw packet type is mapped to a display log type first, so the switch below works
            // on mapped values, not on blp.LogTipus.
            this.LogTipus = LogType.GetEszkozLogTipus(17, blp.LogTipus);

            switch (this.LogTipus)
            {
                case 9:
                    {
                        // A cast with as yields null when ILog is some other type, so this case
                        // relies on the mapping producing 9 only for debug packets.
                        var packet = blp.ILog as DebugPacket;
                        this.AdatString = packet.UzenetString;
                        break;
                    }

                case 1:
                case 2:
                case 3:
                    {
                        // Types 1, 2 and 3 share one payload: a command record id and an
                        // initialization file sequence number.
                        var packet = blp.ILog as PacketResetLog;

                        this.ParancsRekordId = packet.RekordId;
                        this.InicializalasFileSorszam = packet.InicializalasFileSorszam;

                        break;
                    }

                case 7:
                    {
                        var packet = blp.ILog as PacketDatumIdo;

                        // ToLocalTime converts the device time before it is formatted with "G",
                        // the culture's short date and long time pattern. The row path in
                        // SetEszkozNaploSpecFromRow does the same, so both show identical text.
                        DateTime dt = packet.DatumIdo.ToDateTime();
                        dt = dt.ToLocalTime();
                        this.DatumIdoPontositasString = dt.ToString("G");

                        break;
                    }

                case 20:
                    {
                        var packet = blp.ILog as Kullancs3NSFullStatusPacket;

                        // The raw alarm byte is kept in Riasztas and also expanded into three
                        // marks.
                        this.Riasztas = packet.Riasztas;
                        this._refreshRiasztas(packet.Riasztas);

                        // Bits are taken straight from packet.Error, so this call does not depend
                        // on Hiba being set first.
                        this._refreshError(packet.Error);
                        this.Hiba = packet.Error;
                        // StaticFromBool converts each boolean the same way the row path does, so
                        // flags from packets and from rows display alike.
                        this.IsTap = DBEszkozNaploAdat.StaticFromBool(packet.IsTap);
                        this.IsGSMBekapcsolva = DBEszkozNaploAdat.StaticFromBool(packet.IsGSMTap);
                        this.IsGSMKapcsolatAktiv = DBEszkozNaploAdat.StaticFromBool(packet.IsGSMKapcsolat);
                        this.IsGPRSKapcsolatAktiv = DBEszkozNaploAdat.StaticFromBool(packet.IsGPRSKapcsolat);
                        this.IsGPSValos = DBEszkozNaploAdat.StaticFromBool(packet.IsGPSValos);
                        this.IsIn11 = DBEszkozNaploAdat.StaticFromBool(packet.In11);
                        this.IsIn10 = DBEszkozNaploAdat.StaticFromBool(packet.In10);
                        this.IsIn02 = DBEszkozNaploAdat.StaticFromBool(packet.In02);
                        this.GSMTerero = packet.GSMTereroSzazalek;
                        this.AkkuSzintSzazalek = packet.AkkuSzintSzazalek;
                        this.Tapfeszultseg = packet.TapFeszultseg;
                        this.GPSSebesseg = packet.GPSSebessegKMH;
                        this.GPSMuholdakSzama = packet.GPSMuholdakSzama;
                        this.GPSSzelesseg = packet.GPSSzelessegDouble;
                        this.GPSHosszusag = packet.GPSHosszusagDouble;
                        // AkkuSzint receives the battery voltage, while AkkuSzintSzazalek holds
                        // the percentage.
                        this.AkkuSzint = packet.AkkuFeszultseg;

                        break;
                    }

                case 102:
                    {
                        var packet = blp.ILog as PacketKartya;

                        this.KartyaSzam = packet.KartyaSzam;
                        this.KartyaSzabvany = packet.KartyaSzabvany;
                        // The card standard is kept both as its raw value and as the name looked
                        // up from it.
                        this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(packet.KartyaSzabvany);

                        break;
                    }

                // Any other type keeps only the timestamp and log type set above; every other
                // property stays null.
                default:
                    break;
            }
        }

        #region User Id

        uint _Id; public uint Id
        {
            set { this._Id = value; }
            get { return this._Id; }
        }

        #endregion

        #region User DatumIdo

        DateTime _DatumIdo; public DateTime DatumIdo
        {
            set { this._DatumIdo = value; }
            get { return this._DatumIdo; }
        }
        /// <summary>
        /// Fixed format with dots between date parts and a 24-hour clock, independent of the
        /// current culture.
        /// </summary>
        public string DatumIdoString
        {
            get { return this.DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        #endregion

        #region User LogTipus

        int _LogTipus; public int LogTipus
        {
            set { this._LogTipus = value; }
            get { return this._LogTipus; }
        }
        public string LogTipusString
        {
            // The display name is looked up from the mapped log type.
            get { return LogType.GetErtesitesTipusNev(this.LogTipus); }
        }

        #endregion

        #region User Hiba

        /// <summary>
        /// The raw error value, boxed as whichever integer type the source supplied.
        /// </summary>
        object _Hiba; public object Hiba
        {
            set { this._Hiba = value; }
            get { return this._Hiba; }
        }

        /// <summary>
        /// The seven error marks below hold a char, '●' or '◌', written only by _refreshError.
        /// </summary>
        object _IsGSzenzorHiba; public object IsGSzenzorHiba
        {
            set { this._IsGSzenzorHiba = value; }
            get { return this._IsGSzenzorHiba; }
        }
        object _IsRTCHiba; public object IsRTCHiba
        {
            set { this._IsRTCHiba = value; }
            get { return this._IsRTCHiba; }
        }
        object _IsSDHiba; public object IsSDHiba
        {
            set { this._IsSDHiba = value; }
            get { return this._IsSDHiba; }
        }
        object _IsCANHiba; public object IsCANHiba
        {
            set { this._IsCANHiba = value; }
            get { return this._IsCANHiba; }
        }
        object _IsGPSHiba; public object IsGPSHiba
        {
            set { this._IsGPSHiba = value; }
            get { return this._IsGPSHiba; }
        }
        object _IsGSMHiba; public object IsGSMHiba
        {
            set { this._IsGSMHiba = value; }
            get { return this._IsGSMHiba; }
        }
        object _IsFlashHiba; public object IsFlashHiba
        {
            set { this._IsFlashHiba = value; }
            get { return this._IsFlashHiba; }
        }

        #endregion

        #region User Riasztas

        /// <summary>
        /// The raw alarm byte. It is set only in the packet path; the row path leaves it null.
        /// </summary>
        object _Riasztas; public object Riasztas
        {
            set { this._Riasztas = value; }
            get { return this._Riasztas; }
        }

        /// <summary>
        /// The three alarm marks are written only by _refreshRiasztas.
        /// </summary>
        object _IsMozgasRiasztas; public object IsMozgasRiasztas
        {
            set { this._IsMozgasRiasztas = value; }
            get { return this._IsMozgasRiasztas; }
        }
        object _IsTapfeszultsegMegvaltozottRiasztas; public object IsTapfeszultsegMegvaltozottRiasztas
        {
            set { this._IsTapfeszultsegMegvaltozottRiasztas = value; }
            get { return this._IsTapfeszultsegMegvaltozottRiasztas; }
        }
        object _IsHivasRiasztas; public object IsHivasRiasztas
        {
            set { this._IsHivasRiasztas = value; }
            get { return this._IsHivasRiasztas; }
        }

        #endregion

        #region User AkkuSzint

        object _AkkuSzint; public object AkkuSzint
        {
            set { this._AkkuSzint = value; }
            get { return this._AkkuSzint; }
        }

        #endregion

        #region User IsTap

        object _IsTap; public object IsTap
        {
            set { this._IsTap = value; }
            get { return this._IsTap; }
        }

        #endregion

        #region User IsGSMBekapcsolva

        object _IsGSMBekapcsolva; public object IsGSMBekapcsolva
        {
            set { this._IsGSMBekapcsolva = value; }
            get { return this._IsGSMBekapcsolva; }
        }

        #endregion

        #region User IsGSMKapcsolatAktiv

        object _IsGSMKapcsolatAktiv; public object IsGSMKapcsolatAktiv
        {
            set { this._IsGSMKapcsolatAktiv = value; }
            get { return this._IsGSMKapcsolatAktiv; }
        }

        #endregion

        #region User IsGPRSKapcsolatAktiv

        object _IsGPRSKapcsolatAktiv; public object IsGPRSKapcsolatAktiv
        {
            set { this._IsGPRSKapcsolatAktiv = value; }
            get { return this._IsGPRSKapcsolatAktiv; }
        }

        #endregion

        #region User IsGPSValos

        object _IsGPSValos; public object IsGPSValos
        {
            set { this._IsGPSValos = value; }
            get { return this._IsGPSValos; }
        }

        #endregion

        #region User IsIn11

        object _IsIn11; public object IsIn11
        {
            set { this._IsIn11 = value; }
            get { return this._IsIn11; }
        }

        #endregion

        #region User IsIn10

        object _IsIn10; public object IsIn10
        {
            set { this._IsIn10 = value; }
            get { return this._IsIn10; }
        }

        #endregion

        #region User IsIn02

        object _IsIn02; public object IsIn02
        {
            set { this._IsIn02 = value; }
            get { return this._IsIn02; }
        }

        #endregion

        #region User GSMTerero

        object _GSMTerero; public object GSMTerero
        {
            set { this._GSMTerero = value; }
            get { return this._GSMTerero; }
        }

        #endregion

        #region User AkkuSzintSzazalek

        object _AkkuSzintSzazalek; public object AkkuSzintSzazalek
        {
            set { this._AkkuSzintSzazalek = value; }
            get { return this._AkkuSzintSzazalek; }
        }

        #endregion

        #region User Tapfeszultseg

        object _Tapfeszultseg; public object Tapfeszultseg
        {
            set { this._Tapfeszultseg = value; }
            get { return this._Tapfeszultseg; }
        }

        #endregion

        #region User GPSSebesseg

        object _GPSSebesseg; public object GPSSebesseg
        {
            set { this._GPSSebesseg = value; }
            get { return this._GPSSebesseg; }
        }

        #endregion

        #region User GPSMuholdakSzama

        object _GPSMuholdakSzama; public object GPSMuholdakSzama
        {
            set { this._GPSMuholdakSzama = value; }
            get { return this._GPSMuholdakSzama; }
        }

        #endregion

        #region User GPSSzelesseg

        object _GPSSzelesseg; public object GPSSzelesseg
        {
            set { this._GPSSzelesseg = value; }
            get { return this._GPSSzelesseg; }
        }

        #endregion

        #region User GPSHosszusag

        object _GPSHosszusag; public object GPSHosszusag
        {
            set { this._GPSHosszusag = value; }
            get { return this._GPSHosszusag; }
        }

        #endregion

        #region User KartyaSzam

        object _KartyaSzam; public object KartyaSzam
        {
            set { this._KartyaSzam = value; }
            get { return this._KartyaSzam; }
        }

        #endregion

        #region User KartyaSzabvany

        object _KartyaSzabvany; public object KartyaSzabvany
        {
            set { this._KartyaSzabvany = value; }
            get { return this._KartyaSzabvany; }
        }

        string _KartyaSzabvanyString; public string KartyaSzabvanyString
        {
            set { this._KartyaSzabvanyString = value; }
            get { return this._KartyaSzabvanyString; }
        }

        #endregion

        #region User ParancsRekordId

        object _ParancsRekordId; public object ParancsRekordId
        {
            set { this._ParancsRekordId = value; }
            get { return this._ParancsRekordId; }
        }

        #endregion

        #region User InicializalasFileSorszam

        object _InicializalasFileSorszam; public object InicializalasFileSorszam
        {
            set { this._InicializalasFileSorszam = value; }
            get { return this._InicializalasFileSorszam; }
        }

        #endregion

        #region User DatumIdoPontositasString

        string _DatumIdoPontositasString; public string DatumIdoPontositasString
        {
            set { this._DatumIdoPontositasString = value; }
            get { return this._DatumIdoPontositasString; }
        }

        #endregion

        #region User AdatString

        string _AdatString; public string AdatString
        {
            set { this._AdatString = value; }
            get { return this._AdatString; }
        }

        #endregion

        #region User FileSorszam

        /// <summary>
        /// FileSorszam and Index are never assigned by the code in this class.
        /// </summary>
        object _FileSorszam; public object FileSorszam
        {
            set { this._FileSorszam = value; }
            get { return this._FileSorszam; }
        }

        #endregion

        #region User Index

        object _Index; public object Index
        {
            set { this._Index = value; }
            get { return this._Index; }
        }

        #endregion

        #region User Kilometerora

        /// <summary>
        /// Set in kilometres by SetKilometeroraFromRow; the packet constructor does not set it.
        /// </summary>
        object _Kilometerora; public object Kilometerora
        {
            set { this._Kilometerora = value; }
            get { return this._Kilometerora; }
        }

        #endregion

        /// <summary>
        /// Tests bits 0 to 6, one mark per bit. For example error 0x12 sets the RTC (0x02) and GPS
        /// (0x10) marks to '●' and the other five to '◌'. Bits above 0x40 are ignored.
        /// </summary>
        void _refreshError(short error)
        {
            if ((error & 0x01) > 0) { this.IsGSzenzorHiba = '●'; } else { this.IsGSzenzorHiba = '◌'; }

            if ((error & 0x02) > 0) { this.IsRTCHiba = '●'; } else { this.IsRTCHiba = '◌'; }

            if ((error & 0x04) > 0) { this.IsSDHiba = '●'; } else { this.IsSDHiba = '◌'; }

            if ((error & 0x08) > 0) { this.IsCANHiba = '●'; } else { this.IsCANHiba = '◌'; }

            if ((error & 0x10) > 0) { this.IsGPSHiba = '●'; } else { this.IsGPSHiba = '◌'; }

            if ((error & 0x20) > 0) { this.IsGSMHiba = '●'; } else { this.IsGSMHiba = '◌'; }

            if ((error & 0x40) > 0) { this.IsFlashHiba = '●'; } else { this.IsFlashHiba = '◌'; }
        }

        /// <summary>
        /// Tests the low three bits: 0x01 movement, 0x02 supply voltage changed, 0x04 call.
        /// Example: 0x05 marks movement and call as '●' and the voltage alarm as '◌'.
        /// </summary>
        void _refreshRiasztas(byte riasztas)
        {
            if ((riasztas & 0x01) > 0) { this.IsMozgasRiasztas = '●'; } else { this.IsMozgasRiasztas = '◌'; }

            if ((riasztas & 0x02) > 0) { this.IsTapfeszultsegMegvaltozottRiasztas = '●'; } else { this.IsTapfeszultsegMegvaltozottRiasztas = '◌'; }

            if ((riasztas & 0x04) > 0) { this.IsHivasRiasztas = '●'; } else { this.IsHivasRiasztas = '◌'; }
        }

        public void SetIdFromRow(DataRow dr)
        {
            // Falls back to 0 through the default argument of GetRowValue.
            this.Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // The column is turned into text and parsed with the current culture, so the stored
            // text must be in a format that culture accepts.
            this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws FormatException when the column text is not an integer.
            int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
            this.LogTipus = logTipus;
        }
        public void SetHibaFromRow(DataRow dr)
        {
            // The (short)0 default fixes the boxed type as short, which the cast in the row
            // constructor depends on.
            this.Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
        }
        public void SetTapFromRow(DataRow dr)
        {
            // The nullable-bool row value goes through the same StaticFromBool conversion as the
            // packet path.
            this.IsTap = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "TAP"));
        }
        public void SetGSMBekapcsolvaFromRow(DataRow dr)
        {
            this.IsGSMBekapcsolva = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "GSM_BEKAPCSOLVA"));
        }
        public void SetGSMKapcsolatAktivFromRow(DataRow dr)
        {
            this.IsGSMKapcsolatAktiv = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "GSM_KAPCSOLAT_AKTIV"));
        }
        public void SetGPRSKapcsolatAktivFromRow(DataRow dr)
        {
            this.IsGPRSKapcsolatAktiv = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "GPRS_KAPCSOLAT_AKTIV"));
        }
        public void SetGPSValosFromRow(DataRow dr)
        {
            this.IsGPSValos = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "GPS_VALOS"));
        }
        public void SetIn11FromRow(DataRow dr)
        {
            this.IsIn11 = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "IN_11"));
        }
        public void SetIn10FromRow(DataRow dr)
        {
            this.IsIn10 = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "IN_10"));
        }
        public void SetIn02FromRow(DataRow dr)
        {
            this.IsIn02 = DBEszkozNaploAdat.StaticFromBool(DataRowValue.GetBoolObjectRowValue(dr, "IN_02"));
        }
        public void SetGSMTereroFromRow(DataRow dr)
        {
            // The raw column value is stored unconverted.
            this.GSMTerero = DataRowValue.GetObjectRowValue(dr, "GSM_TERERO");
        }
        public void SetAkkuSzintSzazalekFromRow(DataRow dr)
        {
            this.AkkuSzintSzazalek = DataRowValue.GetObjectRowValue(dr, "AKKU_SZINT_SZAZALEK");
        }
        public void SetTapfeszultsegFromRow(DataRow dr)
        {
            this.Tapfeszultseg = DataRowValue.GetObjectRowValue(dr, "TAPFESZULTSEG");
        }
        public void SetGPSSebessegFromRow(DataRow dr)
        {
            this.GPSSebesseg = DataRowValue.GetObjectRowValue(dr, "GPS_SEBESSEG");
        }
        public void SetGPSMuholdakSzamaFromRow(DataRow dr)
        {
            this.GPSMuholdakSzama = DataRowValue.GetObjectRowValue(dr, "GPS_MUHOLDAK_SZAMA");
        }
        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            this.GPSSzelesseg = DataRowValue.GetObjectRowValue(dr, "GPS_SZELESSEG");
        }
        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            this.GPSHosszusag = DataRowValue.GetObjectRowValue(dr, "GPS_HOSSZUSAG");
        }
        public void SetKilometeroraFromRow(DataRow dr)
        {
            // A DBNull odometer leaves Kilometerora unchanged, which is null on a freshly built
            // record.
            if (!(dr["KILOMETERORA"] is DBNull))
            {
                var l = DataRowValue.GetRowValue(dr, "KILOMETERORA", (uint)0);
                // The stored integer is divided by 1000, so 123456 becomes 123.456; the division
                // is done in double to keep the fraction.
                this.Kilometerora = (double)l / 1000.0d;
            }
        }
        public void SetKartyaSzamFromRow(DataRow dr)
        {
            this.KartyaSzam = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZAM");
        }
        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            this.KartyaSzabvany = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZABVANY");
        }
        public void SetAdatStringFromRow(DataRow dr)
        {
            this.AdatString = dr["ADAT_STRING"].ToString();
        }
        /// <summary>
        /// Fills a record from an event-style row with card columns and a hex payload in
        /// ADAT_STRING. When a card standard is present, its text is parsed as an int to look up
        /// the standard's name. For types 1 to 3 and type 7 the payload is decoded into the same
        /// fields the packet constructor fills.
        /// </summary>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);
            this.SetKartyaSzamFromRow(dr);
            this.SetKartyaSzabvanyFromRow(dr);
            this.SetAdatStringFromRow(dr);

            //RFID
            if (this.KartyaSzabvany != null)
                this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(this.KartyaSzabvany.ToString()));

            switch (this.LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    {
                        // The hex text is turned back into the raw payload bytes.
                        byte[] bytes = Packets.GetByteArrayFromHexText(this.AdatString);

                        // Bytes 0 to 3 give the command record id and bytes 4 to 7 the file
                        // sequence number. BitConverter uses the machine's byte order and throws
                        // if the array is shorter than 8 bytes.
                        this.ParancsRekordId = BitConverter.ToUInt32(bytes, 0);
                        this.InicializalasFileSorszam = BitConverter.ToUInt32(bytes, 4);

                        break;
                    }

                case 7:
                    {
                        // The payload holds a serialized MicroDateTime that is parsed back before
                        // formatting.
                        byte[] bytes = Packets.GetByteArrayFromHexText(this.AdatString);
                        MicroDateTime mdt = new MicroDateTime();
                        mdt.FromBytes(bytes);

                        DateTime dt = mdt.ToDateTime();
                        // ToLocalTime treats a value whose Kind is Utc or Unspecified as UTC; a
                        // Local value is returned unchanged.
                        dt = dt.ToLocalTime();
                        this.DatumIdoPontositasString = dt.ToString("G");

                        break;
                    }

                default:
                    break;
            }
        }
        #region IComparable Members

        /// <summary>
        /// Orders records by DatumIdo ascending, so equal timestamps compare as 0. The argument
        /// must be another Kullancs3NSDBNaploRekord: any other value makes p null, and the
        /// comparison then throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            Kullancs3NSDBNaploRekord p = obj as Kullancs3NSDBNaploRekord;

            if (this.DatumIdo < p.DatumIdo) { return -1; }
            else if (this.DatumIdo == p.DatumIdo) { return 0; }
            else { return 1; }
        }

        #endregion
    }
}
