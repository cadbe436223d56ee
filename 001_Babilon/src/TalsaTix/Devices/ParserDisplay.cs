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
    /// Picks the WPF settings window, log report control and log window settings for a device type.
    /// Ids without a case give null, so callers must handle the case where no window is available.
    /// </summary>
    public static class ParserDisplay
    {
        /// <summary>
        /// Opens the settings window for a single device. The type id is read through
        /// di.DBDevice.EszkozTipus, so all three of those must be non-null.
        /// </summary>
        public static Window GetWindowEszkozBeallitas(DeviceInformation di)
        {
            switch (di.DBDevice.EszkozTipus.Id)
            {
                case 26:
                    return new WindowEszkozBeallitasRTKSentinelRemoteCan(di);
                case 46:
                    return new WindowEszkozBeallitasWeatherStation(di);
                case 54:
                    return new WindowEszkozBeallitasTalsaTixWeatherStation(di);
                case 73:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationBazis(di);
                case 71:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationKisNode(di);
                case 72:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationNagyNode(di);
                case 70:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationRTKBazis(di);
                case 96:
                    return new WindowEszkozBeallitasCALNETIAMeteorologia(di);
                case 12:
                    return new WindowEszkozBeallitasGsmAtjelzo(di);
                case 77:
                    return new WindowEszkozBeallitasAdagolo(di);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Multi-device variant. Only the first element decides the window type, so the list must
        /// be non-empty, or list[0] throws, and every device in it must be of the same type. Type
        /// 70 and type 77 have single-device windows but no case here, so they give null.
        /// </summary>
        public static Window GetWindowEszkozBeallitas(List<DeviceInformation> list)
        {
            int i = list[0].DBDevice.EszkozTipus.Id;

            switch (i)
            {
                case 26:
                    return new WindowEszkozBeallitasRTKSentinelRemoteCan(list);
                case 46:
                    return new WindowEszkozBeallitasWeatherStation(list);
                case 54:
                    return new WindowEszkozBeallitasTalsaTixWeatherStation(list);
                case 73:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationBazis(list);
                case 71:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationKisNode(list);
                case 72:
                    return new WindowEszkozBeallitasTalsaTixWeatherStationNagyNode(list);
                case 96:
                    return new WindowEszkozBeallitasCALNETIAMeteorologia(list);
                case 12:
                    return new WindowEszkozBeallitasGsmAtjelzo(list);
                default:
                    break;
            }
            return null;
        }

        #region KimutatasEszkozNaplo

        /// <summary>
        /// Returns the log report control for the Kullancs-family types 2, 145 and 4. Any other
        /// type gives null.
        /// </summary>
        public static UCKimutatasEszkozNaplo GetUCKimutatasEszkozNaplo(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 2:
                case 145:
                    return new UCKullancsKimutatasEszkozNaplo();
                case 4:
                    return new UCKullancs2KimutatasEszkozNaplo();
                default:
                    break;
            }
            return null;
        }

        #endregion
        #region NaploAblakBeallitasok


        /// <summary>
        /// Returns the user's saved log window settings for the type. The object is a shared value
        /// held on DBFelhasznaloBeallitasok, not a new one, so changes to it are seen by every
        /// caller.
        /// </summary>
        public static SettingsWindowBase GetNaploWindowSettings(int eszkozTipus)
        {
            switch (eszkozTipus)
            {
                case 1:
                    return DBFelhasznaloBeallitasok.SettingsWindowRFIDReaderNaplo;
                case 2:
                case 145:
                    return DBFelhasznaloBeallitasok.SettingsWindowKullancsNaplo;
                case 4:
                    return DBFelhasznaloBeallitasok.SettingsWindowKullancs2Naplo;
                default:
                    break;
            }
            return null;
        }


        #endregion



    }
}
