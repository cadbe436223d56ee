/*
 * Represents one device log entry, built from a database row or from a received log packet, and
 * unpacks its packed status values into individual boolean flags. The DataRow constructor reads
 * each status column and immediately decodes it with the matching _refresh method. The
 * BaseLogPacket constructor switches on the packet's raw log type and copies only the fields that
 * type carries. SetEszkozNaploSpecFromRow and SetEszkozNaploMeresFromRow are other row loaders for
 * card/event rows and measurement rows; the second hands the row to Kullancs3DBNaploMeresRekord.
 * Records compare by DatumIdo.
 */
namespace TalsaTix.Devices.Kullancs3
{
    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using TalsaTix.Database;
    using TalsaTix.Interfaces;
    using TalsaTix.DatabaseManager.Entities;
    using System;
    using System.Data;
    using Packets = TalsaTix.Communications.Packets;

    public class Kullancs3DBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo, IDatumIdoGPS
    {
        #region Constructors

        public Kullancs3DBNaploRekord()
        {
        }

        /// <summary>
        /// Each Set...FromRow call must come before its _refresh call, because the decoder reads
        /// the property the setter has just filled. If the two were swapped, the decoder would read
        /// the default zero and leave every flag false.
        /// </summary>
        public Kullancs3DBNaploRekord(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            _refreshStatuszBitek(Allapot);
            SetHibaFromRow(dr);
            _refreshError(Hiba);
            SetRiasztasFromRow(dr);
            _refreshRiasztas(Riasztas);
            SetGSMStatuszFromRow(dr);
            _refreshGSMStatusz(GSMStatusz);
            SetGSMTereroFromRow(dr);
            SetAkkuSzintSzazalekFromRow(dr);
            SetTapfeszultsegFromRow(dr);
            SetGPSSebessegFromRow(dr);
            SetGPSMuholdakSzamaFromRow(dr);
            SetGPSSzelessegFromRow(dr);
            SetGPSHosszusagFromRow(dr);
            // Card, data-string and measurement columns are not read here;
            // SetEszkozNaploSpecFromRow and SetEszkozNaploMeresFromRow read those.
            SetKilometeroraFromRow(dr);
        }

        public Kullancs3DBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // The stored LogTipus comes from a mapping of the raw packet type, while the switch
            // below dispatches on the raw blp.LogTipus.
            LogTipus = LogType.GetEszkozLogTipus(25, blp.LogTipus);

