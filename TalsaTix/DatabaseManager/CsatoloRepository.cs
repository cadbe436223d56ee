/*
 * Stores and reads csatolo rows, each holding an apa_id, a name and a flag d. Insert and update
 * each open a transaction only when none is already open. After the SQL they record an event
 * through EsemenyRepository, built from the same repository info, with the entity text before and
 * after the change, all before the commit. If the event step throws, a transaction the method owns
 * is rolled back along with the data change. The two queries return only rows with d = 0, keyed by
 * id in an ObservableDictionary: one returns all such rows, the other only those linked to a given
 * user.
 */
namespace TalsaTix.DatabaseManager
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using TalsaTix.Classes;
	using TalsaTix.DatabaseManager.Entities;
	using Newtonsoft.Json.Converters;
	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Csatolo Repository
	/// </summary>
	public class CsatoloRepository : ARepository
	{

		/// <summary>
		/// Repository constructor
		/// </summary>
		/// <param name="ri">Repository Info</param>
		public CsatoloRepository(IRepositoryInfo ri)
			: base(ri)
		{
		}

		#region CRUD Functions

		/// <summary>
		/// Csatoló regisztrációja
		/// </summary>
		/// <param name="entity">csatoló</param>
		/// <param name="felhasznalo">responsible for the operation</param>
		/// <returns>operation response</returns>
		public EntityDBOperationResponse CsatoloRegisztracio(DBCsatolo entity, DBFelhasznalo felhasznalo)
		{
			// Kept outside the try so the catch can hand the parameters to the exception handler.
			List<IDbDataParameter> paramList = new List<IDbDataParameter>();
			bool transactionFlag = false;
			try
			{
				var response = new EntityDBOperationResponse();

				// A transaction that is already open belongs to the caller, so commit and rollback
				// below are skipped for it.
				transactionFlag = this._dataProvider.IsTransactionOpen;
				if (!transactionFlag)
				{
					this._dataProvider.BeginTransaction(true);
				}

				this._log.Info("Csatoló regisztráció: {0}", entity.ToStringAll());
				
				paramList.Add(this._dataProvider.CreateDataParameter("@par_apa_id", entity.ApaId));
				paramList.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev));
				// New rows start with d = 0, the value both queries filter on, so they appear in
				// them at once.
				paramList.Add(this._dataProvider.CreateDataParameter("@par_d", (byte)0));
				
                // The new id is read back from this parameter by position, so it must stay the
                // last one added to the list.
                paramList.Add(this._dataProvider.CreateDataParameter("@id", (short)0, DbType.Int16, ParameterDirection.ReturnValue));

                // "returning id" hands back the id the database assigned, since no id is supplied
                // in the insert.
                string str = string.Format("insert into csatolo(apa_id, nev, d) values (@par_apa_id, @par_nev, @par_d) returning id");
                this._dataProvider.ExecuteCommand(str, paramList);

                // The value is parsed as a short, so an id above 32767, such as 40000, throws
                // OverflowException; the catch then rolls back an owned transaction.
                entity.Id = short.Parse(paramList[paramList.Count - 1].Value.ToString());
                response.Id = entity.Id; 

                // Esemény regiszrálása
				DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.CsatoloFelvetel, "", (UInt32)entity.Id,
												CutString(entity.ToStringAll(), 1000),
												"");
				// The id is cast to UInt32 for the event, and the entity text is cut to 1000
				// characters. Because this runs before the commit, a failure here undoes the
				// insert when this method owns the transaction.
				new EsemenyRepository(this._ri).EsemenyRegisztracio(esemeny);
				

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
				throw this._exceptionHandling(ex, "CsatoloRegisztracio", "Hiba a csatoló regisztrációjakor", paramList);
			}
		}

        /// <summary>
        /// Csatoló Frissítése
        /// </summary>
        /// <param name="originalEntity">eredeti csatoló</param>
        /// <param name="entity">csatoló</param>
        /// <returns>operation response</returns>
        public EntityDBOperationResponse CsatoloFrissites(DBCsatolo originalEntity, DBCsatolo entity)
        {
            List<IDbDataParameter> paramList = new List<IDbDataParameter>();
            bool transactionFlag = false;
            try
            {
                var response = new EntityDBOperationResponse();
                // The id comes from the entity up front, because an update does not change it.
                response.Id = entity.Id;

                transactionFlag = this._dataProvider.IsTransactionOpen;
                if (!transactionFlag)
                {
                    this._dataProvider.BeginTransaction(true);
                }

                this._log.Info("Csatoló frissítés: {0}", entity.ToStringAll());
                
                paramList.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
                paramList.Add(this._dataProvider.CreateDataParameter("@par_apa_id", entity.ApaId));
                paramList.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                
                // The event below is recorded whether or not any row matched the id.
                string str = string.Format("update csatolo t1 set t1.apa_id = @par_apa_id, t1.nev = @par_nev where t1.id = @par_id");
                this._dataProvider.ExecuteCommand(str, paramList);

                // Esemény regiszrálása
                DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.CsatoloFrissites, "", (UInt32)entity.Id,
                                                CutString(originalEntity.ToStringAll(), 1000),
                                                CutString(entity.ToStringAll(), 1000));
                // The event carries the old text and the new text, each cut to 1000 characters, so
                // the change can be compared later.
                new EsemenyRepository(this._ri).EsemenyRegisztracio(esemeny);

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
				throw this._exceptionHandling(ex, "CsatoloFrissites", "Hiba a csatoló frissítésekor", paramList);
            }
        }

		/// <summary>
		/// Csatolók lekérdezése
		/// </summary>
		/// <returns>list of csatolok</returns>
		public ObservableDictionary<short, DBCsatolo> CsatoloLekerdezes()
		{
			try
			{
				ObservableDictionary<short, DBCsatolo> lista = new ObservableDictionary<short, DBCsatolo>();

				this._log.Debug("Csatolók lekérdezése");

				// Rows flagged with d other than 0 are left out.
				string queryString = string.Format("SELECT t1.id, t1.apa_id, t1.nev FROM csatolo t1 WHERE (t1.d = 0)");

                DataTable dt = this._dataProvider.ReadDataTable(queryString);
                foreach (DataRow row in dt.Rows)
                {
                    DBCsatolo dbg = new DBCsatolo(row);
                    // Entries are keyed by the parsed id.
                    lista.Add(dbg.Id, dbg);
                }

				return lista;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatoloLekerdezes", "Hiba a csatoló lekérdezésekor", null);
			}
		}

		/// <summary>
		/// Csatolók lekérdezése
		/// </summary>
		/// <returns>list of csatolok</returns>
		public ObservableDictionary<short, DBCsatolo> CsatoloLekerdezesFelhasznalohoz(DBFelhasznalo felhasznalo)
		{
			try
			{
				ObservableDictionary<short, DBCsatolo> lista = new ObservableDictionary<short, DBCsatolo>();

				this._log.Debug("Csatolók lekérdezése felhasználóhoz");

				// The user's id is formatted into the text, and only csatolo ids linked to that
				// user in rel_felhasznalo_csatolo are kept; distinct removes repeated links.
				string queryString = string.Format("SELECT t1.id, t1.apa_id, t1.nev FROM csatolo t1 "
						 + "WHERE (t1.d = 0 and t1.id in (select distinct t2.csatolo_id from rel_felhasznalo_csatolo t2 WHERE t2.felhasznalo_id = {0} "
                         + "ORDER BY t1.apa_id ASC))", felhasznalo.Id);

                DataTable dt = this._dataProvider.ReadDataTable(queryString);
                foreach (DataRow row in dt.Rows)
                {
                    DBCsatolo dbg = new DBCsatolo(row);
                    lista.Add(dbg.Id, dbg);
                }
				return lista;
			}
			catch (Exception ex)
			{
				throw this._exceptionHandling(ex, "CsatoloLekerdezesFelhasznalohoz", "Hiba a csatoló lekérdezésekor", null);
			}
		}
		#endregion
	}
}
