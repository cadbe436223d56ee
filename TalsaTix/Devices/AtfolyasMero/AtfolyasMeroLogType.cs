/*
 * Holds the flow meter's log type codes and builds static code-to-name lookup tables once, in the
 * static constructor, before any member is used. DictLogType lists the generic device events
 * together with the meter-specific codes. DictLogTypeWithStructures starts as a copy of it, and
 * DictDynamicLogType starts empty. Other code reads these tables for display names
 * (AtfolyasMeroDBNaploRekord.LogTipusString) and for selection lists
 * (GetEszkozOsszesLogTipusEnum).
 */
using TalsaTix.Classes;
using System.Collections.Generic;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class AtfolyasMeroLogType:LogType
    {
        #region Constants
        /// <summary>
        /// Struktúra verziója
        /// </summary>
        public const byte STRUCTURE_VERSION = 30;
        /// <summary>
        /// Struktúra verzió lett beállítva
        /// </summary>
        public const byte STRUCTURE_VERSIO_CHANGED = 32;
        /// <summary>
        /// Kiadó kód megadása
        /// </summary>
        public const byte KIADO = 60;
        /// <summary>
        /// Vételező kód megadása
        /// </summary>
        public const byte VETELEZO = 61;
        /// <summary>
        /// Eszköz kód megadása
        /// </summary>
        public const byte ESZKOZ = 62;
        /// <summary>
        /// Tankolás indítása
        /// </summary>
        public const byte START = 63;
        /// <summary>
        /// Tankolás befejezése
        /// </summary>
        public const byte STOP = 64;
        /// <summary>
        /// Szabálytalan vételezés
        /// </summary>
        public const byte SZABALYTALAN = 65;
        /// <summary>
        /// Impulzusszám
        /// </summary>
        public const byte IMPULZUSSZAM = 66;
        /// <summary>
        /// The STRUCTURE1 to STRUCTURE16 codes and most of the constants above have no entry added
        /// in the static constructor, so display lookups for them fall back to the number itself.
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

        #region Properties
        /// <summary>
        /// The setters are protected, so only this class or a subclass can replace a table. Callers
        /// can still add to or remove from the returned dictionaries, and that changes them for
        /// every user.
        /// </summary>
        public static Dictionary<byte, string> DictLogType { get; protected set; }
        public static Dictionary<byte, string> DictLogTypeWithStructures { get; protected set; }
        public static Dictionary<byte, string> DictDynamicLogType { get; protected set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so every code added here must be distinct.
        /// Reusing a number such as 30 for a new constant would make type initialization fail on
        /// first use.
        /// </summary>
        static AtfolyasMeroLogType()
        {
            DictLogType = new Dictionary<byte, string>();
            DictLogTypeWithStructures = new Dictionary<byte, string>();
            DictDynamicLogType = new Dictionary<byte, string>();

            //LogType!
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
            DictLogType.Add(30, "Struktúra verzió");
            DictLogType.Add(32, "Struktúra verzió változott");
            DictLogType.Add(KIADO, "Kiadó kód megadása");
            DictLogType.Add(VETELEZO, "Vételező kód megadása");
            DictLogType.Add(ESZKOZ, "Eszköz kód megadása");
            DictLogType.Add(START, "Elindították a tankolást");
            DictLogType.Add(STOP, "Befejezték a tankolást");
            DictLogType.Add(SZABALYTALAN, "Szabálytalan vételezés");
            DictLogType.Add(IMPULZUSSZAM, "Impulzusszám");
            DictLogType.Add(JELOLO, "Jelölő");
            // The second table is a separate copy, so later additions to DictLogTypeWithStructures
            // do not appear in DictLogType.
            foreach (var item in DictLogType)
            {
                DictLogTypeWithStructures.Add(item.Key, item.Value);
            }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Returns a DataList wrapped around a new, empty list of AData.
        /// </summary>
        public static DataList GetDefaultDataList()
        {
            List<AData> list = new List<AData>();

            return new DataList(list);
        }

        /// <summary>
        /// Builds a new list on each call, one EnumEntity per entry of DictLogTypeWithStructures,
        /// with the code as key and the name as text.
        /// </summary>
        public static List<EnumEntity> GetEszkozOsszesLogTipusEnum()
        {
            List<EnumEntity> logTipusList = new List<EnumEntity>();
            foreach (var item in DictLogTypeWithStructures)
            {
                EnumEntity ee = new EnumEntity(item.Key, item.Value);
                logTipusList.Add(ee);
            }
            return logTipusList;
        }
        #endregion
    }
}