            // Each case assumes blp.ILog is the packet class that matches the type; for any other
            // class the as cast gives null and the next member access throws. For types not
            // listed, every field except DatumIdo and LogTipus keeps its default.
            switch (blp.LogTipus)
            {
                case 9: // log
                    DebugPacket debugLog = blp.ILog as DebugPacket;
                    AdatString = debugLog.UzenetString;
                    break;
                case 1: // Reset
                case 2:
                case 3:
                    PacketResetLog resetLog = blp.ILog as PacketResetLog;
                    ParancsRekordId = resetLog.RekordId;
                    InicializalasFileSorszam = resetLog.InicializalasFileSorszam;
                    break;
                case 7: // datum idő pontosítás
                    PacketDatumIdo dIdoLog = blp.ILog as PacketDatumIdo;
                    // The corrected time is converted to local time and stored only as text, in
                    // the culture's general 'G' format.
                    DateTime date = dIdoLog.DatumIdo.ToDateTime();
                    date = date.ToLocalTime();
                    DatumIdoPontositasString = date.ToString("G");
                    break;
                case 20:	// Kullancs3FullStatusPacket
                case 60:
                case 61:
                case 62:
                case 63:
                case 64:
                case 65:
                case 66:
                case 67:
                case 68:
                case 69:
                case 70:
                case 71:
                case 72:
                case 73:
                case 74:
                case 75:
                case 76:
                case 77:
                    // Types 20 and 60–77 all carry the same full status payload. Each packed value
                    // is stored and then decoded into flags, the same pairing the DataRow
                    // constructor uses.
                    Kullancs3FullStatusPacket kullancs3FSP = blp.ILog as Kullancs3FullStatusPacket;

                    Riasztas = kullancs3FSP.Riasztas;
                    _refreshRiasztas(Riasztas);

                    Hiba = kullancs3FSP.Error;
                    _refreshError(Hiba);

                    Allapot = kullancs3FSP.Allapot;
                    _refreshStatuszBitek(Allapot);

                    GSMStatusz = kullancs3FSP.GSMStatusz;
                    // The cast keeps only the low byte; for example, a status of 0x0103 decodes as
                    // 3.
                    _refreshGSMStatusz((byte)GSMStatusz);

                    GSMTerero = kullancs3FSP.GSMTereroSzazalek;

                    AkkuSzintSzazalek = kullancs3FSP.AkkuSzintSzazalek;

                    Tapfeszultseg = kullancs3FSP.TapFeszultseg;

                    GPSSebesseg = kullancs3FSP.GPSSebessegKMH;

                    GPSMuholdakSzama = kullancs3FSP.GPSMuholdakSzama;

                    GPSSzelesseg = kullancs3FSP.GPSSzelessegDouble;

                    GPSHosszusag = kullancs3FSP.GPSHosszusagDouble;

                    // AkkuSzint is set only on this path; none of the DataRow loaders fill it.
                    AkkuSzint = kullancs3FSP.AkkuFeszultseg;
                    break;
                case 102:
                    PacketKartya packetKartya = blp.ILog as PacketKartya;
                    KartyaSzam = packetKartya.KartyaSzam;
                    KartyaSzabvany = (short)packetKartya.KartyaSzabvany;
                    // Both the numeric standard and its display name are stored; the name comes
                    // from DBKartya.
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(packetKartya.KartyaSzabvany);
                    break;
                case 128:
                    Kullancs3Measure128Packet measure128Packet = blp.ILog as Kullancs3Measure128Packet;
                    // Measurement packets are kept as a nested record instead of being spread over
                    // this record's own fields.
                    Meres = new Kullancs3DBNaploMeresRekord(measure128Packet);
                    break;
                case 129:
                    Kullancs3Measure129Packet measure129Packet = blp.ILog as Kullancs3Measure129Packet;
                    Meres = new Kullancs3DBNaploMeresRekord(measure129Packet);
                    break;
                default:

                    break;
            }
        }

        #endregion Constructors


        #region Properties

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
            get
            {
                return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        public int LogTipus
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on every read from the current LogTipus.
        /// </summary>
        public string LogTipusString
        {
            get
            {
                return LogType.GetErtesitesTipusNev(LogTipus);
            }
        }

        public short Allapot
        {
            get;
            set;
        }

        public string AllapotHexString
        {
            // X2 pads to at least two hex digits and uses more when needed; for example, 0x1FF
            // gives "1FF".
            get { return Allapot.ToString("X2"); }
        }

        public bool IsTap
        {
            get;
            set;
        }

        public bool IsGPSValos
        {
            get;
            set;
        }

        public bool IsIn0
        {
            get;
            set;
        }

        public bool IsIn1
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

        public bool FenyerzekeloIn
        {
            get;
            set;
        }

        public bool W1In
        {
            get;
            set;
        }

        public short Hiba
        {
            get;
            set;
        }

        public string HibaHexString
        {
            get
            {
                return Hiba.ToString("X2");
            }
        }

        public bool IsGSzenzorHiba
        {
            get;
            set;
        }

        public bool IsRTCHiba
        {
            get;
            set;
        }

        public bool IsW1HomeroHiba
        {
            get;
            set;
        }

        public bool IsAT30HomeroHiba
        {
            get;
            set;
        }

        public bool IsSzintjelHiba
        {
            get;
            set;
        }

        public bool IsKulsoAntennaHiba
        {
            get;
            set;
        }

        public bool IsGPSHiba
        {
            get;
            set;
        }

        public bool IsFlashHiba
        {
            get;
            set;
        }

        public short Riasztas
        {
            get;
            set;
        }

        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }

