/*
 * Holds one RFID reader log entry, filled either from a database row or from a received log
 * packet, and gives display strings for its time, log type and card standard. The row constructor
 * runs one setter per column. The packet constructor copies the timestamp and type, then uses a
 * switch on the resolved type to pick type-specific payload fields. Fields that neither path sets
 * keep their default values. Records sort by timestamp alone through CompareTo.
 */
using System;
using System.Data;

using TalsaTix;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;

namespace TalsaTix.Devices.RFIDReader
{
	public class RFIDReaderDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
	{
		// PROPERTIES
		public uint Id { get; set; }
		public DateTime DatumIdo { get; set; }
		public string DatumIdoString
		{
			get
			{
				// Zero-padded, 24-hour format with dots between the date parts.
				return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
			}
		}
		public int LogTipus { get; set; }
		public string LogTipusString
		{
			get
			{
				// The type is looked up as a byte, and a code with no name falls back to its plain
				// number text: 7 gives "7".
				if (RFIDReaderLogType.DictLogTypeWithStructures.ContainsKey((byte)this.LogTipus))
					return RFIDReaderLogType.DictLogTypeWithStructures[(byte)this.LogTipus];
				return this.LogTipus.ToString();
			}
		}
		public long Sorszam { get; set; }
		public long NaploFileId { get; set; }
		public int ReadIndex { get; set; }

		public uint BelepesiAzonosito { get; set; }
		public int KartyaId { get; set; }
		public long KartyaSzam { get; set; }
		public short KartyaSzabvany { get; set; }
		public string KartyaSzabvanyString
		{ get { return DBKartya.GetKartyaSzabvanyNev(int.Parse(this.KartyaSzabvany.ToString())); } }
		public uint ParancsRekordId { get; set; }

		public string AdatString { get; set; }

		public long FileSorszam { get; set; }
		public int Index { get; set; }
        // PROPERTIES

        // CONSTRUCTORS
		public RFIDReaderDBNaploRekord() : base()
		{

		}
		/// <summary>
		/// Each setter reads one column; ParancsRekordId, FileSorszam and Index are not read here,
		/// so they stay 0.
		/// </summary>
		public RFIDReaderDBNaploRekord(DataRow dr)
			: this()
		{
			this.SetIdFromRow(dr);
			this.SetDatumIdoFromRow(dr);
			this.SetLogTipusFromRow(dr);
			this.SetSorszamFromRow(dr);
			this.SetNaploFileIdFromRow(dr);
			this.SetReadIndexFromRow(dr);
			this.SetAdatStringFromRow(dr);

			this.SetBelepesiAzonositoFromRow(dr);
			this.SetKartyaIdFromRow(dr);
			this.SetKartyaSzamFromRow(dr);
			this.SetKartyaSzabvanyFromRow(dr);
		}

		public RFIDReaderDBNaploRekord(BaseLogPacket blp)
			: this()
		{
			this.DatumIdo = blp.DTDatumIdo;
			this.LogTipus = LogType.GetEszkozLogTipus(1, blp.LogTipus);
			// AdatString starts as the hex form of the raw payload when there is one; the debug
			// case below replaces it with the message text.
			if (blp.ILog != null && blp.ILog.Adat != null)
				this.AdatString = Packets.GetHexStringFromByteArray(blp.ILog.Adat);

			// Only the listed types copy extra fields, so any other type keeps just the time, the
			// type and the hex data.
			switch(this.LogTipus)
			{
				case 9:
					DebugPacket dp = blp.ILog as DebugPacket;
					this.AdatString = dp.UzenetString;
					break;
				case RFIDReaderLogType.RESET:
				case RFIDReaderLogType.FACTORY:
					PacketResetLog resetLog = blp.ILog as PacketResetLog;
					this.ParancsRekordId = resetLog.RekordId;
					break;

				case 20:
				case RFIDReaderLogType.KARTYA_TILTVA_JOG:
				case RFIDReaderLogType.BELEPES:
				case RFIDReaderLogType.KILEPES:
				case 125:
					RFIDReaderStatusBasePacket basePacket = blp.ILog as RFIDReaderStatusBasePacket;
					this.KartyaId = basePacket.KartyaId;
					this.BelepesiAzonosito = basePacket.BelepesiAzonosito;
					break;

				case RFIDReaderLogType.KARTYA_ERVENYTELEN:
				case RFIDReaderLogType.KARTYA_ERKEZETT:
					PacketKartyaSzam kartyaSzam = blp.ILog as PacketKartyaSzam;
					this.KartyaSzam = kartyaSzam.KartyaSzam;
					// A card number packet carries no standard, so the 125 kHz standard from
					// DBKartya is recorded for it.
					this.KartyaSzabvany = (short)DBKartya.KHZ125.Tipus;
					
					break;
			}			
		}
        // CONSTRUCTORS

		public void SetIdFromRow(DataRow dr)
		{
			this.Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
		}
		public void SetDatumIdoFromRow(DataRow dr)
		{
			// Unlike the columns read with a typed default, the timestamp and the type are parsed
			// straight from the cell text, so malformed text throws.
			this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
		}

        public void SetLogTipusFromRow(DataRow dr)
        {
            int intValue = int.Parse(dr["LOG_TIPUS"].ToString());
            this.LogTipus = intValue;
        }

		public void SetSorszamFromRow(DataRow dr)
		{
			this.Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", (long)0);
		}
		public void SetNaploFileIdFromRow(DataRow dr)
		{
			this.NaploFileId = DataRowValue.GetRowValue(dr, "NAPLO_FILE_ID", (long)0);
		}
		public void SetReadIndexFromRow(DataRow dr)
		{
			this.ReadIndex = DataRowValue.GetRowValue(dr, "READ_INDEX", 0);
		}
		public void SetBelepesiAzonositoFromRow(DataRow dr)
		{
			this.BelepesiAzonosito = DataRowValue.GetRowValue(dr, "BELEPESI_AZONOSITO", (uint)0);
		}

		public void SetKartyaIdFromRow(DataRow dr)
		{
			this.KartyaId = DataRowValue.GetRowValue(dr, "KARTYA_ID", (int)0);
		}

		public void SetKartyaSzamFromRow(DataRow dr)
		{
			this.KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", (uint)0);
		}

		public void SetKartyaSzabvanyFromRow(DataRow dr)
		{
			this.KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (short)0);
		}

		public void SetAdatStringFromRow(DataRow dr)
		{
			this.AdatString = dr["ADAT_STRING"].ToString();
		}

        public int CompareTo(object obj)
        {
            var c = obj as RFIDReaderDBNaploRekord;
            // Only DatumIdo is compared, so two records with the same timestamp rank equal
            // whatever their Sorszam.
            if (this.DatumIdo < c.DatumIdo)
            {
                return -1;
            }
            else if (this.DatumIdo == c.DatumIdo)
            {
                return 0;
            }
            return 1;
        }
	}
}
