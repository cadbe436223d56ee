/*
 * Defines the byte event codes that devices in this namespace write into their logs, maps each
 * code to a Hungarian display name, and builds the default set of 17 data fields carried with a
 * log entry. The static constructor fills DictLogType once and then clones it into
 * DictLogTypeWithStructures, so both lookups start with the same 22 codes. GetDefaultDataList
 * builds the fields in a fixed index order, each one starting from the field before it.
 * GetKullancsDataCount returns the number of fields that list produces.
 */
using System;
using System.Collections.Generic;

using TalsaTix.DatabaseManager.Entities;

using TalsaTix.Localization;

namespace TalsaTix.Devices.Kullancs
{
	/// <summary>
	/// Device log event codes and their display names. Each code must be unique, since the
	/// dictionaries' Add throws on duplicates.
	/// </summary>
	public class KullancsLogType : LogType
	{
		/// <summary>
		/// The setter is private, but the getter hands out the dictionary itself, so any caller can
		/// still add or remove entries.
		/// </summary>
		public static Dictionary<byte, string> DictLogType { get; private set; }
		public static Dictionary<byte, string> DictLogTypeWithStructures { get; private set; }

		/// <summary>
		/// Being const, these values are compiled into calling code. Reading one does not run the
		/// static constructor, and changing a value means rebuilding the callers.
		/// </summary>
		public const byte BASE = 0x00;
		public const byte RESET = 0x03;
		public const byte FACTORY = 0x04;
		public const byte INIC = 0x90;
		public const byte PARAM_ERROR = 0x80;
		public const byte UPGRADE = 0x20;
		public const byte PARAMS_CHANGED = 0x60;
		public const byte TIME_CHANGED = 0x70;
		public const byte ERROR_CHANGED = 0x50;
		public const byte DEBUG = 0x02;
		public const byte STATUS = 0x01;
		public const byte STATUS_EXTENDED = 0x05;
		public const byte STATUS_EXTENDED_2 = 0x06;
		public const byte TERULETFIGYELES_BE = 0x11;
		public const byte TERULETFIGYELES_KI = 0x21;
		public const byte HIBA_TERULET = 0x31;
		public const byte HIBA_TERULET_OK = 0x41;
		public const byte ACTIVE = 0x10;
		public const byte STAND_BY = 0x30;
		public const byte POWER_OFF = 0x40;
		public const byte SLEEP = 0xA0;
		public const byte JELOLO = 0xFF;