        public bool IsMozgasRiasztas
        {
            get;
            set;
        }

        public bool IsTapfeszultsegMegvaltozottRiasztas
        {
            get;
            set;
        }

        public bool IsHivasRiasztas
        {
            get;
            set;
        }

        public bool IsNyomogombRiasztas
        {
            get;
            set;
        }

        public bool IsGyujtasRiasztas
        {
            get;
            set;
        }

        public bool IsFenyerzekeloRiasztas
        {
            get;
            set;
        }

        public bool IsKulsoSzabotazsRiasztas
        {
            get;
            set;
        }

        public bool IsSebessegHatarRiasztas
        {
            get;
            set;
        }

        public bool IsFelborultRiasztas
        {
            get;
            set;
        }


        public ushort AkkuSzint
        {
            get;
            set;
        }

        public bool IsGSMTap
        {
            get;
            set;
        }

        public bool IsGSMSorosPortiKommunikacio
        {
            get;
            set;
        }

        public bool IsGSMPinKodOk
        {
            get;
            set;
        }

        public bool IsGSMKapcsolat
        {
            get;
            set;
        }

        public bool IsGSMSMSFogadas
        {
            get;
            set;
        }

        public bool IsGPRSKapcsolat
        {
            get;
            set;
        }

        public bool IsGSMSzerverKommunikacio
        {
            get;
            set;
        }

        public short GSMStatusz
        {
            get;
            set;
        }

        public short GSMTerero
        {
            get;
            set;
        }

        public short AkkuSzintSzazalek
        {
            get;
            set;
        }

        public int Tapfeszultseg
        {
            get;
            set;
        }

        public short GPSSebesseg
        {
            get;
            set;
        }

        public short GPSMuholdakSzama
        {
            get;
            set;
        }

        public double GPSSzelesseg
        {
            get;
            set;
        }
        public string GPSSzelessegString
        {
            get
            {
                return GPSSzelesseg.ToString();
            }
        }
        public string GPSSzelessegStringJS
        {
            get {
                // ToString uses the current culture, which may write a decimal comma. Replacing it
                // gives a dot separator, so for example "47,5" becomes "47.5".
                return GPSSzelessegString.Replace(",",".");
            }
        }

        public double GPSHosszusag
        {
            get;
            set;
        }

        public string GPSHosszusagString
        {
            get
            {
                return GPSHosszusag.ToString();
            }
        }
        public string GPSHosszusagStringJS
        {
            get {
                // Same comma-to-dot conversion as GPSSzelessegStringJS, applied to the longitude.
                return GPSHosszusagString.Replace(",", ".");
            }
        }

        public uint KartyaSzam
        {
            get;
            set;
        }

        public short KartyaSzabvany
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

        public int Index
        {
            get;
            set;
        }


        public double Kilometerora
        {
            get;
            set;
        }


