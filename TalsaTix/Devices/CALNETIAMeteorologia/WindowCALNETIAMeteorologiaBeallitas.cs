/*
 * Settings window for a CALNETIAMeteorologia device, built on WindowEszkozBeallitasBase from
 * either one DeviceInformation or a list of them. _load adds the general PC-side parameters to the
 * window, and includes the two GPS fields only when _isSingle is set. _save, also only when
 * _isSingle is set, rewrites decimal points in those GPS values as commas.
 */
using System.Collections.Generic;
using TalsaTix.Communications;
using Babilon.Display.Windows;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    public class WindowCALNETIAMeteorologiaBeallitas : WindowEszkozBeallitasBase
    {
        public WindowCALNETIAMeteorologiaBeallitas(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : base(di)
        {

        }

        public WindowCALNETIAMeteorologiaBeallitas(List<TalsaTix.DatabaseManager.Entities.DeviceInformation> list) : base(list)
        {

        }

        /// <summary>
        /// The three TALAJNEDVESSEG depths and ESZKOZ_ALLAPOT are always added; the GPS latitude
        /// and longitude fields are added only for a single device.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            CALNETIAMeteorologiaParameters p = ip as CALNETIAMeteorologiaParameters;

            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.ESZKOZ_ALLAPOT]);
            if (_isSingle)
            {
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_SZELESSEG]);
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_HOSSZUSAG]);
            }
        }

        protected override void _save()
        {
            if (_isSingle)
            {
                // Example: "47.5" becomes "47,5". Null or empty values are skipped, so Replace is
                // never called on null.
                if (!string.IsNullOrEmpty(ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value))
                    ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace(".", ",");
                if (!string.IsNullOrEmpty(ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value))
                    ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace(".", ",");
            }
        }
    }

}
