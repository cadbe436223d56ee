/*
 * Gives each parameter group an integer code from 1 to 20, and fills a dictionary from code to
 * name text in the static constructor. A parameter's ParameterGroup holds one of these codes, and
 * DictParameterGroup turns that code into its name. The last four constants are aliases for
 * existing codes and add no new groups.
 */
using System.Collections.Generic;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Paraméter csoportok konstansai
    /// </summary>
    public static class ParameterGroups
    {
        /// <summary>
        /// Codes run from 1 to 20 without gaps, so a new group needs an unused code and a matching
        /// dictionary entry.
        /// </summary>
        public const int Altalanos = 1;
        public const int Ertesites= 2;
        public const int ErtesitesParameter = 3;
        public const int Kommunikacio = 4;
        public const int Energiagazdalkodas = 5;
        public const int Adatgyujtes= 6;
        public const int Periferiak = 7;
        public const int Specialis = 8;
        // RFIDTerminal
        public const int Log = 9;
        public const int Biometria = 10;
        // weather-station families (Bazis, RTKBazis, NagyNode, WeatherStation) and TalsaTixBSSD
        public const int Menedzsment = 11;
        public const int Meroszenzorok = 12;
        public const int EMC = 13;
        public const int IdleStateGroup = 14;
        public const int NetGroup = 15;
        public const int CR1000 = 16;
        public const int Radio = 17;
        public const int Logger = 18;
        public const int Base = 19;
        public const int MeroEgysegMukodes = 20;
        /// <summary>
        /// Each alias reuses an existing code, so it resolves to the same dictionary entry and must
        /// not be added to the dictionary again.
        /// </summary>
        public const int KommunikacioParameters = Kommunikacio;
        public const int MenedzserParameters = Menedzsment;
        public const int SzenzorokParameters = Meroszenzorok;
        public const int MeroEgysegMukodesParameters = MeroEgysegMukodes;

        /// <summary>
        /// Public and mutable; every group constant must have an entry here or a lookup by group
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> DictParameterGroup;

        /// <summary>
        /// Runs once, before the class is first used. Dictionary.Add throws on a repeated key, so
        /// two entries added here with the same code would make type initialization fail.
        /// </summary>
        static ParameterGroups()
        {
            DictParameterGroup = new Dictionary<int, string>();
            DictParameterGroup.Add(Altalanos, "Általános");
            DictParameterGroup.Add(Ertesites, "Értesítés");
            DictParameterGroup.Add(ErtesitesParameter, "Értesítés beállítás");
            DictParameterGroup.Add(Kommunikacio, "Kommunikáció");
            // The display name keeps a trailing space as given.
            DictParameterGroup.Add(Energiagazdalkodas, "Energiagazdálkodás ");
            DictParameterGroup.Add(Adatgyujtes, "Adatgyűjtás");
            DictParameterGroup.Add(Periferiak, "Perifériák");
            DictParameterGroup.Add(Specialis, "Speciális");
            // RFIDTerminal
            DictParameterGroup.Add(Log, "Log");
            DictParameterGroup.Add(Biometria, "Biometria");
            // weather-station families (Bazis, RTKBazis, NagyNode, WeatherStation) and TalsaTixBSSD
            DictParameterGroup.Add(Menedzsment, "Menedzsment");
            DictParameterGroup.Add(Meroszenzorok, "Mérőszenzorok");
            DictParameterGroup.Add(EMC, "EMC");
            DictParameterGroup.Add(IdleStateGroup, "Alapállapot");
            DictParameterGroup.Add(NetGroup, "Hálózat");
            DictParameterGroup.Add(CR1000, "CR1000");
            DictParameterGroup.Add(Radio, "Rádió");
            DictParameterGroup.Add(Logger, "Adatgyűjtő");
            DictParameterGroup.Add(Base, "Bázis");
            DictParameterGroup.Add(MeroEgysegMukodes, "Mérőegység működés");
        }

    }
}
