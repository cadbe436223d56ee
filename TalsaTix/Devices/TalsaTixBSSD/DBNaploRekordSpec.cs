/*
 * Builds a log entry either from a stored database row or from a date, a log type code and a
 * packet. The row constructor turns the hex text in ADAT_STRING back into bytes. Depending on
 * LogTipus, it then fills either the command record id and init file number or a formatted local
 * time. The packet constructor goes the other way and stores the packet bytes as hex text, so a
 * later row read can decode them. The other properties hold plain values, and their string
 * companions format raw counters, bit flags and error codes for display.
 */
using System;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class DBNaploRekordSpec : ANaploRekord
    {
        #region Constructors
        public DBNaploRekordSpec()
        {
        }

        public DBNaploRekordSpec(DataRow dr) : base(dr)
        {
            // AdatString must be filled before the switch, because every decoding case reads it.
            SetAdatStringFromRow(dr);

            int LogType = this.LogTipus;

            // Only these log codes carry decodable data. For any other code the derived fields
            // keep their defaults, 0 for the numbers and null for the string.
            switch (LogType)
            {
                case (int)TalsaTixBSSDLogValueTypes.ResetInd:
                case (int)TalsaTixBSSDLogValueTypes.StartInd:
                case (int)TalsaTixBSSDLogValueTypes.SleepInd:
                    byte[] barr = TalsaTix.Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                    // With fewer than 8 bytes, ParancsRekordId and InicializalasFileSorszam stay
                    // 0. BitConverter reads in host byte order, so on a little-endian host the
                    // bytes 05 00 00 00 at offset 0 give ParancsRekordId 5, and bytes 4 to 7 give
                    // the file number.
                    if (barr.Length < 8)
                        break;
                    this.ParancsRekordId = BitConverter.ToUInt32(barr, 0);
                    this.InicializalasFileSorszam = BitConverter.ToUInt32(barr, 4);
                    break;
                case (int)TalsaTixBSSDLogValueTypes.DatumIdoPontosit:
                    byte[] barr2 = TalsaTix.Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                    MicroDateTime mdt = new MicroDateTime();

                    // With fewer than 6 bytes, DatumIdoPontositasString stays null. Otherwise the
                    // decoded time is shifted to local time and printed in the current culture's
                    // "G" pattern, short date plus long time.
                    if (barr2.Length < 6)
                        break;

                    mdt.FromBytes(barr2);
                    DateTime dt = mdt.ToDateTime();
                    dt = dt.ToLocalTime();
                    DatumIdoPontositasString = dt.ToString("G");

                    break;
            }

        }

        public DBNaploRekordSpec(DateTime dt, int logTipus, ISpecPacket sp):this()
        {
            this.DatumIdo = dt;
            this.LogTipus = logTipus;
            this.AdatString = "";
            // A null sp.Adat leaves AdatString as the empty string. Otherwise the hex text of the
            // bytes goes through DM.StaticCutString with 250.
            if(sp.Adat!=null)
                this.AdatString = DM.StaticCutString(TalsaTix.Communications.Packets.GetHexStringFromByteArray(sp.Adat), 250);
        }
        #endregion

        #region Info
        public uint ParancsRekordId { get; set; }

        public uint InicializalasFileSorszam { get; set; }

        public string DatumIdoPontositasString { get; set; }

        public string AdatString { get; set; }

        public byte NodeIndex { get; set; }

        public ushort ProjectVersion { get; set; }

        public uint DeviceId { get; set; }

        public uint NodeFileIndex { get; set; }

        public ushort ParamsVersion { get; set; }

        public ushort SensorEnable { get; set; }

        /// <summary>
        /// "X" gives uppercase hex without padding, so 0x00A5 shows as A5 and zero shows as 0.
        /// </summary>
        public string SensorEnableHexString { get { return SensorEnable.ToString("X"); } }

        public uint CurFileIndex { get; set; }

        public uint LastLogReadSec { get; set; }

        public DateTime DTLastLogReadSec
        {
            get
            {
                // LastLogReadSec counts seconds from the start of 2000. ToLocalTime treats the
                // unspecified-kind value as UTC, so 86400 gives one day past the base instant,
                // shifted to local time.
                DateTime dt = new DateTime(2000, 1, 1);
                dt = dt.AddSeconds(LastLogReadSec);
                return dt.ToLocalTime();
            }
        }

        public string DTLastLogReadSecString
        {
            get
            {
                // Zero is shown as an empty string rather than as the base date itself.
                if (LastLogReadSec == 0)
                    return "";
                else
                    return DTLastLogReadSec.ToString("yyyy.MM.dd. HH:mm:ss");
            }
        }

        public uint LastLogReadResult { get; set; }

        public string LastLogReadResultString
        {
            get
            {
                // Only codes 1 to 254 are looked up, which also keeps the byte cast lossless. Both
                // 0 and anything from 255 upward give an empty string.
                if (LastLogReadResult < 255 && LastLogReadResult != 0)
                    return LogError.GetLogErrorString((byte)LastLogReadResult);
                else
                    return "";
            }
        }

        public float? AirTC { get; set; }

        public float? RH { get; set; }

        public float? AirTC2 { get; set; }

        public float? RH2 { get; set; }

        public int? Frost { get; set; }

        public bool IsFrost1
        {
            get
            {
                // A null Frost counts as no frost. Bit 0 drives IsFrost1 and bit 1 drives
                // IsFrost2, so Frost 3 sets both and Frost 2 sets only IsFrost2.
                if (!Frost.HasValue)
                    return false;
                else
                    return (Frost.Value & 1) > 0;
            }
        }

        public bool IsFrost2
        {
            get
            {
                if (!Frost.HasValue)
                    return false;
                else
                    return (Frost.Value & 2) > 0;
            }
        }

        public ushort SensorEnable2 { get; set; }

        public string SensorEnable2HexString { get { return SensorEnable2.ToString("X"); } }


        #endregion

        /// <summary>
        /// The empty string is the default handed to GetRowValue for this column.
        /// </summary>
        public override void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
        }
    }
}
