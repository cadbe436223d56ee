/*
 * Builds the server-side handler object for one device record by switching on the record's
 * device-type ID. Each handler class is constructed with the full DBDevice, so it has all stored
 * data for that device. Type codes with no case get null, so callers have to check the result
 * before using it.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.Adagolo;
using TalsaTix.Devices.AtfolyasMero;
using TalsaTix.Devices.TalsaTixBSSD;
using TalsaTix.Devices.TalsaTixWeatherStation;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;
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

namespace TalsaTix.Devices
{
    public static class ParserServer
    {
        /// <summary>
        /// Each handler receives the whole DBDevice record. The grouping of IDs follows Parser,
        /// with these differences: only the SMS sender server type gets a handler, not the plain
        /// SMS sender; KisNode, NagyNode and ALLEDEXUvegvizsgalo have no case; and the Bazis and
        /// RTKBazis types get separate handler classes even though they share one status packet.
        /// </summary>
        public static IDevice GetEszkoz(DBDevice eszkoz)
        {
            // The type is read through eszkoz.EszkozTipus, so a null eszkoz raises
            // NullReferenceException before any case is tried.
            switch (eszkoz.EszkozTipus.Id)
            {
                case RFIDReaderDeviceType.ID:
                    return new RFIDReaderDevice(eszkoz);
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return new KullancsDevice(eszkoz);
                case Kullancs2DeviceType.ID:
                    return new Kullancs2Device(eszkoz);
                case ProcesszFigyeloDeviceType.ID:
                    return new ProcesszFigyeloDevice(eszkoz);
                case ZonaVezerloDeviceType.ID:
                    return new ZonaVezerloDevice(eszkoz);
                case ParkolohelyFigyeloDeviceType.ID:
                    return new ParkolohelyFigyeloDevice(eszkoz);
                case TotemOszlopDeviceType.ID:
                    return new TotemOszlopDevice(eszkoz);
                case MultiRFIDReaderDeviceType.ID:
                    return new MultiRFIDReaderDevice(eszkoz);
                case AtfolyasMeroDeviceType.ID:
                    return new AtfolyasMeroDevice(eszkoz);
                case PatrolDeviceType.ID:
                    return new PatrolDevice(eszkoz);
                // A record with the plain SMSKuldoDeviceType ID falls to the null return even
                // though Parser gives it settings and a status packet.
                case SMSKuldoSzerverDeviceType.ID:
                    return new SMSKuldoDevice(eszkoz);
                case Kullancs3NSDeviceType.ID:
                    return new Kullancs3NSDevice(eszkoz);
                case Kullancs3DeviceType.ID:
                    return new Kullancs3Device(eszkoz);
                case InfopultDeviceType.ID:
                    return new InfopultDevice(eszkoz);
                case RTKSentinelRemoteCanDeviceType.ID:
                    return new RTKSentinelRemoteCanDevice(eszkoz);
                case RFIDTerminalDeviceType.ID:
                    return new RFIDTerminalDevice(eszkoz);
                case RFIDReader4DeviceType.ID:
                case RFIDReader4DeviceType.ID_OMR:
                case RFIDReader4DeviceType.ID_GSB:
                case RFIDReader4DeviceType.ID_KOOP:
                case RFIDReader4DeviceType.ID_RS485:
                case RFIDReader4DeviceType.ID_BICYCLE:
                    return new RFIDReader4Device(eszkoz);
                case WeatherStationDeviceType.ID:
                    return new WeatherStationDevice(eszkoz);
                case TalsaTixWeatherStationDeviceType.ID:
                    return new TalsaTixWeatherStationDevice(eszkoz);
                case MunkaidoTerminalDeviceType.ID:
                    return new MunkaidoTerminalDevice(eszkoz);
                case TalsaTixWeatherSationBazisDeviceType.ID:
                    // The constant keeps its own spelling, TalsaTixWeatherSationBazisDeviceType,
                    // and gets a handler class separate from the RTKBazis one.
                    return new TalsaTixWeatherStationBazisDevice(eszkoz);
                case TalsaTixWeatherStationRTKBazisDeviceType.ID:
                    return new TalsaTixWeatherStationRTKBazisDevice(eszkoz);
                case GSMAtjelzoDeviceType.ID:
                    return new GSMAtjelzoDevice(eszkoz);
                case AdagoloDeviceType.ID:
                    return new AdagoloDevice(eszkoz);
                // Only the six 4PIN variant codes are listed, matching the cases Parser uses for
                // RFIDReader4Pin.
                case RFIDReader4PinDeviceType.ID_4PIN_GSB:
                case RFIDReader4PinDeviceType.ID_4PIN_KOOP:
                case RFIDReader4PinDeviceType.ID_4PIN_OMR:
                case RFIDReader4PinDeviceType.ID_4PIN_RELAY:
                case RFIDReader4PinDeviceType.ID_4PIN_CMS:
                case RFIDReader4PinDeviceType.ID_4PIN_SHA:
                    return new RFIDReader4PinDevice(eszkoz);
                case CALNETIAMeteorologiaDeviceType.ID:
                    return new CALNETIAMeteorologiaDevice(eszkoz);
                case TalsaTixBSSDDeviceType.ID:
                    return new TalsaTixBSSDDevice(eszkoz);
            }

            // Null is also what the KisNode, NagyNode, ALLEDEXUvegvizsgalo and plain SMS sender
            // codes get, so a record of those types has no handler built for it.
            return null;
        }
    }
}
