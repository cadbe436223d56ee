/*
 * Stores and reads working-time templates (munkaido_sablon rows) together with their links to
 * movement entitlements. Those links live in a relation table handled through
 * RelMunkaidoSablonMozgasJogcimRepository. The write methods use the same join-or-own transaction
 * pattern and rethrow through _exceptionHandling. Registration inserts the template, reads back
 * its generated id and adds one relation row per entitlement in ODMozgasJogcim. Update rewrites
 * the template and applies only the difference between the old and new entitlement sets. Deletion
 * marks d = 1, and the queries return only rows with d = 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    public class MunkaidoSablonRepository : ARepository
    {
        public MunkaidoSablonRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// Munkaidő sablon regisztráció
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MunkaidoSablonRegisztracio(DBMunkaidoSablon entity)
        {
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                var ret = new EntityDBOperationResponse();

                // Begins, commits and rolls back only when no outer transaction is open, so a
                // caller's transaction covers the template and its relation rows alike.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                //Adatok feltöltése
                var now = DateTimeServer.Instance.DTNow;
                iparParams.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_kezdet", entity.Kezdet, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_veg", entity.Veg, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_datum_ido", now));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_d", 0));

                // This return-value parameter must remain last in the list, because the generated
                // id is read from index Count - 1 after execution.
                iparParams.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                var sql = String.Format(@"INSERT INTO munkaido_sablon (nev, megjegyzes, kezdet, veg, datum_ido, d) VALUES (@par_nev, @par_megjegyzes, @par_kezdet, @par_veg, @par_datum_ido, @par_d)  returning id");

                _dataProvider.ExecuteCommand(sql, iparParams);

                // The id is parsed as Int32. For example, a returned 42 sets entity.Id to 42, and
                // every relation row below references it.
                entity.Id = Int32.Parse(iparParams[iparParams.Count - 1].Value.ToString());
                ret.Id = entity.Id;

                // Relációs tábla feltöltése mozgásj jogcímekkel
                var relRepo = new RelMunkaidoSablonMozgasJogcimRepository(_ri);
                // This loop needs the new id, so it must follow the insert. An empty
                // ODMozgasJogcim leaves the template with no entitlements, and a failing relation
                // insert jumps to the catch.
                foreach (DBMozgasJogcim mj in entity.ODMozgasJogcim.Values)
                {
                    DBRelMunkaidoSablonMozgasJogcim rel = new DBRelMunkaidoSablonMozgasJogcim();
                    rel.MunkaidoSablonId = entity.Id;
                    rel.MozgasjJogcimId = mj.Id;
                    relRepo.RelMunkaidoSablonMozgasJogcimRegisztracio(rel);
                }

                ret.Message = "Munkaidő sablon regisztráció sikeres!";

                // Események naplózása
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                    EsemenyTipus.MunkaidoSablonFelvetel,
                    "",
                    (uint)entity.Id,
                    CutString(entity.ToStringAll(), 1000),
                    "",
                    0u));

                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MunkaidoSablonRegisztracio", "Hiba a munkaidő sablon regisztrációjakor", iparParams);
            }
        }

        public EntityDBOperationResponse MunkaidoSablonFrissites(DBMunkaidoSablon originalEntity,  DBMunkaidoSablon entity)
        {
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

                // The permission checked is the MOZGAS_JOGCIM program function. A denial returns
                // Error 1000 before any transaction or write.
                if (!_dataProvider._checkJog(DBProgramFunkcio.MOZGAS_JOGCIM.Id))
                {
                    ret.Error = 1000;
                    ret.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return ret;
                }

                ret.Id = entity.Id;

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Munkaidő sablon frissítés: {0}", entity.ToStringAll());

                iparParams.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_kezdet", entity.Kezdet, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_veg", entity.Veg, DbType.Time));

                var sql = String.Format(@"UPDATE munkaido_sablon t1 SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.kezdet = @par_kezdet, t1.veg = @par_veg WHERE t1.id = @par_id");

                _dataProvider.ExecuteCommand(sql, iparParams);

                // Relációs tábla feltöltése mozgásj jogcímekkel
                var relRepo = new RelMunkaidoSablonMozgasJogcimRepository(_ri);

                // hozzáadni az újakat
                foreach (DBMozgasJogcim mj in entity.ODMozgasJogcim.Values)
                {
                    // Becomes true when mj's Id already appears among the original entitlements.
                    // Only ids missing from the original get a new relation row, so going from {1,
                    // 2} to {2, 3} inserts only 3.
                    bool lehet = false;
                    foreach (DBMozgasJogcim mj1 in originalEntity.ODMozgasJogcim.Values)
                    {
                        if (mj1.Id == mj.Id)
                        {
                            lehet = true;
                            break;
                        }
                    }

                    if (!lehet)
                    {
                        DBRelMunkaidoSablonMozgasJogcim rel = new DBRelMunkaidoSablonMozgasJogcim();
                        rel.MunkaidoSablonId = entity.Id;
                        rel.MozgasjJogcimId = mj.Id;
                        relRepo.RelMunkaidoSablonMozgasJogcimRegisztracio(rel);
                    }
                }

                // törölni a régieket
                foreach (DBMozgasJogcim mj in originalEntity.ODMozgasJogcim.Values)
                {
                    // This is the mirror check: ids present in the original but absent from the
                    // new set lose their relation. From {1, 2} to {2, 3} only 1 is deleted, and 2
                    // is left untouched.
                    bool lehet = false;
                    foreach (DBMozgasJogcim mj1 in entity.ODMozgasJogcim.Values)
                    {
                        if (mj1.Id == mj.Id)
                        {
                            lehet = true;
                            break;
                        }
                    }

                    if (!lehet)
                    {
                        DBRelMunkaidoSablonMozgasJogcim rel = new DBRelMunkaidoSablonMozgasJogcim();
                        // The relation is addressed with entity.Id, so originalEntity and entity
                        // are expected to describe the same template.
                        rel.MunkaidoSablonId = entity.Id;
                        rel.MozgasjJogcimId = mj.Id;
                        relRepo.RelMunkaidoSablonMozgasJogcimTorles(rel);
                    }
                }

                ret.Message = "Munkaidő sablon frissítése sikeres!";

                // Események naplózása
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                    EsemenyTipus.MunkaidoSablonFrissites,
                    "",
                    (uint)entity.Id,
                    CutString(originalEntity.ToStringAll(), 1000),
                    CutString(entity.ToStringAll(), 1000),
                    0u));

                // The template update, the relation inserts and deletes, and the event entry are
                // committed together only when this method opened the transaction.
                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MunkaidoSablonFrissites", "Hiba a munkaidő sablon frissítésekor", iparParams);
            }
        }

        /// <summary>
        /// Munkaidő sablon törlése
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MunkaidoSablonTorles(DBMunkaidoSablon entity)
        {
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

                ret.Id = entity.Id;

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mozgás jogcím törlése: {0}", entity.ToStringAll());

                iparParams.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                // This is a soft delete. The relation rows are left as they are, but
                // MunkaidoSablonLekerdezes and MunkaidoSablonOsszesLekerdezes no longer return the
                // template.
                var sql = String.Format(@"UPDATE munkaido_sablon t1 SET t1.d = 1 WHERE t1.id = @par_id");

                _dataProvider.ExecuteCommand(sql, iparParams);

                // Események naplózása
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                    EsemenyTipus.MunkaidoSablonTorles,
                    "",
                    (uint)entity.Id,
                    CutString(entity.ToStringAll(), 1000),
                    "",
                    0u));

                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MunkaidoSablonTorles", "Hiba a Mozgás Jogcim törlésekor", iparParams);
            }
        }

        /// <summary>
        /// Munkaidő sablonok összes lekérdezés
        /// </summary>
        /// <returns>ObservableDictionary<int, DBMunkaidoSablon>objektum példány</returns>
        public ObservableDictionary<int, DBMunkaidoSablon> MunkaidoSablonOsszesLekerdezes()
        {
            try
            {
                // Entitlement links are not read from the relation table here; only
                // MunkaidoSablonLekerdezes loads ODMozgasJogcim from it.
                var ret = new ObservableDictionary<int, DBMunkaidoSablon>();
                _log.Debug("Munkaidő sablonok lekérdezése");

                var select = string.
                    Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.kezdet, t1.veg FROM munkaido_sablon t1 WHERE (t1.d = 0) ORDER BY t1.id asc");

                var dt = _dataProvider.ReadDataTable(select);
                foreach (DataRow r in dt.Rows)
                {
                    var entity = new DBMunkaidoSablon(r);
                    ret.Add(entity.Id, entity);
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MunkaidoSablonOsszesLekerdezes", "Hiba a munkaidő sablon lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Munkaidő sablon lekérdezés azonosító alapján
        /// </summary>
        /// <returns>DBMunkaidoSablon objektum példány</returns>
        public DBMunkaidoSablon MunkaidoSablonLekerdezes(int id)
        {
            try
            {
                // The method starts from an empty template, so a missing or deleted id returns
                // this default object rather than null.
                var ret = new DBMunkaidoSablon();
                _log.Debug("Munkaidő sablon lekérdezése Id:{0} ", id);

                // The int id is formatted directly into the SQL. If several rows matched, the loop
                // would keep the last one read.
                var select = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.kezdet, t1.veg FROM munkaido_sablon t1 WHERE (t1.id = {0}) AND (t1.d = 0) ORDER BY t1.id asc", id);

                var dt = _dataProvider.ReadDataTable(select);
                foreach (DataRow r in dt.Rows)
                {
                    var entity = new DBMunkaidoSablon(r);

                    var relRepo = new RelMunkaidoSablonMozgasJogcimRepository(_ri);
                    // Each found template has its entitlement set loaded by template id through
                    // the relation repository.
                    entity.ODMozgasJogcim = relRepo.MozgasJogcimLekerdezes(entity.Id);
                    
                    ret = entity;
                }
                return ret;
            }
            catch (Exception ex)
            {
                // The query has no parameter list, so null is passed to _exceptionHandling.
                throw _exceptionHandling(ex, "MunkaidoSablonLekerdezes", "Hiba a munkaidő sablon lekérdezésekor", null);
            }
        }
    }
}
