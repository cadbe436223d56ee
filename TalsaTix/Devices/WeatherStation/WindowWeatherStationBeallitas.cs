using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using Babilon.Display.Windows;

namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Settings window of the weather station (type 46): every device parameter, in the order of
    /// WeatherStationParameterName, and the GPS position of a single device.
    /// </summary>
    public class WindowWeatherStationBeallitas : WindowEszkozBeallitasBase
    {
        public WindowWeatherStationBeallitas(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : base(di)
        {
        }

        public WindowWeatherStationBeallitas(List<TalsaTix.DatabaseManager.Entities.DeviceInformation> list) : base(list)
        {
        }

        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            WeatherStationParameters p = ip as WeatherStationParameters;

            foreach (WeatherStationParameterName n in Enum.GetValues(typeof(WeatherStationParameterName)))
                _addAltalanosParameter(p, p[n]);
            if (_isSingle)
            {
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_SZELESSEG]);
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_HOSSZUSAG]);
            }
        }
    }
}
