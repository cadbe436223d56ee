/*
 * Maps an integer device-type code to the objects and names that belong to that kind of device: a
 * fresh settings object, a fresh status packet, a log table name, GPS column names, a
 * virtual-device flag and a log-type lookup. Every method is a stateless switch over the same type
 * constants, and several codes, such as the RS485 variants, share one result. Unknown codes are
 * handled differently by each method: settings give null, status packets throw, names give an
 * empty string, the flag gives false and the log lookup gives an empty dictionary. When a new
 * device type is added, each switch that should know it has to be extended separately.
 */
using TalsaTix.Devices.Adagolo;
using TalsaTix.Devices.AtfolyasMero;
using TalsaTix.Devices.ALLEDEXUvegvizsgalo;
using TalsaTix.Devices.TalsaTixBSSD;
using TalsaTix.Devices.TalsaTixWeatherStation;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Devices.TalsaTixWeatherStationKisNode;
using TalsaTix.Devices.TalsaTixWeatherStationNagyNode;
using TalsaTix.Devices.TalsaTixWeatherStationRTKBazis;
using TalsaTix.Devices.GsmAtjelzo;
using TalsaTix.Devices.Infopult;
using TalsaTix.Devices.Kullancs;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.Devices.Kullancs3;
using TalsaTix.Devices.Kullancs3NS;
using TalsaTix.Devices.MultiRFIDReader;
using TalsaTix.Devices.MunkaidoTerminal;
using TalsaTix.Devices.CALNETIAMeteorologia;
using TalsaTix.Devices.ParkolohelyFigyelo;
using TalsaTix.Devices.Patrol;
using TalsaTix.Devices.ProcesszFigyelo;
using TalsaTix.Devices.RFIDReader;
using TalsaTix.Devices.RFIDReader4;
using TalsaTix.Devices.RFIDReader4Pin;
using TalsaTix.Devices.RFIDTerminal;
using TalsaTix.Devices.RTKSentinelRemoteCan;
using TalsaTix.Devices.SMSKuldo;
using TalsaTix.Devices.TotemOszlop;
using TalsaTix.Devices.WeatherStation;
using TalsaTix.Devices.ZonaVezerlo;
using System;
using System.Collections.Generic;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Holds no state, so any method can be called in any order and from any thread without setup.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Returns a new settings instance on every call, so callers can fill or change it freely.
        /// For example, KullancsDeviceType.ID_RS485 falls through to the same KullancsParameters
        /// class as KullancsDeviceType.ID.
        /// </summary>
        public static IParameters GetEszkozParameters(Int32 eszkozTipus)
        {
            // C# requires case labels to be distinct compile-time constants, so two device types
            // that share one ID value would stop this switch from compiling.
            switch (eszkozTipus)
            {
                case RFIDReaderDeviceType.ID:
                    return new RFIDReaderParameters();
                case KullancsDeviceType.ID:
                // Stacked labels fall through to one return, so the RS485 variant needs no
                // settings class of its own.
                case KullancsDeviceType.ID_RS485:
                    return new KullancsParameters();
                case ALLEDEXUvegvizsgaloDeviceType.ID:
                    return new ALLEDEXUvegvizsgaloParameters();
                case Kullancs2DeviceType.ID:
                    return new Kullancs2Parameters();
                case ProcesszFigyeloDeviceType.ID:
                    return new ProcesszFigyeloParameters();
                case ZonaVezerloDeviceType.ID:
                    return new ZonaVezerloParameters();
                case ParkolohelyFigyeloDeviceType.ID:
                    return new ParkolohelyFigyeloParameters();
                case TotemOszlopDeviceType.ID:
                    return new TotemOszlopParameters();
                case MultiRFIDReaderDeviceType.ID:
                    return new MultiRFIDReaderParameters();
                case AtfolyasMeroDeviceType.ID:
                    return new AtfolyasMeroParameters();
                case PatrolDeviceType.ID:
                    return new PatrolParameters();
                case SMSKuldoDeviceType.ID:
                // The plain SMS sender and the SMS sender server use the same settings class.
                case SMSKuldoSzerverDeviceType.ID:
                    return new SMSKuldoParameters();
                case Kullancs3NSDeviceType.ID:
                    return new Kullancs3NSParameters();
                case Kullancs3DeviceType.ID:
                    return new Kullancs3Parameters();
                case InfopultDeviceType.ID:
                    return new InfopultParameters();
                case RTKSentinelRemoteCanDeviceType.ID:
                    return new RTKSentinelRemoteCanParameters();
                case RFIDTerminalDeviceType.ID:
                    return new RFIDTerminalParameters();
                // All six RFIDReader4 variant codes share one settings class, so a change to
                // RFIDReader4Parameters affects every one of them.
                case RFIDReader4DeviceType.ID:
                case RFIDReader4DeviceType.ID_OMR:
                case RFIDReader4DeviceType.ID_GSB:
                case RFIDReader4DeviceType.ID_KOOP:
                case RFIDReader4DeviceType.ID_RS485:
                case RFIDReader4DeviceType.ID_BICYCLE:
                    return new RFIDReader4Parameters();
                case WeatherStationDeviceType.ID:
                    return new WeatherStationParameters();
                case TalsaTixWeatherStationDeviceType.ID:
                    return new TalsaTixWeatherStationParameters();
                case MunkaidoTerminalDeviceType.ID:
                    return new MunkaidoTerminalParameters();
                case TalsaTixWeatherStationRTKBazisDeviceType.ID:
                    return new TalsaTixWeatherStationRTKBazisParameters();
                // This constant is spelled TalsaTixWeatherSationBazisDeviceType, without the second
                // "t". The Bazis, RTKBazis, KisNode and NagyNode types each get their own settings
                // class here, though they share one status packet below.
                case TalsaTixWeatherSationBazisDeviceType.ID:
                    return new TalsaTixWeatherStationBazisParameters();
                case TalsaTixWeatherStationKisNodeDeviceType.ID:
                    return new TalsaTixWeatherStationKisNodeParameters();
                case TalsaTixWeatherStationNagyNodeDeviceType.ID:
                    return new TalsaTixWeatherStationNagyNodeParameters();
                case GSMAtjelzoDeviceType.ID:
                    return new ParametersGSMAtjelzo();
                case AdagoloDeviceType.ID:
                    return new AdagoloParameters();
                // These are the 4PIN constants of a separate RFIDReader4PinDeviceType. It has no
                // plain ID case, so only its six variant codes resolve here.
                case RFIDReader4PinDeviceType.ID_4PIN_GSB:
                case RFIDReader4PinDeviceType.ID_4PIN_KOOP:
                case RFIDReader4PinDeviceType.ID_4PIN_OMR:
                case RFIDReader4PinDeviceType.ID_4PIN_RELAY:
                case RFIDReader4PinDeviceType.ID_4PIN_CMS:
                case RFIDReader4PinDeviceType.ID_4PIN_SHA:
                    return new RFIDReader4PinParameters();
                case CALNETIAMeteorologiaDeviceType.ID:
                    return new CALNETIAMeteorologiaParameters();
                case TalsaTixBSSDDeviceType.ID:
                    return new TalsaTixBSSDParameters();
            }

            // Null reaches the caller for any code not listed above, so the result has to be
            // checked before use.
            return null;
        }

        /// <summary>
        /// Does no lookup at all: any type number, known or unknown, gets a ParametersPC built from
        /// it.
        /// </summary>
        public static ParametersPC GetEszkozParametersPC(Int32 eszkozTipus)
        {
            return new ParametersPC(eszkozTipus);
        }

        /// <summary>
        /// Unlike the settings lookup, an unknown type throws here, with the type number in the
        /// message. ALLEDEXUvegvizsgalo has settings above but no case here, so asking for its status
        /// packet throws.
        /// </summary>
        public static AAllapotPacket GetEszkozAllapotPacket(Int32 eszkozTipus)
        {
            // The grouping of codes mirrors GetEszkozParameters, except for the shared weather
            // station packet below and the missing ALLEDEXUvegvizsgalo case.
            switch (eszkozTipus)
            {
                case RFIDReaderDeviceType.ID:
                    return new RFIDReaderAllapotPacket();
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return new KullancsAllapotPacket();
                case Kullancs2DeviceType.ID:
                    return new Kullancs2AllapotPacket();
                case ProcesszFigyeloDeviceType.ID:
                    return new ProcesszFigyeloAllapotPacket();
                case ZonaVezerloDeviceType.ID:
                    return new ZonaVezerloAllapotPacket();
                case ParkolohelyFigyeloDeviceType.ID:
                    return new ParkolohelyFigyeloAllapotPacket();
                case TotemOszlopDeviceType.ID:
                    return new TotemOszlopAllapotPacket();
                case MultiRFIDReaderDeviceType.ID:
                    return new MultiRFIDReaderAllapotPacket();
                case AtfolyasMeroDeviceType.ID:
                    return new AtfolyasMeroAllapotPacket();
                case PatrolDeviceType.ID:
                    return new PatrolAllapotPacket();
                case SMSKuldoDeviceType.ID:
                case SMSKuldoSzerverDeviceType.ID:
                    return new SMSKuldoAllapotPacket();
                case Kullancs3NSDeviceType.ID:
                    return new Kullancs3NSAllapotPacket();
                case Kullancs3DeviceType.ID:
                    return new Kullancs3AllapotPacket();
                case InfopultDeviceType.ID:
                    return new InfopultAllapotPacket();
                case RTKSentinelRemoteCanDeviceType.ID:
                    return new RTKSentinelRemoteCanAllapotPacket();
                case RFIDTerminalDeviceType.ID:
                    return new RFIDTerminalAllapotPacket();
                case RFIDReader4DeviceType.ID:
                case RFIDReader4DeviceType.ID_OMR:
                case RFIDReader4DeviceType.ID_GSB:
                case RFIDReader4DeviceType.ID_KOOP:
                case RFIDReader4DeviceType.ID_RS485:
                case RFIDReader4DeviceType.ID_BICYCLE:
                    return new RFIDReader4AllapotPacket();
                case WeatherStationDeviceType.ID:
                    return new WeatherStationAllapotPacket();
                case TalsaTixWeatherStationDeviceType.ID:
                    return new TalsaTixWeatherStationAllapotPacket();
                case MunkaidoTerminalDeviceType.ID:
                    return new MunkaidoTerminalAllapotPacket();
                // These four weather station codes all return the Bazis packet, so that class must
                // serve the RTKBazis, KisNode and NagyNode types as well.
                case TalsaTixWeatherSationBazisDeviceType.ID:
                case TalsaTixWeatherStationRTKBazisDeviceType.ID:
                case TalsaTixWeatherStationKisNodeDeviceType.ID:
                case TalsaTixWeatherStationNagyNodeDeviceType.ID:
                    return new TalsaTixWeatherStationBazisAllapotPacket();
                case GSMAtjelzoDeviceType.ID:
                    return new GsmAtjelzoAllapotPacket();
                case AdagoloDeviceType.ID:
                    return new AdagoloAllapotPacket();
                case RFIDReader4PinDeviceType.ID_4PIN_GSB:
                case RFIDReader4PinDeviceType.ID_4PIN_KOOP:
                case RFIDReader4PinDeviceType.ID_4PIN_OMR:
                case RFIDReader4PinDeviceType.ID_4PIN_RELAY:
                case RFIDReader4PinDeviceType.ID_4PIN_CMS:
                case RFIDReader4PinDeviceType.ID_4PIN_SHA:
                    return new RFIDReader4PinAllapotPacket();
                case CALNETIAMeteorologiaDeviceType.ID:
                    return new CALNETIAMeteorologiaAllapotPacket();
                case TalsaTixBSSDDeviceType.ID:
                    return new TalsaTixBSSDAllapotPacket();
            }
            // For example, an unlisted type code 999 throws with the message "Ismeretlen
            // eszköztipus: 999".
            throw new Exception(String.Format("Ismeretlen eszköztipus: {0}", eszkozTipus));
        }

        /// <summary>
        /// Only nine type codes map to a table name. The prefixes are not uniform: most use
        /// NAPLO_REKORD_, but MultiRFIDReader and AtfolyasMero use NR_, so table names cannot be
        /// built from a prefix.
        /// </summary>
        public static String GetNaploTablaNev(Int32 eszkozTipus, UInt32 eszkozId = 0)
        {
            switch (eszkozTipus)
            {
                case RFIDReaderDeviceType.ID:
                    return "NAPLO_REKORD_RFIDREADER";
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return "NAPLO_REKORD_KULLANCS";
                case Kullancs2DeviceType.ID:
                    return "NAPLO_REKORD_KULLANCS2";
                case ZonaVezerloDeviceType.ID:
                    return "NAPLO_REKORD_ZONA_VEZ";
                case ParkolohelyFigyeloDeviceType.ID:
                    return "NAPLO_REKORD_PARK_FIGY";
                case TotemOszlopDeviceType.ID:
                    return "NAPLO_REKORD_TOTEM";
                case MultiRFIDReaderDeviceType.ID:
                    return "NR_MULTI_RFIDREADER";
                case AtfolyasMeroDeviceType.ID:
                    return "NR_ATFOLYAS_MERO";
            }
            // The empty string is also returned for types that do have settings and packets here,
            // such as Patrol or RFIDReader4.
            return "";
        }

        /// <summary>
        /// Covers three groups. Kullancs uses a fixed column name, Kullancs2 stores the value in
        /// the generic ADAT24 column, and Patrol, Kullancs3NS and Kullancs3 take the name from the
        /// entity metadata.
        /// </summary>
        public static String GetGPSSzelessegOszlopNev(Int32 eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return "GPS_SZELESSEG";
                case Kullancs2DeviceType.ID:
                    return "ADAT24";
                case PatrolDeviceType.ID:
                case Kullancs3NSDeviceType.ID:
                case Kullancs3DeviceType.ID:
                    // The name is read from the DBEszkozNaploAdat field definition, so renaming
                    // that column there changes the result here with no edit to this switch.
                    return DatabaseManager.Entities.DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev;
            }
            // An empty string means the type has no column of this kind; callers should test for
            // it before building a query.
            return "";
        }

        /// <summary>
        /// Follows the same three groups as GetGPSSzelessegOszlopNev; for Kullancs2 the generic
        /// column is ADAT25. The three GPS methods must be kept in step when a type is added.
        /// </summary>
        public static String GetGPSHosszusagOszlopNev(Int32 eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return "GPS_HOSSZUSAG";
                case Kullancs2DeviceType.ID:
                    return "ADAT25";
                case PatrolDeviceType.ID:
                case Kullancs3NSDeviceType.ID:
                case Kullancs3DeviceType.ID:
                    return DatabaseManager.Entities.DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev;
            }
            return "";
        }

        /// <summary>
        /// For Kullancs2 the value sits in the generic ADAT22 column; the other groups match the
        /// two methods above.
        /// </summary>
        public static String GetGPSSebessegOszlopNev(Int32 eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return "GPS_SEBESSEG";
                case Kullancs2DeviceType.ID:
                    return "ADAT22";
                case PatrolDeviceType.ID:
                case Kullancs3NSDeviceType.ID:
                case Kullancs3DeviceType.ID:
                    return DatabaseManager.Entities.DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev;
            }
            return "";
        }

        /// <summary>
        /// Only ParkolohelyFigyelo is reported as virtual; every other code, including unknown
        /// ones, gives false.
        /// </summary>
        public static bool CheckIsVirtualDevice(Int32 eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case ParkolohelyFigyeloDeviceType.ID:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Produces a lookup from log-type name to numeric code. Only the Kullancs (both codes),
        /// Kullancs2 and ZonaVezerlo families have one.
        /// </summary>
        public static Dictionary<String, Int32> GetEszkozLogTipusok(Int32 eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    // The source dictionaries are keyed by byte code with the name as value;
                    // getLogTipusok turns them around.
                    return getLogTipusok(Devices.Kullancs.KullancsLogType.DictLogTypeWithStructures);
                case Kullancs2DeviceType.ID:
                    return getLogTipusok(Devices.Kullancs2.Kullancs2LogType.DictLogTypeWithStructures);
                case ZonaVezerloDeviceType.ID:
                    return getLogTipusok(Devices.ZonaVezerlo.ZonaVezerloLogType.DictLogTypeWithStructures);
            }
            // A new empty dictionary is returned on each call, so a caller that adds entries does
            // not affect later calls.
            return new Dictionary<String, Int32>();
        }

        /// <summary>
        /// Inverts the map and widens each byte key to Int32. For example, an entry with code 3 and
        /// name "X" becomes "X" mapped to 3. Two codes sharing one name make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<String, Int32> getLogTipusok(Dictionary<byte, String> d)
        {
            Dictionary<String, Int32> ret = new Dictionary<string, int>();
            // Builds a new dictionary rather than changing d, so the shared source map stays
            // untouched.
            foreach (KeyValuePair<byte, String> k in d)
            {
                ret.Add(k.Value, k.Key);
            }
            return ret;
        }
    }
}
