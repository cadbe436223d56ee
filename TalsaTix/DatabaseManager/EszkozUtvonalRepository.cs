/*
 * Stores, updates, soft-deletes and reads the routes kept on devices, using the utvonal_2 table
 * for the route rows and rel_utvonal_ucs_2 for each route's ordered node links. Each write method
 * joins the caller's open transaction if there is one, and otherwise opens its own and commits or
 * rolls it back itself. After the main row changes, node links are written through
 * RelUtvonalUtvonalCsomopontRepository and an event is recorded through EsemenyRepository, so all
 * of these land or fail together. Reads keep only rows whose d column is 0, and most of them also
 * limit the rows to the current user's csatolo ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Eszközön tárolt útvonalak repositry-ja 
    /// Táblák: utvonal_2 és rel_utvonal_ucs_2
    /// </summary>
    public class EszkozUtvonalRepository : ARepository
    {
        /// <summary>
        /// Passes the repository info to ARepository, which supplies _dataProvider, _log, _ri and
        /// _felhasznalo to the methods below.
        /// </summary>
        public EszkozUtvonalRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// EszkozUtvonal regisztrálása
        /// </summary>
        /// <param name="entity">EszkozUtvonal Entitás</param>
        public EntityDBOperationResponse EszkozUtvonalRegisztracio(DBEszkozUtvonal entity)
        {
            // Created before the try block so the catch can pass the parameters built so far to
            // _exceptionHandling for error context.
            List<IDbDataParameter> ParameterList = new List<IDbDataParameter>();
            // Records whether this call opened the transaction. Only the opener commits or rolls
            // back; a transaction opened by the caller is left for the caller to finish.
            bool IsTransactionOpen = false;
            EntityDBOperationResponse retvalue = new EntityDBOperationResponse();
            try
            {
                // If a transaction is already open, every write below joins it and the commit is
                // left to the caller.
                IsTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!IsTransactionOpen) _dataProvider.BeginTransaction(true);

                //--------------------------
                _log.Info("Eszköz útvonal regisztráció; név: {0}", entity.Nev);
                //Ellenörzöm, hogy adott útvonal csomóponttal van-e regisztrált útvonal
                string sqlcommand = string.Format("SELECT t1.id FROM utvonal_2 t1 WHERE (t1.start_utvonal_csomopont_id = {0} AND t1.d = 0)",
                    entity.StartUtvonalCsomopontId);
                // Only rows with d = 0 count, so a soft-deleted route (d set above 0 by
                // EszkozUtvonalTorles) does not block its start node from being used again.
                DataTable dt = _dataProvider.ReadDataTable(sqlcommand);

                // A start node that already has an active route is reported through Error = 1 and
                // the message. Nothing is written, the transaction is still committed when this
                // call owns it, and Id stays unset.
                if (dt.Rows.Count > 0)
                {
                    //Start útvonal csomópont foglalt hiba visszajelzés tovább
                    retvalue.Error = 1;
                    retvalue.Message = "Útvonal regisztráció sikertelen! Ezzel a kezdő ellenörzőponttal már regisztrálva van útvonal!";
                }
                else
                {
                    // Name and remark are cut to at most 250 characters; for example, a
                    // 300-character name keeps its first 250. A null Nev or Megjegyzes throws
                    // here, which rolls the transaction back through the catch.
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_hatarido", entity.Hatarido));
                    // The creation time comes from DateTimeServer.Instance.DTNow rather than from
                    // the local clock.
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                    ParameterList.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    // This return-value parameter has to stay last in the list, because the new id
                    // is read back from the last element after the INSERT ... RETURNING id runs.
                    ParameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    string sqlcommand2 = string.Format(@"INSERT INTO utvonal_2(nev, megjegyzes, csatolo_id, start_utvonal_csomopont_id, hatarido, datum_ido, d)
                        VALUES  (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_start_ucs_id, @par_hatarido, @par_datum_ido, @par_d) RETURNING id");
                    //Első visszatérési érték az id
                    _dataProvider.ExecuteCommand(sqlcommand2, ParameterList);
                    // Reads the id generated by the insert and writes it back into the caller's
                    // entity, so the node links and the event below refer to the new row.
                    entity.Id = int.Parse(ParameterList[ParameterList.Count - 1].Value.ToString());
                    retvalue.Id = entity.Id;
                    //----------------------
                    //Útvonal csomópont-utvonal létrehozása
                    RelUtvonalUtvonalCsomopontRepository oRelUtvonalUtvonalCsomopontRepository = new RelUtvonalUtvonalCsomopontRepository(_ri);
                    // Adds one link row per node in the entity's list, with each node's own
                    // Sorszam. An empty list leaves the route with no node links.
                    foreach (DBEszkozUtvonalCsomopont oEszkozUtvonalCsomopont in entity.OCEszkozUtvonalCsomopont)
                    {
                        DBRelUtvonalUtvonalCsomopont o = new DBRelUtvonalUtvonalCsomopont();
                        o.UtvonalId = entity.Id;
                        o.UtvonalCsomopontId = oEszkozUtvonalCsomopont.Id;
                        o.Sorszam = oEszkozUtvonalCsomopont.Sorszam;
                        oRelUtvonalUtvonalCsomopontRepository.RelUtvonalUtvonalUtvonalCsomopontRegisztracio(o);
                    }
                    //----------------------
                    EsemenyRepository oEsemenyRepository = new EsemenyRepository(_ri);
                    // The event stores the route id and the entity's ToStringAll text passed
                    // through CutString with 1000. This runs inside the same transaction as the
                    // insert.
                    oEsemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), ""));
                }

                // Runs on both the success path and the duplicate-start-node path.
                if (!IsTransactionOpen) _dataProvider.Commit();

                return retvalue;
            }
            catch (Exception e)
            {
                // Undoes the insert, the links and the event only when this call opened the
                // transaction. In a caller's transaction, the exception is rethrown and the caller
                // decides.
                if (!IsTransactionOpen) _dataProvider.Rollback();
                // The exception built by _exceptionHandling is what gets thrown, together with the
                // method name, the message and the parameter values.
                throw _exceptionHandling(e, "EszkozUtvonalRegisztracio", "Hiba az útvonal regisztrációjakor", ParameterList);
            }
        }

        /// <summary>
        /// EszkozUtvonal frissítése
        /// </summary>
        /// <param name="entity">EszkozUtvonal Entitás</param>
        public EntityDBOperationResponse EszkozUtvonalFrissites(DBEszkozUtvonal originalEntity, DBEszkozUtvonal entity)
        {
            // Same transaction and error handling pattern as registration: join an open
            // transaction, otherwise own it.
            List<IDbDataParameter> ParameterList = new List<IDbDataParameter>();
            bool IsTransactionOpen = false;
            try
            {
                EntityDBOperationResponse retvalue = new EntityDBOperationResponse();
                // The response carries the caller's id unchanged; no Error value is set on any
                // path here.
                retvalue.Id = entity.Id;

                IsTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!IsTransactionOpen) _dataProvider.BeginTransaction(true);

                //--------------------------
                _log.Info("EszkozUtvonal frissítés; id: {0}", entity.Id);

                // The start node parameter is added, but the UPDATE below does not set
                // start_utvonal_csomopont_id, so the start node stays as stored.
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_hatarido", entity.Hatarido));

                // Overwrites the name, remark, deadline and csatolo id of the row whose id matches
                // entity.Id.
                string sqlcommand2 = string.Format(@"UPDATE utvonal_2 t1 SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.hatarido = @par_hatarido, t1.csatolo_id = @par_csatolo_id 
                                                         WHERE t1.id = @par_id");
                _dataProvider.ExecuteCommand(sqlcommand2, ParameterList);


                //Ellenörzés, hogy volt-e módosítás az útvonal csomópontokon
                bool isDiff = false;
                // A different node count is enough to rebuild all links, so the pairwise check
                // below is skipped.
                if (originalEntity.OCEszkozUtvonalCsomopont.Count != entity.OCEszkozUtvonalCsomopont.Count) isDiff = true;
                if (!isDiff)
                {
                    //Ha a csomópontok száma nem változott akkor végig kell nézni azokat, hogy
                    //nem váltz a sorrenjükben valami egy olyan esetben, amikor valahol van egy ugyanahhoz a csomóponthoz 
                    //tartozó új sorszámú bejegyzés
                    foreach (DBEszkozUtvonalCsomopont originalUtvonalCsomopont in originalEntity.OCEszkozUtvonalCsomopont)
                    {
                        // With equal counts, each original (Id, Sorszam) pair must appear among
                        // the new pairs. For example, original [(7,1),(9,2)] against new
                        // [(9,1),(7,2)] fails on (7,1), so isDiff becomes true.
                        bool isFound = false;
                        // Scans the whole new list for every original node, which is quadratic in
                        // the node count.
                        foreach (DBEszkozUtvonalCsomopont modifiedUtvonalCsomopont in entity.OCEszkozUtvonalCsomopont)
                        {
                            // Both the node id and its position must match. The same node moved to
                            // a new Sorszam counts as a change.
                            if (originalUtvonalCsomopont.Id == modifiedUtvonalCsomopont.Id &&
                                originalUtvonalCsomopont.Sorszam == modifiedUtvonalCsomopont.Sorszam)
                            {
                                isFound = true;
                            }
                        }
                        // The first unmatched original node ends the search, since one mismatch
                        // already forces a rebuild.
                        if (!isFound)
                        {
                            //Ha a csomópontok sorszáma nem egyeztek akkor kell update-elni az útvonalat!
                            isDiff = true;
                            break;
                        }
                    }
                }

                // On a change, every existing link of the route is hard-deleted and all current
                // nodes are inserted again, rather than being updated one by one. When nothing
                // changed, the links are not touched.
                if (isDiff)
                {
                    //Ha esetleg törölni kell...
                    _dataProvider.ExecuteCommand(string.Format("DELETE FROM rel_utvonal_ucs_2 t1 WHERE t1.utvonal_id = {0}", entity.Id));

                    //Útvonal csomópont-utvonal létrehozása
                    RelUtvonalUtvonalCsomopontRepository oRelUtvonalUtvonalCsomopontRepository = new RelUtvonalUtvonalCsomopontRepository(_ri);
                    foreach (DBEszkozUtvonalCsomopont oEszkozUtvonalCsomopont in entity.OCEszkozUtvonalCsomopont)
                    {
                        DBRelUtvonalUtvonalCsomopont o = new DBRelUtvonalUtvonalCsomopont();
                        o.UtvonalId = entity.Id;
                        o.UtvonalCsomopontId = oEszkozUtvonalCsomopont.Id;
                        o.Sorszam = oEszkozUtvonalCsomopont.Sorszam;
                        oRelUtvonalUtvonalCsomopontRepository.RelUtvonalUtvonalUtvonalCsomopontRegisztracio(o);
                    }
                }
                //----------------------
                EsemenyRepository oEsemenyRepository = new EsemenyRepository(_ri);
                // The event records both the original and the new state, each as ToStringAll text
                // passed through CutString with 1000.
                oEsemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000)));

                // The commit covers the row update, the link rebuild and the event together.
                if (!IsTransactionOpen) _dataProvider.Commit();

                return retvalue;
            }
            catch (Exception e)
            {
                // Only the transaction owner rolls back, which discards a half-done link rebuild.
                if (!IsTransactionOpen) _dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozUtvonalFrissites", "Hiba az EszkozUtvonal frissítésekor", ParameterList);

            }
        }

        /// <summary>
        /// EszkozUtvonal törlése
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse EszkozUtvonalTorles(DBEszkozUtvonal entity)
        {
            List<IDbDataParameter> ParameterList = new List<IDbDataParameter>();
            bool IsTransactionOpen = false;
            try
            {
                EntityDBOperationResponse retvalue = new EntityDBOperationResponse();
                // The response echoes the given id; the row itself stays in the table, and only
                // its d value changes.
                retvalue.Id = entity.Id;

                IsTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!IsTransactionOpen) _dataProvider.BeginTransaction(true);

                //--------------------------
                _log.Info("EszkozUtvonal törlése; id: {0}", entity.Id);

                // Only the route id and the start node are needed, for the soft-delete marker
                // below.
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                ParameterList.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));

                // Soft delete: d becomes one more than the largest d among the routes with the
                // same start node. For example, with existing d values 0 and 2 for start node 5,
                // the row gets d = 3. This keeps the deleted rows distinct and frees the start
                // node, because the active filters look for d = 0.
                string sqlcommand2 = string.Format(@"UPDATE utvonal_2 t1 SET t1.D = (SELECT MAX(t2.d) FROM utvonal_2 t2 WHERE t2.start_utvonal_csomopont_id = @par_start_ucs_id) + 1 WHERE t1.id = @par_id;");
                _dataProvider.ExecuteCommand(sqlcommand2, ParameterList);

                EsemenyRepository oEsemenyRepository = new EsemenyRepository(_ri);
                // Logs the deleted entity's state. Its node links in rel_utvonal_ucs_2 are left
                // untouched.
                oEsemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), ""));

                // The soft delete and its event are committed together when this call owns the
                // transaction.
                if (!IsTransactionOpen) _dataProvider.Commit();

                return retvalue;
            }
            catch (Exception e)
            {
                if (!IsTransactionOpen) _dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozUtvonalTorles", "Hiba az EszkozUtvonal törlésekor", ParameterList);

            }
        }


        /// <summary>
        /// Eszköz útvonal repository lekérdezés összes
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<int, DBEszkozUtvonal> EszkozUtvonalOsszesLekerdezes()
        {
            try
            {
                // Keyed by route id, so callers can look routes up directly by id.
                ObservableDictionary<int, DBEszkozUtvonal> OCDBEszkozUtvonal = new ObservableDictionary<int, DBEszkozUtvonal>();
                _log.Debug("Eszköz útvonalak lekérdezése.");

                //Felhasználó csatoló csatolóid szűrése csak rájuk elérhető adatok lekérdezésére van szükség az SQL-ben
                //Eszköz útvonal lekérdezés (null paraméterátadás miatt)
                string sqlcommand = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido FROM utvonal_2 t1 INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) 
                        INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  
                        WHERE ((t1.d = 0) AND t1.csatolo_id in ({0}) AND (t3.d = 0)) ORDER BY t1.id ASC", _felhasznalo.GetCsatoloIdList());
                // Keeps only active routes whose start node is also active (t3.d = 0) and whose
                // csatolo id is in the current user's csatolo list. The inner join with csatolo
                // also drops routes whose csatolo row is missing.
                DataTable dataTable = _dataProvider.ReadDataTable(sqlcommand);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBEszkozUtvonal ocEszkozUtvonal = new DBEszkozUtvonal(row);
                    // Node lists are not filled here; EszkozUtvonalLekerdezes loads them for a
                    // single route when needed.
                    OCDBEszkozUtvonal.Add(ocEszkozUtvonal.Id, ocEszkozUtvonal);
                }

                return OCDBEszkozUtvonal;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalOsszesLekerdezes", "Hiba az eszköz útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// EszkozUtvonal útvonalak  lekérdezése ID alapján
        /// </summary>
        /// <returns></returns>
        public DBEszkozUtvonal EszkozUtvonalLekerdezesIdAlapjan(int utvonalId)
        {
            try
            {
                _log.Debug("Eszköz útvonal lekérdezése.");
                // Stays null when the route is missing, deleted, has a deleted start node or
                // belongs to a csatolo outside the user's list.
                DBEszkozUtvonal returnValue = null;


                //Felhasználó csatoló csatolóid szűrése csak rájuk elérhető adatok lekérdezésére van szükség az SQL-ben
                //Eszköz útvonal lekérdezés (null paraméterátadás miatt)
                string sqlcommand = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido FROM utvonal_2 t1 
                        INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  
                        WHERE ((t1.id = {0}) AND (t1.d = 0) AND t1.csatolo_id in ({1}) AND (t3.d = 0)) ORDER BY t1.id ASC", utvonalId, _felhasznalo.GetCsatoloIdList());
                // The id, the d = 0 filters and the user's csatolo list together allow at most the
                // one matching row.
                DataTable dataTable = _dataProvider.ReadDataTable(sqlcommand);

                //Ha kijött értéke akkor létrehozzuk
                if (dataTable.Rows.Count == 1)
                {
                    returnValue = new DBEszkozUtvonal(dataTable.Rows[0]);
                }


                // A null return means no usable route; callers need to check for it.
                return returnValue;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalLekerdezesIdAlapjan", "Hiba az eszköz útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// Eszköz útvonal lekérdése start utvonal csomópont alapján
        /// </summary>
        /// <param name="utvonalCsomopontId">Start útvonal csomopont id</param>
        /// <returns></returns>
        public DBEszkozUtvonal EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan(int utvonalCsomopontId)
        {
            try
            {
                _log.Debug("EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan");
                // Null means no active route starts at this node, or that more than one was found,
                // since only exactly one row is accepted.
                DBEszkozUtvonal returnValue = null;

                // Unlike the other reads, this one has no csatolo filter, so it finds routes
                // whatever the user's csatolo access. This fits the registration check, which also
                // looks across all csatolo ids.
                string sqlcommand = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido FROM utvonal_2 t1 
                        INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  
                        WHERE ((t1.start_utvonal_csomopont_id = {0}) AND (t1.d = 0) AND (t3.d = 0)) ORDER BY t1.id ASC", utvonalCsomopontId);
                DataTable dataTable = _dataProvider.ReadDataTable(sqlcommand);

                //Ha kijött értéke akkor létrehozzuk
                if (dataTable.Rows.Count == 1)
                {
                    // Builds the entity from the single row; node links are not loaded here.
                    returnValue = new DBEszkozUtvonal(dataTable.Rows[0]);
                }

                return returnValue;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan", "Hiba az eszköz útvonal lekérdezésekor");
            }
        }

        /// <summary>
        /// EszkozUtvonal útvonalak  lekérdezése verzio alapján
        /// </summary>
        /// <param name="verzio">MAX verzio a lekérdezendő útvonalak alapján</param>
        /// <returns></returns>
        public List<DBEszkozUtvonal> EszkozUtvonalLekerdezesVerzio(uint verzio)
        {
            try
            {
                return new List<DBEszkozUtvonal>();
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalLekerdezesVerzio", "Hiba az útvonalak lekérdezésekor");
            }
        }

        /// <summary>
        /// EszkozUtvonal útvonalhoz tartozó utvonal csomópontok lekérdezése
        /// </summary>
        /// <param name="utvonal">Útvonal</param>
        /// <returns></returns>
        public DBEszkozUtvonal EszkozUtvonalLekerdezes(DBEszkozUtvonal utvonal)
        {
            try
            {
                _log.Debug("Eszköz útvonal csomópontjainak lekérdezése.");
                // Only links with no veg_datum_ido and only active nodes are read. Ordering by the
                // link id gives the order in which the links were inserted, which the registration
                // and update loops take from the list order.
                string sqlcommand = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.szam, t1.szabvany, t2.sorszam FROM utvonal_csomopont_2 t1 
                        INNER JOIN rel_utvonal_ucs_2 t2 on (t1.id = t2.utvonal_csomopont_id AND t2.veg_datum_ido is null) 
                        INNER JOIN utvonal_2 t3 on (t2.utvonal_id = t3.id) 
                        WHERE ((t1.d = 0) and (t3.id = {0})) ORDER BY t2.id ASC", utvonal.Id);
                DataTable dataTable = _dataProvider.ReadDataTable(sqlcommand);
                // Clears the passed route's node list first, so calling this again replaces the
                // nodes rather than adding duplicates.
                utvonal.OCEszkozUtvonalCsomopont.Clear();
                // Each row becomes a node carrying its Sorszam from the link table, which the
                // update method's comparison relies on.
                foreach (DataRow row in dataTable.Rows)
                {
                    DBEszkozUtvonalCsomopont entity = new DBEszkozUtvonalCsomopont(row);
                    utvonal.OCEszkozUtvonalCsomopont.Add(entity);
                }

                // Returns the same instance that was passed in, now holding the loaded nodes; no
                // copy is made.
                return utvonal;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalLekerdezes", "Hiba az útvonalhoz tartozó csomópontok lekérdezésekor");
            }
        }
    }
}
