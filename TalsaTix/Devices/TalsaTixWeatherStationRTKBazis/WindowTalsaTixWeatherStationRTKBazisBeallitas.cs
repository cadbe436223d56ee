/*
 * Settings window for this base device. It loads the twelve device parameters and three PC-side
 * period parameters into the base window, and for a single device it adds a control for choosing
 * related node devices. Validation and saving chain the base window's steps with that control's.
 * After the base save, a changed NODE parameter queues one send-data command for this device.
 */
using System.Collections.Generic;
using System.Linq;
using Babilon.Display.Windows;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using Babilon.Display;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class WindowTalsaTixWeatherStationRTKBazisBeallitas : WindowEszkozBeallitasBase
    {
        /// <summary>
        /// Created only in _load for a single device; it stays null when several devices are
        /// edited, and _validate and _save check for that before using it.
        /// </summary>
        UCBeallitasNode ucbn;
        public WindowTalsaTixWeatherStationRTKBazisBeallitas(DeviceInformation di)
            : base(di)
        {
        }

        public WindowTalsaTixWeatherStationRTKBazisBeallitas(List<DeviceInformation> list)
            : base(list)
        {
        }

        /// <summary>
        /// Assumes ip is a TalsaTixWeatherStationRTKBazisParameters. The indexer calls need all
        /// twelve names to be present.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            TalsaTixWeatherStationRTKBazisParameters parameter = ip as TalsaTixWeatherStationRTKBazisParameters;

            #region TalsaTixWeatherStationRTKBazisParameterName

            // Radio parameters go through _addFejlesztoParameter, while the log and radio-timing
            // ones go through _addAltalanosParameter.
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_CHANNEL]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_POWER]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_BANDWIDTH]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_SPREADFACTOR]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_LNABOOST]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_CODINGRATE]);
            _addFejlesztoParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LORA_TIMEOUT]);

            _addAltalanosParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LOG_MAX_COUNT]);
            _addAltalanosParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LOG_CLOSE_PERIOD_TIME]);
            _addAltalanosParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.LOG_STATUSZ_PERIOD_TIME]);

            _addAltalanosParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_STATE_TIME]);
            _addAltalanosParameter(parameter, parameter[TalsaTixWeatherStationRTKBazisParameterName.MNG_RADIO_PERIOD_TIME]);

            #endregion TalsaTixWeatherStationRTKBazisParameterName

            // Three PC-side period parameters from ppc, added with _addFejlesztoParameter like the
            // radio settings.
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]);

            //Egyedi eszköz esetén Node config letöltése
            if (_isSingle)
            {
                ucbn = new UCBeallitasNode();

                // Candidate nodes are every device of the KisNode and NagyNode types, merged and
                // then sorted by Nev.
                List<DBDevice> nodeList = Babilon.Display.DataSources.Instance.GetAzonosTipusuEszkozok(TalsaTixWeatherStationKisNodeDeviceType.ID).ToList();
                nodeList.AddRange(Babilon.Display.DataSources.Instance.GetAzonosTipusuEszkozok(TalsaTixWeatherStationNagyNodeDeviceType.ID).ToList());
                nodeList = nodeList.OrderBy(a => a.Nev).ToList();
                // Inserted after sorting so that the Id 0 placeholder named Nincs always stays
                // first in the list.
                nodeList.Insert(0, new DBDevice { Id = 0, Nev = "Nincs" });

                // The control gets this device's record, the candidate list and the same ppc
                // instance used for the PC parameters above.
                ucbn.Init(_deviceInformation.DBDevice, nodeList, ppc);
                AddControl("Node-ok", ucbn);
            }

        }
        
        protected override bool _validate(out string message)
        {
            message = "";
            // The node control is consulted only if the base check passed; its message then
            // replaces the base one.
            bool eredmeny = base._validate(out message);

            if (eredmeny && ucbn != null)
                eredmeny = ucbn.Validate(out message);

            return eredmeny;
        }
        /// <summary>
        /// Saves the node choices held by the control; with no control, as when several devices are
        /// edited, nothing happens.
        /// </summary>
        protected override void _save()
        {
            if (ucbn != null)
                ucbn.Save();

        }

        

        protected override void _mentes(uint eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters)
        {
            // The base save runs first; the node check below only reads listChangedParametersPC.
            base._mentes(eszkozId, listChangedParameters, listChangedParametersPC, listErtesitesChangedParameters);

            //Node-ok kiküldése

            bool node = false;
            foreach (var p in listChangedParametersPC)
            {
                // Any of NODE1 to NODE10 sets the flag. The loop keeps going, but the outcome is
                // one command however many node entries changed.
                if (p.DBName == ParameterNamePC.NODE1.ToString()
                    || p.DBName == ParameterNamePC.NODE2.ToString()
                    || p.DBName == ParameterNamePC.NODE3.ToString()
                    || p.DBName == ParameterNamePC.NODE4.ToString()
                    || p.DBName == ParameterNamePC.NODE5.ToString()
                    || p.DBName == ParameterNamePC.NODE6.ToString()
                    || p.DBName == ParameterNamePC.NODE7.ToString()
                    || p.DBName == ParameterNamePC.NODE8.ToString()
                    || p.DBName == ParameterNamePC.NODE9.ToString()
                    || p.DBName == ParameterNamePC.NODE10.ToString())
                {
                    node = true;
                }
            }

            if (node)
            {
                //setting kérést kell továbbküldeni mindegyik RTKBazisnak.
                ParancsRepository prepo = new ParancsRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
                // Queues a single WEATHER_STATION_SEND_DATA command for this window's device only,
                // with an empty string and 0 as the remaining arguments.
                prepo.InsertParancs(_deviceInformation.DBDevice, Command.WEATHER_STATION_SEND_DATA, "", 0);

            }
        }
    }
}
