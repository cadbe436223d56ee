/*
 * Maintains the program_funkcio table of program functions. Registration inserts a row with the
 * caller's id and the current server time, and updating rewrites the editable columns of the row
 * with that id. One read loads every row into a dictionary keyed by id, and the other loads only
 * the active, non-deleted, non-system rows as a list. Both reads run in a transaction they open
 * only when none is open yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    public class ProgramFunkcioRepository : ARepository
    {
        public ProgramFunkcioRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// The id comes from the entity, not from the database, so the caller must supply one that
        /// is not yet in use. The response is returned without any field set, and the boolean flags
        /// are stored as 1 or 0.
        /// </summary>
        public EntityDBOperationResponse ProgramFunkcioRegisztracio(DBProgramFunkcio entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                EntityDBOperationResponse result = new EntityDBOperationResponse();

                parameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_NEV", entity.Nev));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES", entity.Megjegyzes));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", entity.IsActive ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_APA_ID", entity.ApaId));
                // datum_ido is written only here, from DateTimeServer; the update method leaves it
                // unchanged.
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_D", entity.IsDeleted ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_S", entity.IsSystem ? 1 : 0));

                string query = String.Format(
                @"insert into program_funkcio (id, nev, megjegyzes, aktiv, apa_id, datum_ido, d, s) values (@par_id, @par_nev, @par_megjegyzes, @par_aktiv, @par_apa_id, @par_datum_ido, @par_d, @par_s)");

                _dataProvider.ExecuteCommand(query, parameters);

                return result;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ProgramFunkcioRegisztracio", "Hiba a program funkció regisztációjakor", parameters);
            }
        }

        /// <summary>
        /// Rewrites nev, megjegyzes, aktiv, apa_id and d for the row matching entity.Id. Neither s
        /// nor datum_ido is touched, so the system flag can only be set at registration.
        /// </summary>
        public EntityDBOperationResponse ProgramFunkcioFrissites(DBProgramFunkcio entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                EntityDBOperationResponse result = new EntityDBOperationResponse();

                parameters.Add(_dataProvider.CreateDataParameter("@PAR_ID", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_NEV", entity.Nev));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES", entity.Megjegyzes));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", entity.IsActive ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_APA_ID", entity.ApaId));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_D", entity.IsDeleted ? 1 : 0));

                string query = String.Format(@"update program_funkcio t1 set t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.aktiv = @par_aktiv, t1.apa_id = @par_apa_id, t1.d = @par_d where t1.id = @par_id");

                _dataProvider.ExecuteCommand(query, parameters);

                return result;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ProgramFunkcioFrissites", "Hiba a program funkció frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Returns every row, deleted, system and inactive ones included, keyed by Id and added in
        /// ascending id order. The column list does not include d or s.
        /// </summary>
        public ObservableDictionary<int, DBProgramFunkcio> ProgramFunkcioOsszesLekerdezes()
        {
            bool beginTransactionStatus = false;

            try
            {
                // The read is wrapped in its own transaction only when none is open, using the
                // same begin, commit and rollback pattern as the write methods in this namespace.
                beginTransactionStatus = _dataProvider.IsTransactionOpen;
                if (!beginTransactionStatus)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBProgramFunkcio> result = new ObservableDictionary<int, DBProgramFunkcio>();

                _log.Info("Program funkciók lekérdezése.");

                string query = String.Format(@"select t1.id, t1.nev, t1.aktiv, t1.megjegyzes, t1.apa_id from program_funkcio t1 order by t1.id asc");

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBProgramFunkcio programFunkcio = new DBProgramFunkcio(row);
                    // Each entity is keyed by the Id built from its row, so the dictionary holds
                    // one entry per row read.
                    result.Add(programFunkcio.Id, programFunkcio);
                }

                if (!beginTransactionStatus)
                    _dataProvider.Commit();

                return result;
            }
            catch (Exception ex)
            {
                if (!beginTransactionStatus)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "ProgramFunkcioOsszesLekerdezes", "Hiba a program funkciók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns only functions that are not deleted (d = 0), not system (s = 0) and active
        /// (aktiv &gt; 0), in ascending id order. For example, a row with aktiv 1 but s 1 is left
        /// out.
        /// </summary>
        public List<DBProgramFunkcio> ProgramFunkcioLekerdezes()
        {
            bool beginTransactionStatus = false;

            try
            {
                beginTransactionStatus = _dataProvider.IsTransactionOpen;
                if (!beginTransactionStatus)
                    _dataProvider.BeginTransaction(true);

                List<DBProgramFunkcio> result = new List<DBProgramFunkcio>();

                _log.Info("Program funkciók  lekérdezése.");

                string query = String.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.aktiv, t1.apa_id from program_funkcio t1 where ((t1.d = 0) and (t1.s = 0) and (t1.aktiv > 0)) order by t1.id asc");

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBProgramFunkcio programFunkcio = new DBProgramFunkcio(row);
                    result.Add(programFunkcio);
                }

                if (!beginTransactionStatus)
                    _dataProvider.Commit();

                return result;
            }
            catch (Exception ex)
            {
                // Only a transaction begun by this method is rolled back before the wrapped
                // exception is thrown.
                if (!beginTransactionStatus)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "ProgramFunkcioLekerdezes", "Hiba a program funkciók lekérdezésekor", null);
            }
        }
    }
}
