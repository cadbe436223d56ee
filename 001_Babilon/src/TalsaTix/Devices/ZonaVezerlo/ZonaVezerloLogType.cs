/*
 * Defines the numeric log codes of this device type and builds lookup tables from code to display
 * name, once, in the static constructor. DictLogType is filled there and then copied into
 * DictLogTypeWithStructures, which the record and view classes use for names and filter choices.
 * DictDynamicLogType starts empty.
 */
using System;
using System.Collections.Generic;

using TalsaTix.Classes;

namespace TalsaTix.Devices.ZonaVezerlo
{
	public class ZonaVezerloLogType : LogType
	{
		public const Byte DEBUG_EXTENDED = 19;
		public const Byte STATUS_EXTENDED = 21;
		public const byte STRUCTURE_VERSION = 30;
		public const byte STRUCTURE_INVALID = 31;
		public const byte STRUCTURE_VERSIO_CHANGED = 32;

		public const Byte TERULETFIGYELES_BE = 40;
		public const Byte TERULETFIGYELES_KI = 41;
		public const Byte HIBA_TERULET = 42;
		public const Byte HIBA_TERULET_OK = 43;

		public const Byte STRUCTURE1 = 128;
		public const Byte STRUCTURE2 = 129;
		public const Byte STRUCTURE3 = 130;
		public const Byte STRUCTURE4 = 131;
		public const Byte STRUCTURE5 = 132;
		public const Byte STRUCTURE6 = 133;
		public const Byte STRUCTURE7 = 134;
		public const Byte STRUCTURE8 = 135;
		public const Byte STRUCTURE9 = 136;
		public const Byte STRUCTURE10 = 137;
		public const Byte STRUCTURE11 = 138;
		public const Byte STRUCTURE12 = 139;
		public const Byte STRUCTURE13 = 140;
		public const Byte STRUCTURE14 = 141;
		public const Byte STRUCTURE15 = 142;
		public const Byte STRUCTURE16 = 143;

		public const Byte JELOLO = 255;

		public static Dictionary<byte, string> DictLogType { get; private set; }
		public static Dictionary<byte, string> DictLogTypeWithStructures { get; private set; }
		/// <summary>
		/// The protected setter means only this class or a subclass can replace it.
		/// </summary>
		public static Dictionary<byte, string> DictDynamicLogType { get; protected set; }

		static ZonaVezerloLogType()
		{
			DictLogType = new Dictionary<byte, string>();
			DictLogTypeWithStructures = new Dictionary<byte, string>();
			DictDynamicLogType = new Dictionary<byte, string>();


			// Dictionary.Add throws on a repeated key, so listing a code twice here makes the type
			// initializer fail, and every later use of the class then throws
			// TypeInitializationException.
			DictLogType.Add(0, "Alap esemény");
			DictLogType.Add(1, "Reset");
			DictLogType.Add(2, "Gyári állapot");
			DictLogType.Add(3, "Inicializálás");
			DictLogType.Add(4, "Paraméterek megsérültek");
			DictLogType.Add(5, "Szoftverfrissítés");
			DictLogType.Add(6, "Paraméter változás");
			DictLogType.Add(7, "Óra pontosítás");
			DictLogType.Add(8, "Hiba állapot változás");
			DictLogType.Add(9, "Debug");
			DictLogType.Add(10, "Másodperc kitolás");
			DictLogType.Add(11, "RTC hiba");
			DictLogType.Add(12, "NVRam hiba");
			DictLogType.Add(13, "MMC hiba");
			DictLogType.Add(DEBUG_EXTENDED, "Debug kiterjesztés");
			DictLogType.Add(20, "Státusz");
			DictLogType.Add(STATUS_EXTENDED, "Státusz kiterjesztés");
			DictLogType.Add(STRUCTURE_VERSION, "Struktúra verzió");
			DictLogType.Add(STRUCTURE_INVALID, "Érvénytelen struktúra");
			DictLogType.Add(STRUCTURE_VERSIO_CHANGED, "Struktúra verzió változott");
			DictLogType.Add(50, "Aktív");
			DictLogType.Add(51, "StandBy");
			DictLogType.Add(52, "Kikapcsolás");
			DictLogType.Add(53, "Alvás");
			DictLogType.Add(JELOLO, "Jelölő");

			// Copies the entries into a separate dictionary, so later changes to one table do not
			// show in the other. Codes defined only as constants, such as 40 to 43 and 128 to 143,
			// are in neither table.
			foreach (var dt in DictLogType)
			{
				DictLogTypeWithStructures.Add(dt.Key, dt.Value);
			}
		}

		/// <summary>
		/// Builds one EnumEntity per code in DictLogTypeWithStructures, keeping both code and name;
		/// the log view then sorts this list by name.
		/// </summary>
		public static List<TalsaTix.Classes.EnumEntity> GetEszkozOsszesLogTipusEnum()
		{
			List<TalsaTix.Classes.EnumEntity> result = new List<TalsaTix.Classes.EnumEntity>();
			foreach (var e in DictLogTypeWithStructures)
			{
				TalsaTix.Classes.EnumEntity ee = new TalsaTix.Classes.EnumEntity((int)e.Key, e.Value);
				result.Add(ee);
			}
			return result;
		}
		/// <summary>
		/// Returns a DataList wrapped around a new, empty list.
		/// </summary>
		public static DataList GetDefaultDataList()
		{
			List<AData> datas = new List<AData>();

			DataList dl = new DataList(datas);
			return dl;
		}
	}
}
