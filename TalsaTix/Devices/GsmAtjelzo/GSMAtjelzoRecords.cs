/*
 * Defines the device-type constants for the GSM transmitter and two log-record classes that turn
 * its logs into displayable rows, each built either from a database DataRow or from a decoded
 * LogEventBase. The status record copies raw status fields and derives hex strings and flags from
 * bit masks and from a GSM status level. The special record handles reset, time and debug logs,
 * keeping a command record id, an initialisation file number, a formatted timestamp or a raw data
 * string. Both event constructors map the event's LogTipus through LogType.GetEszkozLogTipus with
 * ESZKOZ_TIPUS_ID.
 */
using System;
using System.Runtime.Serialization;
using TalsaTix.Database;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;


namespace TalsaTix.Devices.GsmAtjelzo
{
    public static class GSMAtjelzo
    {
        /// <summary>
        /// Passed to LogType.GetEszkozLogTipus by both event constructors, so changing it changes
        /// the stored log type of every record built from an event.
        /// </summary>
        public const int ESZKOZ_TIPUS_ID = 12;
        public const string ESZKOZ_TIPUS_NEV = "GSMÁtjelző";
        public const string ESZKOZ_TIPUS_HARDVER = "210.1.0";
        public const string ESZKOT_TIPUS_PROJEKT = "CS012";
        public const string ESZKOZ_TIPUS_MEGJEGYZES = "Paradox Riasztó központ Contact ID átcsatoló az ENIGMA2 központ felé";

        public const byte GSM_ATJELZO_CONTROL = 0x50;
    }

    [DataContract]
    public class DBNaploRekordGSMAtjelzo : ANaploRekord
    {
        public DBNaploRekordGSMAtjelzo()
            : base()
        {
        }

