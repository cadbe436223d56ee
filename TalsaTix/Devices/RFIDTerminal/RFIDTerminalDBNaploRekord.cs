/*
 * Holds one terminal log entry in a form suited to display and sorting, built either from a
 * database row or from a packet read from the device. Both paths set the raw numeric fields
 * (Allapot, Hiba, Riasztas) and then call the matching _refresh method, which unpacks the bits
 * into the Is... flags. A raw field changed later without a refresh therefore leaves its flags
 * stale. SetEszkozNaploSpecFromRow is a separate loader that decodes type-specific detail from the
 * hex text in ADAT_STRING, and CompareTo orders entries by timestamp.
 */
using System;
using TalsaTix.Database;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Egy napló rekordot reprezentáló osztály.
    /// </summary>
    public class RFIDTerminalDBNaploRekord : Classes.EntityBase, IComparable, IDBLog, IDatumIdo
    {
        /// <summary> C++ : alap konstruktor</summary>
        public RFIDTerminalDBNaploRekord()
        {
            
        }

        /// <summary>
        /// Az adatbázisból származó rekord feldolgozása
        /// </summary>
        /// <param name="dr">Az adatbázisból származó rekord (az adatbázisból egy darab rekord, amelyet a napló eszközből olvastam, csakis annak a tblLog tipusú rekordjai)</param>
        /// <remarks> C++ konstruktor</remarks>
        public RFIDTerminalDBNaploRekord(DataRow dr)
            : this()
        {
            // Each refresh call must follow its setter, because it derives the flags from the
            // value just read.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetAllapotFromRow(dr);
            _refreshAllapot();
            SetHibaFromRow(dr);
            _refreshError();
            SetRiasztasFromRow(dr);
            _refreshRiasztas();
        }

        /// <summary>
        /// Az eszközból származó rekord (vagyis csomag) feldolgozása
        /// </summary>
        /// <param name="blp">Az eszközből származó csomag, amelyet feldolgoztam</param>
        public RFIDTerminalDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // The stored type is the value mapped by GetEszkozLogTipus, while the switch below
            // tests the raw device code in blp.LogTipus.
            LogTipus = LogType.GetEszkozLogTipus(30, blp.LogTipus);

            // Each case casts blp.ILog with 'as', so the payload must be of the type that case
            // expects; otherwise the cast yields null and the next member access throws
            // NullReferenceException. Codes not listed leave the type-specific fields at their
            // defaults.
            switch (blp.LogTipus)
            {
                case 9:
                    DebugPacket dp = blp.ILog as DebugPacket;
                    AdatString = dp.UzenetString;
                    break;
                case 1:
                case 2:
                case 3:
                    PacketResetLog logTypePacket = blp.ILog as PacketResetLog;
                    ParancsRekordId = logTypePacket.RekordId;
                    InicializalasFileSorszam = logTypePacket.InicializalasFileSorszam;
                    break;
                case 7:
                    PacketDatumIdo pda = blp.ILog as PacketDatumIdo;
                    DateTime dt = pda.DatumIdo.ToDateTime();
                    // The decoded timestamp is shifted to local time and then formatted with the
                    // current culture's general pattern.
                    dt = dt.ToLocalTime();
                    DatumIdoPontositasString = dt.ToString("G");
                    break;
                case 20:
                    RFIDTerminalFullStatusPacket sp = blp.ILog as RFIDTerminalFullStatusPacket;
                    Riasztas = sp.Riasztas;
                    _refreshRiasztas();
                    Hiba = sp.Error;
                    _refreshError();
                    Allapot = sp.Allapot;
                    _refreshAllapot();
                    Kepernyo = sp.Kepernyo;
                    Gomb = sp.Gomb;
                    break;
                case 100:
                case 101:
                case 102:
                case 110:
                case 120:
                case 125:
                    PacketKartyaSzam dpks = blp.ILog as PacketKartyaSzam;
                    // The card number is read using the MIFARE card type, while the standard comes
                    // from the packet and is turned into a display name.
                    KartyaSzam = dpks.GetKartyaSzam(DBKartya.MIFARE.Tipus);
                    KartyaSzabvany = dpks.GetKartyaSzabvany();
                    KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany);
                    MozgasJogcim = dpks.MozgasJogcim;
                    break;
                case 80:
                    PacketGomb pgomb = blp.ILog as PacketGomb;
                    Gomb = (ushort)pgomb.Key;
                    break;
            }
        }

        public uint Id { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }
        public int LogTipus { get; set; }
        public string LogTipusString { get { return LogType.GetErtesitesTipusNev(LogTipus); } }
        public short Allapot { get; set; }
        /// <summary>
        /// 'X2' gives at least two hex digits; a negative short prints all four, so -1 gives FFFF.
        /// </summary>
        public string AllapotHexString { get { return Allapot.ToString("X2"); } }
        public ushort Kepernyo { get; set; }
        public ushort Gomb { get; set; }
        public bool IsLed1 { get; set; }
        public bool IsLed2 { get; set; }
        public bool IsLed3 { get; set; }
        public bool IsZummer { get; set; }
        public bool IsRele { get; set; }
        public bool IsVilagitas { get; set; }
        public short Hiba { get; set; }
        public string HibaHexString { get { return Hiba.ToString("X2"); } }
        public bool IsRTCHiba { get; set; }
        public bool IsEPROMHiba { get; set; }
        public bool IsTouchHiba { get; set; }
        public short Riasztas { get; set; }
        public string RiasztasHexString { get { return Riasztas.ToString("X2"); } }
        public long KartyaSzam { get; set; }
        public short KartyaSzabvany { get; set; }
        public short MozgasJogcim { get; set; }
        public string KartyaSzabvanyString { get; set; }
        public uint ParancsRekordId { get; set; }
        public uint InicializalasFileSorszam { get; set; }
        public string DatumIdoPontositasString { get; set; }
        public string AdatString { get; set; }
        public long FileSorszam { get; set; }
        public int Index { get; set; }

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Bits 0-2 of Hiba map to the three flags; for example, Hiba = 5 (binary 101) sets
            // IsRTCHiba and IsTouchHiba and clears IsEPROMHiba.
            IsRTCHiba = (Hiba & 1) > 0;
            IsEPROMHiba = (Hiba & 2) > 0;
            IsTouchHiba = (Hiba & 4) > 0;
        }

        private void _refreshAllapot()
        {
            // Bits 0-5 of Allapot map to the six flags; for example, Allapot = 37 (32 + 4 + 1)
            // sets IsLed1, IsLed3 and IsVilagitas, and AllapotHexString shows 25.
            IsLed1 = (Allapot & 1) > 0;
            IsLed2 = (Allapot & 2) > 0;
            IsLed3 = (Allapot & 4) > 0;
            IsZummer = (Allapot & 8) > 0;
            IsRele = (Allapot & 16) > 0;
            IsVilagitas = (Allapot & 32) > 0;
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = Database.DataRowValue.GetRowValue(dr, "ID", 0U);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse uses the current culture and throws FormatException if the column
            // text, including an empty value, is not a date.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws if LOG_TIPUS is empty or not an integer.
            int lt = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = lt;
        }

        public void SetAllapotFromRow(DataRow dr)
        {
            Allapot = Database.DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
        }

        public void SetHibaFromRow(DataRow dr)
        {
            Hiba = Database.DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
        }

        public void SetRiasztasFromRow(DataRow dr)
        {
            Riasztas = Database.DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = Database.DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0L);
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (short)0);
        }

        public void SetMozgasJogcimFromRow(DataRow dr)
        {
            MozgasJogcim = Database.DataRowValue.GetRowValue(dr, "MOZGAS_JOGCIM", (short)0);
        }

        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = dr["ADAT_STRING"].ToString();
        }

        public void SetEszkozNaploSpecFromRow(DataRow dr)
        {
            // Unlike the DataRow constructor, this loader reads no status, error or alarm columns,
            // so those values and their flags stay as they were.
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);

            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetMozgasJogcimFromRow(dr);
            SetAdatStringFromRow(dr);
            // The short is passed through its string form to get the same number as an int.
            KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));


            // The cases test the LOG_TIPUS column value, and each one decodes ADAT_STRING from hex
            // text into bytes.
            switch (LogTipus)
            {
                case 1:
                case 2:
                case 3:
                    byte[] byteArray = Communications.Packets.GetByteArrayFromHexText(AdatString);
                    // BitConverter uses the machine's byte order, and the array needs at least 8
                    // bytes. For example, 01 00 00 00 02 00 00 00 gives record id 1 and file
                    // number 2 on a little-endian machine; fewer bytes throw ArgumentException.
                    ParancsRekordId = BitConverter.ToUInt32(byteArray, 0);
                    InicializalasFileSorszam = BitConverter.ToUInt32(byteArray, 4);
                    break;
                case 7:
                    
                    byte[] byteArray2 = Communications.Packets.GetByteArrayFromHexText(AdatString);
                    MicroDateTime mdt = new MicroDateTime();
                    mdt.FromBytes(byteArray2);
                    // No local-time conversion is applied here, unlike in the packet-based
                    // constructor.
                    DatumIdoPontositasString = mdt.ToDateTime().ToString("G");
                    break;
                case 504:
                    byte[] byteArray3 = Communications.Packets.GetByteArrayFromHexText(AdatString);
                    // Only the first byte is used as the button code; an empty array throws
                    // IndexOutOfRangeException.
                    Gomb = byteArray3[0];
                    break;
            }
        }

        /// <summary>
        /// COMPARE
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Sorting a list of these gives ascending time order, and equal timestamps compare as
            // 0. obj must be an instance of this class; otherwise the 'as' cast yields null and
            // the comparison throws.
            RFIDTerminalDBNaploRekord logItem = obj as RFIDTerminalDBNaploRekord;
            if (DatumIdo < logItem.DatumIdo)
            {
                return -1;
            }
            else if (DatumIdo == logItem.DatumIdo)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