        /// <summary>
        /// Set only for measurement packets (types 128 and 129) or by SetEszkozNaploMeresFromRow;
        /// in every other case it stays null.
        /// </summary>
        public Kullancs3DBNaploMeresRekord Meres { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Decodes the low eight bits of the state word, one flag per bit from 0x01 upward, and
        /// ignores higher bits. For example, 0x05 sets only IsTap and IsIn0.
        /// </summary>
        private void _refreshStatuszBitek(short allapot)
        {
            IsTap = (allapot & 0x01) > 0;
            IsGPSValos = (allapot & 0x02) > 0;
            IsIn0 = (allapot & 0x04) > 0;
            IsIn1 = (allapot & 0x08) > 0;
            IsOut1 = (allapot & 0x10) > 0;
            IsOut2 = (allapot & 0x20) > 0;
            FenyerzekeloIn = (allapot & 0x40) > 0;
            W1In = (allapot & 0x80) > 0;
        }

        /// <summary>
        /// Decodes the low eight error bits the same way; for example, 0x11 sets IsRTCHiba and
        /// IsW1HomeroHiba.
        /// </summary>
        private void _refreshError(short error)
        {
            IsRTCHiba = (error & 0x01) > 0;
            IsFlashHiba = (error & 0x02) > 0;
            IsGSzenzorHiba = (error & 0x04) > 0;
            IsGPSHiba = (error & 0x08) > 0;
            IsW1HomeroHiba = (error & 0x10) > 0;
            IsAT30HomeroHiba = (error & 0x20) > 0;
            IsSzintjelHiba = (error & 0x40) > 0;
            IsKulsoAntennaHiba = (error & 0x80) > 0;
        }

        /// <summary>
        /// Uses nine bits, up to 0x100 for IsFelborultRiasztas, so this value can exceed one byte.
        /// For example, 0x101 sets IsMozgasRiasztas and IsFelborultRiasztas.
        /// </summary>
        private void _refreshRiasztas(short riasztas)
        {
            IsMozgasRiasztas = (riasztas & 0x01) > 0;
            IsTapfeszultsegMegvaltozottRiasztas = (riasztas & 0x02) > 0;
            IsHivasRiasztas = (riasztas & 0x04) > 0;
            IsNyomogombRiasztas = (riasztas & 0x08) > 0;
            IsGyujtasRiasztas = (riasztas & 0x10) > 0;
            IsFenyerzekeloRiasztas = (riasztas & 0x20) > 0;
            IsKulsoSzabotazsRiasztas = (riasztas & 0x40) > 0;
            IsSebessegHatarRiasztas = (riasztas & 0x80) > 0;
            IsFelborultRiasztas = (riasztas & 0x100) > 0;
        }

        /// <summary>
        /// Treats the status as a level, not a bit mask: level n turns on the first n flags in the
        /// listed order, and anything above 6 turns on all seven. Every flag is cleared first, so a
        /// lower level never keeps flags from an earlier call. For example, 4 sets IsGSMTap,
        /// IsGSMSorosPortiKommunikacio, IsGSMPinKodOk and IsGSMKapcsolat; 0 or a negative value
        /// leaves all of them false.
        /// </summary>
        private void _refreshGSMStatusz(short GSMStatusz)
        {
            IsGSMTap = false;
            IsGSMSorosPortiKommunikacio = false;
            IsGSMPinKodOk = false;
            IsGSMKapcsolat = false;
            IsGSMSMSFogadas = false;
            IsGPRSKapcsolat = false;
            IsGSMSzerverKommunikacio = false;

            if (GSMStatusz > 6)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
                IsGPRSKapcsolat = true;
                IsGSMSzerverKommunikacio = true;
            }
            else if (GSMStatusz > 5)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
                IsGPRSKapcsolat = true;
            }
            else if (GSMStatusz > 4)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
            }
            else if (GSMStatusz > 3)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
            }
            else if (GSMStatusz > 2)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
            }
            else if (GSMStatusz > 1)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
            }
            else if (GSMStatusz > 0)
            {
                IsGSMTap = true;
            }
        }



        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue<uint>(dr, "ID", 0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parsed from the column's text with the current culture; throws if the text is not a
            // valid date.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // Throws if LOG_TIPUS does not hold integer text.
            LogTipus = int.Parse(dr["LOG_TIPUS"].ToString());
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

        public void SetGSMStatuszFromRow(DataRow dr)
        {
            GSMStatusz = DataRowValue.GetRowValue<short>(dr, "GSM_STATUSZ", 0);
        }

        public void SetGSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue<short>(dr, "GSM_TERERO", 0);
        }

        public void SetAkkuSzintSzazalekFromRow(DataRow dr)
        {
            AkkuSzintSzazalek = DataRowValue.GetRowValue<short>(dr, "AKKU_SZINT_SZAZALEK", 0);
        }

        public void SetTapfeszultsegFromRow(DataRow dr)
        {
            Tapfeszultseg = DataRowValue.GetRowValue<int>(dr, "TAPFESZULTSEG", 0);
        }

        public void SetGPSSebessegFromRow(DataRow dr)
        {
            GPSSebesseg = DataRowValue.GetRowValue<short>(dr, "GPS_SEBESSEG", 0);
        }

        public void SetGPSMuholdakSzamaFromRow(DataRow dr)
        {
            GPSMuholdakSzama = DataRowValue.GetRowValue<short>(dr, "GPS_MUHOLDAK_SZAMA", 0);
        }

        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            GPSSzelesseg = DataRowValue.GetRowValue<double>(dr, "GPS_SZELESSEG", 0.0);
        }

        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            GPSHosszusag = DataRowValue.GetRowValue<double>(dr, "GPS_HOSSZUSAG", 0.0);
        }

        public void SetKilometeroraFromRow(DataRow dr)
        {
            // A DBNull column is skipped, which leaves Kilometerora unchanged.
            if (!(dr["KILOMETERORA"] is System.DBNull))
            {
                uint kmoraPerEz = DataRowValue.GetRowValue<uint>(dr, "KILOMETERORA", 0);
                // The column holds thousandths; for example, 123456 becomes 123.456.
                Kilometerora = (double)(kmoraPerEz / 1000.0);
            }
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue<uint>(dr, "KARTYA_SZAM", 0);
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue<short>(dr, "KARTYA_SZABVANY", 0);
        }

        public void SetAdatStringFromRow(DataRow dr)
        {
            // For some log types, SetEszkozNaploSpecFromRow later decodes this text as hex.
            AdatString = dr["ADAT_STRING"].ToString();
        }


        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);
            this.SetKartyaSzamFromRow(dr);
            this.SetKartyaSzabvanyFromRow(dr);
            this.SetAdatStringFromRow(dr);

            // Must come after SetKartyaSzabvanyFromRow, because the name lookup uses the standard
            // that call just read.
            this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
            byte[] data;
            // Only reset rows (1–3) and time-correction rows (7) carry a hex payload that is
            // decoded here; for other types AdatString stays as plain text.
            switch (LogTipus)
            {
                case 1: // Reset
                case 2:
                case 3:
                    data = Packets.GetByteArrayFromHexText(AdatString);
                    // AdatString must decode to at least 8 bytes: bytes 0–3 give ParancsRekordId
                    // and bytes 4–7 give InicializalasFileSorszam, both in the machine's byte
                    // order. BitConverter throws on shorter data.
                    ParancsRekordId = BitConverter.ToUInt32(data, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(data, 4);
                    break;
                case 7: // datum idő pontosítás
                    data = Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime dtData = new MicroDateTime();
                    // The payload is parsed by MicroDateTime, then shown in local time in the
                    // culture's 'G' format, just as on the packet path.
                    dtData.FromBytes(data);
                    DateTime date = dtData.ToDateTime();
                    date = date.ToLocalTime();
                    DatumIdoPontositasString = date.ToString("G");
                    break;
                default:
                    break;
            }
        }

        public void SetEszkozNaploMeresFromRow(System.Data.DataRow dr)
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);

            // The nested record reads ID, DATUM_IDO and LOG_TIPUS again, plus all measurement
            // columns, so the row must contain all of them.
            Meres = new Kullancs3DBNaploMeresRekord(dr);
        }

        public int CompareTo(object obj)
        {
            // Same rule as in the measurement record: obj must be this type, or the null from the
            // as cast makes the DatumIdo read throw.
            Kullancs3DBNaploRekord rekord = obj as Kullancs3DBNaploRekord;

            if (this.DatumIdo < rekord.DatumIdo)
                return -1;
            else if (this.DatumIdo == rekord.DatumIdo)
                return 0;
            else return 1;
        }

        #endregion Methods
    }

}
