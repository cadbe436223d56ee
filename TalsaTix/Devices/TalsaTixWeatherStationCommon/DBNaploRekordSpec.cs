/*
 * Database log record that turns the hex ADAT_STRING column into readable columns. The DataRow
 * constructor loads ADAT_STRING and decodes it according to LogTipus: reset records into two IDs,
 * time-setting records into a local time string, and the two node record types into node status or
 * into temperature, humidity and frost values. The third constructor goes the other way and stores
 * a packet's raw Adat as hex. Computed properties format the decoded values for display.
 */
using System;
using TalsaTix.Database;
using System.Data;
using TalsaTix.DatabaseManager;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public class DBNaploRekordSpec : TalsaTix.DatabaseManager.Entities.ANaploRekord
    {
        /// <summary>
        /// Log type codes that the row constructor's switch matches next to the LogType values.
        /// </summary>
        private const int NodeDebugLogTipus = 776;

        private const int NodeFrostLogTipus = 782;

        /* SPEC columns */

        public uint ParancsRekordId { get; set; }

        public uint InicializalasFileSorszam { get; set; }

        public string DatumIdoPontositasString { get; set; }

        /* WS columns */
        public string AdatString { get; set; }

        public byte NodeIndex { get; set; }

        public UInt16 ProjectVersion { get; set; }

        public UInt32 DeviceId { get; set; }

        public UInt32 NodeFileIndex { get; set; }

        public UInt16 ParamsVersion { get; set; }

        public UInt16 SensorEnable { get; set; }

        /// <summary>
        /// Uppercase hex with no padding: 0x00A5 gives "A5".
        /// </summary>
        public String SensorEnableHexString
        {
            get
            {
                return SensorEnable.ToString("X");
            }
        }

        public UInt32 CurFileIndex { get; set; }

        public UInt32 LastLogReadSec { get; set; }

        /// <summary>
        /// LastLogReadSec counts seconds from 2000-01-01 00:00. The DateTime has unspecified kind,
        /// which ToLocalTime treats as UTC. For example, 3600 becomes 2000-01-01 01:00 UTC, shown
        /// in local time.
        /// </summary>
        public DateTime DTLastLogReadSec
        {
            get
            {
                var dt = new DateTime(2000, 1, 1);
                dt = dt.AddSeconds(LastLogReadSec);
                return dt.ToLocalTime();
            }
        }

        public String DTLastLogReadSecString
        {
            get
            {
                // Zero means no read was recorded, so an empty string is shown instead of the
                // 2000-01-01 epoch.
                if (LastLogReadSec == 0) return "";

                return DTLastLogReadSec.ToString("yyyy.MM.dd. HH:mm:ss");
            }
        }

        public UInt32 LastLogReadResult { get; set; }

        public String LastLogReadResultString
        {
            get
            {
                // Only 1..254 are looked up. 0 and values from 255 upward show empty, and this
                // range keeps the byte cast lossless.
                if (LastLogReadResult >= 255) return "";
                if (LastLogReadResult == 0) return "";
                return LogError.GetLogErrorString((byte)LastLogReadResult);
            }
        }

        public Single? AirTC { get; set; }

        public Single? RH { get; set; }

        public Single? AirTC2 { get; set; }

        public Single? RH2 { get; set; }

        public Int32? Frost { get; set; }

        /// <summary>
        /// Bit 0 of Frost; null counts as no frost. IsFrost2 tests bit 1 the same way: Frost = 3
        /// sets both flags, while Frost = 2 sets only IsFrost2.
        /// </summary>
        public Boolean IsFrost1
        {
            get
            {
                if (Frost == null) return false;

                return (Frost & 0x0001) > 0;
            }
        }

        public Boolean IsFrost2
        {
            get
            {
                if (Frost == null) return false;

                return (Frost & 0x0002) > 0;
            }
        }

        public UInt16 SensorEnable2 { get; set; }

        public String SensorEnable2HexString
        {
            get
            {
                return SensorEnable2.ToString("X");
            }
        }

        public DBNaploRekordSpec()
            : base()
        {

        }

        /// <summary>
        /// AdatString is loaded before the switch because every branch decodes it. Types not listed
        /// leave the decoded columns at their defaults.
        /// </summary>
        public DBNaploRekordSpec(DataRow dr)
            : base(dr)
        {
            SetAdatStringFromRow(dr);

            switch (LogTipus)
            {
                case (int)LogType.SystemReset:
                case (int)LogType.SystemWarmStart:
                case (int)LogType.SystemColdStart:

                    byte[] bytes = Packets.GetByteArrayFromHexText(AdatString);

                    // Two UInt32 values read via BitConverter in platform byte order, in the same
                    // order PacketResetLog writes them. With fewer than 8 bytes, both stay 0.
                    if (bytes.Length >= 8)
                    {
                        ParancsRekordId = BitConverter.ToUInt32(bytes, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(bytes, 4);
                    }

                    break;

                case (int)LogType.TimeSetting:

                    byte[] bytes2 = Packets.GetByteArrayFromHexText(AdatString);

                    MicroDateTime packet = new MicroDateTime();

                    // Six bytes is the PacketDatumIdo size; shorter data leaves
                    // DatumIdoPontositasString null. The time is converted to local and formatted
                    // with the current culture's general pattern.
                    if (bytes2.Length >= 6)
                    {
                        packet.FromBytes(bytes2);

                        DateTime dt = packet.ToDateTime();

                        dt = dt.ToLocalTime();

                        DatumIdoPontositasString = dt.ToString("G");
                    }

                    break;

                case NodeDebugLogTipus:

                    // No length check is made here before NodeDebug.FromBytes.
                    byte[] netDebugBytes = Packets.GetByteArrayFromHexText(AdatString);

                    var netDebug = new TalsaTixWeatherStationCommon.NodeDebug();

                    netDebug.FromBytes(netDebugBytes);

                    NodeIndex = netDebug.Index;

                    ProjectVersion = netDebug.ProjectId;

                    DeviceId = netDebug.FactoryId;

                    NodeFileIndex = netDebug.FileIndex;

                    ParamsVersion = netDebug.ParamVersion;

                    SensorEnable = netDebug.SensorEnable;

                    CurFileIndex = netDebug.CurFileIndex;

                    LastLogReadSec = netDebug.LastLogReadSec;

                    LastLogReadResult = netDebug.LastLogReadResult;

                    ParancsRekordId = netDebug.CmdRecordId;

                    SensorEnable2 = netDebug.SensorEnable2;

                    break;

                case NodeFrostLogTipus:

                    byte[] frostDataBytes = Packets.GetByteArrayFromHexText(AdatString);

                    var frostData = new TalsaTixWeatherStationCommon.NodeFrost();

                    frostData.FromBytes(frostDataBytes);

                    NodeIndex = frostData.Index;

                    ProjectVersion = frostData.ProjectId;

                    DeviceId = frostData.FactoryId;

                    SensorEnable = frostData.SensorEnable;

                    // Temperatures are stored in tenths and humidity in hundredths: ShtTemp1 = 235
                    // gives 23.5, and ShtRH1 = 4550 gives 45.5.
                    AirTC = frostData.ShtTemp1 / 10f;

                    RH = frostData.ShtRH1 / 100f;

                    AirTC2 = frostData.ShtTemp2 / 10f;

                    RH2 = frostData.ShtRH2 / 100f;

                    Frost = frostData.Frost;

                    break;
            }
        }

        /// <summary>
        /// Builds a record for saving from a packet. Adat is hex-encoded and passed through
        /// DM.StaticCutString with a limit of 250; a null Adat leaves AdatString empty.
        /// </summary>
        public DBNaploRekordSpec(DateTime dt, int logTipus, ISpecPacket sp)
            : this()
        {
            DatumIdo = dt;
            LogTipus = logTipus;

            AdatString = "";

            if (sp.Adat != null)
                AdatString = DM.StaticCutString(Packets.GetHexStringFromByteArray(sp.Adat), 250);
        }

        /// <summary>
        /// Reads ADAT_STRING with "" as the default value given to DataRowValue.GetRowValue.
        /// </summary>
        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
        }
    }
}
