/*
 * Represents one working-time terminal log entry, built either from a database row or from a
 * received BaseLogPacket, and sortable by event time. Both paths store the raw status, error and
 * alarm values and then derive boolean flags from their bits through the _refresh helpers, which
 * must run after the raw value is set. The packet constructor picks the typed payload by log type
 * and copies its fields. SetEszkozNaploSpecFromRow does the same from stored columns, decoding the
 * hex ADAT_STRING by the numeric log type.
 */
using System;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class MunkaidoTerminalDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        #region Létrehozás, törlés

        public MunkaidoTerminalDBNaploRekord()
        {
           
        }

        /// <summary>
        /// Fills only the common columns and the bit-derived flags. Card, data string and
        /// type-specific fields keep their defaults unless SetEszkozNaploSpecFromRow is also
        /// called.
        /// </summary>
        public MunkaidoTerminalDBNaploRekord(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            // Must follow SetAllapotFromRow, because the flags are computed from the Allapot value
            // already stored.
            _refreshAllapot();
            SetHibaFromRow(dr);
            _refreshError();
            SetRiasztasFromRow(dr);
            _refreshRiasztas();
        }

        #endregion Létrehozás, törlés

        #region Metódusok
        /// <summary>
        /// Alap rekord létrehozására szolgáló segédmetódus.
        /// </summary>
        public MunkaidoTerminalDBNaploRekord(BaseLogPacket blp) : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // The stored LogTipus is the device-specific code returned by this lookup, while the
            // switch below branches on the packet's own log type.
            LogTipus = LogType.GetEszkozLogTipus(KodTablaElem.Eszkoz_tipus_ID.MUNKAIDO_TERMINAL, blp.LogTipus);

            // Each case casts ILog with as, so the payload object must match the log type. Log
            // types with no case leave the type-specific fields unset.
            switch (blp.LogTipus)
            {
                case PacketLogTipus.LogType.Debug:
                    {
                        DebugPacket debugPacket = blp.ILog as DebugPacket;
                        AdatString = debugPacket.UzenetString;
                    }
                    break;
                case PacketLogTipus.LogType.Cold:
                case PacketLogTipus.LogType.Warm:
                case PacketLogTipus.LogType.Start:
                    {
                        PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
                        ParancsRekordId = packetResetLog.RekordId;
                        InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
                    }
                    break;
                case PacketLogTipus.LogType.DatumIdo:
                    {
                        PacketDatumIdo packetDatumIdo = blp.ILog as PacketDatumIdo;
                        // The device time becomes a DateTime and is converted to local time before
                        // being formatted with the culture's general date and long time pattern.
                        DateTime dt = packetDatumIdo.DatumIdo.ToDateTime();
                        dt = dt.ToLocalTime();
                        DatumIdoPontositasString = dt.ToString("G");
                    }
                    break;
                case PacketLogTipus.LogType.FullStatus:
                    {
                        MunkaidoTerminalFullStatusPacket munkaidoTerminalFullStatusPacket = blp.ILog as MunkaidoTerminalFullStatusPacket;
                        // Each raw value is set before its refresh call so that the derived flags
                        // match the new bits.
                        Riasztas = munkaidoTerminalFullStatusPacket.Riasztas;
                        _refreshRiasztas();
                        Hiba = munkaidoTerminalFullStatusPacket.Error;
                        _refreshError();
                        Allapot = munkaidoTerminalFullStatusPacket.Allapot;
                        _refreshAllapot();
                        Kepernyo = munkaidoTerminalFullStatusPacket.Kepernyo;
                        Gomb = munkaidoTerminalFullStatusPacket.Gomb;
                    }
                    break;
                case PacketLogTipus.LogType.Leolvasas:
                case PacketLogTipus.LogType.Ervenyes:
                case PacketLogTipus.LogType.Ervenytelen:
                case PacketLogTipus.LogType.AdottZarasAzonosito:
                case PacketLogTipus.LogType.AjtoNyitva:
                case PacketLogTipus.LogType.ReleAktiv:
                    {
                        PacketKartyaSzam packetKartyaSzam = blp.ILog as PacketKartyaSzam;
                        // The card number keeps 56 bits only when the standard byte equals the
                        // MIFARE type code; otherwise it keeps 32 bits, as worked out in
                        // PacketKartyaSzam.GetKartyaSzam.
                        KartyaSzam = packetKartyaSzam.GetKartyaSzam(DBKartya.MIFARE.Tipus);
                        KartyaSzabvany = packetKartyaSzam.GetKartyaSzabvany();
                        KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                        MozgasJogcim = packetKartyaSzam.MozgasJogcim;
                    }
                    break;
                case PacketLogTipus.LogType.Gomb:
                    {
                        PacketGomb packetGomb = blp.ILog as PacketGomb;
                        // A key press entry carries only the key code.
                        Gomb = packetGomb.Key;
                    }
                    break;
            }
        }

        #endregion Metódusok
        #region Tulajdonságok

        /// <summary>
        /// A rekord naplóban egyedi azonosítója.
        /// </summary>
        public UInt32 Id { get; set; }

        /// <summary>
        /// Az esemény bekövetkeztének dátuma idője.
        /// </summary>
        public DateTime DatumIdo { get; set; }

        /// <summary>
        /// Az esemény bekövetkeztének dátuma idejét szöveges formában megadó tulajdonság.
        /// </summary>
        public string DatumIdoString
        {
            get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        /// <summary>
        /// Az eszköz napló bejegyzés típusa.
        /// </summary>
        public Int32 LogTipus { get; set; }

        /// <summary>
        /// Az eszköz napló bejegyzés típusát szöveges formában megadó tulajdonság.
        /// </summary>
        public string LogTipusString
        {
            get { return LogType.GetErtesitesTipusNev(LogTipus); }
        }

        /// <summary>
        /// Az eszköz pillanatnyi állapotát megadó tulajdonság (bitek).
        /// </summary>
        public Int16 Allapot { get; set; }

        /// <summary>
        /// Szöveges formában megjelenített 8 bites állapot
        /// </summary>
        public string AllapotHexString
        {
            // X2 pads to at least two hex digits: 0x0A gives 0A and 0x123 gives 123, while a
            // negative Int16 shows four digits, so -1 gives FFFF.
            get { return Allapot.ToString("X2"); }
        }

        /// <summary>
        /// Both are set from the full status payload, and Gomb is also set from key press entries
        /// in both the packet and the row paths.
        /// </summary>
        public UInt16 Kepernyo { get; set; }
        public UInt16 Gomb { get; set; }

        /// <summary>
        /// These six flags mirror bits 0x01 through 0x20 of Allapot and change only when
        /// _refreshAllapot runs.
        /// </summary>
        public bool IsLed1 { get; set; }
        public bool IsLed2 { get; set; }
        public bool IsLed3 { get; set; }
        public bool IsZummer { get; set; }
        public bool IsRele { get; set; }
        public bool IsVilagitas { get; set; }

        /// <summary>
        /// Az eszköz pillanatnyi hibaállapotát megadó tulajdonság (bitek).
        /// </summary>
        public Int16 Hiba { get; set; }

        public string HibaHexString
        {
            get { return Hiba.ToString("X2"); }
        }

        /// <summary>
        /// These mirror bits 0x01, 0x02 and 0x04 of Hiba and change only when _refreshError runs.
        /// </summary>
        public bool IsRTCHiba { get; set; }
        public bool IsEPROMHiba { get; set; }
        public bool IsTouchHiba { get; set; }

        /// <summary>
        /// Az eszköz pillanatnyi riasztási állapotát megadó tulajdonság (bitek).
        /// </summary>
        public Int16 Riasztas { get; set; }

        public string RiasztasHexString
        {
            get { return Riasztas.ToString("X2"); }
        }

        /// <summary>
        /// Olvasott kártyaszám
        /// </summary>
        public Int64 KartyaSzam { get; set; }

        public Int16 KartyaSzabvany { get; set; }

        public Int16 MozgasJogcim { get; set; }

        public String KartyaSzabvanyString { get; set; }

        public UInt32 ParancsRekordId { get; set; }

        public UInt32 InicializalasFileSorszam { get; set; }

        public string DatumIdoPontositasString { get; set; }

        public string AdatString { get; set; }

        public Int64 FileSorszam { get; set; }

        public int Index { get; set; }

        #endregion

        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// For example, Hiba 0x05 sets IsRTCHiba and IsTouchHiba and clears IsEPROMHiba. Bits above
        /// 0x04 are ignored.
        /// </summary>
        private void _refreshError()
        {
            IsRTCHiba = (Hiba & 0x01) > 0;
            IsEPROMHiba = (Hiba & 0x02) > 0;
            IsTouchHiba = (Hiba & 0x04) > 0;
        }

        /// <summary>
        /// Each flag tests one bit: Allapot 0x12 makes only IsLed2 (0x02) and IsRele (0x10) true.
        /// Bits above 0x20 are ignored.
        /// </summary>
        private void _refreshAllapot()
        {
            IsLed1 = (Allapot & 0x01) > 0;
            IsLed2 = (Allapot & 0x02) > 0;
            IsLed3 = (Allapot & 0x04) > 0;
            IsZummer = (Allapot & 0x08) > 0;
            IsRele = (Allapot & 0x10) > 0;
            IsVilagitas = (Allapot & 0x20) > 0;
        }
        

        /// <summary>
        /// Rekord azonosítójának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetIdFromRow(DataRow dr)
        {
            Id = Database.DataRowValue.GetRowValue<UInt32>(dr, "ID", 0);
        }

        /// <summary>
        /// Rekord dátumidejének beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse uses the current culture and throws FormatException for empty or
            // unparsable text, which includes DBNull because its text is empty.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        /// <summary>
        /// Rekord napló típusának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetLogTipusFromRow(DataRow dr)
        {
            // The value is parsed from the column text, so empty or non-numeric content throws
            // instead of falling back to a default.
            int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = logTipus;
        }

        /// <summary>
        /// Rekord állapotbyte-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = Database.DataRowValue.GetRowValue<Int16>(dr, "STATUSZ_BITEK", 0);
        }

        /// <summary>
        /// Rekord hibabyte-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = Database.DataRowValue.GetRowValue<Int16>(dr, "HIBA_BYTE", 0);
        }

        /// <summary>
        /// Rekord riasztásbyte-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = Database.DataRowValue.GetRowValue<Int16>(dr, "RIASZTAS_BITEK", 0);
        }

        /// <summary>
        /// Rekord kártyaszám-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue<Int64>(dr, "KARTYA_SZAM", 0);
        }

        /// <summary>
        /// Rekord kártyaszabvány-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue<Int16>(dr, "KARTYA_SZABVANY", 0);
        }

        /// <summary>
        /// Rekord mozgaáshatósági jogcím-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetMozgasJogcimFromRow(DataRow dr)
        {
            MozgasJogcim = DataRowValue.GetRowValue<Int16>(dr, "MOZGAS_JOGCIM", 0);
        }

        /// <summary>
        /// Rekord string adat-jának beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = dr["ADAT_STRING"].ToString();
        }

        /// <summary>
        /// Rekord event tipus specifikus adat-jainak beállítása az adatsorral.
        /// </summary>
        /// <param name="dr">Adatbázis rekord</param>
        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            // The common setters run again here, so this method can fill an instance from a full
            // row on its own.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetMozgasJogcimFromRow(dr);
            SetAdatStringFromRow(dr);

            // The Int16 is converted to int through its text before the standard name lookup.
            KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));
            // Branches on the stored numeric log type and decodes ADAT_STRING according to that
            // type. Any other value leaves the type-specific fields untouched.
            switch (LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    {
                        // The first eight decoded bytes are read as two UInt32 values: the record
                        // id at offset 0 and the file number at offset 4, in the same order
                        // PacketResetLog writes them. Fewer than eight bytes make BitConverter
                        // throw.
                        byte[] dt = Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(dt, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(dt, 4);
                    }
                    break;
                case 7:
                    {
                        byte[] packet = Packets.GetByteArrayFromHexText(AdatString);
                        MicroDateTime mdt = new MicroDateTime();
                        // The decoded time is formatted as it comes, with no ToLocalTime step.
                        mdt.FromBytes(packet);
                        DatumIdoPontositasString = mdt.ToDateTime().ToString("G");
                    }
                    break;
                case 504:
                    {
                        byte[] packet = Packets.GetByteArrayFromHexText(AdatString);
                        // Only the first decoded byte is used as the key code, matching
                        // PacketGomb's one-byte layout. Empty data throws
                        // IndexOutOfRangeException.
                        Gomb = packet[0];
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares by DatumIdo only, so a sort puts the earliest entries first. Entries with equal
        /// times compare as equal whatever their other fields hold.
        /// </summary>
        public int CompareTo(object obj)
        {
            MunkaidoTerminalDBNaploRekord mtdnr = obj as MunkaidoTerminalDBNaploRekord;
            if (DatumIdo < mtdnr.DatumIdo)
                return -1;
            else if (DatumIdo == mtdnr.DatumIdo)
                return 0;
            else
                return 1;
        }
    }
}
