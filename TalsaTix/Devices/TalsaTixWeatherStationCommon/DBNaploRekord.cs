/*
 * Log records built on ANaploRekord, either from a database DataRow or from an IFullStatusPacket
 * plus a timestamp and log type. DBNaploRekord holds the Allapot, Hiba and Riasztas words and the
 * Lora*, BeaconLost and RadioOnTime values. DBNaploRekordNode adds the GPS* fields. The bit-test
 * properties decode Allapot and Riasztas on every read. The Hiba setter instead stores IsRTCHiba
 * and IsFlashHiba at assignment time, so each Hiba assignment overwrites any flags set directly.
 */
using System;
using System.Data;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public class DBNaploRekord : ANaploRekord
    {
        public DBNaploRekord()
            : base()
        {
        }

        public DBNaploRekord(DataRow dr)
            : base(dr)
        {
            // Only these columns are read. IsRTCHiba and IsFlashHiba are derived from the Hiba
            // value when it is set.
            SetAllapotFromRow(dr);
            SetHibaFromRow(dr);
            SetRiasztasFromRow(dr);

            // Each of these reads one column and passes (short)0 as the default argument.
            SetLoraPktRssiFromRow(dr);
            SetLoraCurrentRssiFromRow(dr);
            SetLoraSnrFromRow(dr);
            SetBeaconLostFromRow(dr);
            SetRadioOnTimeFromRow(dr);
        }

        /// <summary>
        /// Chains to the parameterless constructor. sp.Error goes through the Hiba setter, so the
        /// two error flags follow the packet's value.
        /// </summary>
        public DBNaploRekord(DateTime dt, int logTipus, IFullStatusPacket sp)
            : this()
        {
            this.DatumIdo = dt;
            this.LogTipus = logTipus;
            this.Riasztas = sp.Riasztas;
            this.Hiba = sp.Error;
            this.Allapot = sp.Allapot;
            this.LoraPktRssi = sp.LoraPktRssi;
            this.LoraCurrentRssi = sp.LoraCurrentRssi;
            this.LoraSnr = sp.LoraSnr;
            this.BeaconLost = sp.BeaconLost;
            this.RadioOnTime = sp.RadioOnTime;
        }

        #region Properties

        public short Allapot { get; set; }
        public string AllapotHexString
        {
            get
            {
                return Allapot.ToString("X2");
            }
        }
        /// <summary>
        /// Allapot bits: 0x01 IsGPSValos, 0x02 IsKalibracio, 0x04 IsGPSBekapcsolva, 0x08
        /// IsSzenzorokBekapcsolva, 0x10 IsRadioBekapcsolva, 0x20 IsKulsoNapelemesTolto and 0x40
        /// IsReset. For example, Allapot = 0x25 sets only bits 0x01, 0x04 and 0x20.
        /// </summary>
        public bool IsGPSValos
        {
            get
            {
                return (Allapot & 0x1) > 0;
            }
        }
        /// <summary>
        /// Fixed display text for bit 0x01; it does not change with the culture.
        /// </summary>
        public string IsGPSValosString
        {
            get
            {
                return IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }
        public bool IsKalibracio
        {
            get
            {
                return (Allapot & 0x02) > 0;
            }
        }
        public bool IsGPSBekapcsolva
        {
            get
            {
                return (Allapot & 0x04) > 0;
            }
        }
        public bool IsSzenzorokBekapcsolva
        {
            get
            {
                return (Allapot & 0x08) > 0;
            }
        }
        public bool IsRadioBekapcsolva
        {
            get
            {
                return (Allapot & 0x10) > 0;
            }
        }
        public bool IsKulsoNapelemesTolto
        {
            get
            {
                return (Allapot & 0x20) > 0;
            }
        }
        /// <summary>
        /// Reads the same bit (0x20) as IsKulsoNapelemesTolto and has no bit of its own.
        /// </summary>
        public bool IsTap
        {
            get
            {
                return IsKulsoNapelemesTolto;
            }
        }
        public bool IsReset
        {
            get
            {
                return (Allapot & 0x40) > 0;
            }
        }

        /// <summary>
        /// Backing field for Hiba. Writing it directly skips _refreshError and leaves IsRTCHiba and
        /// IsFlashHiba out of step.
        /// </summary>
        private int _hiba;
        public int Hiba
        {
            get { return _hiba; }
            // Stores the value and recomputes both flags: Hiba = 3 sets both true, and Hiba = 2
            // sets only IsFlashHiba.
            set { _hiba = value; _refreshError(value); }
        }
        public string HibaHexString
        {
            get
            {
                // Casts to short and formats as four uppercase hex digits, so Hiba = 26 gives
                // "001A".
                return ((short)Hiba).ToString("X4");
            }
        }
        public string HibaString
        {
            get
            {
                return TalsaTixWeatherStationBazisDisplayStatusBasePacket.GetHibaString(Hiba);
            }
        }
        /// <summary>
        /// These setters let the flags change independently, but the next Hiba assignment
        /// overwrites both.
        /// </summary>
        public bool IsRTCHiba { get; set; }
        public bool IsFlashHiba { get; set; }

        public int Riasztas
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
        /// <summary>
        /// Riasztas bits: 0x01 IsMozgasRiasztas, 0x02 IsTapfeszultsegMegvaltozottRiasztas, 0x04
        /// IsHivasRiasztas and 0x08 IsSzabotazsRiasztas. Riasztas = 0x0A makes only the 0x02 and
        /// 0x08 flags true.
        /// </summary>
        public bool IsMozgasRiasztas
        {
            get
            {
                return (Riasztas & 0x01) > 0;
            }
        }
        public bool IsTapfeszultsegMegvaltozottRiasztas
        {
            get
            {
                return (Riasztas & 0x02) > 0;
            }
        }
        public bool IsHivasRiasztas
        {
            get
            {
                return (Riasztas & 0x04) > 0;
            }
        }
        public bool IsSzabotazsRiasztas
        {
            get
            {
                return (Riasztas & 0x08) > 0;
            }
        }

        public short LoraPktRssi { get; set; }

        public short LoraCurrentRssi { get; set; }

        public short LoraSnr { get; set; }

        public short BeaconLost { get; set; }

        public short RadioOnTime { get; set; }

        #endregion

        #region Metodusok

        //  Private metodusok ------------------------------------------------------

        private void _refreshError(int error)
        {
            // Only bits 0x1 and 0x2 are decoded; any higher bits stay in Hiba but get no flag.
            this.IsRTCHiba = (error & 0x1) > 0;
            this.IsFlashHiba = (error & 0x2) > 0;
        }

        //  Public metodusok -------------------------------------------------------

        // dr -> DBNaploRekord

        public void SetAllapotFromRow(DataRow dr)
        {
            this.Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
        }

        public void SetHibaFromRow(DataRow dr)
        {
            // Assigns through the Hiba property rather than _hiba, so reading a row refreshes both
            // error flags.
            this.Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", 0);
        }

        public void SetRiasztasFromRow(DataRow dr)
        {
            this.Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", 0);
        }

        public void SetLoraPktRssiFromRow(DataRow dr)
        {
            this.LoraPktRssi = DataRowValue.GetRowValue(dr, "LORA_PKTRSSI", (short)0);
        }

        public void SetLoraCurrentRssiFromRow(DataRow dr)
        {
            this.LoraCurrentRssi = DataRowValue.GetRowValue(dr, "LORA_CURRENTRSSI", (short)0);
        }

        public void SetLoraSnrFromRow(DataRow dr)
        {
            this.LoraSnr = DataRowValue.GetRowValue(dr, "LORA_SNR", (short)0);
        }

        public void SetBeaconLostFromRow(DataRow dr)
        {
            this.BeaconLost = DataRowValue.GetRowValue(dr, "BEACONLOST", (short)0);
        }

        public void SetRadioOnTimeFromRow(DataRow dr)
        {
            this.RadioOnTime = DataRowValue.GetRowValue(dr, "RADIO_ON_TIME", (short)0);
        }

        #endregion
    }

    /// <summary>
    /// The DataRow constructor lets the base read its columns first and then reads the four GPS
    /// columns.
    /// </summary>
    public class DBNaploRekordNode : DBNaploRekord
    {
        public DBNaploRekordNode()
            : base()
        {
        }

        public DBNaploRekordNode(DataRow dr)
            : base(dr)
        {
            SetGPSSebessegFromRow(dr);
            SetGPSMuholdakSzamaFromRow(dr);
            SetGPSSzelessegFromRow(dr);
            SetGPSHosszusagFromRow(dr);
        }

        /// <summary>
        /// Chains to this() rather than to the base packet constructor, so every base assignment is
        /// repeated here. A field added to DBNaploRekord's packet constructor must be added here
        /// too.
        /// </summary>
        public DBNaploRekordNode(DateTime dt, int logTipus, IFullStatusPacket sp)
            : this()
        {
            this.DatumIdo = dt;
            this.LogTipus = logTipus;
            this.Riasztas = sp.Riasztas;
            this.Hiba = sp.Error;
            this.Allapot = sp.Allapot;
            this.GPSSebesseg = sp.GPSSebessegKMH;
            this.GPSMuholdakSzama = sp.GPSMuholdakSzama;
            this.GPSSzelesseg = sp.GPSSzelessegDouble;
            this.GPSHosszusag = sp.GPSHosszusagDouble;

            this.LoraPktRssi = sp.LoraPktRssi;
            this.LoraCurrentRssi = sp.LoraCurrentRssi;
            this.LoraSnr = sp.LoraSnr;
            this.BeaconLost = sp.BeaconLost;
            this.RadioOnTime = sp.RadioOnTime;
        }

        #region Properties

        public short GPSSebesseg { get; set; }

        public short GPSMuholdakSzama { get; set; }

        public double GPSSzelesseg { get; set; }
        /// <summary>
        /// Formats with the current culture, so the decimal separator may be a comma.
        /// </summary>
        public string GPSSzelessegString
        {
            get
            {
                return GPSSzelesseg.ToString();
            }
        }
        /// <summary>
        /// Replaces commas with dots, so "47,5" becomes "47.5"; text that already uses '.' is
        /// unchanged.
        /// </summary>
        public string GPSSzelessegStringJS
        {
            get
            {
                return GPSSzelessegString.Replace(",", ".");
            }
        }

        public double GPSHosszusag { get; set; }
        public string GPSHosszusagString
        {
            get
            {
                return GPSHosszusag.ToString();
            }
        }
        public string GPSHosszusagStringJS
        {
            get
            {
                return GPSHosszusagString.Replace(",", ".");
            }
        }

        #endregion

        #region Metodusok

        //  Public metodusok -------------------------------------------------------

        // dr -> DBNaploRekordNode

        public void SetGPSSebessegFromRow(DataRow dr)
        {
            this.GPSSebesseg = DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", (short)0);
        }

        public void SetGPSMuholdakSzamaFromRow(DataRow dr)
        {
            this.GPSMuholdakSzama = DataRowValue.GetRowValue(dr, "GPS_MUHOLDAK_SZAMA", (short)0);
        }

        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            // The position columns pass 0.0 as the default argument, not the NaN used by the float
            // measurement setters.
            this.GPSSzelesseg = DataRowValue.GetRowValue(dr, "GPS_SZELESSEG", 0.0);
        }

        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            this.GPSHosszusag = DataRowValue.GetRowValue(dr, "GPS_HOSSZUSAG", 0.0);
        }

        #endregion

    }
}
