/*
 * Drives one connected first-family Kullancs device through its session. StartProcess identifies
 * it, registers the connection, reads status and the command queue, and builds the status packet
 * shown on the form. MainProcess then runs repeatedly: it pushes display changes at most once a
 * second, sends queued commands and reads at most one log file per call. EndProcess records the
 * disconnect and saves the counters and status. A ring read index is shared by the log reader, the
 * unsynchronized-count calculation and the database, and record numbers continue from the last one
 * stored for the device. StartProcess must finish before MainProcess, whose steps use the packets
 * and records it creates.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.Kullancs
{
	/// <summary>
	/// Server-side handler of the first Kullancs family (types 2 and 145). It follows the older
	/// path of Kullancs2Device: ID (0x12), status (0x10), log files by read index (0x30) stored in
	/// NAPLO_REKORD_KULLANCS, and the queued commands of PARANCS.
	/// </summary>
	public class KullancsDevice : Device, IDevice
	{
		/// <summary>
		/// Next record number to assign, one above the last stored number; it is advanced only
		/// after a commit.
		/// </summary>
		private uint _rekordSorszam;
		/// <summary>
		/// May be -1 after syncing to a device ReadIndex of 0; _lastReadIndexPlus then yields 0.
		/// </summary>
		private int _lastReadIndex;

		/// <summary>
		/// Starts at construction time, so the first MainProcess may already push a display
		/// refresh.
		/// </summary>
		private DateTime _dtDeviceInformationRefreshLogic;
		private IDPacket _idPacket;
		private StatusPacket _statusPacket;
		public DeviceInformation _deviceInformation;
		private DBCsatlakozas _dbCsatlakozas;
		public KullancsAllapotPacket _ap;
		/// <summary>
		/// Emptied after every command pass, so nothing is resent until IsUjParancs reloads it.
		/// </summary>
		private List<DBParancs> _listCommands;
		/// <summary>
		/// Set by the 0xE4 notice and cleared after any read attempt, successful or damaged.
		/// </summary>
		public bool _isUjNaplo;

		public KullancsDevice(DBDevice device)
		{
			DBDevice = device;
			_deviceAddress = DBDevice.Cim;
			_gyariSzam = DBDevice.GyariSzam;
			EszkozRekordId = DBDevice.Id;

			// Also the step by which a failed command's state is lowered in _parancsElvegzoLogic.
			MaxErrorCount = 3;

			_dtDeviceInformationRefreshLogic = DateTime.Now;

			_idPacket = new IDPacket();
			_statusPacket = new StatusPacket();
			_listCommands = new List<DBParancs>();

			IsConnected = true;
		}

		/// <summary>
		/// Identification, connection record, status and the pending commands. A serial number of
		/// 0 disconnects at once, before anything is written to the database.
		/// </summary>
		public override void StartProcess()
		{
			// The bool result is ignored; a failed or empty reply is caught by the serial number
			// check below.
			_getID(_idPacket);
			GyariSzam = _idPacket.GyariSzam;
			if (_idPacket.GyariSzam == 0)
			{
				Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
				DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), Log.LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
				// Returns before _dbCsatlakozas, _ap and _deviceInformation exist, which is why
				// EndProcess checks them.
				_pd.Disconnect();
				return;
			}

			Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, HARDVER: {2}, NÉV: {3}, REKORD_ID: {4}",
				NAME, GyariSzam, DBDevice.HardverString, DBDevice.Nev, DBDevice.Id));

			_repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

			//--DEVICE INFORMATION
			_deviceInformation = new DeviceInformation(DBDevice);
			_deviceInformation.Verzio = 2;
			_dbpwd = new DisplayBasePacketWithData(0x02, EszkozRekordId, _deviceInformation);

			DBEszkozSeged eszkoz = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
			// Example: a stored RekordSorszam of 41 makes 42 the first number this session writes.
			_rekordSorszam = (uint)(eszkoz.RekordSorszam + 1);
			_lastReadIndex = (int)eszkoz.OlvasasiIndex;

			//CSATLAKOZAS REGISZTRALASA AZ ADATBAZISBA
			_dbCsatlakozas = new DBCsatlakozas { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
			_dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
			_dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
			_repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

			_deviceInformation.DBCsatlakozas = _dbCsatlakozas;

			// The read index sync below uses this status. A device ReadIndex of 0 gives -1, so the
			// next read is slot 0.
			_getStatus(_statusPacket);

			// `_lastReadIndex` holds the slot before the next one to read, as in Kullancs2Device.
			if (_lastReadIndex != _statusPacket.ReadIndex)
				_lastReadIndex = _statusPacket.ReadIndex - 1;

			//PARANCS LEKERDEZES
			// The command the device reports as last processed is marked done if it is still
			// pending.
			DBParancs pr = _repoParancs.ParancsLekerdezes(_statusPacket.ParancsTablaRekordId);
			// A Kod of 0 is treated as no matching record.
			if (pr.Kod > 0 && pr.Allapot < (byte)DBParancsAllapot.Elvegezve)
			{
				_repoParancs.ParancsAllapot(pr, (byte)DBParancsAllapot.Elvegezve);
			}

			// These commands are sent in the first MainProcess, without waiting for IsUjParancs.
			_listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

			//ALLAPOT PACKET LETREHOZASA
			_ap = new KullancsAllapotPacket();
			_ap.RefreshFromStatus(_statusPacket);
			_ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
			_ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

			_deviceInformation.AllapotPacket = _ap;

			// Writes into _ap and reads _statusPacket, so it must follow both being set.
			_setSzinkronizalatlanNaplokSzama();

			_form.AddDeviceInformation(_dbpwd);
		}

		public override void MainProcess()
		{
			try
			{
				// Loggers are reattached on every call, so they follow any change of DeviceLogger.
				_pd.DeviceLogger = DeviceLogger;
				_dm.DatabaseLogger = DeviceLogger;
				_tickcount = Environment.TickCount;

				_deviceInformationRefreshLogic();
				_parancsElvegzoLogic();
				// Order matters: commands go out before the log read, and any communication error
				// ends this call's remaining steps.
				_naploOlvasoLogic();
			}
			catch (CommunicationException ex)
			{
				// Communication errors are only logged; other exceptions also trigger an error
				// email below.
				LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
			}
			catch (Exception ex)
			{
				LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

				try
				{
					// A failure while sending the email is itself only logged, so MainProcess
					// never throws.
					Program.SendHibaEmail(String.Format("Kullancs Main Processz hiba! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
						EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
				}
				catch (Exception exx)
				{
					LogException(exx, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
				}
			}
		}

		/// <summary>
		/// Records the disconnect time and packet counters and saves the status.
		/// </summary>
		public override void EndProcess()
		{
			if (_dbCsatlakozas != null)
			{
				_dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
				_dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
				_repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
			}
			if (DBDevice != null)
			{
				_repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
				_repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);

				if (_ap != null)
					_repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
				// _deviceInformation exists only if StartProcess completed.
				if (isStartProcessFinished)
				{
					_deviceInformation.Verzio++;
					_form.AddDeviceInformation(_dbpwd);
				}
			}
		}

		public override void DisposeDevice()
		{
			_statusPacket = null;
			_idPacket = null;
			_deviceInformation = null;
			_ap = null;
			_dbCsatlakozas = null;
			_dbpwd = null;
		}

		/// <summary>
		/// Counts every received asynchronous packet. 0xE4 flags new log data for the reader.
		/// </summary>
		public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
		{
			this.DBDevice.FogadottCsomagok++;

			// The length check keeps an empty packet from throwing; only the first byte is tested.
			if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
			{
				_isUjNaplo = true;
				DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("Aszinkron Új napló bejegyzés értesítés érkezett!"));
			}
		}

		private void _deviceInformationRefreshLogic()
		{
			// Throttles pushes to the form to once per second, however often MainProcess runs.
			if (_dtDeviceInformationRefreshLogic < DateTime.Now)
			{
				if (_isDeviceInformationChanged)
				{
					_deviceInformation.Verzio++;
					_form.AddDeviceInformation(_dbpwd);
					_isDeviceInformationChanged = false;
				}

				_dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(1);
			}
		}

		/// <summary>
		/// Sends every queued command once, as Kullancs2Device's plain command branch does. The
		/// list is reloaded only when new commands are flagged, and is cleared at the end.
		/// </summary>
		private void _parancsElvegzoLogic()
		{
			if (IsUjParancs)
			{
				DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Van új parancs"));
				_listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
				IsUjParancs = false;
			}

			foreach (DBParancs parancs in _listCommands)
			{
				try
				{
					DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}",
						parancs.Kod.ToString("X2"), parancs.Id));

					// Codes below 0xFF are sent as the command byte itself; larger codes are
					// mapped by device type. Example: Kod 0x30 sends 0x30, while Kod 100010 goes
					// through Command.GetCommand.
					byte cmd = parancs.Kod < 0xFF ? (byte)parancs.Kod : Command.GetCommand(parancs.Kod, this.DBDevice.EszkozTipus.Id);

					BasePacketWithDataArray rp = new BasePacketWithDataArray();
					// An empty payload so the response object is valid even when the reply carries
					// no data.
					rp.Adatok = new byte[0];
					this.CallCommand(new BasePacketWithDataArray(cmd, parancs.Parameterek), rp, this.Timeout, parancs);

					// Reached only if CallCommand did not throw.
					this._repoParancs.ParancsAllapot(parancs, (byte)DBParancsAllapot.Elvegezve);

					// The response is saved only when the command left a non-empty Valasz.
					if (!string.IsNullOrEmpty(parancs.Valasz))
						this._repoParancs.ParancsValasz(parancs);
				}
				catch (Exception ex)
				{
					try
					{
						// On failure the command state is lowered by `MaxErrorCount`. A command
						// whose state is already below `ParancsAllapotHatar` is then deleted.
						this._repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
						if (parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
							_repoParancs.ParancsTorles(parancs);
					}
					catch (Exception exx)
					{
						LogException(exx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
					}

					// The loop continues, so one failing command does not stop the rest.
					LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
				}
			}

			// Failed commands are not retried in this session until new commands flag a reload
			// from the database.
			_listCommands.Clear();
		}

		/// <summary>
		/// Reads the next log file while the read index is behind the device's write index, or
		/// when the device announced new log data. A damaged file is skipped after the status is
		/// read again, as in Kullancs2Device.
		/// </summary>
		private void _naploOlvasoLogic()
		{
			// Slot after _lastReadIndex, wrapped at MaxIndex.
			UInt16 readIndex = _lastReadIndexPlus();

			if (readIndex != _statusPacket.WriteIndex || _isUjNaplo)
			{
				LogFile logFile = null;
				try
				{
					LogReadResponse lrr = _getLogFile(readIndex);

					// Pending write-index notices are dropped because the response already carries
					// the current write index.
					_pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
					// Keeps the loop condition current, so reading continues on later calls until
					// the indexes meet.
					_statusPacket.WriteIndex = lrr.WriteIndex;

					logFile = lrr.LogFile;
					if (logFile.Serult == 1)
						throw new LogException(1, LogError.GetLogErrorString(1));
					if (logFile.Serult == 2)
						throw new LogException(2, LogError.GetLogErrorString(2));
					// The file must be the one requested; a mismatch is handled like damage.
					if (logFile.LogFileHeader.WriteIndex != readIndex)
						throw new LogException(3, LogError.GetLogErrorString(3));

					// A database failure here is not a LogException. It leaves the index unchanged
					// and reaches MainProcess, so the same slot is read again on the next call.
					_naploAction(logFile);

					this._isUjNaplo = false;
					// The index advances only after the records are committed.
					this._incLastReadIndex();
				}
				catch (LogException ex)
				{
					DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
					DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

					this._isUjNaplo = false;
					_getStatus(_statusPacket);
					// Resyncs to the device: with a device ReadIndex of 5, _lastReadIndex becomes
					// 4 and then 5, so the next read is slot 6.
					_lastReadIndex = _statusPacket.ReadIndex - 1;
					this._incLastReadIndex();
				}
				finally
				{
					// Runs after success and failure alike, so the shown backlog matches the index
					// just used.
					_setSzinkronizalatlanNaplokSzama();

					// The newest status record of the file refreshes the shown status.
					if (logFile != null && logFile.LastStatusLog != null && _ap.DTDatumIdo < logFile.LastStatusLog.DTDatumIdo)
					{
						_ap.DTDatumIdo = logFile.LastStatusLog.DTDatumIdo;
						_ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
						(_ap.StatusBasePacket as DisplayKullancsStatusBasePacket).RefreshFromStatusBase(logFile.LastStatusLog.ILog as KullancsStatusBasePacket);
					}
					// Picked up by _deviceInformationRefreshLogic within a second.
					_isDeviceInformationChanged = true;
				}
			}
		}

		/// <summary>
		/// Stores the file's records in one transaction, each with the next record number, and
		/// saves the last record number and the read index.
		/// </summary>
		private void _naploAction(LogFile logFile)
		{
			// A local counter, so a rolled-back file leaves _rekordSorszam unchanged and is
			// renumbered the same way on retry.
			uint rekordIndex = _rekordSorszam;
			try
			{
				_dm.BeginTransaction(true);

				foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
				{
					// Example: _rekordSorszam 10 and three records give 10, 11 and 12; 12 is
					// stored and the field becomes 13.
					baseLog.Sorszam = rekordIndex++;

					List<System.Data.IDbDataParameter> parameterek;
					string sql = this._createRekordSql(baseLog, logFile, out parameterek);
					_repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameterek);
				}

				// An empty file keeps the stored last record number but still saves the read
				// index.
				if (logFile.BaseLogArray.Length > 0)
					_repoNaplo.EszkozUtolsoRekordSorszamFrissites(this.EszkozRekordId, rekordIndex - 1);
				// The header WriteIndex equals the requested read index, as the caller checks
				// beforehand.
				_repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(this.EszkozRekordId, logFile.LogFileHeader.WriteIndex);

				_dm.Commit();
				this._rekordSorszam = rekordIndex;
			}
			catch (Exception ex)
			{
				_dm.Rollback();
				LogException(ex, "_naploAction", "Hiba a logfile értelmezésekor!");
				// The rethrow lets _naploOlvasoLogic skip advancing the index.
				throw ex;
			}
		}

		/// <summary>
		/// Insert of one record into NAPLO_REKORD_KULLANCS. Status records (their payload is a
		/// KullancsStatusBasePacket) also fill the columns that KullancsDBNaploRekord reads back.
		/// </summary>
		private string _createRekordSql(BaseLogPacket baseLog, LogFile logFile, out List<System.Data.IDbDataParameter> parameters)
		{
			StringBuilder sb1 = new StringBuilder();
			// The table name is chosen by device type through Parser.GetNaploTablaNev.
			sb1.Append(string.Format("insert into {0} (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index", Parser.GetNaploTablaNev(DBDevice.EszkozTipus.Id)));
			StringBuilder sb2 = new StringBuilder();
			sb2.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset, @par_adat_string, @par_read_index");

			parameters = new List<System.Data.IDbDataParameter>();

			// A record without payload stores the hex string of an empty array.
			Byte[] rekordAdat = new Byte[0];
			if (baseLog.ILog != null)
				rekordAdat = baseLog.ILog.Adat;

			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_eszkoz_id", this.EszkozRekordId));
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_sorszam", baseLog.Sorszam));
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(rekordAdat)));
			// Every record of a file stores the same file index.
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));

			// Only status payloads add the extra columns; other records use the seven base
			// columns.
			KullancsStatusBasePacket s = baseLog.ILog as KullancsStatusBasePacket;
			if (s != null)
			{
				Dictionary<string, object> oszlopok = new Dictionary<string, object>
				{
					{ "hiba_byte", s.Error },
					{ "akku_szint_szazalek", s.AkkumulatorSzintSzazalek },
					{ "tap", s.Tap },
					{ "gsm_terero", s.GSMTerero },
					{ "gsm_bekapcsolva", s.GSMPowerOn },
					{ "gsm_kapcsolat_aktiv", s.GSMConnectionActive },
					{ "gprs_kapcsolat_aktiv", s.GPRSConnectionActive },
					{ "sebesseg", s.Sebesseg },
					{ "gyorsulas", s.Gyorsulas },
					{ "gyorsulas_megszakitas", s.GyorsulasMegszakitas },
					{ "gps_valos", s.GPSPacket.Statusz },
					{ "gps_szelesseg", s.GPSPacket.Szelesseg },
					{ "gps_hosszusag", s.GPSPacket.Hosszusag },
					{ "gps_muholdak_szama", s.GPSPacket.MuholdakSzama },
					{ "gps_sebesseg", s.GPSPacket.Sebesseg },
				};
				// Only these two extended kinds add a temperature column.
				if (s is KullancsStatusBaseExtendedPacket)
					oszlopok.Add("homerseklet", (s as KullancsStatusBaseExtendedPacket).Homerseklet);
				else if (s is KullancsStatusBaseExtended2Packet)
					oszlopok.Add("homerseklet", (s as KullancsStatusBaseExtended2Packet).Homerseklet);

				// Columns and placeholders are appended in the same order, so each name lines up
				// with its parameter.
				foreach (KeyValuePair<string, object> o in oszlopok)
				{
					sb1.Append(string.Format(", {0}", o.Key));
					sb2.Append(string.Format(", @par_{0}", o.Key));
					parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", o.Key), o.Value));
				}
			}
			// Receives the new row id produced by the returning clause below.
			parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

			sb1.Append(")");
			sb2.Append(")");

			return string.Format("{0} {1} returning id", sb1.ToString(), sb2.ToString());
		}

		private void _incLastReadIndex()
		{
			// Ring wrap. Example: with MaxIndex 100, 99 goes to 0.
			if (_lastReadIndex == _statusPacket.MaxIndex - 1)
				_lastReadIndex = 0;
			else
				_lastReadIndex++;
		}

		private UInt16 _lastReadIndexPlus()
		{
			if (_lastReadIndex == _statusPacket.MaxIndex - 1)
				return 0;
			else
				return (UInt16)(_lastReadIndex + 1);
		}

		private void _setSzinkronizalatlanNaplokSzama()
		{
			UInt16 ri = _lastReadIndexPlus();
			// Counts slots from the next read up to the write index on the ring. Example: with
			// MaxIndex 100, next read 95 and WriteIndex 3, the count is 3 + (100 - 95) = 8. Equal
			// indexes give 0.
			if (_statusPacket.WriteIndex > ri)
				_ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex - ri);
			else if (_statusPacket.WriteIndex < ri)
				_ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex + (_statusPacket.MaxIndex - ri));
			else
				_ap.SzinkronizalatlanNaplokSzama = 0;
			_ap.ReadIndex = ri;
			_ap.WriteIndex = _statusPacket.WriteIndex;
		}

		#region Commands
		LogReadResponse _getLogFile(UInt16 readIndex)
		{
			DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Naplo logfile lekérdezése. readIndex: {0}", readIndex));
			LogReadResponse lrr = new LogReadResponse();
			BasePacketWithData pwd = new BasePacketWithData(lrr);
			// The index is sent as two bytes in the machine's byte order, and CallCommand fills
			// lrr through pwd.
			this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), pwd, Timeout, null);
			return lrr;
		}

		bool _getID(IDPacket idPacket)
		{
			DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszköz azonositó lekérdezése."));
			BasePacketWithData bpwd = new BasePacketWithData(idPacket);
			return CallCommand(new BasePacket(Command.ID), bpwd, this.Timeout, null);
		}

		bool _getStatus(StatusPacket statusPacket)
		{
			BasePacketWithData bpwd = new BasePacketWithData(statusPacket);
			return CallCommand(new BasePacket(Command.STATUS), bpwd, this.Timeout, null);
		}
		#endregion
	}
}
