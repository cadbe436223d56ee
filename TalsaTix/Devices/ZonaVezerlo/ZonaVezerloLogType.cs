/*
 * Defines the zone controller's log type codes and builds the tables that turn a code into its
 * Hungarian label; this happens once, in the static constructor. DictLogType gets the fixed
 * entries. DictLogTypeWithStructures is then filled with copies of all of them, and
 * DictDynamicLogType starts empty. GetEszkozOsszesLogTipusEnum turns the second table into
 * EnumEntity items, and ZonaVezerloDBNaploRekord reads the same table for its type label.
 */
using System.Collections.Generic;
using TalsaTix.Classes;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloLogType : LogType
    {
        #region ENUM-ok
        /// <summary>
        /// Éles napló enum-ok.
        /// </summary>
        public const byte DEBUG_EXTENDED = 19;
        public const byte STATUS_EXTENDED = 21;
        public const byte STRUCTURE_VERSION = 30;
        public const byte STRUCTURE_INVALID = 31;
        public const byte STRUCTURE_VERSIO_CHANGED = 32;
        public const byte TERULETFIGYELES_BE = 40;
        public const byte TERULETFIGYELES_KI = 41;
        public const byte HIBA_TERULET = 42;
        public const byte HIBA_TERULET_OK = 43;

        /// <summary>
        /// Codes 128–143 run one per structure number. Like 40–43, they are not added by the static
        /// constructor, so LogTipusString shows them as numbers.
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
        public const byte JELOLO = 255;
        #endregion

        #region Konstruktorok

        static ZonaVezerloLogType()
        {
            // Each table is a new instance. The static constructor runs before the first read of
            // any static property here, so the tables are ready when first used.
            DictLogType = new Dictionary<byte, string>();
            DictLogTypeWithStructures = new Dictionary<byte, string>();
            DictDynamicLogType = new Dictionary<byte, string>();
            // Dictionary.Add throws on a duplicate key. Adding a code that is already listed, for
            // example 19 both as a literal and via DEBUG_EXTENDED, would make the type initializer
            // fail with TypeInitializationException.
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

            // Copied entry by entry, so the two tables hold equal pairs but are separate
            // dictionaries. Later additions to one do not appear in the other.
            foreach (KeyValuePair<byte, string> pair in DictLogType)
            {
                DictLogTypeWithStructures.Add(pair.Key, pair.Value);
            }

        }
        #endregion

        #region Propertyk
        public static Dictionary<byte, string> DictLogType { get; private set; }

        public static Dictionary<byte, string> DictLogTypeWithStructures { get; private set; }

        public static Dictionary<byte, string> DictDynamicLogType { get; protected set; } 
        #endregion

        #region Metódusok
        /// <summary>
        /// Builds a new list on every call, with one EnumEntity per entry of
        /// DictLogTypeWithStructures, the code as key and the label as text.
        /// </summary>
        public static List<EnumEntity> GetEszkozOsszesLogTipusEnum()
        {
            List<EnumEntity> listEnum = new List<EnumEntity>();
            foreach (KeyValuePair<byte, string> pair in DictLogTypeWithStructures)
            {
                EnumEntity enumEntity = new EnumEntity(pair.Key, pair.Value);
                listEnum.Add(enumEntity);
            }
            return listEnum;
        }

        #endregion

        #region Protected Metódusok
        /// <summary>
        /// Returns a DataList over an empty list, newly built on each call.
        /// </summary>
        public static DataList GetDefaultDataList()
        {
            List<AData> dataList = new List<AData>();


            DataList data = new DataList(dataList);

            return data;
        } 
        #endregion
    }
}
