/*
 * Represents one RFID reader log entry, filled either from a stored database row or from a log
 * packet received from the device. Wherever the raw status, error and alarm words are set, the
 * private refresh methods then decode them into boolean flags, so a raw word must be assigned
 * before its refresh runs. Card, reset and time-correction details come from the typed packet in
 * one constructor, or from the hex ADAT_STRING column in SetEszkozNaploSpecFromRow. CompareTo
 * orders entries by timestamp.
 */
namespace TalsaTix.Devices.RFIDReader4Pin
{
    using System;

    using TalsaTix.Classes;
    using TalsaTix.Database;
    using TalsaTix.Communications;
    using TalsaTix.Interfaces;
    using TalsaTix.DatabaseManager.Entities;
    using System.Data;
    using System.Resources;
    using TalsaTix.Database.Repositories;

    /// <summary>
    /// Az RFIDReader4 eszköz DBNaplója.
    /// </summary>
    public class RFIDReader4PinDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        #region Konstruktorok

        public RFIDReader4PinDBNaploRekord()
        {
        }

        /// <summary>
        /// Reads only the id, time, type and the three bit-field columns; card number, card
        /// standard and ADAT_STRING are read by SetEszkozNaploSpecFromRow. Each Set call comes
        /// before its refresh because the refresh reads the property just assigned.
        /// </summary>
        public RFIDReader4PinDBNaploRekord(DataRow dr)
            : this()
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);
            this.SetAllapotFromRow(dr);
            this._refreshAllapot();
            this.SetHibaFromRow(dr);
            this._refreshError();
            this.SetRiasztasFromRow(dr);
            this._refreshRiasztas();
        }

        public RFIDReader4PinDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            this.DatumIdo = blp.DTDatumIdo;
            // Stores the type mapped through the RFIDReader4 device type, while the switch below
            // uses the raw device code from the packet.
            this.LogTipus = LogType.GetEszkozLogTipus((int)DatabaseManager.Entities.DBEszkozTipus.eszkoztipusokEnum.RFIDReader4, blp.LogTipus);
            // Each case casts ILog with 'as'; if it is not the expected packet class, the variable
            // is null and the next member access throws NullReferenceException. Types not listed
            // leave the type-specific fields at their defaults.
            switch ((LogTypesRFIDReader4Pin)blp.LogTipus)
            {
                case LogTypesRFIDReader4Pin.DEBUG:
                    {
                        DebugPacket debugPacket = blp.ILog as DebugPacket;
                        this.AdatString = debugPacket.UzenetString;
                    }
                    break;

                case LogTypesRFIDReader4Pin.RESET:
                case LogTypesRFIDReader4Pin.LOW_VOLTAGE_RESET:
                // All three reset kinds share the PacketResetLog layout.
                case LogTypesRFIDReader4Pin.WATCHDOG_RESET:
                    {
                        PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                        this.ParancsRekordId = packetResetLog.RekordId;
                        this.InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    }
                    break;

                case LogTypesRFIDReader4Pin.DATUM_IDO_PONTOSITAS:
                    {
                        PacketDatumIdo packetDatumIdo = blp.ILog as PacketDatumIdo;
                        // Converted to local time and formatted with the culture's general "G"
                        // pattern (short date plus long time).
                        DateTime dtTmp = packetDatumIdo.DatumIdo.ToDateTime();
                        dtTmp = dtTmp.ToLocalTime();
                        this.DatumIdoPontositasString = dtTmp.ToString("G");
                    }
                    break;

                case LogTypesRFIDReader4Pin.STATUS:
                    {
                        RFIDReader4PinFullStatusPacket packetFullStatus = blp.ILog as RFIDReader4PinFullStatusPacket;
                        // Only STATUS entries carry the three raw words; other packet types leave
                        // them at zero and the flags false.
                        this.Riasztas = packetFullStatus.Riasztas;
                        this._refreshRiasztas();
                        this.Hiba = packetFullStatus.Error;
                        this._refreshError();
                        this.Allapot = packetFullStatus.Allapot;
                        this._refreshAllapot();
                    }
                    break;
                case LogTypesRFIDReader4Pin.KARTYA_SZAM_BELEPTETAS_OK:
                case LogTypesRFIDReader4Pin.KARTYA_SZAM_BELEPTETAS_OK_KULCS:
                case LogTypesRFIDReader4Pin.KARTYA_SZAM_BELEPTETAS_HIBA:
                case LogTypesRFIDReader4Pin.KARTYA_SZAM_BELEPTETAS_NYITVA:
                case LogTypesRFIDReader4Pin.KARTYA_SZAM_MEGJELENT:
                case LogTypesRFIDReader4Pin.KARTYA_SZAMU_KULCS_KIADVA:
                    {
                        PacketKartyaSzam packetKartyaSzam = blp.ILog as PacketKartyaSzam;
                        // The card number is requested for the MIFARE type, while the standard
                        // comes from the packet itself and is turned into a display name.
                        this.KartyaSzam = packetKartyaSzam.GetKartyaSzam(DBKartya.MIFARE.Tipus);
                        this.KartyaSzabvany = packetKartyaSzam.GetKartyaSzabvany();
                        this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(this.KartyaSzabvany);
                    }
                    break;
            }
        }

        #endregion Konstruktorok

        #region Publikus tulajdonságok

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
                // HH gives the 24-hour clock; the dots are literal.
                return this.DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        public int LogTipus
        {
            get;
            set;
        }
        
        public string LogTipusString
        {
            get
            {
                return LogType.GetErtesitesTipusNev(this.LogTipus);
            }
        }

        public Int16 Allapot
        {
            get;
            set;
        }

        public string AllapotHexString
        {
            get
            {
                // "X2" gives uppercase hex padded to two digits, e.g. 10 gives "0A"; a negative
                // value prints all four digits of the Int16, e.g. -1 gives "FFFF".
                return this.Allapot.ToString("X2");
            }
        }

        public bool IsLed1
        {
            get;
            set;
        }
        
        public bool IsLed2
        {
            get;
            set;
        }
        
        public bool IsZummer
        {
            get;
            set;
        }
        
        public bool IsRele
        {
            get;
            set;
        }
        
        public bool IsIn1
        {
            get;
            set;
        }
        
        public bool IsIn2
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

        public Int16 Hiba
        {
            get;
            set;
        }

        public string HibaHexString
        {
            get
            {
                return this.Hiba.ToString("X2");
            }
        }
        
        public bool IsRTCHiba
        {
            get;
            set;
        }
        
        public bool IsFlashHiba
        {
            get;
            set;
        }
        
        public Int16 Riasztas
        {
            get;
            set;
        }

        public string RiasztasHexString
        {
            get
            {
                return this.Riasztas.ToString("X2");
            }
        }

        public Int64 KartyaSzam
        {
            get;
            set;
        }
        
        public Int16 KartyaSzabvany
        {
            get;
            set;
        }
        
        public string KartyaSzabvanyString
        {
            get;
            set;
        }
        
        public UInt32 ParancsRekordId
        {
            get;
            set;
        }
        
        public UInt32 InicializalasFileSorszam
        {
            get;
            set;
        }

        public String DatumIdoPontositasString
        {
            get;
            set;
        }
        
        public String AdatString
        {
            get;
            set;
        }

        public Int64 FileSorszam
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        #endregion Publikus tulajdonságok

        #region Privát metódusok

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Bit 0 is the RTC error and bit 1 the flash error; e.g. Hiba 3 sets both, and 2 sets
            // only IsFlashHiba. Higher bits are ignored.
            this.IsRTCHiba = (this.Hiba & (byte)1) > 0 ? true : false;
            this.IsFlashHiba = (this.Hiba & (byte)2) > 0 ? true : false;
        }

        private void _refreshAllapot()
        {
            // Bits 0 to 7 of Allapot map in order to LED1, LED2, buzzer, relay, IN1, IN2, OUT1 and
            // OUT2. Example: Allapot 21 (16+4+1) sets IsLed1, IsZummer and IsIn1 and clears the
            // rest; bits above 7 are ignored.
            this.IsLed1 = (this.Allapot & (byte)1) > 0 ? true : false;
            this.IsLed2 = (this.Allapot & (byte)2) > 0 ? true : false;
            this.IsZummer = (this.Allapot & (byte)4) > 0 ? true : false;
            this.IsRele = (this.Allapot & (byte)8) > 0 ? true : false;
            this.IsIn1 = (this.Allapot & (byte)16) > 0 ? true : false;
            this.IsIn2 = (this.Allapot & (byte)32) > 0 ? true : false;
            this.IsOut1 = (this.Allapot & (byte)64) > 0 ? true : false;
            this.IsOut2 = (this.Allapot & (byte)128) > 0 ? true : false;
        }

        #endregion Privát metódusok

        #region Publikus metódusok

        public void SetIdFromRow(DataRow dr)
        {
            this.Id = dr.GetRowValue("ID", (uint)0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parsed from the value's string form with the current culture; a DBNull column gives
            // an empty string, and DateTime.Parse then throws FormatException.
            this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // Throws FormatException if the column is empty or not an integer.
            Int32 iTmp = Int32.Parse(dr["LOG_TIPUS"].ToString());
            this.LogTipus = iTmp;
        }

        public void SetAllapotFromRow(DataRow dr)
        {
            this.Allapot = dr.GetRowValue("STATUSZ_BITEK", (Int16)0);
        }

        public void SetHibaFromRow(DataRow dr)
        {
            this.Hiba = dr.GetRowValue("HIBA_BYTE", (Int16)0);
        }

        public void SetRiasztasFromRow(DataRow dr)
        {
            this.Riasztas = dr.GetRowValue("RIASZTAS_BITEK", (Int16)0);
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            this.KartyaSzam = dr.GetRowValue("KARTYA_SZAM", (Int64)0);
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            this.KartyaSzabvany = dr.GetRowValue("KARTYA_SZABVANY", (Int16)0);
        }
        
        public void SetAdatStringFromRow(DataRow dr)
        {
            // A DBNull column becomes an empty string.
            this.AdatString = dr["ADAT_STRING"].ToString();
        }

        /// <summary>
        /// Fills the card and data-string fields for a row, but not the status, error or alarm bit
        /// fields, and decodes ADAT_STRING for reset and time-correction entries.
        /// </summary>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            this.SetIdFromRow(dr);
            this.SetDatumIdoFromRow(dr);
            this.SetLogTipusFromRow(dr);
            this.SetKartyaSzamFromRow(dr);
            this.SetKartyaSzabvanyFromRow(dr);
            this.SetAdatStringFromRow(dr);

            this.KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev((Int32)this.KartyaSzabvany);
            switch ((LogTypesRFIDReader4Pin)this.LogTipus)
            {
                case LogTypesRFIDReader4Pin.RESET:
                case LogTypesRFIDReader4Pin.LOW_VOLTAGE_RESET:
                case LogTypesRFIDReader4Pin.WATCHDOG_RESET:
                    {
                        // The hex text must decode to at least 8 bytes: bytes 0-3 give the command
                        // record id and bytes 4-7 the initialisation file sequence number, in the
                        // machine's byte order; with fewer bytes, BitConverter throws.
                        Byte[] packet = TalsaTix.Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                        this.ParancsRekordId = BitConverter.ToUInt32(packet, 0);
                        this.InicializalasFileSorszam = BitConverter.ToUInt32(packet, 4);
                    }
                    break;
                case LogTypesRFIDReader4Pin.DATUM_IDO_PONTOSITAS:
                    {
                        Byte[] packet = TalsaTix.Communications.Packets.GetByteArrayFromHexText(this.AdatString);
                        // The decoded bytes are parsed as a MicroDateTime and shown with the "G"
                        // pattern.
                        MicroDateTime packetMicroDateTime = new MicroDateTime();
                        packetMicroDateTime.FromBytes(packet);
                        this.DatumIdoPontositasString = packetMicroDateTime.ToDateTime().ToString("G");
                    }
                    break;
            }
        }

        public int CompareTo(Object obj)
        {
            RFIDReader4PinDBNaploRekord other = obj as RFIDReader4PinDBNaploRekord;
            // Orders by DatumIdo ascending, and equal timestamps compare as 0. Passing anything
            // other than this class leaves other null and throws NullReferenceException.
            if (this.DatumIdo < other.DatumIdo)
                return -1;
            else
                if (this.DatumIdo == other.DatumIdo)
                    return 0;
                else
                    return 1;
        }

        #endregion Publikus metódusok
    }
}
