/*
 * Queries and maintains ceg (company) rows together with their cim address and csatolo name,
 * limited to the csatolo ids of the current _felhasznalo. Registration and update may first insert
 * or update the address so that the ceg row can refer to its id. They then write the ceg row and
 * an esemeny event holding the entity's text form, all in one transaction that each method opens
 * unless the caller already has one. Deletion sets the d flag to 1: CegOsszesLekerdezes leaves
 * flagged rows out, while CegLekerdezesVerzio returns them with the flag. Text fields are cut to
 * 250 or 32 characters before they are bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class CegRepository : ARepository
    {
        /// <summary>
        /// Cég Repository
        /// </summary>
        /// <param name="ri"></param>
        public CegRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }

        #region Lekerdezesek


        /// <summary>
        /// Cégek lekérdezés felhasználó csatoló id alapján
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<short, DBCeg> CegOsszesLekerdezes()
        {
            // The same name is used for the log entry and for the error report in the catch.
            string functionname = "CegOsszesLekerdezes";
            try
            {
                var list = new ObservableDictionary<short, DBCeg>();
                _log.Info(functionname);
                // The filter id > 0 leaves out the row with id 0, and d = 0 leaves out deleted
                // companies. The csatolo id list from _felhasznalo is written into the IN clause
                // as text. The inner joins drop any company without a cim or csatolo row. With
                // _felhasznalo null, the call throws and the exception goes to the catch.
                var query = string.Format("SELECT t1.id, t1.csatolo_id, t1.nev, t1.teljes_nev, t1.megjegyzes, t1.cegjegyzekszam, t1.adoszam, " +
                    "t1.cim_id, t2.iranyitoszam as cim_iranyitoszam, t2.varos as cim_varos, t2.utca_hazszam as cim_utca_hazszam, t4.nev as csatolo_nev FROM Ceg t1 " +
                    "inner join cim t2 on (t1.cim_id = t2.id) " +
                    "inner join csatolo t4 on (t1.csatolo_id = t4.id) " +
                    "WHERE (t1.id > 0 and t1.d = 0 and t1.csatolo_id in ({0})) ORDER BY t1.id asc", _felhasznalo.GetCsatoloIdList());
                DataTable dataTablename = _dataProvider.ReadDataTable(query);
                foreach (DataRow row in dataTablename.Rows)
                {
                    var entity = new DBCeg(row);
                    // The result is keyed by company Id, so callers look companies up by id.
                    list.Add(entity.Id, entity);
                }
                _log.Info("Cégek lekérdezése kész. Count: {0}", list.Count);
                return list;
            }
            catch (Exception exception)
            {
                throw _exceptionHandling(exception, functionname, "Hiba a Cégek lekérdezésekor");
            }
        }

        /// <summary>
        /// Cégek lekérdezés verzió alapján
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public List<DBCeg> CegLekerdezesVerzio(uint verzio)
        {
            string functionname = "CegLekerdezesVerzio";
            try
            {
                var list = new List<DBCeg>();
                // Without a current user, an empty list is returned and no query is run.
                if (_felhasznalo == null)
                    return list;
                _log.Info(functionname);
                // Unlike CegOsszesLekerdezes, deleted rows and id 0 are included, together with
                // the verzio and d columns. The results are sorted by verzio ascending, so the
                // last item carries the highest version.
                var query = string.Format(
                            "SELECT t1.id, t1.csatolo_id, t1.nev, t1.teljes_nev, t1.megjegyzes, t1.cegjegyzekszam, t1.adoszam, t1.verzio, t1.d, " +
                            "t1.cim_id, t2.iranyitoszam, t2.varos, t2.utca_hazszam as cim_utca_hazszam, t4.nev as csatolo_nev FROM Ceg t1 " +
                            "inner join cim t2 on (t1.cim_id = t2.id) " +
                            "inner join csatolo t4 on (t1.csatolo_id = t4.id) " +
                            "WHERE (t1.verzio > {0} and t1.csatolo_id in ({1})) ORDER BY t1.verzio asc", verzio, _felhasznalo.GetCsatoloIdList());
                DataTable dataTablename = _dataProvider.ReadDataTable(query);
                foreach (DataRow row in dataTablename.Rows)
                {
                    var entity = new DBCeg(row);
                    // The deleted flag and the version are set from the row after construction,
                    // because only this query selects those columns.
                    entity.SetIsDeletedFromRow(row);
                    entity.SetVerzioFromRow(row);
                    list.Add(entity);
                }

                return list;
            }
            catch (Exception exception)
            {
                throw _exceptionHandling(exception, functionname, "Hiba a Cégek lekérdezésekor");
            }
        }
        #endregion

        #region Modositas

        /// <summary>
        /// CegRegisztracio
        /// </summary>
        /// <param name="entity"></param>
        public EntityDBOperationResponse CegRegisztracio(DBCeg entity)
        {
            // The list is created outside the try so the catch can report the parameters added so
            // far.
            var parameters = new List<IDbDataParameter>();
            bool startTransaction = false;
            try
            {
                EntityDBOperationResponse dbResponse = new EntityDBOperationResponse();
                // This method begins, commits or rolls back only when no transaction was open
                // before the call.
                startTransaction = _dataProvider.IsTransactionOpen;
                if (!startTransaction)
                    _dataProvider.BeginTransaction(true);
                _log.Info("Cég regisztració: {0}", entity.ToStringAll());
                // A new address row is inserted only when the address has no id yet and Varos is
                // not empty. Otherwise the current Cim.Id, which may be 0, is written to cim_id
                // unchanged.
                if ((entity.Cim.Id == 0) && !string.IsNullOrEmpty(entity.Cim.Varos))
                {
                    _log.Info("Cég cím regisztráció: {0}", entity.Cim.ToStringAll());
                    parameters.Add(_dataProvider.CreateDataParameter("@par_iranyitoszam", entity.Cim.Iranyitoszam));
                    // Substring with Math.Min cuts the text to at most 250 characters: a
                    // 300-character value keeps its first 250, and a shorter one is unchanged. A
                    // null value throws here.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_varos", entity.Cim.Varos.Substring(0, Math.Min(entity.Cim.Varos.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_utca_hazszam", entity.Cim.UtcaHazszam.Substring(0, Math.Min(entity.Cim.UtcaHazszam.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                    var queryString =
                        string.Format("insert into cim (iranyitoszam,varos,utca_hazszam) values (@par_iranyitoszam, @par_varos, @par_utca_hazszam) returning id");
                    _dataProvider.ExecuteCommand(queryString, parameters);
                    // The new address id is read from the last parameter. The list is then cleared
                    // so the ceg insert starts from an empty list and its own return value is
                    // again the last entry.
                    entity.Cim.Id = int.Parse(parameters[parameters.Count - 1].Value.ToString());
                    parameters.Clear();
                }

                // The time stored with the new company comes from DateTimeServer.Instance.DTNow.
                var cegdatum = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
                parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_teljes_nev", entity.TeljesNev.Substring(0, Math.Min(entity.TeljesNev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_cim_id", entity.Cim.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_cegjegyzekszam", entity.CegjegyzekSzam.Substring(0, Math.Min(entity.CegjegyzekSzam.Length, 32))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_adoszam", entity.Adoszam.Substring(0, Math.Min(entity.Adoszam.Length, 32))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", cegdatum));
                // d starts at 0, which marks the company as not deleted and matches the filter in
                // CegOsszesLekerdezes.
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                // The return value is typed Int16 because company ids are short; the new id is
                // read back from this last parameter.
                parameters.Add(_dataProvider.CreateDataParameter("@id", (short)0, DbType.Int16, ParameterDirection.ReturnValue));
                
                _dataProvider.ExecuteCommand("insert into ceg (csatolo_id,nev,teljes_nev,megjegyzes,cim_id,cegjegyzekszam,adoszam,datum_ido,d) values (@par_csatolo_id, @par_nev, @par_teljes_nev, @par_megjegyzes, @par_cim_id, @par_cegjegyzekszam, @par_adoszam, @par_datum_ido,@par_d) returning id", parameters);
                entity.Id = short.Parse(parameters[parameters.Count - 1].Value.ToString());
                dbResponse.Id = entity.Id;
                var esemenyRepository = new EsemenyRepository(_ri);
                // A CegFelvetel event records the new id and the entity's full text, cut by
                // CutString to 1000 characters; the event is written before the commit.
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.CegFelvetel,"", (uint)entity.Id, CutString(entity.ToStringAll(),1000)));

                if (!startTransaction)
                    _dataProvider.Commit();
                return dbResponse;
            }
            catch (System.Exception exception)
            {
                if (!startTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exception, "CegRegisztracio", "Hiba a cég regisztációjakor", parameters);
            }
        }

        /// <summary>
        /// CegFrissites
        /// </summary>
        /// <param name="originalEntity"></param>
        /// <param name="entity"></param>
        public EntityDBOperationResponse CegFrissites(DBCeg originalEntity, DBCeg entity)
        {
            var parameters = new List<IDbDataParameter>();
            bool startTransaction = false;
            try
            {
                EntityDBOperationResponse dbResponse = new EntityDBOperationResponse();
                // On update, the response id is the entity's existing id, known before any write.
                dbResponse.Id = entity.Id;

                startTransaction = _dataProvider.IsTransactionOpen;
                if (!startTransaction)
                    _dataProvider.BeginTransaction(true);
                _log.Info("Cég frissítés: {0}", entity.ToStringAll());
                // This is the same new-address branch as in CegRegisztracio: an address with no id
                // and a non-empty Varos is inserted, and its id is stored on entity.Cim.
                if ((entity.Cim.Id == 0) && !string.IsNullOrEmpty(entity.Cim.Varos))
                {
                    _log.Info("Cég cím regisztráció: {0}", entity.Cim.ToStringAll());
                    parameters.Add(_dataProvider.CreateDataParameter("@par_iranyitoszam", entity.Cim.Iranyitoszam));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_varos", entity.Cim.Varos.Substring(0, Math.Min(entity.Cim.Varos.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_utca_hazszam", entity.Cim.UtcaHazszam.Substring(0, Math.Min(entity.Cim.UtcaHazszam.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                    var queryString =
                        string.Format("insert into cim (iranyitoszam,varos,utca_hazszam) values (@par_iranyitoszam, @par_varos, @par_utca_hazszam) returning id");
                    _dataProvider.ExecuteCommand(queryString, parameters);
                    entity.Cim.Id = int.Parse(parameters[parameters.Count - 1].Value.ToString());
                    parameters.Clear();
                }
                else if(!originalEntity.Cim.IsEqual(entity.Cim)) {
                    _log.Info("Cég cím regisztráció: {0}", entity.Cim.ToStringAll());
                    parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Cim.Id));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_iranyitoszam", entity.Cim.Iranyitoszam));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_varos", entity.Cim.Varos.Substring(0, Math.Min(entity.Cim.Varos.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_utca_hazszam", entity.Cim.UtcaHazszam.Substring(0, Math.Min(entity.Cim.UtcaHazszam.Length, 250))));
                    var queryString =
                        string.Format("UPDATE cim t1 SET t1.iranyitoszam = @par_iranyitoszam, t1.varos = @par_varos, t1.utca_hazszam = @par_utca_hazszam " +
                                      "where t1.id = @par_id");
                    _dataProvider.ExecuteCommand(queryString, parameters);
                    // The list is cleared so the ceg update below binds only its own parameters.
                    parameters.Clear();
                }
                var cegdatum = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_teljes_nev", entity.TeljesNev.Substring(0, Math.Min(entity.TeljesNev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_cim_id", entity.Cim.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_cegjegyzekszam", entity.CegjegyzekSzam.Substring(0, Math.Min(entity.CegjegyzekSzam.Length, 32))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_adoszam", entity.Adoszam.Substring(0, Math.Min(entity.Adoszam.Length, 32))));

                // Only these columns change. datum_ido, d and verzio are not in the SET list, so
                // an update never restores a deleted company.
                _dataProvider.ExecuteCommand("UPDATE ceg t1 SET t1.csatolo_id = @par_csatolo_id, " +
                    " t1.nev = @par_nev, t1.teljes_nev = @par_teljes_nev, t1.megjegyzes = @par_megjegyzes, " +
                    " t1.cim_id = @par_cim_id, t1.cegjegyzekszam = @par_cegjegyzekszam, t1.adoszam = @par_adoszam " +
                    " WHERE t1.id = @par_id", parameters);
                var esemenyRepository = new EsemenyRepository(_ri);
                // The CegFrissites event keeps both the old and the new text of the entity, each
                // cut to 1000 characters.
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.CegFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(),1000), CutString(entity.ToStringAll(), 1000)));

                if (!startTransaction)
                    _dataProvider.Commit();
                return dbResponse;
            }
            catch (System.Exception exception)
            {
                // The method rolls back only a transaction it opened itself, then passes the error
                // on with the parameters bound so far.
                if (!startTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exception, "CegFrissites", "Hiba a cég frissítésekor", parameters);
            }
        }


        /// <summary>
        /// CegTorles
        /// </summary>
        /// <param name="entity"></param>
        public EntityDBOperationResponse CegTorles(DBCeg entity)
        {
            var parameters = new List<IDbDataParameter>();
            bool startTransaction = false;
            try
            {
                EntityDBOperationResponse dbResponse = new EntityDBOperationResponse();
                dbResponse.Id = entity.Id;

                startTransaction = _dataProvider.IsTransactionOpen;
                if (!startTransaction)
                    _dataProvider.BeginTransaction(true);
                _log.Info("Cég törlése: {0}", entity.ToStringAll());
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // Deletion only sets d to 1 and keeps the row. CegOsszesLekerdezes then leaves the
                // company out, while CegLekerdezesVerzio returns it with the flag.
                var queryString =
                        string.Format("UPDATE Ceg t1 SET t1.d = 1 " +
                                      "where t1.id = @par_id");
                _dataProvider.ExecuteCommand(queryString, parameters);

                var esemenyRepository = new EsemenyRepository(_ri);
                // A CegTorles event records the id and the entity's text, cut to 1000 characters,
                // before the commit.
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.CegTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000)));

                if (!startTransaction)
                    _dataProvider.Commit();
                return dbResponse;
            }
            catch (System.Exception exception)
            {
                // The method rolls back only a transaction it opened itself; otherwise the
                // caller's transaction decides the outcome.
                if (!startTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exception, "CegTorles", "Hiba a Cég törlésekor", parameters);
            }
        }


        #endregion
    }
}
