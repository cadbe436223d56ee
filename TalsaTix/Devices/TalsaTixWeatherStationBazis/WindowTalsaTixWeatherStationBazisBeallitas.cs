/*
 * A settings window for one or more weather station base devices. _load fills its parameter groups
 * from two sources: the device set p and the PC-side set ppc. It also builds custom controls, but
 * the sensor and node controls only when _isSingle is true. _validate and _save read those
 * controls back, so _load must run before either one. _mentes runs after the base save, and it
 * queues an install command for the device when any NODE1–NODE10 PC parameter has changed.
 */
using Babilon.Display;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    public class WindowTalsaTixWeatherStationBazisBeallitas : WindowEszkozBeallitasBase
    {
        /// <summary>
        /// Created on every _load, so it is always set by the time _save reads it without a null
        /// check.
        /// </summary>
        private UCTeruletfigyeles uctf;
        /// <summary>
        /// Set only when _isSingle is true. Otherwise it stays null, and _validate and _save test
        /// for that before using it.
        /// </summary>
        private UCBeallitasNode ucbn;
        /// <summary>
        /// Set only when _isSingle is true, like ucbn. _save skips it when it is null.
        /// </summary>
        private UCBeallitasSzenzorAktiv ucbsza;

        public WindowTalsaTixWeatherStationBazisBeallitas(DeviceInformation di) : base(di) { }
        public WindowTalsaTixWeatherStationBazisBeallitas(List<DeviceInformation> list) : base(list) { }

        /// <summary>
        /// p is taken from ip with an "as" cast and is used without a null check, so ip must be
        /// TalsaTixWeatherStationBazisParameters.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            TalsaTixWeatherStationBazisParameters p = ip as TalsaTixWeatherStationBazisParameters;

            // GSM and LoRa rows come from the device set and are added through
            // _addFejlesztoParameter. The measurement, logging, timing, display and phone rows
            // that follow go through _addAltalanosParameter instead.
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_IP_CIM]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_PORT]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_TCP_UDP]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_APN]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_PPP_FELHASZNALO]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_PPP_JELSZO]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_MAX_HIBA_SZAM]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_TOTAL_HIBA_SZAM]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSM_NO_GPRS_DATA_RESTART]);

            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_CHANNEL]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_POWER]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_BANDWIDTH]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_SPREADFACTOR]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_LNABOOST]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_CODINGRATE]);
            _addFejlesztoParameter(p, p[TalsaTixWeatherStationBazisParameterName.LORA_TIMEOUT]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.GSZENZOR_ELDOLES_KUSZOB]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.LEVELNEDVESSEG_KALIBRALAS]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.ESOSZENZOR_KALIBRALAS]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.LOG_MAX_COUNT]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.LOG_CLOSE_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.LOG_STATUSZ_PERIOD_TIME]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_RADIO_STATE_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_RADIO_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_MERES_STATE_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_MERES_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_GPS_STATE_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_GPS_RESET_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_GSM_STATE_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_GSM_PERIOD_TIME]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.DISPLAY_POLLING_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.DISPLAY_ENABLE_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.DISPLAY_AUTOPWRMGM]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_TEL]);

            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_GPS_RESET_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixWeatherStationBazisParameterName.MNG_ONLINE_MOD_ON]);
            
            // From here on, rows are read from ppc, the PC-side parameters, not from the device
            // set p.
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.ESZKOZ_ALLAPOT]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG]);
            _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG]);

            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO]);

            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]);


            //Értesítések
            uctf = new UCTeruletfigyeles();
            // The control gets the raw Value strings of the two area corners. _save writes them
            // back from GPSSz1, GPSH1, GPSSz2 and GPSH2.
            uctf.Init(  ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value, 
                        ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value,
                        ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value,
                        ppc[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value);
            AddControl("Területfigyelés", uctf);

            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_TERULETFIGYELES]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_FAGYAS_RIASZTAS]);

            // The GPS position, sensor and node controls only make sense for a single device. When
            // several devices are edited together, ucbsza and ucbn stay null.
            if (_isSingle)
            {
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_SZELESSEG]);
                _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_HOSSZUSAG]);

                ucbsza = new UCBeallitasSzenzorAktiv();
                // Both SZENZOR_AKTIV parameter objects are given to the control, and ucbsza.Save()
                // is called later from _save.
                ucbsza.Init(p[TalsaTixWeatherStationBazisParameterName.SZENZOR_AKTIV], p[TalsaTixWeatherStationBazisParameterName.SZENZOR_AKTIV_2]);
                AddControl("Szenzorok", ucbsza);


                ucbn = new UCBeallitasNode();
                // The candidate list joins devices of both node type IDs. For example, big node
                // "B" and small node "A" end up as "A", "B" after the sort.
                List<DBDevice> node_list = Babilon.Display.DataSources.Instance.GetAzonosTipusuEszkozok(TalsaTixWeatherStationKisNodeDeviceType.ID).ToList();
                node_list.AddRange(Babilon.Display.DataSources.Instance.GetAzonosTipusuEszkozok(TalsaTixWeatherStationNagyNodeDeviceType.ID).ToList());
                node_list = node_list.OrderBy(a => a.Nev).ToList();
                // The placeholder is inserted after sorting so it stays first: "Nincs", "A", "B".
                // Its Id of 0 sets it apart from the real devices.
                node_list.Insert(0, new DBDevice() { Id = 0, Nev = "Nincs" });
                // The control gets the device's own DBDevice, the choices and ppc, so it can check
                // and store the node selections.
                ucbn.Init(_deviceInformation.DBDevice, node_list, ppc);
                AddControl("Node-ok", ucbn);
            }
        }


        protected override bool _validate(out string message)
        {
            message = "";
            // Base validation runs first. The node control is checked only when the base passes,
            // so message holds the first failure found. When ucbn is null, the base result is
            // returned unchanged.
            bool b = base._validate(out message);
            if (b && ucbn != null)
                b = ucbn.Validate(out message);
            return b;
        }

        protected override void _save()
        {
            // Copies the area corners from the control back into ParametersPC. This relies on uctf
            // having been created by _load.
            this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value = uctf.GPSSz1;
            this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value = uctf.GPSH1;
            this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value = uctf.GPSSz2;
            this.ParametersPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value = uctf.GPSH2;

            if (_isSingle)
            {
                // Each dot in the stored latitude becomes a comma, so "47.5" is saved as "47,5".
                // Null or empty values are left as they are.
                if (!string.IsNullOrEmpty(this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value))
                    this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace(".", ",");
                if (!string.IsNullOrEmpty(this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value))
                    this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace(".", ",");
            }

            // Null in the multi-device case, so sensor saving is skipped there.
            if (ucbsza != null)
                ucbsza.Save();

            // Null in the multi-device case, so node saving is skipped there too.
            if (ucbn != null)
                ucbn.Save();
        }

        protected override void _mentes(uint eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters)
        {
            // The base save runs first. After that, only the changed PC parameters are checked for
            // node changes.
            base._mentes(eszkozId, listChangedParameters, listChangedParametersPC, listErtesitesChangedParameters);
            bool node_valtozas = false;
            foreach (var v in listChangedParametersPC)
            {
                // A changed parameter counts when its DBName equals the name of any of NODE1 to
                // NODE10. Several matches still set just the one flag.
                if (v.DBName == ParameterNamePC.NODE1.ToString() || v.DBName == ParameterNamePC.NODE2.ToString() || v.DBName == ParameterNamePC.NODE3.ToString() || v.DBName == ParameterNamePC.NODE4.ToString() || v.DBName == ParameterNamePC.NODE5.ToString() ||
                    v.DBName == ParameterNamePC.NODE6.ToString() || v.DBName == ParameterNamePC.NODE7.ToString() || v.DBName == ParameterNamePC.NODE8.ToString() || v.DBName == ParameterNamePC.NODE9.ToString() || v.DBName == ParameterNamePC.NODE10.ToString())
                {
                    node_valtozas = true;
                }
            }
            // Only one command is queued, however many node slots changed.
            if (node_valtozas)
            {
                ParancsRepository pr = new ParancsRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
                // Queues WEATHER_STATION_INSTALL for this window's device, with an empty string
                // and 0 as the other arguments.
                pr.InsertParancs(_deviceInformation.DBDevice, (uint)Command.WEATHER_STATION_INSTALL, "", 0);
            }
        }
    }
}
