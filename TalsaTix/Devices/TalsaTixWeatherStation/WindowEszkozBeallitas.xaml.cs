/*
 * Builds a weather-station settings window on WindowEszkozBeallitasBase. _load places device
 * parameters from ip and PC-side parameters from ppc into the base's _addFejlesztoParameter,
 * _addAltalanosParameter and _addErtesitesParameter groups. It also adds a UCTeruletfigyeles
 * control seeded from four stored coordinates. _save writes those four coordinates back from the
 * control into ParametersPC, so it depends on _load having created uctf first.
 */
using System.Collections.Generic;
using Babilon.Display;
using Babilon.Display.Windows;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class WindowTalsaTixWeatherStationBeallitas : WindowEszkozBeallitasBase
    {
        /// <summary>
        /// Created in _load and read in _save; it is null until _load has run.
        /// </summary>
        private UCTeruletfigyeles uctf;

        /// <summary>
        /// Both constructors only forward to the base class, this one with a single device and the
        /// next one with a list of devices.
        /// </summary>
        public WindowTalsaTixWeatherStationBeallitas(DeviceInformation di) :
            base(di)
        {
        }
        public WindowTalsaTixWeatherStationBeallitas(List<DeviceInformation> list) :
            base(list)
        {
        }

        #region EszkozBeallitasWindowBase methods implemetálása

        /// <summary>
        /// Device parameters come from ip and PC-side settings from ppc; the cast assumes ip is
        /// always TalsaTixWeatherStationParameters, otherwise the indexer calls fail on null.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            TalsaTixWeatherStationParameters cmicmp = ip as TalsaTixWeatherStationParameters;

            // The GSM_*, TEMPLATE, RIASZTAS and GSENS_* device entries go to the
            // _addFejlesztoParameter group.
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_IP_CIM]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_PORT]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_TCP_UDP]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_APN]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_PPP_FELHASZNALO]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_PPP_JELSZO]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_MAX_HIBA_SZAM]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_TOTAL_HIBA_SZAM]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.TEMPLATE]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.RIASZTAS]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSENS_TRESHOLD]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSENS_DEBOUNCE]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSENS_PERIOD]);

            // The LOG_*, MNG_*, GSM period and alarm entries go to the _addAltalanosParameter
            // group. MNG_OFF_MODE is the exception: it sits among them but goes to the
            // _addFejlesztoParameter group.
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.LOG_MAX_COUNT]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.LOG_CLOSE_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.LOG_STATUSZ_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.LOG_MERES_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_WAKE_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_ACTIVE_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_SLEEP_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_STANDBY_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_TEL]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_ONLINE_MOD_ON]);
            _addFejlesztoParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_OFF_MODE]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_ON_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.GSM_OFF_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MOZGAS_RIASZTAS_FENNTARTASI_IDO]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.MNG_GPS_RESET_PERIOD_TIME]);
            _addAltalanosParameter(cmicmp, cmicmp[TalsaTixWeatherStationParameterName.RIASZTAS_SMS]);
            // ESZKOZ_ALLAPOT comes from the PC-side set ppc rather than from the device
            // parameters, yet it joins the same group.
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.ESZKOZ_ALLAPOT]);

            // Three PC-side period settings go to the _addFejlesztoParameter group.
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]);


            // The four coordinate parameters are edited only through this control, not as
            // parameter rows. Their stored values seed it in the order width 1, length 1, width 2,
            // length 2, which is the order _save reads them back.
            uctf = new UCTeruletfigyeles();
            uctf.Init(ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value, ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value, ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value, ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value);
            AddControl("Területfigyelés", uctf);
            

            // The IS_* flags from ppc go to the _addErtesitesParameter group.
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TERULETFIGYELES]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_MOZGAS_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TAPFESZULTSEG_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_FENYERZEKELO_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_HO_PARA_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_NYOMAS_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TALAJNEDVESSEG_1_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TALAJNEDVESSEG_2_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TALAJNEDVESSEG_3_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_PIRANOMETER_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_LEVEL_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_HO_RIASZTAS]);
        }


 


        /// <summary>
        /// Writes back only the four coordinates, from GPSSz1, GPSH1, GPSSz2 and GPSH2. It reads
        /// uctf, so _load must have run first.
        /// </summary>
        protected override void _save()
        {
            ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = uctf.GPSSz1;
            ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = uctf.GPSH1;
            ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = uctf.GPSSz2;
            ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = uctf.GPSH2;
        }

        #endregion
    }
}
