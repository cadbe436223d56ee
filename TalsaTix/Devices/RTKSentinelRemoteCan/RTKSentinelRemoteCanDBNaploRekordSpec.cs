/*
 * Builds one special device log record, either from a stored database row or from a received log
 * packet. Both paths set the record's type and then fill only the fields that type uses. Reset
 * records get a command record id and an initialization file number, date-time records get a
 * formatted local-time string, and debug records get a text dump. From a row, the values are
 * decoded from the hex text in the ADAT_STRING column; from a packet, they are copied from the
 * typed packet held in ILog.
 */
using System;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class RTKSentinelRemoteCanDBNaploRekordSpec : ANaploRekord
    {
        #region Public Members

        /// <summary>
        /// Default constructor
        /// </summary>
        public RTKSentinelRemoteCanDBNaploRekordSpec()
        {
        }

        /// <summary>
        /// Konstruktor adatbázis sorból.
        /// </summary>
        /// <param name="dr">A log-ból létrehozott adatbázissor.</param>
        public RTKSentinelRemoteCanDBNaploRekordSpec(DataRow dr)
            : base(dr)
        {
            SetAdatStringFromRow(dr);
            // Types with no matching case keep only AdatString from the row.
            switch (LogTipus)
            {
                case (int)DatabaseDict.NaploRekordTipusok.ResetPacketRekordIDVal:
                    {
                        // The first 8 bytes hold two uints, which BitConverter reads in the
                        // machine's byte order. For example, bytes 05 00 00 00 02 00 00 00 give
                        // ParancsRekordId 5 and InicializalasFileSorszam 2 on a little-endian
                        // machine. Fewer than 8 bytes makes BitConverter throw.
                        byte[] dataArray = Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(dataArray, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(dataArray, 4);
                    }
                    break;
                // Same 8-byte layout as the case above.
                case (int)DatabaseDict.NaploRekordTipusok.ResetPacketRekordId:
                    {
                        byte[] dataArray = Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(dataArray, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(dataArray, 4);
                    }
                    break;
                // Same 8-byte layout again.
                case (int)DatabaseDict.NaploRekordTipusok.ResetPacketRekordIdFileIndex:
                    {
                        byte[] dataArray = Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(dataArray, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(dataArray, 4);
                    }
                    break;
                case (int)DatabaseDict.NaploRekordTipusok.DATUM_IDO:
                    {
                        byte[] dataArray = Packets.GetByteArrayFromHexText(AdatString);
                        MicroDateTime uzenetDT = new MicroDateTime();
                        
                        // The hex bytes are parsed as a MicroDateTime, the same encoding that
                        // PacketDatumIdo carries.
                        uzenetDT.FromBytes(dataArray);
                        DateTime dt = uzenetDT.ToDateTime();
                        // ToLocalTime treats a Utc or Unspecified value as UTC; "G" then formats
                        // it with the current culture's short date and long time.
                        dt = dt.ToLocalTime();
                     
                        DatumIdoPontositasString = dt.ToString("G");
                    }
                    break;
            }
        }

        /// <summary>
        /// Konstuktor packet-ből.
        /// </summary>
        /// <param name="blp">A packet</param>
        public RTKSentinelRemoteCanDBNaploRekordSpec(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(46, blp.LogTipus);
            // Each case expects ILog to be the packet type it casts to; the as cast yields null
            // for any other type.
            switch (blp.LogTipus)
            {
                case Constants.DEBUGPACKET:
                    {
                        DebugPacket debugPacket = blp.ILog as DebugPacket;
                        // Only the debug case fills AdatString here; the other packet types leave
                        // it unset.
                        AdatString = debugPacket.UzenetString;
                    }
                    break;
                case Constants.RESETPACKETRekordIDVal:
                    {
                        // All three reset variants carry a PacketResetLog and copy the same two
                        // fields.
                        PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                        ParancsRekordId = packetResetLog.RekordId;
                        InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    }
                    break;

                case Constants.RESETPACKETRekordId:
                    {
                        PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                        ParancsRekordId = packetResetLog.RekordId;
                        InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    }
                    break;

                case Constants.RESETPACKETRekordIdFileId:
                    {
                        PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                        ParancsRekordId = packetResetLog.RekordId;
                        InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    }
                    break;

                case Constants.PACKETDATUMIDOJEL:
                    {
                        PacketDatumIdo packetDatumIdo = blp.ILog as PacketDatumIdo;

                        // This is the same conversion as the row path, so both constructors
                        // produce the same string for the same timestamp.
                        DateTime dt = packetDatumIdo.DatumIdo.ToDateTime();
                        dt = dt.ToLocalTime();
                     
                        DatumIdoPontositasString = dt.ToString("G");

                    }
                    break;

                // Other log types keep only DatumIdo and LogTipus.
                default: break;
            }
            
        }

        /// <summary>
        /// Parancs rekord azonosító.
        /// </summary>
        public uint ParancsRekordId { get; set; }
        /// <summary>
        /// Filled only for the three reset log types.
        /// </summary>
        public uint InicializalasFileSorszam { get; set; }

        /// <summary>
        /// Local date-time text in "G" format, filled only for date-time records.
        /// </summary>
        public string DatumIdoPontositasString { get; set; }
        public string AdatString { get; set; }                        

        public void SetAdatStringFromRow(DataRow dr)
        {
            // Called before the switch in the row constructor, which decodes this text.
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
        }

        #endregion

    }
}