		/// <summary>
		/// Runs once, before the first use of either dictionary or either static method. A
		/// duplicate key here surfaces as a TypeInitializationException on that first use and on
		/// every later use of the type.
		/// </summary>
		static KullancsLogType()
		{
			DictLogType = new Dictionary<byte, string>();
			DictLogTypeWithStructures = new Dictionary<byte, string>();

			// 22 codes are registered. A new constant with no line here is missing from both
			// dictionaries, so indexing by it throws KeyNotFoundException.
			DictLogType.Add(KullancsLogType.BASE, "Alap esemény");
			DictLogType.Add(KullancsLogType.RESET, "Reset");
			DictLogType.Add(KullancsLogType.FACTORY, "Gyári állapot");
			DictLogType.Add(KullancsLogType.INIC, "Inicializálás");
			DictLogType.Add(KullancsLogType.PARAM_ERROR, "Paraméterek megsérültek");
			DictLogType.Add(KullancsLogType.UPGRADE, "Szoftverfrissítés");
			DictLogType.Add(KullancsLogType.PARAMS_CHANGED, "Paraméter változás");
			DictLogType.Add(KullancsLogType.TIME_CHANGED, "Óra pontosítás");
			DictLogType.Add(KullancsLogType.ERROR_CHANGED, "Hiba állapot változás");
			DictLogType.Add(KullancsLogType.DEBUG, "Debug");
			DictLogType.Add(KullancsLogType.STATUS, "Státusz");
			DictLogType.Add(KullancsLogType.STATUS_EXTENDED, "Státusz kiterjesztés");
			DictLogType.Add(KullancsLogType.STATUS_EXTENDED_2, "Státusz kiterjesztés 2");
			DictLogType.Add(KullancsLogType.TERULETFIGYELES_BE, "Területfigyelés bekapcsolva");
			DictLogType.Add(KullancsLogType.TERULETFIGYELES_KI, "Területfigyelés kikapcsolva");
			DictLogType.Add(KullancsLogType.HIBA_TERULET, "Hiba terület");
			DictLogType.Add(KullancsLogType.HIBA_TERULET_OK, "Hiba terület Ok");
			DictLogType.Add(KullancsLogType.ACTIVE, "Aktív");
			DictLogType.Add(KullancsLogType.STAND_BY, "StandBy");
			DictLogType.Add(KullancsLogType.POWER_OFF, "Kikapcsolás");
			DictLogType.Add(KullancsLogType.SLEEP, "Alvás");
			DictLogType.Add(KullancsLogType.JELOLO, "Jelölő");

			// The structure dictionary starts as a copy, so entries added to it later leave
			// DictLogType unchanged.
			foreach (KeyValuePair<byte, string> kvp in DictLogType)
			{
				// Add throws on a key that is already present, but the target is empty at this
				// point, so every key is new.
				DictLogTypeWithStructures.Add(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Default data fields. Each entry is a Copy of the previous one, so any setting not
		/// reassigned is inherited. For example, GSM_KAPCSOLAT_AKTIV keeps the Normal value type
		/// and BoolFromInt from the entry before it.
		/// </summary>
		public static DataList GetDefaultDataList()
		{
			List<AData> listDefaultDbIrasok = new List<AData>();

			// Indexes run 0..16 in insertion order, and _fromStatusBase and the packet constructor
			// fill values by this order.
			byte index2 = 0;

			// The first field sets the starting values that later copies inherit: Bool value type,
			// Byte communication type and Smallint database type.
			AData defaultHiba = new AData();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("HIBA");
			defaultHiba.InitName(String.Format("Hiba"));
			defaultHiba.DataValueType = (byte)DataValueTypes.Bool;
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			defaultHiba.DataDatabaseType = (byte)DataDatabaseSQLType.Smallint;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("AKKU_SZINT_SZAZALEK");
			defaultHiba.InitName(String.Format("Akkumulátor szint (%)"));
			// Only the value type changes, so the battery level keeps Byte communication and
			// Smallint storage from HIBA.
			defaultHiba.DataValueType = (byte)DataValueTypes.Normal;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("TAP");
			defaultHiba.InitName(String.Format("Táp"));
			defaultHiba.DataValueType = (byte)DataValueTypes.Bool;
			// TAP reads a Bool from an integer through BoolFromInt. This setting carries forward
			// until GSM_TERERO switches back to Byte.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.BoolFromInt;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GSM_TERERO");
			defaultHiba.InitName(String.Format("GSM térerő (%)"));
			defaultHiba.DataValueType = (byte)DataValueTypes.Normal;
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GSM_BEKAPCSOLVA");
			defaultHiba.InitName(String.Format("GSM bekapcsolva"));
			// GSM_BEKAPCSOLVA pairs a Normal value type with BoolFromInt, and
			// GPRS_KAPCSOLAT_AKTIV, two entries down, also inherits this pair unchanged.
			defaultHiba.DataValueType = (byte)DataValueTypes.Normal;
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.BoolFromInt;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GSM_KAPCSOLAT_AKTIV");
			defaultHiba.InitName(String.Format("GSM kapcsolat aktív"));
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPRS_KAPCSOLAT_AKTIV");
			defaultHiba.InitName(String.Format("GPRS kapcsolat aktív"));
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("SEBESSEG");
			defaultHiba.InitName(String.Format("Sebesség"));
			// Setting Byte here replaces the BoolFromInt carried over from the GSM and GPRS
			// fields. The Normal value type and Smallint storage still come from earlier entries.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GYORSULAS");
			defaultHiba.InitName(String.Format("Gyorsulás"));
			// GYORSULAS ends up with the same settings as SEBESSEG: Normal, Byte and Smallint.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GYORSULAS_MEGSZAKITAS");
			defaultHiba.InitName(String.Format("Gyorsulás megszakítás"));
			// Both settings switch back to the flag style that TAP uses, a Bool read from an
			// integer.
			defaultHiba.DataValueType = (byte)DataValueTypes.Bool;
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.BoolFromInt;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPS_VALOS");
			defaultHiba.InitName(String.Format("GPS érvényesség"));
			// GPS_VALOS inherits BoolFromInt from the previous entry.
			defaultHiba.DataValueType = (byte)DataValueTypes.Bool;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPS_SZELESSEG");
			defaultHiba.InitName(String.Format("GPS szélesség"));
			defaultHiba.DataValueType = (byte)DataValueTypes.Place6;
			// All three settings change together here, and GPS_HOSSZUSAG inherits the whole group
			// without setting anything of its own.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Szorzo100000;
			defaultHiba.DataDatabaseType = (byte)DataDatabaseSQLType.Lat;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPS_HOSSZUSAG");
			defaultHiba.InitName(String.Format("GPS hosszúság"));
			// Longitude inherits the Szorzo100000 and Lat settings from latitude.
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPS_MUHOLDAK_SZAMA");
			defaultHiba.InitName(String.Format("GPS műholdak száma"));
			// After the two coordinate fields, all three settings must be reset. Otherwise the
			// satellite count would inherit Place6, Szorzo100000 and Lat.
			defaultHiba.DataValueType = (byte)DataValueTypes.Normal;
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			defaultHiba.DataDatabaseType = (byte)DataDatabaseSQLType.Smallint;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("GPS_SEBESSEG");
			defaultHiba.InitName(String.Format("GPS sebesség"));
			// GPS_SEBESSEG keeps Normal and Smallint from the satellite count, and the Byte
			// written here equals the value it already inherited.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("HOMERSEKLET");
			defaultHiba.InitName(String.Format("Hőmérséklet"));
			// HOMERSEKLET ends with the same Normal, Byte and Smallint settings as GPS_SEBESSEG.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Byte;
			listDefaultDbIrasok.Add(defaultHiba);

			defaultHiba = defaultHiba.Copy();
			defaultHiba.Index = index2++;
			defaultHiba.DBName = String.Format("ELEKTROMOS_AKKU_FESZULTSEG");
			defaultHiba.InitName(String.Format("Elektromos akku feszültség"));
			// This is the only field read as Short. Its Normal value type and Smallint storage are
			// inherited.
			defaultHiba.DataCommunicationType = (byte)DataDatabaseCommunicationType.Short;
			listDefaultDbIrasok.Add(defaultHiba);

			// The last entry takes index 16, leaving index2 at 17, which is the value
			// GetKullancsDataCount returns.
			return new DataList(listDefaultDbIrasok);
		}

		/// <summary>
		/// Always 17, matching the count of default fields (indexes 0..16), whatever the version.
		/// </summary>
		public static int GetKullancsDataCount(byte szoftverVerzio)
		{
			// The count is a literal and is not derived from the list, so adding or removing a
			// field in GetDefaultDataList needs a matching change here.
			return 17;
		}
	}
}
