/*
 * Builds the settings form for one weather-station node or a group of nodes, then saves the
 * changes. _load lists the node's LoRa radio, sensor threshold and calibration, logging and timing
 * parameters, followed by PC-side depth, device-state and alert settings. In single mode it also
 * adds the GPS position and a sensor-activation control. After saving, each affected device's base
 * station, read from its status packet, gets a WEATHER_STATION_SEND_DATA command, once per base
 * station.
 */
using System;using System.Collections.Generic;using System.Diagnostics;using System.Net;using System.Threading;using System.Windows;using System.Windows.Shapes;
using TalsaTix.DatabaseManager.Entities;using Babilon.Display;using Babilon.Display.Windows;using Babilon.Display.Controls;
using TalsaTix.DatabaseManager;
using System.Windows.Input;using System.Windows.Controls.Primitives;using System.Windows.Controls;using System.Windows.Media;using System.Collections.ObjectModel;using System.ComponentModel;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode{public class WindowTalsaTixWeatherStationKisNodeBeallitas : WindowEszkozBeallitasBase{private TalsaTix.Devices.TalsaTixWeatherStationCommon.UCBeallitasSzenzorAktiv ucbsza;

/// <summary>
/// Takes one device; the next constructor takes a list of devices handled together.
/// </summary>
public WindowTalsaTixWeatherStationKisNodeBeallitas(DeviceInformation di): base(di){
}
public WindowTalsaTixWeatherStationKisNodeBeallitas(List<DeviceInformation> list): base(list){
}protected override void _load(AParameters ip, ParametersPC ppc){
// The parameters are cast to the node's own parameter type and looked up by name. Each
// _addAltalanosParameter call adds one general setting in the order written, and
// _addErtesitesParameter adds alert switches.
var dpb = ip as TalsaTixWeatherStationKisNodeParameters;this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_CHANNEL]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_POWER]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_BANDWIDTH]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_SPREADFACTOR]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_LNABOOST]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_CODINGRATE]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LORA_TIMEOUT]);this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.GSZENZOR_ELDOLES_KUSZOB]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LEVELNEDVESSEG_KALIBRALAS]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.ESOSZENZOR_KALIBRALAS]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LOG_MAX_COUNT]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LOG_CLOSE_PERIOD_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.LOG_STATUSZ_PERIOD_TIME]);this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_RADIO_STATE_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_RADIO_PERIOD_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_MERES_STATE_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_MERES_PERIOD_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_GPS_STATE_TIME]);
this._addAltalanosParameter(dpb, dpb[TalsaTixWeatherStationKisNodeParameterName.MNG_GPS_RESET_PERIOD_TIME]);this._addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_1_MELYSEG]);
this._addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_2_MELYSEG]);
this._addAltalanosParameter(ppc, ppc[ParameterNamePC.TALAJNEDVESSEG_3_MELYSEG]);
this._addAltalanosParameter(ppc, ppc[ParameterNamePC.ESZKOZ_ALLAPOT]);this._addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_ALLOMAS_DOLES_RIASZTAS]);
// GPS coordinates and the sensor-activation control are added only in single mode, so ucbsza stays
// null otherwise.
this._addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SZENZOR_HIBA_RIASZTAS]);if (this._isSingle){this._addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_SZELESSEG]);
// The control is initialised from both SZENZOR_AKTIV parameters and added under the title
// Szenzorok.
this._addAltalanosParameter(ppc, ppc[ParameterNamePC.GPS_HOSSZUSAG]);this.ucbsza = new UCBeallitasSzenzorAktiv();
this.ucbsza.Init(dpb[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV], dpb[TalsaTixWeatherStationKisNodeParameterName.SZENZOR_AKTIV_2]);
this.AddControl("Szenzorok", this.ucbsza);}}protected override void _save(){
// Before saving, dots in the GPS values become commas, so "47.5" becomes "47,5". Empty or null
// values are left as they are.
if (this._isSingle){
// The sensor control writes its state back only if _load created it. _mentes runs the base save
// first, then notifies the base station.
if(!String.IsNullOrEmpty(this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value))this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value = this.ParametersPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace(".", ",");if(!String.IsNullOrEmpty(this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value))this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value = this.ParametersPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace(".", ",");}if(this.ucbsza!=null)this.ucbsza.Save();}protected override void _mentes(uint eszkozId, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC, List<AParameter> listErtesitesChangedParameters){base._mentes(eszkozId, listChangedParameters, listChangedParametersPC, listErtesitesChangedParameters);
// The base station id comes from the device's status packet. An id of 0, or one missing from
// DataSources.Instance.Eszkozok, means no command is queued.
var bazisId = (this._deviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId;
if (bazisId > 0 && DataSources.Instance.Eszkozok.ContainsKey(bazisId)){
// Group save writes both changed lists for every device, then gathers the base stations. The
// progress bar shows i out of the device count as a percent, so 1 of 4 gives 25 and 4 of 4 gives
// 100.
var bazis = DataSources.Instance.Eszkozok[bazisId];var rp = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());rp.InsertParancs(bazis, Command.WEATHER_STATION_SEND_DATA, "", 0);}}protected override void _mentesCsoportosan(Dictionary<int, DBDevice> dictEszkoz, List<AParameter> listChangedParameters, List<AParameter> listChangedParametersPC){int i = 1;List<DBDevice> bazisok = new List<DBDevice>();foreach (var di in dictEszkoz.Values){this._repoBeallitasok.BeallitasokSet(di.Id, listChangedParameters);this._repoBeallitasokPC.BeallitasokPCSet(di.Id, listChangedParametersPC);var bazisId = (this._dictDeviceInformation[di.Id].AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId;
if (bazisId > 0 && DataSources.Instance.Eszkozok.ContainsKey(bazisId)){
// Contains keeps each base station once, so three nodes behind one base lead to a single
// WEATHER_STATION_SEND_DATA command after the loop.
var bazis = DataSources.Instance.Eszkozok[bazisId];if (!bazisok.Contains(bazis))bazisok.Add(bazis);}Program.SetProgressBarValue((int)(((double)i / (double)dictEszkoz.Count) * 100));i++;}var rp = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());foreach (var bazis in bazisok){rp.InsertParancs(bazis, Command.WEATHER_STATION_SEND_DATA, "", 0);}}}}
