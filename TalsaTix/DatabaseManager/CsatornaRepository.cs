/*
 * Creates, updates, deletes and reads csatorna rows, which hold type, serial port, IP, parser
 * type, timeout and external port fields. Insert, update and delete call stored procedures whose
 * first result row carries an ERROR code. Code 0 means success and leads to an event through
 * EsemenyRepository; codes 1 to 3 become messages in the returned EntityDBOperationResponse. These
 * three open and commit a transaction only when none is open, and commit even when the procedure
 * reports an error. A separate direct insert writes caller-chosen ids and flags with no
 * transaction or event. The reads return active rows, system rows, rows newer than a version
 * number, or a csatorna's devices.
 */
namespace TalsaTix.DatabaseManager
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using TalsaTix.Classes;
	using TalsaTix.DatabaseManager.Entities;

	/// <summary>
	/// Csatorna Repository
	/// </summary>
	public class CsatornaRepository : ARepository
	{

		/// <summary>
		/// Repository constructor
		/// </summary>
		/// <param name="ri">Repository Info</param>
		public CsatornaRepository(IRepositoryInfo ri)
			: base(ri)
		{
		}

		#region CRUD Functions

		/// <summary>
		/// Csatorna regisztrációja
		/// </summary>
		/// <param name="entity">csatorna</param>
		public void CsatornaRegisztracioRendszer(DBCsatorna entity)
		{
			// Unlike CsatornaRegisztracio, this writes the row directly, with the id, the deleted
			// flag and the system flag all taken from the entity. It opens no transaction, calls
			// no procedure and records no event.
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			try
			{
				this._log.Info("Csatorna regisztráció;  csatorna tipus: {0}", entity.TipusString);
				
				paramList.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_tipus", (int)entity.Tipus));
				// Text fields are trimmed to at most 32 characters; a 40-character name keeps its
				// first 32. A null value throws here, and the catch wraps the exception.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_nev", entity.SorosPortNev.Substring(0, Math.Min(entity.SorosPortNev.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_sebesseg", entity.SorosPortSebesseg));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_cim", entity.IPCim.Substring(0, Math.Min(entity.IPCim.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_port", entity.IPPort));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ertelmezo_tipus", (int)entity.ErtelmezoTipus));
				// The timestamp comes from DateTimeServer, not from the entity.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
				// Boolean flags are stored as 1 or 0.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_kommunikacios_hatarido", entity.KommunikaciosHatarido));

				string str = string.Format("insert into csatorna (id, tipus, soros_port_nev, soros_port_sebesseg, ip_cim, ip_port, ertelmezo_tipus, datum_ido, d, s, kommunikacios_hatarido) "
										   + "values (@par_id, @par_tipus, @par_soros_port_nev, @par_soros_port_sebesseg, @par_ip_cim, @par_ip_port, @par_ertelmezo_tipus, @par_datum_ido, @par_d, @par_s, @par_kommunikacios_hatarido)");
				this._dataProvider.ExecuteCommand(str, paramList);
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatornaRegisztracioRendszer", "Hiba a csatorna regisztrációjakor", paramList);
			}
		}

		/// <summary>
		/// Csatorna regisztrációja
		/// </summary>
		/// <param name="entity">csatorna</param>
		/// <returns>operation response</returns>
		public EntityDBOperationResponse CsatornaRegisztracio(DBCsatorna entity)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			bool transactionFlag = false;
			try
			{
				var response = new EntityDBOperationResponse();

				transactionFlag = this._dataProvider.IsTransactionOpen;
				if (!transactionFlag)
				{
					this._dataProvider.BeginTransaction(true);
				}

				this._log.Info("Csatorna regisztráció;  csatorna tipus: {0}", entity.TipusString);
				// No id parameter is sent; the procedure assigns the id and returns it in the ID
				// column.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_tipus", (int)entity.Tipus));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_nev", entity.SorosPortNev.Substring(0, Math.Min(entity.SorosPortNev.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_sebesseg", entity.SorosPortSebesseg));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_cim", entity.IPCim.Substring(0, Math.Min(entity.IPCim.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_port", entity.IPPort));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ertelmezo_tipus", (int)entity.ErtelmezoTipus));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_kommunikacios_hatarido", entity.KommunikaciosHatarido));
				// kulso_port is passed here but is not part of the direct insert above.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_kulso_port", entity.KulsoPort));

				// Only the first result row is read. An empty result makes the index below throw,
				// which rolls back an owned transaction.
				DataTable dt = this._dataProvider.ReadDataTable("sp_i_csatorna_3", paramList, CommandType.StoredProcedure);
				// Int32.Parse works on the text form, so a DBNull value (empty text) throws
				// FormatException.
				int error = Int32.Parse(dt.Rows[0]["ERROR"].ToString());
				response.Error = error;
				// Only code 0 sets the new id and records an event. Per the messages, 1 means a
				// duplicate serial port name and 2 a duplicate IP address and port pair. Any other
				// code leaves Message unset, but Error still carries it.
				if (error == 0)
				{
					response.Message = "Csatorna létrehozása sikeres!";

					entity.Id = Int32.Parse(dt.Rows[0]["ID"].ToString());
					response.Id = entity.Id;

					// Esemény regiszrálása
					DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.CsatornaFelvetel, "", (UInt32)entity.Id,
												CutString(entity.ToStringAll(), 1000),
												"");
					new EsemenyRepository(this._ri).EsemenyRegisztracio(esemeny);
					
				}
				else if (error == 1)
				{
					response.Message = "Csatorna létrehozása sikertelen! Ilyen Soros Port névvel már szerepel csatorna az adatbázisban!";
				}
				else if (error == 2)
				{
					response.Message = "Csatorna létrehozása sikertelen! Ilyen IP Címmel és IP Porttal már szerepel csatorna az adatbázisban!";
				}

				// A nonzero ERROR is an outcome reported in the response, not an exception, so the
				// transaction is still committed.
				if (!transactionFlag)
				{
					this._dataProvider.Commit();
				}

				return response;
			}
			catch (Exception ex)
			{
				if (!transactionFlag)
				{
					this._dataProvider.Rollback();
				}
				throw this._exceptionHandling(ex, "CsatornaRegisztracio", "Hiba a csatorna regisztrációjakor", paramList);
			}
		}


		/// <summary>
		/// Csatorna frissítése
		/// </summary>
		/// <param name="originalEntity">eredeti csatorna</param>
		/// <param name="entity">csatorna</param>
		/// <returns>operation response</returns>
		public EntityDBOperationResponse CsatornaFrissites(DBCsatorna originalEntity, DBCsatorna entity)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			bool transactionFlag = false;
			try
			{
				var response = new EntityDBOperationResponse();
				// The id comes from the entity because the update procedure does not return one.
				response.Id = entity.Id;

				transactionFlag = this._dataProvider.IsTransactionOpen;
				if (!transactionFlag)
				{
					this._dataProvider.BeginTransaction(true);
				}

				this._log.Info("Csatorna frissítés; id: {0}", entity.Id);

				paramList.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_tipus", (int)entity.Tipus));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_nev", entity.SorosPortNev.Substring(0, Math.Min(entity.SorosPortNev.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_soros_port_sebesseg", entity.SorosPortSebesseg));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_cim", entity.IPCim.Substring(0, Math.Min(entity.IPCim.Length, 32))));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip_port", entity.IPPort));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ertelmezo_tipus", (int)entity.ErtelmezoTipus));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_kommunikacios_hatarido", entity.KommunikaciosHatarido));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_kulso_port", entity.KulsoPort));

				// Same parameters and ERROR row shape as the insert procedure, plus the id of the
				// row to change.
				DataTable dt = this._dataProvider.ReadDataTable("SP_U_CSATORNA_3", paramList, CommandType.StoredProcedure);
				int error = Int32.Parse(dt.Rows[0]["ERROR"].ToString());
				response.Error = error;
				// As with insert, only code 0 records an event, here with the old and new entity
				// text. Codes 1 and 2 give the duplicate messages, and other codes leave Message
				// unset.
				if (error == 0)
				{
					response.Message = "Csatorna frissítése sikeres!";
					// Esemény regiszrálása
					DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.CsatornaFrissites, "", (UInt32)entity.Id,
												CutString(originalEntity.ToStringAll(), 1000),
												CutString(entity.ToStringAll(), 1000));
					new EsemenyRepository(this._ri).EsemenyRegisztracio(esemeny);

				}
				else if (error == 1)
				{
					response.Message = "Csatorna frissítés sikertelen! Ilyen Soros Port névvel már szerepel csatorna az adatbázisban!";
				}
				else if (error == 2)
				{
					response.Message = "Csatorna frissítés sikertelen! Ilyen IP Címmel és IP Porttal már szerepel csatorna az adatbázisban!";
				}

				if (!transactionFlag)
				{
					this._dataProvider.Commit();
				}

				return response;
			}
			catch (Exception ex)
			{
				if (!transactionFlag)
				{
					this._dataProvider.Rollback();
				}
				throw this._exceptionHandling(ex, "CsatornaFrissites", "Hiba a csatorna frissítésekor", paramList);
			}
		}

		/// <summary>
		/// Csatorna törlése
		/// </summary>
		/// <param name="entity">csatorna</param>
		/// <returns>operation response</returns>
		public EntityDBOperationResponse CsatornaTorles(DBCsatorna entity)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			bool transactionFlag = false;
			try
			{
				var response = new EntityDBOperationResponse();
				response.Id = entity.Id;

				transactionFlag = this._dataProvider.IsTransactionOpen;
				if (!transactionFlag)
				{
					this._dataProvider.BeginTransaction(true);
				}

				this._log.Info("Csatorna törlése; Id: {0}", entity.Id);
				paramList.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
				// Deletion passes the server time to the procedure along with the id.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

				
				// Per the messages, ERROR 1 means the row was not found, 2 that it is a system
				// csatorna, and 3 that devices still belong to it; only 0 records an event.
				DataTable dt = this._dataProvider.ReadDataTable("sp_d_csatorna", paramList, CommandType.StoredProcedure);
				int error = Int32.Parse(dt.Rows[0]["ERROR"].ToString());
				response.Error = error;
				if (error == 0)
				{
					response.Message = "Csatorna törlése sikeres!";
					// Esemény regiszrálása
					DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.CsatornaTorles, "", (UInt32)entity.Id,
												CutString(entity.ToStringAll(), 1000),
												"");
					new EsemenyRepository(this._ri).EsemenyRegisztracio(esemeny);
				}
				else if (error == 1)
				{
					response.Message = "Csatorna törlése sikertelen! Ilyen csatorna nem szerepel az adatbázisban!";
				}
				else if (error == 2)
				{
					response.Message = "Csatorna törlése sikertelen! A csatorna rendszer csatorna, ezért nem törölhető!";
				}
				else if (error == 3)
				{
					response.Message = "Csatorna törlése sikertelen! Van olyan eszköz, ami ebbe a csatornába tartozik!";
				}

				if (!transactionFlag)
				{
					this._dataProvider.Commit();
				}

				return response;
			}
			catch (Exception ex)
			{
				if (!transactionFlag)
				{
					this._dataProvider.Rollback();
				}
				throw this._exceptionHandling(ex, "CsatornaTorles", "Hiba a csatorna törlésekor", paramList);
			}
		}

		/// <summary>
		/// Csatornák lekérdezése
		/// </summary>
		/// <returns>list of csatorna</returns>
		public ObservableDictionary<int, DBCsatorna> CsatornaOsszesLekerdezes()
		{
			try
			{
				ObservableDictionary<int, DBCsatorna> csatornak = new ObservableDictionary<int, DBCsatorna>();

				this._log.Info("Csatornák lekérdezése.");

				// Keeps rows with d = 0 and id above 0, so rows with id 0 or below are excluded.
				// System rows are included because s is not filtered.
				string queryString = string.Format("SELECT t1.id, t1.tipus, t1.soros_port_nev, t1.soros_port_sebesseg, t1.ip_cim, t1.ip_port, t1.ertelmezo_tipus, t1.s, t1.kommunikacios_hatarido, t1.kulso_port "
						   + "FROM csatorna t1 "
						   + "WHERE ((t1.d = 0) and (t1.id > 0)) ORDER BY t1.id ASC");

				DataTable dt = this._dataProvider.ReadDataTable(queryString);
				foreach (DataRow row in dt.Rows)
				{
					DBCsatorna csatorna = new DBCsatorna(row);
					// The system flag is set in a separate step from column s.
					csatorna.SetIsSystemFromRow(row);
					csatornak.Add(csatorna.Id, csatorna);
				}
				return csatornak;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatornaOsszesLekerdezes", "Hiba a csatornák lekérdezésekor", null);
			}
		}

		/// <summary>
		/// Csatornák lekérdezése
		/// </summary>
		/// <returns>list of csatorna</returns>
		public ObservableDictionary<int, DBCsatorna> CsatornaRendszerLekerdezes()
		{
			try
			{
				ObservableDictionary<int, DBCsatorna> csatornak = new ObservableDictionary<int, DBCsatorna>();

				this._log.Info("Csatornák lekérdezése.");
				string queryString = string.Format("SELECT t1.id, t1.tipus, t1.soros_port_nev, t1.soros_port_sebesseg, t1.ip_cim, t1.ip_port, t1.ertelmezo_tipus, t1.s, t1.kommunikacios_hatarido, t1.kulso_port "
						   + "FROM csatorna t1 "
						   + "WHERE (t1.s = 1) ORDER BY t1.id ASC");

				DataTable dt = this._dataProvider.ReadDataTable(queryString);
				foreach (DataRow row in dt.Rows)
				{
					DBCsatorna csatorna = new DBCsatorna(row);
					csatorna.SetIsSystemFromRow(row);
					csatornak.Add(csatorna.Id, csatorna);
				}
				return csatornak;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatornaRendszerLekerdezes", "Hiba a rendszer csatornák lekérdezésekor", null);
			}
		}

		/// <summary>
		/// Csatornák lekérdezése
		/// </summary>
		/// <returns>list of csatorna</returns>
		public List<DBCsatorna> CsatornaLekerdezes(UInt32 verzio)
		{
			try
			{
				List<DBCsatorna> list = new List<DBCsatorna>();

				this._log.Info("Csatornák lekérdezése.");
				// For incremental reads, every row with verzio above the argument is returned,
				// deleted ones included. With verzio 15, rows at 16 and up come back. d, s and
				// verzio are all set on each entity so callers can tell what changed.
				string queryString = string.Format("SELECT t1.id, t1.tipus, t1.soros_port_nev, t1.soros_port_sebesseg, t1.ip_cim, t1.ip_port, t1.ertelmezo_tipus, t1.d, t1.s, t1.kommunikacios_hatarido, t1.kulso_port, t1.verzio "
												   + "FROM csatorna t1 "
												   + "WHERE (t1.verzio > {0}) ORDER BY t1.id ASC", verzio);

				DataTable dt = this._dataProvider.ReadDataTable(queryString);
				foreach (DataRow row in dt.Rows)
				{
					DBCsatorna csatorna = new DBCsatorna(row);
					csatorna.SetIsSystemFromRow(row);
					csatorna.SetIsDeletedFromRow(row);
					csatorna.SetVerzioFromRow(row);
					list.Add(csatorna);
				}
				return list;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatornaLekerdezes", "Hiba a csatornák lekérdezésekor", null);
			}
		}

		/// <summary>
		/// Eszközök Lekérdezése Csatornához
		/// </summary>
		/// <param name="entity">Csatorna</param>
		/// <returns></returns>
		public Dictionary<UInt32, DBDevice> EszkozLekerdezesCsatornahoz(DBCsatorna entity)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			try
			{
				Dictionary<UInt32, DBDevice> dictEszkoz = new Dictionary<uint, DBDevice>();

				paramList.Add(this._dataProvider.CreateDataParameter("@par_csatorna_id", entity.Id));

				this._log.Info("Eszközök lekérdezése csatornához. CsatornaId: {0}", entity.Id);
				// The procedure returns device columns joined with the csatorna's port and IP
				// columns; each row fills a DBDevice field by field.
				DataTable dt = this._dataProvider.ReadDataTable("sp_get_eszkoz_for_csatorna", paramList, CommandType.StoredProcedure);
				foreach (DataRow row in dt.Rows)
				{
					DBDevice dbd = new DBDevice();
					dbd.SetIdFromRow(row);
					dbd.SetNevFromRow(row);
					dbd.SetGyariSzamFromRow(row);
					dbd.SetEszkozTipusFromRow(row);
					dbd.SetHardverFromRow(row);
					dbd.SetSzoftverFromRow(row);
					dbd.SetBuildFromRow(row);
					dbd.SetGyartasiIdoFromRow(row);
					dbd.SetZonaFromRow(row);
					dbd.SetUjraindulasokSzamaFromRow(row);
					dbd.SetKuldottCsomagokFromRow(row);
					dbd.SetFogadottCsomagokFromRow(row);
					dbd.SetCsatornaIdFromRow(row);
					// Only the serial port name, IP address and IP port of the device's Csatorna
					// object are filled from the row.
					dbd.Csatorna.SetSorosPortNevFromRow(row);
					dbd.Csatorna.SetIPCimFromRow(row);
					dbd.Csatorna.SetIPPortFromRow(row);
					// Dictionary.Add throws ArgumentException if the procedure returns the same
					// device id twice; the catch then wraps it.
					dictEszkoz.Add(dbd.Id, dbd);
				}
				return dictEszkoz;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "EszkozLekerdezesCsatornahoz", "Hiba az eszköz csoporthoz tartozó eszközök lekérdezésekor", null);
			}
		}

		#endregion
	}
}
