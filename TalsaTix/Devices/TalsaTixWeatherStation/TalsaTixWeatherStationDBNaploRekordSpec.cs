/*
 * Holds a special log entry whose content depends on its log type. Debug logs carry free text; the
 * three turn-on logs carry a command record id and an initialization file number; clock-set logs
 * carry a local time formatted as text. The DataRow constructor rebuilds these from the stored hex
 * AdatString, while the packet constructor takes them from the typed payload.
 */
using System;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class TalsaTixWeatherStationDBNaploRekordSpec : ANaploRekord
	{
		#region Constructors

		public TalsaTixWeatherStationDBNaploRekordSpec()
		{
		}

		public TalsaTixWeatherStationDBNaploRekordSpec( DataRow dr )
			: base( dr )
		{
			this.SetAdatStringFromRow( dr );

			// Switches on the LogTipus loaded by the base constructor; other log types keep only
			// AdatString.
			switch ((TalsaTixWeatherStationLogTipus)LogTipus)
			{
					
				case TalsaTixWeatherStationLogTipus.TurnOnLog:  case TalsaTixWeatherStationLogTipus.TurnOnSoftwareResetLog:  case TalsaTixWeatherStationLogTipus.TurnOnWatchdogResetLog:
					// AdatString is decoded from hex text into bytes. Bytes 0-3 become
					// ParancsRekordId and bytes 4-7 InicializalasFileSorszam, read by BitConverter
					// in the machine's byte order, so at least 8 bytes are required.
					byte[] data = Packets.GetByteArrayFromHexText( this.AdatString );
					this.ParancsRekordId = BitConverter.ToUInt32( data, 0 );
					this.InicializalasFileSorszam = BitConverter.ToUInt32( data, 4 );
					break;
				case TalsaTixWeatherStationLogTipus.SetDatumIdo:
					byte[] data2 = Packets.GetByteArrayFromHexText( this.AdatString );
					MicroDateTime mdt = new MicroDateTime();
					mdt.FromBytes( data2 );
					DateTime dt = mdt.ToDateTime();
					dt = dt.ToLocalTime();
					// "G" gives the current culture's short date plus long time pattern.
					this.DatumIdoPontositasString = dt.ToString( "G" );
					break;
			}
		}

		public TalsaTixWeatherStationDBNaploRekordSpec( BaseLogPacket blp )
			: this()
		{
			this.DatumIdo = blp.DTDatumIdo;
			LogTipus = LogType.GetEszkozLogTipus( 54, blp.LogTipus );

			// Unlike the DataRow path, this switches on the raw device code from the packet and
			// reads the payload by an as-cast in each case.
			switch ((TalsaTixWeatherStationLogTipus)blp.LogTipus)
			{
					
				case TalsaTixWeatherStationLogTipus.Debugg:
					DebugPacket dp = blp.ILog as DebugPacket;
					AdatString = dp.UzenetString;
					break;
				case TalsaTixWeatherStationLogTipus.TurnOnLog:
				case TalsaTixWeatherStationLogTipus.TurnOnSoftwareResetLog:
				case TalsaTixWeatherStationLogTipus.TurnOnWatchdogResetLog:
					PacketResetLog prl = blp.ILog as PacketResetLog;
					ParancsRekordId = prl.RekordId;
					InicializalasFileSorszam = prl.InicializalasFileSorszam;
					break;
				case TalsaTixWeatherStationLogTipus.SetDatumIdo:
					PacketDatumIdo pdi = blp.ILog as PacketDatumIdo;
					DateTime dt = pdi.DatumIdo.ToDateTime();
					dt = dt.ToLocalTime();
					this.DatumIdoPontositasString = dt.ToString( "G" );
					break;
			}
		}

		#endregion

		#region TalsaTixWeatherStationDBType

		#region Modbus
		/// <summary>
		/// ParancsRekordID for Modbus
		/// </summary>
		public uint ParancsRekordId { get; set; }
		/// <summary>
		/// InicializalasFileSorszam for Modbus
		/// </summary>
		public uint InicializalasFileSorszam { get; set; }
		public string DatumIdoPontositasString { get; set; }
		#endregion

		#endregion

		#region Properties
		public string AdatString { get; set; } 
		#endregion
		#region SetFunctions

		public void SetAdatStringFromRow( DataRow dr )
		{
			this.AdatString = DataRowValue.GetRowValue( dr, "ADAT_STRING", "" );
		} 
		#endregion
	}
}
