/*
 * Represents one stored zone controller log row. The DataRow constructor fills the columns through
 * the Set...FromRow helpers. For rows whose LogTipus is DEBUG_EXTENDED, it also decodes the
 * ADAT_STRING column into a DebugExtendedPacket. The display properties derive text from the
 * stored values: DatumIdoString formats the timestamp, and LogTipusString looks the type up in
 * ZonaVezerloLogType.DictLogTypeWithStructures.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloDBNaploRekord : EntityBase, IDBLog, IDatumIdo
    {
        public ZonaVezerloDBNaploRekord()
        {
        }

        public ZonaVezerloDBNaploRekord(DataRow dr): this()
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetSorszamFromRow(dr);
            SetNaploFileIdFromRow(dr);
            SetReadIndexFromRow(dr);
            SetAdatStringFromRow(dr);

            // LogTipus must be set before this check, which is why SetLogTipusFromRow runs
            // earlier. For any other type, Debug stays null.
            if (LogTipus == ZonaVezerloLogType.DEBUG_EXTENDED)
            {
                Debug = new DebugExtendedPacket(dr);
            }
        }

        /// <summary>
        /// Debug rekord.
        /// </summary>
        public DebugExtendedPacket Debug { get; set; }

        /// <summary>
        /// Rekord ID.
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Dátumidő.
        /// </summary>
        public DateTime DatumIdo { get; set; }

        /// <summary>
        /// Dátumidő string.
        /// </summary>
        public string DatumIdoString
        {
            // Uses a fixed year.month.day pattern with 24-hour time, whatever the row's original
            // text looked like.
            get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        /// <summary>
        /// Log típus.
        /// </summary>
        public int LogTipus { get; set; }

        public string LogTipusString
        {
            get
            {
                // The int is cast to byte without a check, so values above 255 wrap; for example,
                // 275 becomes 19. Types with no table entry, such as 40, are shown as their
                // number.
                if (ZonaVezerloLogType.DictLogTypeWithStructures.ContainsKey((byte)LogTipus))
                    return ZonaVezerloLogType.DictLogTypeWithStructures[(byte)LogTipus];
                return LogTipus.ToString();
            }
        }

        /// <summary>
        /// Sorszám.
        /// </summary>
        public long Sorszam { get; set; }

        /// <summary>
        /// Napló file ID.
        /// </summary>
        public long NaploFileId { get; set; }

        /// <summary>
        /// Olvasási index.
        /// </summary>
        public int ReadIndex { get; set; }

        /// <summary>
        /// Parancs rekord id.
        /// </summary>
        public uint ParancsRekordId { get; set; }

        /// <summary>
        /// Adat bytearray hex stringben.
        /// </summary>
        public string AdatString { get; set; }

        /// <summary>
        /// FileSorszam, Index and ParancsRekordId are not filled by the DataRow constructor and
        /// keep their defaults unless a caller sets them.
        /// </summary>
        public long FileSorszam { get; set; }

        public int Index { get; set; }

        #region Metódusok
        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue(dr, "ID", 0u);
        }


        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parsed with the current culture. A DBNull value becomes an empty string, and
            // DateTime.Parse throws FormatException on it, which aborts the constructor.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }


        public void SetLogTipusFromRow(DataRow dr)
        {
            // Unlike the GetRowValue calls, this has no fallback. A DBNull or non-numeric
            // LOG_TIPUS throws FormatException.
            int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = logTipus;
        }


        public void SetSorszamFromRow(DataRow dr)
        {
            Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", 0L);
        }


        public void SetNaploFileIdFromRow(DataRow dr)
        {
            NaploFileId = DataRowValue.GetRowValue(dr, "NAPLO_FILE_ID", 0L);
        }

        public void SetReadIndexFromRow(DataRow dr)
        {
            ReadIndex = DataRowValue.GetRowValue(dr, "READ_INDEX", 0);
        }

        public void SetAdatStringFromRow(DataRow dr)
        {
            // Kept as the raw hex text. Only DEBUG_EXTENDED rows are decoded from it.
            AdatString = dr["ADAT_STRING"].ToString();
        }
        #endregion
    }
}
