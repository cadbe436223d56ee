/*
 * Represents one log entry, built either from a decoded log packet or from a database row, and
 * sortable by timestamp. The packet constructor maps the raw device log code to a stored log type.
 * It then copies only what that code carries: debug text, reset/start/sleep data, a formatted
 * time, or the full status snapshot of alerts, errors, states, channels, GSM, measurements,
 * DS18B20 temperatures and ORNO powers. The row constructor instead reads every column at once
 * with zero or empty defaults. The Set*FromRow overrides fill single fields one column at a time.
 * Fields that a given log code does not carry stay at their type defaults.
 */
using System;
using System.Data;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class TalsaTixBSSDDBNaploRekord : ANaploRekord, IComparable
    {
        public TalsaTixBSSDDBNaploRekord()
        {
        }


        #region Minden esetén - (SaveLog)

        public uint Id { get; set; }
        public DateTime DatumIdo { get; set; }
        /// <summary>
        /// The pattern is a four-digit year, month and day separated by dots, then 24-hour time.
        /// The ':' follows the current culture's time separator.
        /// </summary>
        public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }
        /// <summary>
        /// When built from a packet, this holds the value mapped by LogType.GetEszkozLogTipus, not
        /// the raw device code. LogTipusString looks up its name from this mapped value.
        /// </summary>
        public int LogTipus { get; set; }
        public string LogTipusString { get { return LogType.GetErtesitesTipusNev(LogTipus); } }

        #endregion

        #region FullStatus esetén

        // ALERTS --------------------------------------------------

        public int AlertInput { get; set; }

        /// <summary>
        /// AlertInput and AlertDsTemp are int while the other alert fields are byte. The row
        /// constructor reads those two with int defaults.
        /// </summary>
        public int AlertDsTemp { get; set; }

        public byte AlertShtHum { get; set; }

        public byte AlertShtTemp { get; set; }

        public byte AlertDoor { get; set; }

        public byte AlertPing { get; set; }

        public byte AlertChargeError { get; set; }

        public byte AlertPowerError { get; set; }

        // ERRORS ---------------------------------------------------

        public byte ErrorDs { get; set; }

        /// <summary>
        /// Every error field is copied one to one from the full status packet. When read from a
        /// row, ErrorRtc and ErrorFlash are parsed from text.
        /// </summary>
        public byte ErrorOrno { get; set; }

        public byte ErrorRtc { get; set; }

        public byte ErrorEeprom { get; set; }

        public byte ErrorFlash { get; set; }

        public byte ErrorSts { get; set; }

        public byte ErrorSht { get; set; }

        public byte ErrorDistance { get; set; }

        // STATES ---------------------------------------------------

        public byte StateInput { get; set; }
        /// <summary>
        /// When read from a row, these come from the INPUT_ALLAPOT_BITEK and OUTPUT_ALLAPOT_BITEK
        /// columns.
        /// </summary>
        public byte StateOutput { get; set; }

        public byte StateShtEnabled { get; set; }
        public byte StateDsEnabled { get; set; }

        public byte StateOrwe514ActiveModules { get; set; }

        // UNACKNOWLEDGED_ALERT --------------------------------------

        public int UnacknowledgedAlertInput { get; set; }

        /// <summary>
        /// The unacknowledged fields mirror the alert fields type for type: int for input and DS
        /// temperature, byte for the rest.
        /// </summary>
        public int UnacknowledgedAlertDsTemp { get; set; }

        public byte UnacknowledgedAlertShtHum { get; set; }

        public byte UnacknowledgedAlertShtTemp { get; set; }

        public byte UnacknowledgedAlertDoor { get; set; }
                
        public byte UnacknowledgedAlertPing { get; set; }

        public byte UnacknowledgedAlertChargeError { get; set; }

        public byte UnacknowledgedAlertPowerError { get; set; }


        // CHX_STATUS -----------------------------------------------

        public byte Ch0Status { get; set; }
        /// <summary>
        /// Ch0Status to Ch2Status map, in that order, to the LAN_TCP, LAN_UDP and LAN_UHTTPD status
        /// columns.
        /// </summary>
        public byte Ch1Status { get; set; }
        public byte Ch2Status { get; set; }

        // GSM ------------------------------------------------------

        public byte GsmSignal { get; set; }

        /// <summary>
        /// GsmSignal is filled from the packet's GsmTereroSzazalek, and GsmReady from GsmStatusz.
        /// </summary>
        public byte GsmReady { get; set; }
        

        // MISC MEASUREMENTS ----------------------------------------

        public int Distance { get; set; }

        /// <summary>
        /// Battery, Sts, ShtTemp and ShtHum take the packet's *Szamitott members. Distance, Vin and
        /// McuTemp are copied as they are.
        /// </summary>
        public int Vin { get; set; }

        public byte Battery { get; set; }

        public int McuTemp { get; set; }

        public float Sts { get; set; }

        public float ShtTemp { get; set; }

        public float ShtHum { get; set; }


        // DS18B20 --------------------------------------------------

        public float DsTemp1 { get; set; }

        /// <summary>
        /// DsTemp1 to DsTemp8 are filled from DsTemp1Szamitott to DsTemp8Szamitott, or from the
        /// DS_HOMERSEKLET_1 to _8 columns.
        /// </summary>
        public float DsTemp2 { get; set; }

        public float DsTemp3 { get; set; }

        public float DsTemp4 { get; set; }

        public float DsTemp5 { get; set; }

        public float DsTemp6 { get; set; }

        public float DsTemp7 { get; set; }

        public float DsTemp8 { get; set; }

        // ORNO -----------------------------------------------------

        public long OrnoActivePower1 { get; set; }

        /// <summary>
        /// OrnoActivePower1 to 8 are long. The packet supplies them from OrnoActivePower[0] to [7],
        /// and the row supplies uint values that widen without loss.
        /// </summary>
        public long OrnoActivePower2 { get; set; }

        public long OrnoActivePower3 { get; set; }

        public long OrnoActivePower4 { get; set; }

        public long OrnoActivePower5 { get; set; }

        public long OrnoActivePower6 { get; set; }

        public long OrnoActivePower7 { get; set; }

        public long OrnoActivePower8 { get; set; }

        #endregion

        #region A parancs végrehajtásának hatásait mutatja

        /// <summary>
        /// Only the packet constructor sets these, and only for the reset, start and sleep codes.
        /// The row constructor leaves both at 0.
        /// </summary>
        public uint ParancsRekordId { get; set; }
        public uint InicializalasFileSorszam { get; set; }

        #endregion

        #region Egyéb

        /// <summary>
        /// Set only for the DatumIdoPontosit code; it stays null otherwise.
        /// </summary>
        public string DatumIdoPontositasString { get; set; }

        /// <summary>
        /// Holds the debug text for DebugPacketInd packets, or the ADAT_STRING column for rows.
        /// </summary>
        public string AdatString { get; set; }

        /// <summary>
        /// No constructor here assigns FileSorszam or Index, so both stay 0 until a caller sets
        /// them.
        /// </summary>
        public long FileSorszam { get; set; }

        public int Index { get; set; }

        #endregion

        #region Konstruktorok
        /// <summary>
        /// Datum és LogType beállítása lal visszatérő csomag
        /// </summary>
        public TalsaTixBSSDDBNaploRekord(BaseLogPacket blp) : this()
        {
            // The date comes from the packet, while LogTipus stores the value mapped by
            // GetEszkozLogTipus. The switch below uses the raw blp.LogTipus, so its case labels
            // are device codes.
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(150, blp.LogTipus);

            switch (blp.LogTipus)
            {
                case (int)TalsaTixBSSDLogValueTypes.DebugPacketInd:
                    // Each case casts blp.ILog with as. If the payload type does not match the
                    // code, the cast gives null and the next member access throws
                    // NullReferenceException.
                    DebugPacket dep = blp.ILog as DebugPacket;
                    AdatString = dep.UzenetString;
                    break;
                case (int)TalsaTixBSSDLogValueTypes.ResetInd:
                case (int)TalsaTixBSSDLogValueTypes.StartInd:
                case (int)TalsaTixBSSDLogValueTypes.SleepInd:
                    PacketResetLog pr = blp.ILog as PacketResetLog;
                    // These come straight from the decoded reset packet here, whereas
                    // DBNaploRekordSpec parses them from stored hex text.
                    ParancsRekordId = pr.RekordId;
                    InicializalasFileSorszam = pr.InicializalasFileSorszam;
                    break;
                case (int)TalsaTixBSSDLogValueTypes.DatumIdoPontosit:
                    PacketDatumIdo pdt = blp.ILog as PacketDatumIdo;
                    // Shifted to local time and printed in the current culture's "G" pattern, the
                    // same way DBNaploRekordSpec formats it from stored bytes.
                    DateTime dt = pdt.DatumIdo.ToDateTime();
                    dt = dt.ToLocalTime();
                    DatumIdoPontositasString = dt.ToString("G");
                    break;
                case (int)TalsaTixBSSDLogValueTypes.FullStatusPacketInd:
                    // Copies the full status snapshot field by field. The names match the
                    // packet's, apart from the GSM fields and the *Szamitott values.
                    TalsaTixBSSDFullStatusPacket plfs = blp.ILog as TalsaTixBSSDFullStatusPacket;

                    // ALERTS --------------------------------------------------

                    AlertInput = plfs.AlertInput;

                    AlertDsTemp = plfs.AlertDsTemp;

                    AlertShtHum = plfs.AlertShtHum;

                    AlertShtTemp = plfs.AlertShtTemp;

                    AlertDoor = plfs.AlertDoor;

                    AlertPing = plfs.AlertPing;

                    AlertChargeError = plfs.AlertChargeError;

                    AlertPowerError = plfs.AlertPowerError;

                    // ERRORS ---------------------------------------------------

                    ErrorDs = plfs.ErrorDs;

                    ErrorOrno = plfs.ErrorOrno;

                    ErrorRtc = plfs.ErrorRtc;

                    ErrorEeprom = plfs.ErrorEeprom;

                    ErrorFlash = plfs.ErrorFlash;

                    ErrorSts = plfs.ErrorSts;

                    ErrorSht = plfs.ErrorSht;

                    ErrorDistance = plfs.ErrorDistance;

                    // STATES ---------------------------------------------------

                    StateInput = plfs.StateInput;
                    StateOutput = plfs.StateOutput;

                    StateShtEnabled = plfs.StateShtEnabled;
                    StateDsEnabled = plfs.StateDsEnabled;

                    StateOrwe514ActiveModules = plfs.StateOrwe514ActiveModules;

                    // UNACKNOWLEDGED_ALERT --------------------------------------

                    UnacknowledgedAlertInput = plfs.UnacknowledgedAlertInput;

                    UnacknowledgedAlertDsTemp = plfs.UnacknowledgedAlertDsTemp;

                    UnacknowledgedAlertShtHum = plfs.UnacknowledgedAlertShtHum;

                    UnacknowledgedAlertShtTemp = plfs.UnacknowledgedAlertShtTemp;

                    UnacknowledgedAlertDoor = plfs.UnacknowledgedAlertDoor;

                    UnacknowledgedAlertPing = plfs.UnacknowledgedAlertPing;

                    UnacknowledgedAlertChargeError = plfs.UnacknowledgedAlertChargeError;

                    UnacknowledgedAlertPowerError = plfs.UnacknowledgedAlertPowerError;

                    // CHX_STATUS -----------------------------------------------

                    Ch0Status = plfs.Ch0Status;
                    Ch1Status = plfs.Ch1Status;
                    Ch2Status = plfs.Ch2Status;

                    // GSM ------------------------------------------------------

                    GsmSignal = plfs.GsmTereroSzazalek;

                    GsmReady = plfs.GsmStatusz;

                    // MISC MEASUREMENTS ----------------------------------------

                    Distance = plfs.Distance;

                    Vin = plfs.Vin;

                    Battery = plfs.BatterySzamitott;

                    McuTemp = plfs.McuTemp;

                    Sts = plfs.StsSzamitott;


                    ShtTemp = plfs.ShtTempSzamitott;
                    ShtHum = plfs.ShtHumSzamitott;


                    // DS18B20 --------------------------------------------------

                    DsTemp1 = plfs.DsTemp1Szamitott;
                    DsTemp2 = plfs.DsTemp2Szamitott;
                    DsTemp3 = plfs.DsTemp3Szamitott;
                    DsTemp4 = plfs.DsTemp4Szamitott;
                    DsTemp5 = plfs.DsTemp5Szamitott;
                    DsTemp6 = plfs.DsTemp6Szamitott;
                    DsTemp7 = plfs.DsTemp7Szamitott;
                    DsTemp8 = plfs.DsTemp8Szamitott;

                    // ORNO -----------------------------------------------------

                    OrnoActivePower1 = plfs.OrnoActivePower[0];
                    OrnoActivePower2 = plfs.OrnoActivePower[1];
                    OrnoActivePower3 = plfs.OrnoActivePower[2];
                    OrnoActivePower4 = plfs.OrnoActivePower[3];
                    OrnoActivePower5 = plfs.OrnoActivePower[4];
                    OrnoActivePower6 = plfs.OrnoActivePower[5];
                    OrnoActivePower7 = plfs.OrnoActivePower[6];
                    OrnoActivePower8 = plfs.OrnoActivePower[7];
                    break;
                // These codes set nothing beyond date and type. A code with no case likewise
                // leaves every other field at its default.
                case (int)TalsaTixBSSDLogValueTypes.ParameterUpdateInd:
                    break;
                case (int)TalsaTixBSSDLogValueTypes.SettingsUpdateInd:
                    break;
                case (int)TalsaTixBSSDLogValueTypes.ChxStatusInd:
                    break;
                case (int)TalsaTixBSSDLogValueTypes.GsmStatusInd:
                    break;
            }
        }
        #endregion

        #region Abstract member-ek
        public override void SetIdFromRow(DataRow dr)
        {
            // Uses 0 as the GetRowValue default for ID.
            Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
        }

        public override void SetDatumIdoFromRow(DataRow dr)
        {
            // Parses the column text with the current culture. A DBNull value turns into an empty
            // string and makes Parse throw FormatException, as does any unparsable text.
            DateTime dt = DateTime.Parse(dr["DATUM_IDO"].ToString());
            DatumIdo = dt;
        }

        public override void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse of the column text throws FormatException for empty or non-numeric values.
            // The local variable only shadows the property until it is assigned.
            int LogTipus = int.Parse(dr["LOG_TIPUS"].ToString());
            this.LogTipus = LogTipus;
        }

        public override void SetAdatStringFromRow(DataRow dr)
        {
            // Unlike DBNaploRekordSpec, this reads the column directly, so a DBNull value becomes
            // the empty string through ToString.
            AdatString = dr["ADAT_STRING"].ToString();
        }

        public int CompareTo(object obj)
        {
            // Orders by DatumIdo only, earlier first. obj must be a TalsaTixBSSDDBNaploRekord; for
            // anything else the as cast gives null and the comparison throws. Records with equal
            // timestamps compare as 0, and List.Sort is not stable, so their relative order after
            // sorting is not fixed.
            TalsaTixBSSDDBNaploRekord other = obj as TalsaTixBSSDDBNaploRekord;
            if (DatumIdo < other.DatumIdo)
                return -1;
            else if (DatumIdo == other.DatumIdo)
                return 0;
            else
                return 1;
        }
        #endregion

        public TalsaTixBSSDDBNaploRekord(DataRow dr):this()
        {
            // Reads every column regardless of LOG_TIPUS, passing a zero or empty default to
            // GetRowValue for each one.
            Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
            DatumIdo = DateTime.Parse(DataRowValue.GetRowValue(dr, "DATUM_IDO", "0"));
            LogTipus = DataRowValue.GetRowValue(dr, "LOG_TIPUS", 0);
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");

            AlertInput = DataRowValue.GetRowValue(dr, "INPUT_RIASZRAS", 0);
            AlertDsTemp = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_RIASZTAS", 0);
            AlertShtHum = DataRowValue.GetRowValue(dr, "SHT_PARATARTALOM_RIASZTAS", (byte)0);
            AlertShtTemp = DataRowValue.GetRowValue(dr, "SHT_HOMERSEKLET_RIASZTAS", (byte)0);
            AlertDoor = DataRowValue.GetRowValue(dr, "AJTO_NYITAS_RIASZTAS", (byte)0);
            AlertPing = DataRowValue.GetRowValue(dr, "PING_RIASZTAS", (byte)0);
            AlertChargeError = DataRowValue.GetRowValue(dr, "CHARGE_ERROR_RIASZTAS", (byte)0);
            AlertPowerError = DataRowValue.GetRowValue(dr, "POWER_ERROR_RIASZTAS", (byte)0);

            ErrorDs = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_HIBA", (byte)0);
            ErrorOrno = DataRowValue.GetRowValue(dr, "ORNO_HIBA", (byte)0);
            // ErrorRtc and ErrorFlash are read with a char default, turned into text and parsed as
            // a byte. The column text must therefore be a whole number from 0 to 255, or
            // byte.Parse throws.
            ErrorRtc = byte.Parse(DataRowValue.GetRowValue(dr, "RTC_HIBA", '0').ToString());
            ErrorEeprom = DataRowValue.GetRowValue(dr, "EEPROM_HIBA", (byte)0);
            ErrorFlash = byte.Parse(DataRowValue.GetRowValue(dr, "FLASH_HIBA", '0').ToString());
            ErrorSts = DataRowValue.GetRowValue(dr, "STS_HIBA", (byte)0);
            ErrorSht = DataRowValue.GetRowValue(dr, "SHT_HIBA", (byte)0);
            ErrorDistance = DataRowValue.GetRowValue(dr, "TAVOLSAGMERO_HIBA", (byte)0);

            StateInput = DataRowValue.GetRowValue(dr, "INPUT_ALLAPOT_BITEK", (byte)0);
            StateOutput = DataRowValue.GetRowValue(dr, "OUTPUT_ALLAPOT_BITEK", (byte)0);
            StateShtEnabled = DataRowValue.GetRowValue(dr, "SHT_ENABLED", (byte)0);
            StateDsEnabled = DataRowValue.GetRowValue(dr, "DS_ENABLED", (byte)0);
            // The ORNO_MODULOK_MEGLETE column feeds StateOrwe514ActiveModules.
            StateOrwe514ActiveModules = DataRowValue.GetRowValue(dr, "ORNO_MODULOK_MEGLETE", (byte)0);

            UnacknowledgedAlertInput = DataRowValue.GetRowValue(dr, "UNA_INPUT_RIASZTAS", 0);
            UnacknowledgedAlertDsTemp = DataRowValue.GetRowValue(dr, "UNA_DS_HOMERSEKLET_RIASZTAS", 0);
            UnacknowledgedAlertShtHum = DataRowValue.GetRowValue(dr, "UNA_SHT_PARATARTALOM_RIASZTAS", (byte)0);
            UnacknowledgedAlertShtTemp = DataRowValue.GetRowValue(dr, "UNA_SHT_HOMERSEKLET_RIASZTAS", (byte)0);
            UnacknowledgedAlertDoor = DataRowValue.GetRowValue(dr, "UNA_AJTO_NYITAS_RIASZTAS", (byte)0);
            UnacknowledgedAlertPing = DataRowValue.GetRowValue(dr, "UNA_PING_RIASZTAS", (byte)0);
            // The last two unacknowledged columns use the UNACKNOWLEDGED_ prefix instead of UNA_.
            UnacknowledgedAlertChargeError = DataRowValue.GetRowValue(dr, "UNACKNOWLEDGED_CHARGE_RIASZTAS", (byte)0);
            UnacknowledgedAlertPowerError = DataRowValue.GetRowValue(dr, "UNACKNOWLEDGED_POWER_RIASZTAS", (byte)0);

            Ch0Status = DataRowValue.GetRowValue(dr, "LAN_TCP_ALLAPOT_BITEK", (byte)0);
            Ch1Status = DataRowValue.GetRowValue(dr, "LAN_UDP_ALLAPOT_BITEK", (byte)0);
            Ch2Status = DataRowValue.GetRowValue(dr, "LAN_UHTTPD_ALLAPOT_BITEK", (byte)0);

            GsmSignal = DataRowValue.GetRowValue(dr, "GSM_TERERO", (byte)0);
            GsmReady = DataRowValue.GetRowValue(dr, "GSM_STATUSZ", (byte)0);

            // Distance comes from AJTO_TAVOLSAG and Vin from TAPFESZULTSEG, both read as int.
            Distance = DataRowValue.GetRowValue(dr, "AJTO_TAVOLSAG", 0);
            Vin = DataRowValue.GetRowValue(dr, "TAPFESZULTSEG", 0);
            Battery = DataRowValue.GetRowValue(dr, "AKKU_SZINT_SZAZALEK", (byte)0);
            McuTemp = DataRowValue.GetRowValue(dr, "MCU_HOMERSEKLET", 0);
            Sts = DataRowValue.GetRowValue(dr, "STS_SZENZOR_HOMERSEKLET", (float)0);

            ShtTemp = DataRowValue.GetRowValue(dr, "SHT_HOMERSEKLET", (float)0);
            ShtHum = DataRowValue.GetRowValue(dr, "SHT_PARATARTALOM", (float)0);

            DsTemp1 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_1", (float)0);
            DsTemp2 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_2", (float)0);
            DsTemp3 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_3", (float)0);
            DsTemp4 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_4", (float)0);
            DsTemp5 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_5", (float)0);
            DsTemp6 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_6", (float)0);
            DsTemp7 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_7", (float)0);
            DsTemp8 = DataRowValue.GetRowValue(dr, "DS_HOMERSEKLET_8", (float)0);

            // Each value is read as uint and widened to long, the property type.
            OrnoActivePower1 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_1", (uint)0);
            OrnoActivePower2 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_2", (uint)0);
            OrnoActivePower3 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_3", (uint)0);
            OrnoActivePower4 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_4", (uint)0);
            OrnoActivePower5 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_5", (uint)0);
            OrnoActivePower6 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_6", (uint)0);
            OrnoActivePower7 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_7", (uint)0);
            OrnoActivePower8 = DataRowValue.GetRowValue(dr, "ORNO_ARAMEROSSEG_8", (uint)0);



        }

    }
}
