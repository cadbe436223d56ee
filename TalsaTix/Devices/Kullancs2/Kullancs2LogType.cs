/*
 * Defines the event codes and the default measurement layout for one device type. A static
 * constructor fills three byte-to-text lookup tables once. The first holds the base event names,
 * the second is a copy of them extended with sixteen structure codes, and the third is a subset of
 * the area, motion, power-state and wire-break codes. GetDefaultDataList builds 60 AData entries
 * in sequence, each started from a copy of the one before and given its own index, database column
 * name and numbered display name, then wraps them in a DataList. The constants name only some of
 * the codes, and others such as 44, 45, 60 and 61 appear only as literal numbers.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Database;

namespace TalsaTix.Devices.Kullancs2
{
    /// <summary>
    /// Log event codes for this device. Codes 128-143 name the structure records and appear only in
    /// DictLogTypeWithStructures.
    /// </summary>
    public class Kullancs2LogType : LogType
    {
        /// <summary>
        /// STATUS_EXTENDED is 21, next to the plain status code 20, which has no constant of its
        /// own.
        /// </summary>
        public const byte STATUS_EXTENDED = 21;

        public const byte STRUCTURE_VERSION = 30;
        public const byte STRUCTURE_INVALID = 31;
        public const byte STRUCTURE_VERSIO_CHANGED = 32;

        public const byte TERULETFIGYELES_BE = 40;
        public const byte TERULETFIGYELES_KI = 41;
        public const byte HIBA_TERULET = 42;
        public const byte HIBA_TERULET_OK = 43;

        public const byte SMS_KULDES_SIKERES = 46;
        public const byte SMS_KULDES_SIKERTELEN = 47;

        public const byte ACTIVE = 50;
        public const byte STAND_BY = 51;
        public const byte POWER_OFF = 52;
        public const byte SLEEP = 53;
        public const byte GSM_BEKAPCSOLASA = 54;
        public const byte GSM_KIKAPCSOLASA = 55;

        /// <summary>
        /// The structure codes are consecutive, so STRUCTURE n equals 127 + n; for example
        /// STRUCTURE16 is 127 + 16 = 143.
        /// </summary>
        public const byte STRUCTURE1 = 128;
        public const byte STRUCTURE2 = 129;
        public const byte STRUCTURE3 = 130;
        public const byte STRUCTURE4 = 131;
        public const byte STRUCTURE5 = 132;
        public const byte STRUCTURE6 = 133;
        public const byte STRUCTURE7 = 134;
        public const byte STRUCTURE8 = 135;
        public const byte STRUCTURE9 = 136;
        public const byte STRUCTURE10 = 137;
        public const byte STRUCTURE11 = 138;
        public const byte STRUCTURE12 = 139;
        public const byte STRUCTURE13 = 140;
        public const byte STRUCTURE14 = 141;
        public const byte STRUCTURE15 = 142;
        public const byte STRUCTURE16 = 143;

        /// <summary>
        /// JELOLO is 255, the highest value a byte can hold.
        /// </summary>
        public const byte JELOLO = 255;

        /// <summary>
        /// The three tables are filled in order: DictLogType first, then copied into
        /// DictLogTypeWithStructures, then DictDynamicLogType picks entries out of DictLogType by
        /// key. Reordering so a lookup runs before its key is added throws.
        /// </summary>
        static Kullancs2LogType()
        {
            // Reading one of the const fields above does not run this constructor, since consts
            // are compiled into the caller; it runs once, before the first use of a static
            // property or method of this class.
            DictLogType = new System.Collections.Generic.Dictionary<byte, string>();
            DictLogTypeWithStructures = new System.Collections.Generic.Dictionary<byte, string>();
            DictDynamicLogType = new System.Collections.Generic.Dictionary<byte, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so each code can appear
            // only once per table. Codes with no entry, such as 14-19 or 22-29, have no text, and
            // an indexer lookup on them throws KeyNotFoundException.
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
            DictLogType.Add(20, "Státusz");
            DictLogType.Add(STATUS_EXTENDED, "Státusz kiterjesztés");
            DictLogType.Add(STRUCTURE_VERSION, "Struktúra verzió");
            DictLogType.Add(STRUCTURE_INVALID, "Érvénytelen struktúra");
            DictLogType.Add(STRUCTURE_VERSIO_CHANGED, "Struktúra verzió változott");

            DictLogType.Add(TERULETFIGYELES_BE, "Területfigyelés bekapcsolva");
            DictLogType.Add(TERULETFIGYELES_KI, "Területfigyelés kikapcsolva");
            DictLogType.Add(HIBA_TERULET, "Hiba terület");
            DictLogType.Add(HIBA_TERULET_OK, "Hiba terület Ok");
            // Codes 44 and 45 have no named constant, so the literal here must match the literal
            // used when DictDynamicLogType reads them below.
            DictLogType.Add(44, "Mozgás riasztás");
            DictLogType.Add(45, "Mozgás riasztás megszűnés");

            DictLogType.Add(SMS_KULDES_SIKERES, "SMS küldés sikeres");
            DictLogType.Add(SMS_KULDES_SIKERTELEN, "SMS küldés sikertelen");

            DictLogType.Add(ACTIVE, "Aktív");
            DictLogType.Add(STAND_BY, "StandBy");
            DictLogType.Add(POWER_OFF, "Kikapcsolás");
            DictLogType.Add(SLEEP, "Alvás");
            DictLogType.Add(GSM_BEKAPCSOLASA, "GSM bekapcsolása");
            DictLogType.Add(GSM_KIKAPCSOLASA, "GSM kikapcsolása");
            // Codes 60 and 61 are also read back by literal in DictDynamicLogType, so changing the
            // key here makes that lookup throw.
            DictLogType.Add(60, "Szakadó szál riasztás");
            DictLogType.Add(61, "Szakadó szál riasztás megszűnés");
            
            // JELOLO is added before the copy loop, so it also reaches DictLogTypeWithStructures;
            // any code added to DictLogType after that loop would be missing from the extended
            // table.
            DictLogType.Add(JELOLO, "Jelölő");

            // Copying rather than sharing keeps the structure codes out of DictLogType.
            foreach (KeyValuePair<byte, string> kvp in DictLogType)
            {
                DictLogTypeWithStructures.Add(kvp.Key, kvp.Value);
            }

            // These sixteen keys cannot clash with the copied ones, because apart from 255 the
            // highest code in DictLogType is 61.
            DictLogTypeWithStructures.Add(STRUCTURE1, "Struktúra 1");
            DictLogTypeWithStructures.Add(STRUCTURE2, "Struktúra 2");
            DictLogTypeWithStructures.Add(STRUCTURE3, "Struktúra 3");
            DictLogTypeWithStructures.Add(STRUCTURE4, "Struktúra 4");
            DictLogTypeWithStructures.Add(STRUCTURE5, "Struktúra 5");
            DictLogTypeWithStructures.Add(STRUCTURE6, "Struktúra 6");
            DictLogTypeWithStructures.Add(STRUCTURE7, "Struktúra 7");
            DictLogTypeWithStructures.Add(STRUCTURE8, "Struktúra 8");
            DictLogTypeWithStructures.Add(STRUCTURE9, "Struktúra 9");
            DictLogTypeWithStructures.Add(STRUCTURE10, "Struktúra 10");
            DictLogTypeWithStructures.Add(STRUCTURE11, "Struktúra 11");
            DictLogTypeWithStructures.Add(STRUCTURE12, "Struktúra 12");
            DictLogTypeWithStructures.Add(STRUCTURE13, "Struktúra 13");
            DictLogTypeWithStructures.Add(STRUCTURE14, "Struktúra 14");
            DictLogTypeWithStructures.Add(STRUCTURE15, "Struktúra 15");
            DictLogTypeWithStructures.Add(STRUCTURE16, "Struktúra 16");

            // Subset of codes 40-45, 50-55 and 60-61; every key here must already exist in
            // DictLogType.
            DictDynamicLogType.Add(40, DictLogType[40]);
            // Each value is the same string stored in DictLogType, so changing the text there
            // changes it here too. The SMS codes 46 and 47 lie between these keys but are left out
            // of this table.
            DictDynamicLogType.Add(41, DictLogType[41]);
            DictDynamicLogType.Add(42, DictLogType[42]);
            DictDynamicLogType.Add(43, DictLogType[43]);
            DictDynamicLogType.Add(50, DictLogType[50]);
            DictDynamicLogType.Add(51, DictLogType[51]);
            DictDynamicLogType.Add(52, DictLogType[52]);
            DictDynamicLogType.Add(53, DictLogType[53]);
            DictDynamicLogType.Add(54, DictLogType[54]);
            DictDynamicLogType.Add(55, DictLogType[55]);
            // Codes 44, 45, 60 and 61 are added after the 50-55 group. Each key still has to be
            // present in DictLogType, as the existing note on this block says.
            DictDynamicLogType.Add(44, DictLogType[44]);
            DictDynamicLogType.Add(45, DictLogType[45]);
            DictDynamicLogType.Add(60, DictLogType[60]);
            DictDynamicLogType.Add(61, DictLogType[61]);
        }

        /// <summary>
        /// The setters are protected, so only this class and its subclasses can replace a table.
        /// The getters still return the Dictionary object itself, so any caller can add or remove
        /// entries in it.
        /// </summary>
        public static Dictionary<byte, string> DictLogType { get; protected set; }
        public static Dictionary<byte, string> DictLogTypeWithStructures { get; protected set; }
        public static Dictionary<byte, string> DictDynamicLogType { get; protected set; } 

        /// <summary>
        /// Builds the default measured-data list. Each entry is a copy of the previous one, so
        /// communication, value and database types carry over until changed; moving a line changes
        /// the types of every entry that follows it.
        /// </summary>
        public static DataList GetDefaultDataList()
        {
            // The whole list goes to the DataList constructor at the end, in index order 0-59.
            List<AData> _adatListWithouthLists = new List<AData>();

            // Incremented inside each InitName call, after Index and DBName use it, so Index,
            // DBName and the number in the name all agree (entry 0 is ADAT0, "0. Tápfeszültség").
            byte index = 0;

            // Entry 0 sets all three type properties explicitly: value type FloatDigit,
            // communication type 4 and database type 0. Every later entry starts from these.
            AData data = new AData() { Index = index, DBName = String.Format("ADAT{0}", index) };
            data.InitName(String.Format("{0}. Tápfeszültség", index++));
            data.DataValueType = (byte)Kullancs2AnalogDataType.FloatDigit;
            data.DataCommunicationType = 4;
            data.DataDatabaseType = 0;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GSM bekapcsolva", index++));
            // Only the value type changes here, to 0. Entries 2-10 set nothing else, so entries
            // 1-10 all carry value type 0, communication type 4 and database type 0.
            data.DataValueType = 0;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GSM hálózatra feljelentkezve", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GPRS hálózatra feljelentkezve", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Mozgás jelzés", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Tápfeszültség megváltozott jelzés", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Csörgetés jelzés", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. G szenzor hiba", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. W1 hőmérő hiba", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Szakadó szál riasztás", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = string.Format("ADAT{0}", index);
            data.InitName(string.Format("{0}. Óra IC hiba", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. G vektor X irány", index++));
            // Entries 11-13 share communication type 1; type 0 is set again at entry 14.
            data.DataCommunicationType = 1;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. G vektor Y irány", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. G vektor Z irány", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Mozgás intenzitás", index++));
            // Entry 14 returns to communication type 0, and entry 15 copies it unchanged.
            data.DataCommunicationType = 0;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GSM térerő", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GSM tápfeszültség [mV]", index++));
            // Entries 16-18 share communication type 2 and database type 1.
            data.DataCommunicationType = 2;
            data.DataDatabaseType = 1;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Akkumulátor töltöttségi szint [%]", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Tápfeszültség [mV] ", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. W1 hőmérsékelt átlagérték [C]", index++));
            // Entries 19 and 20 use communication type 3 and database type 0; entry 20 only copies
            // them.
            data.DataCommunicationType = 3;
            data.DataDatabaseType = 0;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. TCN75 hőmérsékelt átlagérték [C]", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GPS koordináta érvényes-e", index++));
            // Index 21 is the position that GetGPSValos reads.
            data.DataCommunicationType = 4;
            // From entry 21 the value type stays LogicalTrueFalse through entry 27, since none of
            // entries 22-27 resets it; only their communication and database types change.
            data.DataValueType = (byte)Kullancs2DigitalDataType.LogicalTrueFalse;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GPS sebesség", index++));
            // Entries 22 and 23 fall back to communication type 0 and keep database type 0.
            data.DataCommunicationType = 0;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(string.Format("{0}. GPS műholdak száma", index++));
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GPS szélesség", index++));
            // Indexes 24 and 25 have communication type 9, which the record constructor always
            // parses to a number, and are read by GetSzelesseg and GetHosszusag.
            data.DataCommunicationType = 9;
            // Database type 3 is set only here, is copied to entry 25, and is replaced by 1 at
            // entry 26.
            data.DataDatabaseType = 3;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. GPS hosszúság", index++));
            // Setting 9 again repeats the value copied from entry 24.
            data.DataCommunicationType = 9;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Üzemmód", index++));
            // Entries 26 and 27 share communication type 2 and database type 1. Entry 27 is the
            // last entry added before the loop, so index is 28 when the loop begins.
            data.DataCommunicationType = 2;
            data.DataDatabaseType = 1;
            _adatListWithouthLists.Add(data);
            data = data.Copy();
            data.Index = index;
            data.DBName = String.Format("ADAT{0}", index);
            data.InitName(String.Format("{0}. Mérő modul hibák", index++));
            _adatListWithouthLists.Add(data);

            // Four modules of eight entries each, starting at index 27, give 32 more entries and
            // 59 in total (indexes 0-58).
            for (int modulIndex = 1; modulIndex < 5; modulIndex++)
            {
                // Module n (1-4) takes indexes 28 + 8 × (n − 1) through 35 + 8 × (n − 1). For n =
                // 4 that is 52-59, so the list ends with 60 entries.
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                // modulIndex appears only in the display name, while DBName follows the running
                // index; for example, module 2's first multiport entry is ADAT36, named "36.
                // Modul2. Multiport 1.".
                data.InitName(String.Format("{0}. Modul{1}. Multiport 1.", index++, modulIndex));
                data.DataCommunicationType = 4;
                // The first entry of each module sets all three types again. Every module
                // therefore gets the same types, whatever the previous module's last entry left
                // behind (communication type 4, LogicalOnOff, database type 0).
                data.DataValueType = (byte)Kullancs2DigitalDataType.PULSE;
                data.DataDatabaseType = 1;
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. Multiport 2.", index++, modulIndex));
                // Multiports 2-4 copy communication type 4, value type PULSE and database type 1
                // from multiport 1 unchanged.
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. Multiport 3.", index++, modulIndex));
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. Multiport 4.", index++, modulIndex));
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. K szenzor hőmérséklet [1 C]", index++, modulIndex));
                // The value type stays PULSE from the multiport entries; only the communication
                // and database types switch here.
                data.DataCommunicationType = 3;
                data.DataDatabaseType = 0;
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. W1 hőmérséklet [1 C]", index++, modulIndex));
                // Setting 3 again repeats the value copied from the K sensor entry, and database
                // type 0 carries over.
                data.DataCommunicationType = 3;
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. Tápfeszültség [mV]", index++, modulIndex));
                // The module supply voltage returns to communication type 2 and database type 1,
                // like entries 16-18 before the loop.
                data.DataCommunicationType = 2;
                data.DataDatabaseType = 1;
                _adatListWithouthLists.Add(data);
                data = data.Copy();
                data.Index = index;
                data.DBName = String.Format("ADAT{0}", index);
                data.InitName(String.Format("{0}. Modul{1}. Táp kimenet bekapcsolva", index++, modulIndex));
                data.DataCommunicationType = 4;
                // This is the only place in the loop where LogicalOnOff is set. The next module's
                // first entry overrides it with PULSE, so only the last entry of each module
                // carries it.
                data.DataValueType = (byte)Kullancs2DigitalDataType.LogicalOnOff;
                data.DataDatabaseType = 0;
                _adatListWithouthLists.Add(data);
            }

            // After the loop index is 60, one past the last index used, and the list holds entries
            // 0-59.
            return new DataList(_adatListWithouthLists);
        }

    }
}
