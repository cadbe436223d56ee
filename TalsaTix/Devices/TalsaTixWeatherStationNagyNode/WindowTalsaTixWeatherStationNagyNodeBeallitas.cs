/*
 * Builds and saves the settings window for a weather-station node, either for one device or for a
 * group. `_load` fills the general and notification tabs from the node's parameter set and the
 * PC-side parameter set through base-class helpers. In single mode it also adds the GPS
 * coordinates and a sensor-activation control kept in the `ucbsza` field. `_save` reads that
 * field, so it depends on `_load` having run first. After the base class persists the changes, a
 * STATUS command is queued to each affected base station, either for the one device or once per
 * distinct base station in a group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;  

using Babilon.Display.Windows;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
      /// <summary>
      /// Settings window for one node or a group of nodes.
      /// </summary>
      public class WindowTalsaTixWeatherStationNagyNodeBeallitas : WindowEszkozBeallitasBase
      {
            /// <summary>
            /// Single-device form: the base class receives this one device's information.
            /// </summary>
            public WindowTalsaTixWeatherStationNagyNodeBeallitas(TalsaTix.DatabaseManager.Entities.DeviceInformation di)
                  : base(di)
            {
            }

            /// <summary>
            /// Group form: the base class receives the whole device list.
            /// </summary>
            public WindowTalsaTixWeatherStationNagyNodeBeallitas(List<TalsaTix.DatabaseManager.Entities.DeviceInformation> list)
                  : base(list)
            {
            }

            /// <summary>
            /// Device parameters and PC-side parameters are added to the general tab; GPS position
            /// and the sensor control are only offered when a single device is edited.
            /// </summary>
            protected override void _load(AParameters ip, ParametersPC ppc)
            {
                  // Uses an `as` cast, so it relies on `ip` being this node type's parameter set;
                  // every indexer access below reads from `param`.
                  TalsaTixWeatherStationNagyNodeParameters param = ip as TalsaTixWeatherStationNagyNodeParameters;

            #region Altalános paraméterek

                  // Each call pairs the owning parameter set with one of its own entries;
                  // node-side values come from `param`, PC-side ones from `ppc`.
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_CHANNEL]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_POWER]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_BANDWIDTH]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_SPREADFACTOR]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_LNABOOST]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_CODINGRATE]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LORA_TIMEOUT]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.GSZENZOR_ELDOLES_KUSZOB]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LEVELNEDVESSEG_KALIBRALAS]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.ESOSZENZOR_KALIBRALAS]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LOG_MAX_COUNT]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LOG_CLOSE_PERIOD_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.LOG_STATUSZ_PERIOD_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_RADIO_STATE_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_RADIO_PERIOD_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_MERES_STATE_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_MERES_PERIOD_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_GPS_STATE_TIME]);
                  _addAltalanosParameter(param, param[TalsaTixWeatherStationNagyNodeParameterName.MNG_GPS_RESET_PERIOD_TIME]);
                  // Soil-moisture depths and device state are PC-side values, so they are read
                  // from `ppc` rather than from the node parameters.
                  _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG]);
                  _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG]);
                  _addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG]);
                  _addAltalanosParameter(ppc, ppc[ParameterNamePC.ESZKOZ_ALLAPOT]);
            #endregion

            #region Értesítés paraméterek
                  // Alarm flags go through the notification helper rather than the general one.
                  _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS]);
                  _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS]);
            #endregion

                  // In group mode this block is skipped entirely, so `ucbsza` stays null and
                  // `_save` must test it.
                  if (_isSingle)
                  {
            #region Altalános Egyedi paraméterek
                        _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_SZELESSEG]);
                        _addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_HOSSZUSAG]);
            #endregion

                        ucbsza = new TalsaTix.Devices.TalsaTixWeatherStationCommon.UCBeallitasSzenzorAktiv();
                        // The control receives both sensor-activation parameters; its `Save` in
                        // `_save` writes the user's choices back into them.
                        ucbsza.Init(param[TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV], param[TalsaTixWeatherStationNagyNodeParameterName.SZENZOR_AKTIV_2]);
                        AddControl("Szenzorok", ucbsza);
                  }
            }

            /// <summary>
            /// Shared between `_load`, which creates it, and `_save`, which commits it; it is null
            /// unless a single device was loaded.
            /// </summary>
            TalsaTix.Devices.TalsaTixWeatherStationCommon.UCBeallitasSzenzorAktiv ucbsza;
            /// <summary>
            /// Coordinates typed with a dot are stored with a comma, matching the comma-based
            /// parsing of coordinates elsewhere.
            /// </summary>
            protected override void _save()
            {
                  if (_isSingle)
                  {
                        // For example, "47.5" becomes "47,5". Null or empty values are skipped, so
                        // `Replace` is never called on null.
                        if (!string.IsNullOrEmpty(ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value)) ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace(".", ",");
                        if (!string.IsNullOrEmpty(ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value)) ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace(".", ",");
                  }

                  // ucbsza exists only in single mode, hence the null check.
                  if (ucbsza != null) ucbsza.Save();
            }

            /// <summary>
            /// After saving, queues a full status request to the node's base station, if it has one
            /// known to the data source, so fresh status is fetched.
            /// </summary>
            protected override void _mentes(uint eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters)
            {
                  // The base save runs first, so the status request is queued only after the
                  // settings are stored.
                  base._mentes(eszkozId, listChangedParameters, listChangedParametersPC, listErtesitesChangedParameters);
                  // Assumes the node's status base packet is the base-station display packet type.
                  // A BazisId of 0 is treated below as meaning no base station.
                  uint bid = (_deviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId;

                  // A zero id, or an id the data source does not hold, skips queueing without any
                  // error.
                  if (bid > 0 && Babilon.Display.DataSources.Instance.Eszkozok.ContainsKey(bid))
                  {
                        var bazis = Babilon.Display.DataSources.Instance.Eszkozok[bid];
                        // Creates a fresh command repository on each save, using connection info
                        // from the shared data source.
                        TalsaTix.DatabaseManager.ParancsRepository parancsRepo = new DatabaseManager.ParancsRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
                        // Queues the STATUS command code as a uint, with an empty string and 0 as
                        // its remaining arguments.
                        parancsRepo.InsertParancs(bazis, (uint)Command.STATUS, "", 0);
                  }
            }

            /// <summary>
            /// Saves the changes for every device, then queues only one status request per distinct
            /// base station.
            /// </summary>
            protected override void _mentesCsoportosan(Dictionary<int, DatabaseManager.Entities.DBDevice> dictEszkoz, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC)
            {
                  // Starts at 1 so that each device's progress value is computed after that device
                  // has been counted.
                  int counter = 1;
                  // Collects base-station devices without duplicates. For example, three nodes on
                  // base 5 and one on base 7 yield two entries and so two commands.
                  List<DatabaseManager.Entities.DBDevice> listKuldes = new List<DatabaseManager.Entities.DBDevice>();
                  foreach (DatabaseManager.Entities.DBDevice dev in dictEszkoz.Values)
                  {
                        // Every device receives the same changed parameter lists. This path writes
                        // through the repositories directly, and its signature has no notification
                        // list.
                        _repoBeallitasok.BeallitasokSet(dev.Id, listChangedParameters);
                        _repoBeallitasokPC.BeallitasokPCSet(dev.Id, listChangedParametersPC);
                        // Looks up each device's status information by id; the same packet-type
                        // assumption as in `_mentes` applies.
                        uint bid = (_dictDeviceInformation[dev.Id].AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId;
                        if (bid > 0 && Babilon.Display.DataSources.Instance.Eszkozok.ContainsKey(bid))
                        {
                              var bazis = Babilon.Display.DataSources.Instance.Eszkozok[bid];
                              if (!listKuldes.Contains(bazis)) listKuldes.Add(bazis);
                        }
                        // Progress as a percentage of devices processed; counter starts at 1 so
                        // the last device gives 100.
                        Babilon.Display.Program.SetProgressBarValue((int)((double)(counter++) / (double)(dictEszkoz.Count) * 100));
                  }
                  // Commands are queued only after every device has been written, one per
                  // collected base station.
                  TalsaTix.DatabaseManager.ParancsRepository parancsRepo = new DatabaseManager.ParancsRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
                  foreach(var dev in listKuldes )
                  {
                        parancsRepo.InsertParancs(dev, (uint)Command.STATUS, "", 0);
                  }
            }
      }
}
