/*
 * Holds one device log row read from a DataTable, mapping database columns to properties. For
 * extended debug entries it also decodes a DebugExtendedPacket from the same row.
 */
using System;
using System.Data;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.Devices.ZonaVezerlo
{
	public class ZonaVezerloDBNaploRekord : EntityBase, IDBLog, IDatumIdo
	{
		public ZonaVezerloDBNaploRekord() { }
		public ZonaVezerloDBNaploRekord(DataRow dr) : this()
		{
			SetIdFromRow(dr);
			SetDatumIdoFromRow(dr);
			SetLogTipusFromRow(dr);
			SetSorszamFromRow(dr);
			SetNaploFileIdFromRow(dr);
			SetReadIndexFromRow(dr);
			SetAdatStringFromRow(dr);
			// Only rows whose LOG_TIPUS is 19 (DEBUG_EXTENDED) get a Debug object; for all others
			// Debug stays null, and the log view checks for that before charting.
			if (LogTipus == ZonaVezerloLogType.DEBUG_EXTENDED)
				Debug = new DebugExtendedPacket(dr);
		}

		public DebugExtendedPacket Debug { get; set; }

		public uint Id { get; set; }
		public DateTime DatumIdo { get; set; }
		public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }
		public int LogTipus { get; set; }
		public string LogTipusString
		{
			get
			{
				// Codes missing from the dictionary fall back to the number itself, so 128 shows
				// as "128".
				if (ZonaVezerloLogType.DictLogTypeWithStructures.ContainsKey((byte)LogTipus))
					return ZonaVezerloLogType.DictLogTypeWithStructures[(byte)LogTipus];
				else
					return LogTipus.ToString();
			}
		}
		public long Sorszam { get; set; }
		public long NaploFileId { get; set; }
		public int ReadIndex { get; set; }
		public uint ParancsRekordId { get; set; }
		public string AdatString { get; set; }
		public long FileSorszam { get; set; }
		public int Index { get; set; }

		public void SetIdFromRow(DataRow dr)
		{
			Id = DataRowValue.GetRowValue(dr, "ID", 0u);
		}
		public void SetDatumIdoFromRow(DataRow dr)
		{
			// Parses the column's string form with the current culture; a value that fails to
			// parse throws FormatException and aborts the row constructor.
			DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
		}
		public void SetLogTipusFromRow(DataRow dr)
		{
			// int.Parse throws on an empty or non-numeric value, so LOG_TIPUS must hold a number.
			int logTipus = int.Parse(dr["LOG_TIPUS"].ToString());
			LogTipus = (logTipus);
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
			AdatString = dr["ADAT_STRING"].ToString();
		}
	}
}
