/*
 * Chooses UI pieces for a device type: a settings window for one device or for a group, a log
 * report control, and the stored settings of a log window. Each method is a switch over the type
 * id, matched against the ID constants of the device type classes, and returns null for ids it
 * does not handle, so every caller must be ready for null. The type aliases at the top only
 * shorten the window class names used in the switches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

using WindowEszkozBeallitasPatrol			= TalsaTix.Devices.Patrol.WindowPatrolBeallitas;
using WindowEszkozBeallitasInfopult			= TalsaTix.Devices.Infopult.WindowInfopultBeallitas;
using WindowEszkozBeallitasRTKSentinelRemoteCan= TalsaTix.Devices.RTKSentinelRemoteCan.WindowRTKSentinelRemoteCanBeallitas;
using WindowEszkozBeallitasRFIDReader4		= TalsaTix.Devices.RFIDReader4.WindowRFIDReader4Beallitas;
using WindowEszkozBeallitasWeatherStation			= TalsaTix.Devices.WeatherStation.WindowWeatherStationBeallitas;
using WindowEszkozBeallitasTalsaTixWeatherStation	= TalsaTix.Devices.TalsaTixWeatherStation.WindowTalsaTixWeatherStationBeallitas;
using WindowEszkozBeallitasTalsaTixWeatherStationRTKBazis	= TalsaTix.Devices.TalsaTixWeatherStationRTKBazis.WindowTalsaTixWeatherStationRTKBazisBeallitas;
using WindowEszkozBeallitasTalsaTixWeatherStationKisNode	= TalsaTix.Devices.TalsaTixWeatherStationKisNode.WindowTalsaTixWeatherStationKisNodeBeallitas;
using WindowEszkozBeallitasTalsaTixWeatherStationNagyNode	= TalsaTix.Devices.TalsaTixWeatherStationNagyNode.WindowTalsaTixWeatherStationNagyNodeBeallitas;
using WindowEszkozBeallitasTalsaTixWeatherStationBazis		= TalsaTix.Devices.TalsaTixWeatherStationBazis.WindowTalsaTixWeatherStationBazisBeallitas;
using WindowEszkozBeallitasGsmAtjelzo                       = TalsaTix.Devices.GsmAtjelzo.WindowGSMAtjelzoBeallitas;
using WindowEszkozBeallitasAdagolo                          = TalsaTix.Devices.Adagolo.WindowAdagoloBeallitas;
using WindowEszkozBeallitasCALNETIAMeteorologia = TalsaTix.Devices.CALNETIAMeteorologia.WindowCALNETIAMeteorologiaBeallitas;



using UCKullancsKimutatasEszkozNaplo        = TalsaTix.Devices.Kullancs.UCKullancsKimutatasEszkozNaplo;
using TalsaTix.Devices.Kullancs;
using UCKullancs2KimutatasEszkozNaplo		= TalsaTix.Devices.Kullancs2.UCKullancs2KimutatasEszkozNaplo;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using Babilon.Display.Kimutatas;
using TalsaTix.DatabaseManager;
using System.ServiceModel;
using TalsaTix.Devices.TalsaTixBSSD;
using WindowEszkozBeallitasTalsaTixBSSD = TalsaTix.Devices.TalsaTixBSSD.WindowTalsaTixBSSDBeallitas;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Holds no state; windows and controls are created anew on each call, while
    /// GetNaploWindowSettings hands back what DBFelhasznaloBeallitasok holds.
    /// </summary>
    public static class ParserDisplay
    {
        /// <summary>
        /// Builds the settings window for a single device from the type id at
        /// di.DBDevice.EszkozTipus.Id. A null di, DBDevice or EszkozTipus throws a
        /// NullReferenceException before the switch. The window is returned unshown, so the caller
        /// decides how to open it.
        /// </summary>
        public static Window GetWindowEszkozBeallitas(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case RTKSentinelRemoteCanDeviceType.ID:
                    return new WindowEszkozBeallitasRTKSentinelRemoteCan(di);
                case WeatherStationDeviceType.ID:
                    return new WindowEszkozBeallitasWeatherStation(di);
                case TalsaTixWeatherStationDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStation(di);
                case TalsaTixWeatherSationBazisDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationBazis(di);
                case TalsaTixWeatherStationKisNodeDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationKisNode(di);
                case TalsaTixWeatherStationNagyNodeDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationNagyNode(di);
                case TalsaTixWeatherStationRTKBazisDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationRTKBazis(di);
                case CALNETIAMeteorologiaDeviceType.ID:
                    return new WindowEszkozBeallitasCALNETIAMeteorologia(di);
                case GSMAtjelzoDeviceType.ID:
                    return new WindowEszkozBeallitasGsmAtjelzo(di);
                case AdagoloDeviceType.ID:
                    return new WindowEszkozBeallitasAdagolo(di);
                default:
                    break;
            }
            // Any type id without a case gets null.
            return null;
        }

        /// <summary>
        /// Builds one settings window for a group of devices. Only the first element's type is
        /// read, and the others are handed to the window as they are, so the list has to hold
        /// devices of a single type. An empty list throws ArgumentOutOfRangeException on list[0].
        /// </summary>
        public static Window GetWindowEszkozBeallitas(List<DeviceInformation> list)
        {
            int i = list[0].DBDevice.EszkozTipus.Id;

            switch (i)
            {
                case RTKSentinelRemoteCanDeviceType.ID:
                    return new WindowEszkozBeallitasRTKSentinelRemoteCan(list);
                case WeatherStationDeviceType.ID:
                    return new WindowEszkozBeallitasWeatherStation(list);
                case TalsaTixWeatherStationDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStation(list);
                case TalsaTixWeatherSationBazisDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationBazis(list);
                case TalsaTixWeatherStationKisNodeDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationKisNode(list);
                case TalsaTixWeatherStationNagyNodeDeviceType.ID:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationNagyNode(list);
                case CALNETIAMeteorologiaDeviceType.ID:
                    return new WindowEszkozBeallitasCALNETIAMeteorologia(list);
                case GSMAtjelzoDeviceType.ID:
                    return new WindowEszkozBeallitasGsmAtjelzo(list);
                default:
                    break;
            }
            // The group overload handles fewer types than the single-device one:
            // TalsaTixWeatherStationRTKBazis and Adagolo devices get null here, even though a
            // single one of them gets a window.
            return null;
        }

        #region KimutatasEszkozNaplo

        /// <summary>
        /// Returns a new log report control for Kullancs devices, under both KullancsDeviceType.ID
        /// and ID_RS485, and for Kullancs2; any other type gets null.
        /// </summary>
        public static UCKimutatasEszkozNaplo GetUCKimutatasEszkozNaplo(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return new UCKullancsKimutatasEszkozNaplo();
                case Kullancs2DeviceType.ID:
                    return new UCKullancs2KimutatasEszkozNaplo();
                default:
                    break;
            }
            return null;
        }

        #endregion
        #region NaploAblakBeallitasok


        /// <summary>
        /// Returns the log window settings that DBFelhasznaloBeallitasok holds for RFID readers,
        /// Kullancs under both ids, and Kullancs2, without constructing anything here; other types
        /// get null.
        /// </summary>
        public static SettingsWindowBase GetNaploWindowSettings(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case RFIDReaderDeviceType.ID:
                    return DBFelhasznaloBeallitasok.SettingsWindowRFIDReaderNaplo;
                case KullancsDeviceType.ID:
                case KullancsDeviceType.ID_RS485:
                    return DBFelhasznaloBeallitasok.SettingsWindowKullancsNaplo;
                case Kullancs2DeviceType.ID:
                    return DBFelhasznaloBeallitasok.SettingsWindowKullancs2Naplo;
                default:
                    break;
            }
            return null;
        }


        #endregion



    }
}