        public DBNaploRekordGSMAtjelzo(DataRow dr) : base(dr)
        {
            // The (short) casts make each column read as short, while TAPFESZULTSEG uses an int
            // literal to match its int property.
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short) 0);
            Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
            GSMStatusz = DataRowValue.GetRowValue(dr, "GSM_STATUSZ", (short) 0);
            GSMTerero = DataRowValue.GetRowValue(dr, "GSM_TERERO", (short) 0);
            GSMSocketReady = DataRowValue.GetRowValue(dr, @"GSM_SOCKET_READY", (short) 0);
            Tapfeszultseg = DataRowValue.GetRowValue(dr, "TAPFESZULTSEG", 0);
            FifoCnt = DataRowValue.GetRowValue(dr, "FIFO_CNT", (short) 0);
            MsgString = DataRowValue.GetRowValue(dr, "MSG", "");
}

        public DBNaploRekordGSMAtjelzo(LogEventBase blp)
             : this()
        {
            DatumIdo = blp.DTDatumIdo;
            this.LogTipus = LogType.GetEszkozLogTipus(GSMAtjelzo.ESZKOZ_TIPUS_ID, blp.LogTipus);

            // If ILog is not a status event, every status field keeps its default: 0, and null for
            // MsgString.
            LogEventStatusGSMAtjelzo le = blp.ILog as LogEventStatusGSMAtjelzo;
            if (le != null)
            {
                Riasztas = le.Riasztas;
                Hiba = le.Hiba;
                Allapot = le.Allapot;

                GSMStatusz = le.GSMStatusz;
                GSMTerero = le.GSMTereroSzazalek;
                GSMSocketReady = le.GSMSocketReady;
                Tapfeszultseg = le.Tapfeszultseg;
                FifoCnt = le.FifoCnt;
                MsgString = le.MsgString;
            }
        }

        public short Allapot { get; set; }
        public short Hiba { get; set; }
        public short Riasztas { get; set; }

        public short GSMStatusz { get; set; }
        public short GSMTerero { get; set; }
        public short GSMSocketReady { get; set; }
        public int Tapfeszultseg { get; set; }
        public short FifoCnt { get; set; }
        public string MsgString { get; set; }

        /// <summary>
        /// "X2" pads to at least two hex digits, so 5 gives "05" while 0x1A3 gives "1A3".
        /// </summary>
        public string AllapotHexString
        {
            get { return Allapot.ToString("X2"); }
        }

        public string HibaHexString
        {
            get { return Hiba.ToString("X2"); }
        }

        public string RiasztasHexString
        {
            get { return Riasztas.ToString("X2"); }
        }

        public bool IsRTCHiba
        {
            // Hiba is a bit field: bit 0 drives this flag, bit 1 IsFlashHiba and bit 2
            // IsNVRamHiba, so Hiba = 0x05 sets IsRTCHiba and IsNVRamHiba only.
            get { return (Hiba & 0x01) > 0; }
        }

        public bool IsFlashHiba
        {
            get { return (Hiba & 0x02) > 0; }
        }

        public bool IsNVRamHiba
        {
            get { return (Hiba & 0x04) > 0; }
        }

        public bool IsGSMTap
        {
            // GSMStatusz is read as a ladder: each flag through IsGPRSKapcsolat needs a level one
            // higher, so GSMStatusz = 3 makes the first three flags true and IsGSMKapcsolat and
            // later false.
            get { return GSMStatusz > 0;}
        }

        public bool IsGSMSorosPortiKommunikacio
        {
            get { return GSMStatusz > 1; }
        }

        public bool IsGSMPinKodOk
        {
            get { return GSMStatusz > 2; }
        }


        public bool IsGSMKapcsolat
        {
            get { return GSMStatusz > 3; }
        }

        public bool IsGSMSMSFogadas
        {
            get { return GSMStatusz > 4; }
        }

        public bool IsGPRSKapcsolat
        {
            get { return GSMStatusz > 5; }
        }

        public bool IsBabilonKommunikacio
        {
            // Bits 0–1 of GSMSocketReady drive this flag and bits 2–3 drive IsEnigmaKommunikacio,
            // so 0x04 gives false here and true there.
            get { return (GSMSocketReady & 0x03 ) > 0; }
        }

        public bool IsEnigmaKommunikacio
        {
            get { return (GSMSocketReady & 0x0C) > 0; }
        }

        
    }

    [DataContract]
    public class DBNaploRekordSpecGSMAtjelzo : ANaploRekord
    {
        public DBNaploRekordSpecGSMAtjelzo()
            : base()
        {
        }

        public DBNaploRekordSpecGSMAtjelzo(DataRow dr)
            : base(dr)
        {
            // ADAT_STRING is read for every log type; the switch below only adds derived fields
            // for reset and time logs.
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");

            // Switches on LogTipus as left by the base constructor from the row.
            switch (LogTipus)
            {
                case 1: // reset LOG
                case 2: // reset LOG
                case 3: // reset LOG
                    {
                        // The hex text must decode to at least 8 bytes: bytes 0–3 become
                        // ParancsRekordId and bytes 4–7 InicializalasFileSorszam, using
                        // BitConverter's machine byte order.
                        byte[] adat = Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(adat, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(adat, 4);
                    }
                    break;

                case 7: // time log
                    {
                        byte[] adat = Packets.GetByteArrayFromHexText(AdatString);
                        MicroDateTime dt = new MicroDateTime();
                        // The time bytes are decoded by MicroDateTime and formatted with "G", the
                        // current culture's general date and long time pattern.
                        dt.FromBytes(adat);
                        DatumIdoPontositasString = dt.ToDateTime().ToString("G");
                    }
                    break;
            }  

        }

        public DBNaploRekordSpecGSMAtjelzo(LogEventBase blp)
             : this()
        {
            DatumIdo = blp.DTDatumIdo;
            this.LogTipus = LogType.GetEszkozLogTipus(GSMAtjelzo.ESZKOZ_TIPUS_ID, blp.LogTipus);
            
            // Switches on the device's raw log type, not on the mapped LogTipus set above.
            switch (blp.LogTipus)
            {
                case 0x09: // Fejlesztoi LOG
                    {
                        LogEventDebug le = blp.ILog as LogEventDebug;
                        // Only the event path fills AdatString for debug logs, from the message
                        // text.
                        AdatString = le.UzenetString;
                    }
                    break;

                case 0x01: // reset LOG ez cpu 1-rol jo
                case 0x02: // reset LOG ez cpu 2-rol jo
                case 0x03: // reset LOG ez cpu 3-rol jo
                    {
                        LogEventReset le = blp.ILog as LogEventReset;
                        ParancsRekordId = le.RekordId;
                        InicializalasFileSorszam = le.InicializalasFileSorszam;
                    }
                    break;

                case 0x07: // time log
                    {
                        LogEventDatumIdo le = blp.ILog as LogEventDatumIdo;
                        DateTime dt = le.DatumIdo.ToDateTime();
                        // Converted to local time before formatting with "G".
                        dt = dt.ToLocalTime();
                        DatumIdoPontositasString = dt.ToString("G");
                    }
                    break;
            }
        }

        public UInt32 ParancsRekordId { get; set; }
        public UInt32 InicializalasFileSorszam { get; set; }
        public string DatumIdoPontositasString { get; set; }
        public string AdatString { get; set; }
    }

}
