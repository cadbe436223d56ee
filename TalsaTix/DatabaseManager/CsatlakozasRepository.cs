/*
 * Records when a device connects to and disconnects from the csatlakozas table, and reads those
 * records back. Registration calls a stored procedure that returns the new row id, then points the
 * device's eszkoz_seged row at that id. Both steps run in one transaction, which this method opens
 * only when none is already open. Disconnection writes an end time onto an existing row by its Id,
 * so the entity must carry an Id set at registration or loaded by a query. The two queries each
 * yield one current connection per device: one picks the highest id per device, the other follows
 * the pointer kept in eszkoz_seged.
 */
namespace TalsaTix.DatabaseManager
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using TalsaTix.Classes;
	using TalsaTix.DatabaseManager.Entities;

	/// <summary>
	/// Csatlakozas Repository
	/// </summary>
	public class CsatlakozasRepository : ARepository
	{

		/// <summary>
		/// Repository constructor
		/// </summary>
		/// <param name="ri">Repository Info</param>
		public CsatlakozasRepository(IRepositoryInfo ri)
			: base(ri)
		{
		}

		#region CRUD Functions

		/// <summary>
		/// Csatlakozás regisztrációja
		/// </summary>
		/// <param name="entity">Csatlakozasok</param>
		public void CsatlakozasRegisztacio(DBCsatlakozas entity)
		{
			// Declared outside the try so the catch can pass the parameters built so far to the
			// exception handler.
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			bool transactionFlag = false;
			try
			{        
				this._log.Info("Eszkoz csatlakozas. eszkoz_id: {0}, ip:{1}, Dátum:{2}", entity.Eszkoz.Id, entity.IP, entity.DTCsatlakozas);
				
				// If a transaction is already open, the caller owns it, and this method neither
				// commits nor rolls back; the work simply joins the outer unit.
				transactionFlag = this._dataProvider.IsTransactionOpen;
				if (!transactionFlag)
				{
					this._dataProvider.BeginTransaction(true);
				}
				
				paramList.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_ip", entity.IP));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_csatlakozas_datum_ido", entity.DTCsatlakozas));
				// The procedure is read as a table so its result row can carry the new id in an ID
				// column.
				DataTable dt = this._dataProvider.ReadDataTable("sp_i_csatlakozas", paramList, CommandType.StoredProcedure);

				// Only a single-row result counts as success. With zero or several rows the Id
				// stays as it was and eszkoz_seged is not touched, yet an owned transaction is
				// still committed.
				if (dt.Rows.Count == 1)
				{
					entity.Id = Int32.Parse(dt.Rows[0]["ID"].ToString());
					
					// The ids are integers formatted into the text; for Id 42 on device 7 this
					// gives "... set t1.csatlakozas_id = 42 where t1.eszkoz_id = 7", so
					// eszkoz_seged points at the newest connection that
					// CsatlakozasLekerdezesSegedTablabol reads.
					string updateString = string.Format("update eszkoz_seged t1 set t1.csatlakozas_id = {0} where t1.eszkoz_id = {1}", entity.Id, entity.Eszkoz.Id);
					this._dataProvider.ExecuteCommand(updateString);
				}
				if (!transactionFlag)
				{
					this._dataProvider.Commit();
				}
			}
			catch (Exception ex)
			{
				// Rolls back only a transaction this method began; the handler's returned
				// exception is then thrown.
				if (!transactionFlag)
				{
					this._dataProvider.Rollback();
				}
				throw this._exceptionHandling(ex, "CsatlakozasRegisztacio", "Hiba a csatlakozás regisztrációjakor", paramList);
			}
		}

		/// <summary>
		/// Lecsatlakozás
		/// </summary>
		/// <param name="entity">Lecsatlakozás</param>
		public void Lecsatlakozas(DBCsatlakozas entity)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			try
			{
				this._log.Info("Lecsatlakozas. rekord_id: {0}, eszkoz_id:{1}, ip:{2}", entity.Id, entity.Eszkoz.Id, entity.IP);

				// No transaction is opened here, unlike in registration, so this update stands
				// alone unless the caller has one open.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_lecsatlakozas_datum_ido", entity.DTLecsatlakozas));
				// An Id with no matching row updates nothing.
				string updateString = string.Format("update csatlakozas t1 set t1.lecsatlakozas_datum_ido = @par_lecsatlakozas_datum_ido where t1.id = @par_id");
				this._dataProvider.ExecuteCommand(updateString, paramList);
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "UtolsoCsatlakozasJavitasa", "Hiba az utolsó csatlakozás javításakor", null);
			}
		}
		/// <summary>
		/// Utolsó Csatlakozás Javnitása
		/// </summary>
		/// <param name="dbcs">entity</param>
		public void UtolsoCsatlakozasJavitasa(DBCsatlakozas dbcs)
		{
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			try
			{
				this._log.Info("Utolsó csatlakozas javítása. CsatlakozasId: {0}", dbcs.Id);
				// Same update as Lecsatlakozas, keyed by the connection Id and setting only the
				// disconnection time.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_id", dbcs.Id));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_lecsatlakozas_datum_ido", dbcs.DTLecsatlakozas));
				string updateString = string.Format("update csatlakozas t1 set t1.lecsatlakozas_datum_ido = @par_lecsatlakozas_datum_ido where t1.id = @par_id ");
				this._dataProvider.ExecuteCommand(updateString, paramList);
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "UtolsoCsatlakozasJavitasa", "Hiba az utolsó csatlakozás lekérdezésekor", null);
			}
		}
		/// <summary>
		/// Csatlakozások lekérdezése
		/// </summary>
		/// <returns></returns>
		public List<DBCsatlakozas> CsatlakozasLekerdezes()
		{
			try
			{
				List<DBCsatlakozas> lista = new List<DBCsatlakozas>();
				this._log.Info("Csatlakozasok lekérdezése");
				// The subquery takes max(id) per eszkoz_id, and the join keeps just that row. For
				// example, device 5 with rows 10 and 14 yields only row 14.
				string queryString = string.Format("select t1.id, t1.eszkoz_id, t1.ip, t1.csatlakozas_datum_ido, t1.lecsatlakozas_datum_ido from csatlakozas t1 "
										+ "inner join (select  max(t2.id) as max_csatlakozas_id from csatlakozas t2 group by t2.eszkoz_id) t2 "
										+ "on t1.id = t2.max_csatlakozas_id;");
				DataTable dt = this._dataProvider.ReadDataTable(queryString);
				foreach (DataRow row in dt.Rows)
				{
					DBCsatlakozas dbc = new DBCsatlakozas(row);
					lista.Add(dbc);
				}
				return lista;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatlakozasLekerdezes", "Hiba a csatlakozás lekérdezésekor", null);
			}
		}
		/// <summary>
		/// Csatlakozások lekérdezése segéd táblából
		/// </summary>
		/// <returns></returns>
		public List<DBCsatlakozas> CsatlakozasLekerdezesSegedTablabol()
		{
			try
			{
				List<DBCsatlakozas> lista = new List<DBCsatlakozas>();
				this._log.Info("Csatlakozasok lekérdezése segéd táblából");
				// Follows eszkoz_seged.csatlakozas_id, which registration sets; the inner join
				// drops devices whose pointer matches no csatlakozas row.
				string queryString = string.Format("select t2.id, t2.eszkoz_id, t2.ip, t2.csatlakozas_datum_ido, t2.lecsatlakozas_datum_ido from eszkoz_seged t1 "
										+ "inner join csatlakozas t2 on (t1.csatlakozas_id = t2.id);");
				DataTable dt = this._dataProvider.ReadDataTable(queryString);
				foreach (DataRow row in dt.Rows)
				{
					DBCsatlakozas dbc = new DBCsatlakozas(row);
					lista.Add(dbc);
				}
				return lista;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatlakozasLekerdezes", "Hiba a csatlakozás lekérdezésekor", null);
			}
		}
		#endregion
	}
}
