/*
 * Builds a device settings window for one device or a list of devices. Its _load override takes
 * the device parameter set and a PC parameter set, and hands each chosen parameter to one of two
 * base-class add methods.
 */
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
	public class WindowRTKSentinelRemoteCanBeallitas : Babilon.Display.Windows.WindowEszkozBeallitasBase
	{
		/// <summary>
		/// Both constructors pass the single device or the device list straight to the base window
		/// without further setup.
		/// </summary>
		public WindowRTKSentinelRemoteCanBeallitas(DeviceInformation di) : base(di)
		{
		}

		public WindowRTKSentinelRemoteCanBeallitas(List<DeviceInformation> list) : base(list)
		{
		}

		protected override void _load(AParameters ip, ParametersPC ppc)
		{
			// The "as" cast gives null for any other parameter type, so the indexer on the next
			// line would then throw a NullReferenceException.
			var sip = ip as RTKSentinelRemoteCanParameters;

			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_IP_CIM]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_PORT]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_TCP_UDP]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_APN]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_PPP_FELHASZNALO]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_PPP_JELSZO]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_MAX_HIBA_SZAM]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.GSM_TOTAL_HIBA_SZAM]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.LOG_MAX_COUNT]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.LOG_CLOSE_PERIOD_TIME]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.LOG_STATUSZ_PERIOD_TIME]);

			// MNG_TEL is the only parameter here sent through _addAltalanosParameter; every other
			// one goes through _addFejlesztoParameter.
			_addAltalanosParameter(sip, sip[RTKSentinelRemoteCanParameterName.MNG_TEL]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.RIASZTAS_SMS]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.TEMPLATE]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.RIASZTAS]);
			_addFejlesztoParameter(sip, sip[RTKSentinelRemoteCanParameterName.UZEMMOD_TIMEOUT]);

			// These four entries come from the PC-side parameter set rather than from the device
			// parameters.
			_addFejlesztoParameter(ppc, ppc[ParameterNamePC.DISPLAY_PORT]);
			_addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]);
			_addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO]);
			_addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]);
		}
	}
}
