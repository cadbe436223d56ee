/*
 * Maps a numeric device type to what the rest of the program needs for it: a fresh parameters
 * object, a fresh status packet, a log table name, GPS column names, a virtual-device flag and a
 * name-to-code map of log types. Each method is a standalone switch over the type number with no
 * shared state, so callers may use them in any order. Unknown numbers mostly fall back to null, an
 * empty string, false or an empty dictionary, but GetEszkozAllapotPacket throws instead. Several
 * numbers share one implementation, for example 2 and 145, 34 to 39, and 88 to 93.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using Babilon.Display;
using System.Net.NetworkInformation;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database.Query;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.Devices.ZonaVezerlo;
using System.Windows.Controls;
using TalsaTix.Devices.ALLEDEXUvegvizsgalo;
using TalsaTix.DatabaseManager.Entities.Naplo;
using TalsaTix.DatabaseManager.Helpers;
using System.Data.SqlClient;
using TalsaTix.Devices.ZonaVezerlo.Windows;

namespace TalsaTix.Devices
{
    /// <summary>
    /// The switches do not consult one another, so a new device type number must be added to every
    /// method that should recognise it; a number left out of a method silently reaches that
    /// method's default.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Returns a newly constructed parameters object for the type, so callers never share an
        /// instance. Aliased numbers get the same class: 14 and 22 both give SMSKuldoParameters,
        /// and 88 to 93 all give RFIDReader4PinParameters. Type 3 has a parameters class here
        /// although GetEszkozAllapotPacket has no case for it.
        /// </summary>
        public static IParameters GetEszkozParameters(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 1:
                    return new Devices.RFIDReader.RFIDReaderParameters();
                case 2:
                case 145:
                    return new Devices.Kullancs.KullancsParameters();
                case 3:
                    return new Devices.ALLEDEXUvegvizsgalo.ALLEDEXUvegvizsgaloParameters();
                case 4:
                    return new Devices.Kullancs2.Kullancs2Parameters();
                case 5:
                    return new Devices.ProcesszFigyelo.ProcesszFigyeloParameters();
                case 6:
                    return new Devices.ZonaVezerlo.ZonaVezerloParameters();
                case 7:
                    return new Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameters();
                case 8:
                    return new TalsaTix.Devices.TotemOszlop.TotemOszlopParameters();
                case 9:
                    return new TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderParameters();
                case 11:
                    return new Devices.AtfolyasMero.AtfolyasMeroParameters();
                case 13:
                    return new Devices.Patrol.PatrolParameters();
                case 14:
                case 22:
                    return new Devices.SMSKuldo.SMSKuldoParameters();
                case 17:
                    return new Devices.Kullancs3NS.Kullancs3NSParameters();
                case 25:
                    return new Devices.Kullancs3.Kullancs3Parameters();
                case 24:
                    return new Devices.Infopult.InfopultParameters();
                case 26:
                    return new Devices.RTKSentinelRemoteCan.RTKSentinelRemoteCanParameters();
                case 30:
                    return new Devices.RFIDTerminal.RFIDTerminalParameters();
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                    return new Devices.RFIDReader4.RFIDReader4Parameters();
                case 46:
                    return new Devices.WeatherStation.WeatherStationParameters();
                case 54:
                    return new Devices.TalsaTixWeatherStation.TalsaTixWeatherStationParameters();
                case 63:
                    return new Devices.MunkaidoTerminal.MunkaidoTerminalParameters();
                case 70:
                    return new Devices.TalsaTixWeatherStationRTKBazis.TalsaTixWeatherStationRTKBazisParameters();
                case 73:
                    return new Devices.TalsaTixWeatherStationBazis.TalsaTixWeatherStationBazisParameters();
                case 71:
                    return new Devices.TalsaTixWeatherStationKisNode.TalsaTixWeatherStationKisNodeParameters();
                case 72:
                    return new Devices.TalsaTixWeatherStationNagyNode.TalsaTixWeatherStationNagyNodeParameters();
                case 12:
                    return new Devices.GsmAtjelzo.ParametersGSMAtjelzo();
                case 77:
                    return new Devices.Adagolo.AdagoloParameters();
                case 88:
                case 89:
                case 90:
                case 91:
                case 92:
                case 93:
                    return new Devices.RFIDReader4Pin.RFIDReader4PinParameters();
                case 96:
                    return new Devices.CALNETIAMeteorologia.CALNETIAMeteorologiaParameters();
                case 150:
                    return new Devices.TalsaTixBSSD.TalsaTixBSSDParameters();
                default:
                    break;
            }
            // Every number without a case, such as 10, reaches this line, so the caller receives
            // null and must check for it, whereas GetEszkozAllapotPacket throws for the same
            // input.
            return null;
        }

        /// <summary>
        /// There is no switch here: any number, including ones the other methods do not know, is
        /// passed unchanged to the ParametersPC constructor and a new object is returned.
        /// </summary>
        public static ParametersPC GetEszkozParametersPC(int eszkozTipus)
        {
            ParametersPC p = new ParametersPC(eszkozTipus);
            return p;
        }

        /// <summary>
        /// Creates a new, empty status packet of the class that matches the type. Unlike
        /// GetEszkozParameters it has no null fallback, so an unrecognised number such as 3 or 10
        /// ends in an exception.
        /// </summary>
        public static AAllapotPacket GetEszkozAllapotPacket(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 1:
                    return new Devices.RFIDReader.RFIDReaderAllapotPacket();
                case 2:
                case 145:
                    return new Devices.Kullancs.KullancsAllapotPacket();
                case 4:
                    return new Devices.Kullancs2.Kullancs2AllapotPacket();
                case 5:
                    return new Devices.ProcesszFigyelo.ProcesszFigyeloAllapotPacket();
                case 6:
                    return new Devices.ZonaVezerlo.ZonaVezerloAllapotPacket();
                case 7:
                    return new Devices.ParkolohelyFigyelo.ParkolohelyFigyeloAllapotPacket();
                case 8:
                    return new Devices.TotemOszlop.TotemOszlopAllapotPacket();
                case 9:
                    return new TalsaTix.Devices.MultiRFIDReader.MultiRFIDReaderAllapotPacket();
                case 11:
                    return new TalsaTix.Devices.AtfolyasMero.AtfolyasMeroAllapotPacket();
                case 13:
                    return new TalsaTix.Devices.Patrol.PatrolAllapotPacket();
                case 14:
                case 22:
                    return new TalsaTix.Devices.SMSKuldo.SMSKuldoAllapotPacket();
                case 17:
                    return new TalsaTix.Devices.Kullancs3NS.Kullancs3NSAllapotPacket();
                case 25:
                    return new TalsaTix.Devices.Kullancs3.Kullancs3AllapotPacket();
                case 24:
                    return new TalsaTix.Devices.Infopult.InfopultAllapotPacket();
                case 26:
                    return new TalsaTix.Devices.RTKSentinelRemoteCan.RTKSentinelRemoteCanAllapotPacket();
                case 30:
                    return new TalsaTix.Devices.RFIDTerminal.RFIDTerminalAllapotPacket();
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                    return new TalsaTix.Devices.RFIDReader4.RFIDReader4AllapotPacket();
                case 46:
                    return new TalsaTix.Devices.WeatherStation.WeatherStationAllapotPacket();
                case 54:
                    return new TalsaTix.Devices.TalsaTixWeatherStation.TalsaTixWeatherStationAllapotPacket();
                case 63:
                    return new TalsaTix.Devices.MunkaidoTerminal.MunkaidoTerminalAllapotPacket();
                case 70:
                case 71:
                case 72:
                case 73:
                    // Types 70 to 73 share one packet class from the common weather-station
                    // namespace, while GetEszkozParameters gives each of them its own parameters
                    // class; for 71 that means KisNode parameters but the Bazis status packet.
                    return new TalsaTix.Devices.TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisAllapotPacket();
                case 12:
                    return new Devices.GsmAtjelzo.GsmAtjelzoAllapotPacket();
                case 77:
                    return new Devices.Adagolo.AdagoloAllapotPacket();
                case 88:
                case 89:
                case 90:
                case 91:
                case 92:
                case 93:
                    return new TalsaTix.Devices.RFIDReader4Pin.RFIDReader4PinAllapotPacket();
                case 96:
                    return new TalsaTix.Devices.CALNETIAMeteorologia.CALNETIAMeteorologiaAllapotPacket();
                case 150:
                    return new TalsaTix.Devices.TalsaTixBSSD.TalsaTixBSSDAllapotPacket();
                default:
                    // This throws System.Exception rather than a more specific type, so a caller
                    // that wants to recover must catch Exception; the message includes the number
                    // that failed.
                    throw new Exception(string.Format("Ismeretlen eszköztipus: {0}", eszkozTipus));

            }
        }



        /// <summary>
        /// Only types 1, 2, 145, 4, 6, 7, 8, 9 and 11 have a log table name. Every other number
        /// gets an empty string, whether it has its own case, like 3 and 73, or falls to the
        /// default, like 40, so the explicit empty cases behave exactly like the default.
        /// </summary>
        public static string GetNaploTablaNev(int eszkozTipus, uint eszkozId = 0)
        {
            switch (eszkozTipus)
            {
                case 1:
                    return "NAPLO_REKORD_RFIDREADER";
                case 2:
                case 145:
                    return "NAPLO_REKORD_KULLANCS";
                case 3:
                    return "";
                case 4:
                    return "NAPLO_REKORD_KULLANCS2";
                case 5:
                    return "";
                case 6:
                    return "NAPLO_REKORD_ZONA_VEZ";
                case 7:
                    return "NAPLO_REKORD_PARK_FIGY";
                case 8:
                    return "NAPLO_REKORD_TOTEM";
                case 9:
                    return "NR_MULTI_RFIDREADER";
                case 10:
                    return "";
                case 11:
                    return "NR_ATFOLYAS_MERO";
                case 12:
                    return "";
                case 13:
                    return "";
                case 14:
                    return "";
                case 15:
                    return "";
                case 16:
                    return "";
                case 17:
                    return "";
                case 18:
                    return "";
                case 19:
                    return "";
                case 20:
                    return "";
                case 21:
                    return "";
                case 22:
                    return "";
                case 23:
                    return "";
                case 24:
                    return "";
                case 25:
                    return "";
                case 26:
                    return "";
                case 27:
                    return "";
                case 28:
                    return "";
                case 29:
                    return "";
                case 30:
                    return "";
                case 31:
                    return "";
                case 32:
                    return "";
                case 33:
                    return "";
                case 34:
                    return "";
                case 35:
                    return "";
                case 36:
                    return "";
                case 37:
                    return "";
                case 38:
                    return "";
                case 39:
                    return "";
                case 46:
                    return "";
                case 54:
                    return "";
                case 63:
                    return "";
                case 73:
                    return "";
                default:
                    break;
            }
            return "";
        }

        #region GPSKoord

        /// <summary>
        /// Returns the name of the log column holding GPS latitude. Types 2 and 145 use a dedicated
        /// column name, type 4 reuses a generic numbered data column, and 13, 17 and 25 take the
        /// name from DBEszkozNaploAdat so it is defined in one place. The other two GPS methods
        /// cover exactly these same six numbers, so for any type the three methods return either
        /// three names or three empty strings.
        /// </summary>
        public static string GetGPSSzelessegOszlopNev(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return "GPS_SZELESSEG";
                case 4:
                    // Type 4 keeps latitude in ADAT24, and GetGPSHosszusagOszlopNev keeps
                    // longitude in ADAT25, so the two must stay in step.
                    return "ADAT24";
                case 13:
                case 17:
                case 25:
                    return DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev;
                default:
                    break;
            }
            return "";
        }

        /// <summary>
        /// This is the longitude counterpart of GetGPSSzelessegOszlopNev, with the same type
        /// grouping; a type added to one GPS method needs adding to the others to keep the three
        /// sets of types aligned.
        /// </summary>
        public static string GetGPSHosszusagOszlopNev(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return "GPS_HOSSZUSAG";
                case 4:
                    return "ADAT25";
                case 13:
                case 17:
                case 25:
                    return DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev;
                default:
                    break;
            }
            return "";
        }

        #endregion

        #region GPSSebesség

        /// <summary>
        /// GPS speed is grouped the same way; for type 4 it is ADAT22, next to the ADAT24 and
        /// ADAT25 columns used for the coordinates.
        /// </summary>
        public static string GetGPSSebessegOszlopNev(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return "GPS_SEBESSEG";
                case 4:
                    return "ADAT22";
                case 13:
                case 17:
                case 25:
                    return DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev;
                default:
                    break;
            }
            return "";
        }
        #endregion




        /// <summary>
        /// Only type 7 counts as virtual; every other number, known or not, returns false.
        /// </summary>
        public static bool CheckIsVirtualDevice(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 7:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns a map from log-type name to numeric code. Types 2 and 145 share the Kullancs
        /// table, 4 and 6 have their own, and every other number gets a new empty dictionary rather
        /// than null, so the result can be enumerated without a null check.
        /// </summary>
        public static Dictionary<string, int> GetEszkozLogTipusok(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return getLogTipusok(KullancsLogType.DictLogTypeWithStructures);
                case 4:
                    return getLogTipusok(Kullancs2LogType.DictLogTypeWithStructures);
                case 6:
                    return getLogTipusok(ZonaVezerloLogType.DictLogTypeWithStructures);
                default:
                    return new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Inverts a code-to-name dictionary into a fresh name-to-code one, widening each byte key
        /// to int; for example {1: "A", 5: "B"} becomes {"A": 1, "B": 5}. The caller gets its own
        /// copy, so changing it leaves the source dictionary untouched.
        /// </summary>
        private static Dictionary<string, int> getLogTipusok(Dictionary<byte, string> d)
        {
            Dictionary<string, int> returnDict = new Dictionary<string, int>();
            foreach (KeyValuePair<byte, string> item in d)
            {
                // Add throws ArgumentException if two codes in the source map carry the same name,
                // instead of silently keeping one of them.
                returnDict.Add(item.Value, item.Key);
            }

            return returnDict;
        }

        
    }
}
