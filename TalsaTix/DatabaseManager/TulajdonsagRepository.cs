/*
 * Stores and reads properties (tulajdonsag rows) that are linked to guest groups through
 * jog_vcs_tul. The insert, update and soft-delete methods each change one row, then log an event
 * through an EsemenyRepository built from the same repository info, all before the commit. The
 * reads return only properties linked to the given guest groups, or to all of them. Each public
 * method reuses a transaction already open on _dataProvider or opens its own, and commits or rolls
 * back only its own.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class TulajdonsagRepository:ARepository
    {
        #region CONSTRUCTOR

        public TulajdonsagRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }
        #endregion
        
        /// <summary>
        /// Inserts the property and returns its new id in the response, also writing it back to
        /// entity.Id. The name is cut to 250 characters and the note to 1000 before binding; for
        /// example, a 300-character name is stored as its first 250.
        /// </summary>
        public TalsaTix.DatabaseManager.Entities.EntityDBOperationResponse TulajdonsagRegisztracio(DBTulajdonsag entity)
        {
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();

            bool isTransactionExisted = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                _log.Info("Tulajdonság regisztráció; tulajdonság név: {0}", entity.Nev);
                
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                // The timestamp is DateTimeServer.Instance.DTNow. d = 0 marks the row as not
                // deleted, which TulajdonsagOsszesLekerdezes filters on.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", TalsaTix.Classes.DateTimeServer.Instance.DTNow));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_s", 0));
                // Return-value parameter that receives the id from RETURNING id. It must stay last
                // in the list, because the id is read from the final parameter after execution.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@id", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.ReturnValue));

                string sqlCmd = string.Format(@"INSERT INTO tulajdonsag (nev, megjegyzes, datum_ido, d, s) VALUES (@par_nev, @par_megjegyzes, @par_datum_ido, @par_d, @par_s) RETURNING id");
                
                _dataProvider.ExecuteCommand(sqlCmd, sqlParameters);
                
                int error = 0;

                response.Error = error;

                if (error == 0)
                {
                    response.Message = "Tulajdonság létrehozása sikeres!";

                    // Reads the returned id through its string form and parses it as Int32.
                    entity.Id = Int32.Parse(sqlParameters[sqlParameters.Count - 1].Value.ToString());
                    response.Id = entity.Id;

                    // The event entry holds the new property's full text, cut to 1000 characters.
                    // It is written before the commit and inside the try, so if it throws, a
                    // transaction opened here is rolled back.
                    EsemenyRepository eventRepo = new EsemenyRepository(this._ri);

                    eventRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.TulajdonsagFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "",0));

                }
                else if (error == 1)
                    response.Message = "Tulajdonság létrehozása sikertelen! Ilyen névvel már szerepel tulajdonság az adatbázisban!";

                if (!isTransactionExisted) _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                // Rollback is skipped when the caller owns the transaction, and the bound
                // parameters are passed to _exceptionHandling along with the error.
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TulajdonsagRegisztracio", "Hiba a tulajdonság regisztrációjakor", sqlParameters);
            }
        }

        /// <summary>
        /// Updates the name and note of the row with entity.Id, then logs an event holding the text
        /// of originalEntity and entity, so the log shows both the old and the new state. Unlike
        /// registration, the name is bound as is; only the note is cut to 1000 characters.
        /// </summary>
        public EntityDBOperationResponse TulajdonsagFrissites(DBTulajdonsag originalEntity, DBTulajdonsag entity)
        {
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();

            bool isTransactionExisted = false;
            try
            {

                EntityDBOperationResponse response = new EntityDBOperationResponse();

                response.Id = entity.Id;
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                _log.Info("Tulajdonság frissités; id: {0}", entity.Id);

                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));

                string sqlCmd = string.Format(@"UPDATE tulajdonsag t1 SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes WHERE t1.id = @par_id");
                
                _dataProvider.ExecuteCommand(sqlCmd, sqlParameters);

                int error = 0;

                response.Error = error;

                if (error == 0)
                {
                    response.Message = "Tulajdonság frissítése sikeres!";
                    EsemenyRepository eventRepo = new EsemenyRepository(this._ri);

                    // The before and after texts are each cut to 1000 characters.
                    eventRepo.EsemenyRegisztracio(new DBEsemeny(
                        EsemenyTipus.TulajdonsagFrissites, "", (uint)entity.Id,
                        CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000),0));
                }
                else if (error == 1)
                    response.Message = "Tulajdonság frissítése sikertelen! Ilyen névvel már szerepel tulajdonság az adatbázisban!";


                if (!isTransactionExisted) _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TulajdonsagFrissites", "Hiba a tulajdonság frissítésekor", sqlParameters);
            }
        }


        /// <summary>
        /// Returns properties that are not deleted, have an id above 0 and are linked to at least
        /// one of the given guest groups, keyed by id. With an empty group dictionary no query runs
        /// and an empty dictionary is returned, which also avoids an empty IN list.
        /// </summary>
        public ObservableDictionary<int, DBTulajdonsag> TulajdonsagOsszesLekerdezes(ObservableDictionary<int, DBVendegCsoport> odVCS)
        {
            bool isTransactionExisted = false;
            try
            {
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBTulajdonsag> resultList = new ObservableDictionary<int, DBTulajdonsag>();

                if (odVCS.Count > 0)
                {

                    _log.Info("Tulajdonságok lekérdezése.");
                    // DISTINCT keeps a property linked to several of the groups from appearing
                    // once per link; the IN list text comes from DBVendegCsoport.GetIdList.
                    string sqlCmd = string.Format(
                        @"SELECT DISTINCT(t1.id), t1.nev, t1.megjegyzes FROM tulajdonsag t1 
                        INNER JOIN jog_vcs_tul t2 ON (t1.id = t2.tulajdonsag_id)
                        WHERE ((t1.d = 0) AND (t1.id > 0) AND (t2.vendeg_csoport_id IN ({0}))) ORDER BY t1.id ASC",DBVendegCsoport.GetIdList(odVCS));

                    DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
                    foreach (DataRow rc in dt.Rows)
                    {

                        DBTulajdonsag entity = new DBTulajdonsag(rc);
                        resultList.Add(entity.Id, entity);

                    }
                }

                if (!isTransactionExisted) _dataProvider.Commit();

                return resultList;
            }
            catch (Exception ex)
            {
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TulajdonsagOsszesLekerdezes", "Hiba a tulajdonság lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns properties whose verzio is greater than the given one, deleted ones included,
        /// for all guest groups that VendegCsoportOsszesLekerdezes returns. Example: passing the
        /// highest verzio already seen returns only rows with a later verzio.
        /// </summary>
        public List<DBTulajdonsag> TulajdonsagLekerdezes(uint verzio)
        {
            bool isTransactionExisted = false;
            try
            {
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);
                // Loads all guest groups first; their ids form the IN list of the query.
                VendegCsoportRepository vcs = new VendegCsoportRepository(this._ri);

                ObservableDictionary<int, DBVendegCsoport> odVCS = vcs.VendegCsoportOsszesLekerdezes();


                List<DBTulajdonsag> resultList = new List<DBTulajdonsag>();

                _log.Info("Tulajdonságok lekérdezése.");
                // Unlike TulajdonsagOsszesLekerdezes, d is selected and not filtered, so the
                // caller also receives deleted rows; SetIsDeletedFromRow reads d onto each entity.
                string sqlCmd = string.Format(
                    @"SELECT DISTINCT(t1.id), t1.nev, t1.megjegyzes, t1.d FROM tulajdonsag t1 
                    INNER JOIN jog_vcs_tul t2 ON (t1.id = t2.tulajdonsag_id)
                    WHERE ((t1.id > 0) AND (t1.verzio > {0}) AND (t2.vendeg_csoport_id IN ({1}))) ORDER BY t1.id ASC", verzio, DBVendegCsoport.GetIdList(odVCS));

                DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
                foreach (DataRow rc in dt.Rows)
                {

                    DBTulajdonsag entity = new DBTulajdonsag(rc);
                    entity.SetIsDeletedFromRow(rc);
                    resultList.Add(entity);

                }

                if (!isTransactionExisted) _dataProvider.Commit();

                return resultList;
            }
            catch (Exception ex)
            {
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TulajdonsagLekerdezes", "Hiba a tulajdonság lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Soft-deletes the property: d is set to 1 and the row stays, so
        /// TulajdonsagOsszesLekerdezes stops returning it while TulajdonsagLekerdezes still reports
        /// it. An event with the property's text is then logged.
        /// </summary>
        public TalsaTix.DatabaseManager.Entities.EntityDBOperationResponse TulajdonsagTorles(DBTulajdonsag entity)
        {
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();

            bool isTransactionExisted = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                isTransactionExisted = _dataProvider.IsTransactionOpen;
                if (!isTransactionExisted) _dataProvider.BeginTransaction(true);

                _log.Info("Tulajdonsag törlése; id: {0}", entity.Id);


                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                _dataProvider.ExecuteCommand(
                    "UPDATE tulajdonsag t1 SET t1.d = 1 where t1.id = @par_id",
                    sqlParameters);
                
                int error = 0;

                response.Error = error;

                if (error == 0)
                {
                    response.Message = "Tulajdonsag törlése sikeres!";

                    EsemenyRepository eventRepo = new EsemenyRepository(this._ri);

                    eventRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.TulajdonsagTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "",0));
                    // The in-memory flag is set only after the update and the event call have
                    // returned without an exception.
                    entity.IsDeleted = true;
                }
                else if (error == 1)
                    response.Message = "Tulajdonsag törlése sikertelen! Ez a tulajdonsag nem létezik az adatbázisban!";
                else if (error == 2)
                    response.Message = "Tulajdonsag törlése sikertelen! Rendszer tulajdonsag nem törölhető!";
                else if (error == 3)
                    response.Message = "Tulajdonsag törlése sikertelen! Létezik olyan vendég csoport, amihez tartozik ez a tulajdonság!";

                if (!isTransactionExisted) _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back; the id parameter goes to
                // _exceptionHandling with the error.
                if (!isTransactionExisted) _dataProvider.Rollback();

                throw _exceptionHandling(ex, "TulajdonsagTorles", "Hiba a tulajdonsag törlésekor", sqlParameters);
            }
        }
    }

}
