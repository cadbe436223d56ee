/*
 * Defines the byte codes of RFID reader log entries and a name table for them, which the static
 * constructor builds once. That constructor fills DictLogType and then copies every pair into
 * DictLogTypeWithStructures, which record display and the enum list read.
 */
using System.Collections.Generic;

using TalsaTix.Classes;

namespace TalsaTix.Devices.RFIDReader
{
	public class RFIDReaderLogType : LogType
	{
		public const byte BASE = 0x00;
		public const byte RESET = 0x01;
		public const byte FACTORY = 0x02;
		public const byte INIC = 0x03;
		public const byte PARAM_ERROR = 0x05;
		/// <summary>
		/// Declared after PARAM_ERROR although its code, 0x04, is lower; names are keyed by value,
		/// so the order here does not matter.
		/// </summary>
		public const byte UPGRADE = 0x04;
		public const byte DEBUG = 0x06;

		public const byte STATUS = 0x0A;

		public const byte KARTYA_ERVENYTELEN = 0x64;
		public const byte KARTYA_TILTVA_JOG = 0x65;
		public const byte KARTYA_ERKEZETT = 0x66;
		public const byte BELEPES = 0x6E;
		public const byte KILEPES = 0x78;
		public const byte ATHALADAS = 0x82;
		public const byte JELOLO = 0xFF;

		static RFIDReaderLogType()
		{
			// Both tables are created here before any use; every key added below is distinct, so
			// no Add throws on a duplicate.
			RFIDReaderLogType.DictLogType = new Dictionary<byte, string>();
			RFIDReaderLogType.DictLogTypeWithStructures = new Dictionary<byte, string>();

			RFIDReaderLogType.DictLogType.Add(BASE, "Alap esemény");
			RFIDReaderLogType.DictLogType.Add(RESET, "Reset");
			RFIDReaderLogType.DictLogType.Add(FACTORY, "Gyári állapot");
			RFIDReaderLogType.DictLogType.Add(INIC, "Inicializálás");
			RFIDReaderLogType.DictLogType.Add(PARAM_ERROR, "Paraméterek megsérültek");
			RFIDReaderLogType.DictLogType.Add(UPGRADE, "Szoftverfrissítés");
			RFIDReaderLogType.DictLogType.Add(DEBUG, "Debug");
			RFIDReaderLogType.DictLogType.Add(STATUS, "Státusz");

			RFIDReaderLogType.DictLogType.Add(KARTYA_ERVENYTELEN, "Kártya érvénytelen");
			RFIDReaderLogType.DictLogType.Add(KARTYA_TILTVA_JOG, "Kártya tiltva jog");
			RFIDReaderLogType.DictLogType.Add(KARTYA_ERKEZETT, "Kártya érkezett");
			RFIDReaderLogType.DictLogType.Add(BELEPES, "Belépés");
			RFIDReaderLogType.DictLogType.Add(KILEPES, "Kilépés");
			RFIDReaderLogType.DictLogType.Add(ATHALADAS, "Áthaladás");
			RFIDReaderLogType.DictLogType.Add(JELOLO, "Jelölő");

			// The copy is a separate dictionary, so later changes to one table do not show in the
			// other.
			foreach (KeyValuePair<byte, string> kvp in RFIDReaderLogType.DictLogType)
			{
				RFIDReaderLogType.DictLogTypeWithStructures.Add(kvp.Key, kvp.Value);
			}
		}

		public static Dictionary<byte, string> DictLogType { get; private set; }
		public static Dictionary<byte, string> DictLogTypeWithStructures { get; private set; }


		/// <summary>
		/// Builds one EnumEntity per code-name pair, in the dictionary's enumeration order, and
		/// returns a new list on each call.
		/// </summary>
		public static List<EnumEntity> GetEszkozOsszesLogTipusEnum()
		{
			List<EnumEntity> logTipusList = new List<EnumEntity>();
			foreach (KeyValuePair<byte, string> kvp in RFIDReaderLogType.DictLogTypeWithStructures)
			{
				EnumEntity ee = new EnumEntity(kvp.Key, kvp.Value);
				logTipusList.Add(ee);
			}

			return logTipusList;
		}
	}
}
