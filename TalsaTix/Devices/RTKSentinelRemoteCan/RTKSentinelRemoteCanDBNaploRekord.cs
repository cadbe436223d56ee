using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database; 

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{   
    /// <summary>
    /// Log record for this device type, built either from a database row or from a received log
    /// packet; the bit-mask fields are always decoded into the boolean and mode properties right
    /// after the raw values are set.
    /// </summary>
    public class RTKSentinelRemoteCanDBNaploRekord : ANaploRekord
    {
        #region Public Members

        /// <summary>
        /// Default constructor
        /// </summary>
        public RTKSentinelRemoteCanDBNaploRekord()
        {
        }

        /// <summary>
        /// Konstruktor adatbázis sorból.
        /// </summary>
        /// <param name="dr">A log-ból létrehozott adatbázissor.</param>
        public RTKSentinelRemoteCanDBNaploRekord(DataRow dr)
            : base(dr)
        {
            // Each raw value is read first and then decoded, because the refresh methods take the
            // stored property, not the row.
            SetAllapotFromRow(dr);
            _refreshStatuszBitek(Allapot);
            SetHibaFromRow(dr);
            _refreshError(Hiba);
            SetRiasztasFromRow(dr);
            _refreshRiasztas(Riasztas);
            SetGSMStatuszFromRow(dr);
            _refreshGSMStatusz(GSMStatusz);
            SetGSMTereroFromRow(dr);
            SetTapfeszultsegFromRow(dr);
        }

        /// <summary>
        /// Konstuktor packet-ből.
        /// </summary>
        /// <param name="blp">A packet</param>
        public RTKSentinelRemoteCanDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // Device type 26 is passed so the packet's log type maps to this device's log type
            // table.
            LogTipus = LogType.GetEszkozLogTipus(26, blp.LogTipus);
            // Only a full status packet fills the status, error, alarm and GSM fields; any other
            // packet leaves them at zero and false.
            if (blp.ILog is RTKSentinelRemoteCanFullStatusPacket)
            {
                RTKSentinelRemoteCanFullStatusPacket rTKSentinelRemoteCanFullStatusPacket = blp.ILog as RTKSentinelRemoteCanFullStatusPacket;
                Riasztas = rTKSentinelRemoteCanFullStatusPacket.Riasztas;
                _refreshRiasztas(Riasztas);
                Hiba = rTKSentinelRemoteCanFullStatusPacket.Error;
                _refreshError(Hiba);
                Allapot = rTKSentinelRemoteCanFullStatusPacket.Allapot;
                _refreshStatuszBitek(Allapot);
                GSMStatusz = rTKSentinelRemoteCanFullStatusPacket.GSMStatusz;
                _refreshGSMStatusz((byte)GSMStatusz);
                GSMTerero = rTKSentinelRemoteCanFullStatusPacket.GSMTereroSzazalek;
                Tapfeszultseg = rTKSentinelRemoteCanFullStatusPacket.Tapfeszultseg;
            }            
        }

        /// <summary>
        /// Állapot érték.
        /// </summary>
        public short Allapot { get; set; }

        /// <summary>
        /// Állapot hexa string.
        /// </summary>
        public string AllapotHexString
        {
            get
            {
                // "X2" pads to at least two hex digits but never truncates, so a value above 0xFF
                // gives more digits, e.g. 0x123 gives "123".
                return Allapot.ToString("X2");
            }
        }
        /// <summary>
        /// Hiba érték.
        /// </summary>
        public short Hiba { get; set; }

        /// <summary>
        /// Hiba hexa string.
        /// </summary>
        public string HibaHexString
        {
            get
            {
                return Hiba.ToString("X2");
            }
        }

        /// <summary>
        /// Hiba RTC hiba vagy nem.
        /// </summary>
        public bool IsRTCHiba { get; set; }

        /// <summary>
        /// Hiba Flash hiba vagy nem.
        /// </summary>
        public bool IsFlashHiba { get; set; }

        /// <summary>
        /// Hiba Can hiba vagy nem.
        /// </summary>
        public bool IsCanHiba { get; set; }

        /// <summary>
        /// Riasztás érték.
        /// </summary>
        public short Riasztas { get; set; }

        /// <summary>
        /// Riasztás érték string
        /// </summary>
        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }
        /// <summary>
        /// Riasztás érték. Hívás volt vagy nem.
        /// </summary>
        public bool IsHivasRiasztas { get; set; }

        /// <summary>
        /// Riasztás érték. Be0 riasztás volt vagy nem.
        /// </summary>
        public bool IsIn0Riasztas { get; set; }

        /// <summary>
        /// Riasztás érték. Be1 riasztás volt vagy nem.
        /// </summary>
        public bool IsIn1Riasztas { get; set; }

        /// <summary>
        /// GSM Tápfeszültség van vagy nincs?
        /// </summary>
        public bool IsGSMTap { get; set; }

        /// <summary>
        /// GSM soros póri kommunikáció megy/nem megy.
        /// </summary>
        public bool IsGSMSorosPortiKommunikacio { get; set; }

        /// <summary>
        /// GSM Pin kod ok vagy nem?
        /// </summary>
        public bool IsGSMPinKodOk { get; set; }

        /// <summary>
        /// GSM kapcsolat él/nem él.
        /// </summary>
        public bool IsGSMKapcsolat { get; set; }

        /// <summary>
        /// GSM SMS fogadás megy/nem megy.
        /// </summary>
        public bool IsGSMSMSFogadas { get; set; }

        /// <summary>
        /// GPRS kapcsolat él/nem él.
        /// </summary>
        public bool IsGPRSKapcsolat { get; set; }

        /// <summary>
        /// GSM Szerver Kommunikáció él/nem él.
        /// </summary>
        public bool IsGSMSzerverKommunikacio { get; set; }

        /// <summary>
        /// Beérkező digitális bemenet. In0
        /// </summary>
        public bool IsIn0 { get; set; }

        /// <summary>
        /// Beérkező digitális bemenet. In1
        /// </summary>
        public bool IsIn1 { get; set; }

        /// <summary>
        /// Digitális kimenet. Out1.
        /// </summary>
        public bool IsOut1 { get; set; }

        /// <summary>
        /// Digitális kimenet. Out2.
        /// </summary>
        public bool IsOut2 { get; set; }

        /// <summary>
        /// Üzemmód bájtból számított üzemmód eleme. Üzemmód string.
        /// </summary>
        public byte Uzemmod { get; set; }
        public string UzemmodString { get; set; }

        /// <summary>
        /// GSM státusz.
        /// </summary>
        public short GSMStatusz { get; set; }

        /// <summary>
        /// GSM térerő.
        /// </summary>
        public short GSMTerero { get; set; }

        /// <summary>
        /// Tápfeszültség szint mV-ban.
        /// </summary>
        public int Tapfeszultseg { get; set; }

        /// <summary>
        /// Bit 0 is In0, bit 1 In1, bit 2 Out1, bit 3 Out2, and bits 4 and 5 hold the operating
        /// mode. For example 0x25 gives In0 and Out1 on, mode 2.
        /// </summary>
        private void _refreshStatuszBitek(short allapot)
        {
            /// IN0 bit helytartó változó frissítése
            IsIn0 = ((allapot & 0x01) > 0) ? true : false;
            /// IN1 bit helytartó változó frissítése
            IsIn1 = ((allapot & 0x02) > 0) ? true : false;
            /// OUT1 bit helytartó változó frissítése
            IsOut1 = ((allapot & 0x04) > 0) ? true : false;
            /// OUT2 bit helytartó változó frissítése
            IsOut2 = ((allapot & 0x08) > 0) ? true : false;
            /// Üzemmód bit helytartó változó frissítése
            Uzemmod = (byte)((allapot & 0x30) >> 4);
            switch (Uzemmod)
            {
                case 0:
                    UzemmodString = "Normál";
                    break;
                case 1:
                    UzemmodString = "GSDisplay";
                    break;
                case 2:
                    UzemmodString = "Diagnosztika";
                    break;
                // Mode 3 has no name and yields an empty string.
                default:
                    UzemmodString = "";
                    break;
            }
        }

        /// <summary>
        /// Bit 0 is the RTC error, bit 1 the flash error and bit 2 the CAN error; higher bits are
        /// ignored.
        /// </summary>
        private void _refreshError(short error)
        {
            IsRTCHiba = (error & 0x01) > 0;
            IsFlashHiba = (error & 0x02) > 0;
            IsCanHiba = (error & 0x04) > 0;

        }

        /// <summary>
        /// Bit 0 is a call alarm, bit 1 an In0 alarm and bit 2 an In1 alarm.
        /// </summary>
        private void _refreshRiasztas(short riasztas)
        {
            IsHivasRiasztas = (riasztas & 0x01) > 0;
            IsIn0Riasztas = (riasztas & 0x02) > 0;
            IsIn1Riasztas = (riasztas & 0x04) > 0;
        }

        /// <summary>
        /// The GSM status is a level, not a bit mask: each level sets its own flag and all flags of
        /// the lower levels. For example 4 sets power, serial link, PIN and connection. Zero or a
        /// negative value leaves every flag false.
        /// </summary>
        private void _refreshGSMStatusz(short GSMStatusz)
        {
            // All flags are cleared first so that a lower status never keeps flags left over from
            // an earlier call.
            IsGSMTap = false;
            IsGSMSorosPortiKommunikacio = false;
            IsGSMPinKodOk = false;
            IsGSMKapcsolat = false;
            IsGSMSMSFogadas = false;
            IsGPRSKapcsolat = false;
            IsGSMSzerverKommunikacio = false;

            // Any value of 7 or more counts as the top level.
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

        public void SetAllapotFromRow(DataRow dr)
        {
            // A missing or null column gives 0, so the decoded flags all come out false.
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
        public void SetGSMStatuszFromRow(DataRow dr)
        {
            GSMStatusz = DataRowValue.GetRowValue(dr, "GSM_STATUSZ", (short)0);
        }
        public void SetGSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue(dr, "GSM_TERERO", (short)0);
        }
        public void SetTapfeszultsegFromRow(DataRow dr)
        {
            Tapfeszultseg = DataRowValue.GetRowValue(dr, "TAPFESZULTSEG", (int)0);
        }
        #endregion

    }
}
