/*
 * Builds the settings window for a GSM alerting device on top of WindowEszkozBeallitasBase, which
 * takes one device or a list of devices. The class adds only the _load override, which the base
 * calls with the device parameter set and the PC-side parameter set. _load picks individual
 * parameters out of both sets and hands each to one of two base-class registration helpers.
 */
using System.Collections.Generic;
using System.Windows;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager.Entities;
using static TalsaTix.Devices.Command;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.GsmAtjelzo
{
    public class WindowGSMAtjelzoBeallitas : WindowEszkozBeallitasBase
    {
        /// <summary>
        /// Both constructors only forward to the base class; the class's own behaviour is all in
        /// _load.
        /// </summary>
        public WindowGSMAtjelzoBeallitas(DeviceInformation di)
            : base(di)
        {
        }

        public WindowGSMAtjelzoBeallitas(List<DeviceInformation> list)
            : base(list)
        {
        }

        /// <summary>
        /// Registers which parameters the settings window shows: device connection and Enigma
        /// settings under one group, log settings under the other, plus three PC-side periods.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            // ip must be a ParametersGSMAtjelzo: the as cast gives null for any other type, and
            // the first indexer access below then throws a NullReferenceException.
            ParametersGSMAtjelzo param = ip as ParametersGSMAtjelzo;

            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_IP_CIM]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_PORT]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_TCP_UDP]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_APN]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_PPP_FELHASZNALO]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_PPP_JELSZO]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_MAX_HIBA_SZAM]);            
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.GSM_TOTAL_HIBA_SZAM]);  
            // These three log parameters are the only ones passed to _addAltalanosParameter; every
            // other parameter goes through _addFejlesztoParameter.
            _addAltalanosParameter(param, param[ParameterNameGSMAtjelzo.LOG_MAX_COUNT]);
            _addAltalanosParameter(param, param[ParameterNameGSMAtjelzo.LOG_CLOSE_PERIOD_TIME]);
            _addAltalanosParameter(param, param[ParameterNameGSMAtjelzo.LOG_STATUSZ_PERIOD_TIME]);

            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_IP_CIM]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_PORT]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_TCP_UDP]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_IP_CIM]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_PORT]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_TCP_UDP]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_KEEP_ALIVE]);
            _addFejlesztoParameter(param, param[ParameterNameGSMAtjelzo.ENIGMA_ANSWER_TIMEOUT]);            
            
            // These three come from the PC-side parameter set, not from the device parameters.
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO.ToString()]);
            // The PC set is indexed by the string form of the ParameterNamePC member, while the
            // device set above is indexed by the ParameterNameGSMAtjelzo value directly.
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO.ToString()]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO.ToString()]);
        }
    }
}
