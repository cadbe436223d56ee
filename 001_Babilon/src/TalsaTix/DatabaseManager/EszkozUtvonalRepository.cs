/*
 * Stores and reads routes in table utvonal_2, together with their ordered checkpoint links in
 * rel_utvonal_ucs_2. The three write methods follow one pattern. Each opens a transaction only if
 * none is open, runs its SQL and records an event through EsemenyRepository. It then commits, or
 * on any exception rolls back and rethrows through _exceptionHandling. A row counts as live while
 * d is 0. Deletion sets d to a nonzero value instead of removing the row, and the registration
 * check and every read filter on d = 0. EszkozUtvonalLekerdezes loads a route's checkpoints into
 * its collection, and the update method compares those collections.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class EszkozUtvonalRepository : ARepository
    {
        public EszkozUtvonalRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Inserts a new route and its checkpoint links, unless a live route already starts at the
        /// same checkpoint. In that case it returns Error = 1 with a message and writes nothing.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalRegisztracio(DBEszkozUtvonal entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            bool wasOpen = false;
            EntityDBOperationResponse edor = new EntityDBOperationResponse();
            try
            {
                // If the caller already holds an open transaction, this method neither begins,
                // commits nor rolls back. The caller keeps control of the whole unit of work.
                wasOpen = _dataProvider.IsTransactionOpen;
                if (!wasOpen) _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz útvonal regisztráció; név: {0}", entity.Nev);

                // At most one live route may start at a given checkpoint. Deleted routes have d
                // other than 0, so they do not block a new route on their start checkpoint.
                string sqlCheck = string.Format(@"SELECT t1.id FROM utvonal_2 t1 WHERE (t1.start_utvonal_csomopont_id = {0} AND t1.d = 0)", entity.StartUtvonalCsomopontId);
                DataTable dtCheck = _dataProvider.ReadDataTable(sqlCheck);
                if (dtCheck.Rows.Count > 0)
                {
                    // The duplicate case is reported through the response rather than an
                    // exception, so the method still reaches the commit below with nothing
                    // written.
                    edor.Error = 1;
                    edor.Message = "Útvonal regisztráció sikertelen! Ezzel a kezdő ellenörzőponttal már regisztrálva van útvonal!";
                }
                else
                {
                    /// Paraméter lista összeállítása
                    pars.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                    // The name and the note are cut to their first 250 characters; shorter strings
                    // pass unchanged. For example, a 300-character name is stored as its first 250
                    // characters. A null name or note throws here and ends in the rollback path.
                    pars.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                    pars.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                    pars.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));
                    pars.Add(_dataProvider.CreateDataParameter("@par_hatarido", entity.Hatarido));
                    pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                    pars.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    // The id is read back from the last parameter after execution, so this
                    // ReturnValue parameter must stay last in the list.
                    pars.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
    
                    /// SQL összeállítása
                    string sql = string.Format(@"INSERT INTO utvonal_2(nev, megjegyzes, csatolo_id, start_utvonal_csomopont_id, hatarido, datum_ido, d) " +
                        "VALUES  (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_start_ucs_id, @par_hatarido, @par_datum_ido, @par_d) RETURNING id");
                    // RETURNING id supplies the new key, which is parsed from the last parameter
                    // into entity.Id and copied into the response.
                    _dataProvider.ExecuteCommand(sql, pars);
                    // visszaadott típusok
                    entity.Id = int.Parse(pars[pars.Count - 1].Value.ToString());
                    // Válasz beállítása
                    edor.Id = entity.Id;
    
                    // Továbbiak
                    RelUtvonalUtvonalCsomopontRepository relUcsRepo = new RelUtvonalUtvonalCsomopontRepository(_ri);
                    // Each checkpoint in the route's collection gets one link row, holding the new
                    // route id, the checkpoint id and its Sorszam, in collection order.
                    foreach (DBEszkozUtvonalCsomopont ucs in entity.OCEszkozUtvonalCsomopont)
                    {
                        DBRelUtvonalUtvonalCsomopont rel = new DBRelUtvonalUtvonalCsomopont();
                        rel.UtvonalId = entity.Id;
                        rel.UtvonalCsomopontId = ucs.Id;
                        rel.Sorszam = ucs.Sorszam;
                        relUcsRepo.RelUtvonalUtvonalUtvonalCsomopontRegisztracio(rel);
                    }
    
    				/// Esemény regisztrálása
                    EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
                    // The event stores the route's ToStringAll text, passed through CutString with
                    // a limit of 1000, under the new id cast to uint.
                    esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                if (!wasOpen) _dataProvider.Commit();
                return edor;
            }
            catch (Exception exc)
            {
                if (!wasOpen) _dataProvider.Rollback();
                throw _exceptionHandling(exc, "EszkozUtvonalRegisztracio", "Hiba az útvonal regisztrációjakor", pars);
            }
        }

        /// <summary>
        /// Updates the route row and rewrites its checkpoint links only when the set of (Id,
        /// Sorszam) pairs differs from originalEntity. It then logs an event holding both the old
        /// and the new text.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalFrissites(DBEszkozUtvonal originalEntity, DBEszkozUtvonal entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            bool wasOpen = false;
            try
            {
                EntityDBOperationResponse edor = new EntityDBOperationResponse();
                edor.Id = entity.Id;

                wasOpen = _dataProvider.IsTransactionOpen;
                if (!wasOpen) _dataProvider.BeginTransaction(true);

                _log.Info("EszkozUtvonal frissítés; id: {0}", entity.Id);
                pars.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                pars.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                pars.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                pars.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                pars.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));
                pars.Add(_dataProvider.CreateDataParameter("@par_hatarido", entity.Hatarido));

                string sql = string.Format(@"UPDATE utvonal_2 t1 " +
                                            "SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.hatarido = @par_hatarido, t1.csatolo_id = @par_csatolo_id  " +
                                          "WHERE t1.id = @par_id");
                _dataProvider.ExecuteCommand(sql, pars);

                /// változott az út pontjainak sorrendje?
                bool ucsChanged = false;
                // Change test: a different count means changed. Otherwise every original (Id,
                // Sorszam) pair must appear in the new list. For example, original [(5,1),(7,2)]
                // against new [(7,1),(5,2)] counts as changed because (5,1) is not found.
                if (originalEntity.OCEszkozUtvonalCsomopont.Count != entity.OCEszkozUtvonalCsomopont.Count) ucsChanged = true;
                if (!ucsChanged)
                {
                    foreach (DBEszkozUtvonalCsomopont ucs1 in originalEntity.OCEszkozUtvonalCsomopont)
                    {
                        bool foundUcs = false;
                        foreach (DBEszkozUtvonalCsomopont ucs2 in entity.OCEszkozUtvonalCsomopont)
                        {
                            if ((ucs1.Id == ucs2.Id) && (ucs1.Sorszam == ucs2.Sorszam)) { 
                                foundUcs = true; 
                            } 
                        }
                        if (!foundUcs) { ucsChanged = true; break; }
                    }
                }

                // The links are replaced wholesale. All rows for this route are deleted outright,
                // then the new list is inserted in order. This way the link ids follow the new
                // order, which is the order EszkozUtvonalLekerdezes reads back.
                if (ucsChanged)
                {
                    // végleges törlés az összes rekordot
                    _dataProvider.ExecuteCommand($@"DELETE FROM rel_utvonal_ucs_2 t1 WHERE t1.utvonal_id = {entity.Id}");
                    // regisztrálás újra az össszes rekordot
                    RelUtvonalUtvonalCsomopontRepository relUcsRepo = new RelUtvonalUtvonalCsomopontRepository(_ri);
                    foreach (DBEszkozUtvonalCsomopont ucs in entity.OCEszkozUtvonalCsomopont)
                    {
                        DBRelUtvonalUtvonalCsomopont rel = new DBRelUtvonalUtvonalCsomopont();
                        rel.UtvonalId = entity.Id;
                        rel.UtvonalCsomopontId = ucs.Id;
                        rel.Sorszam = ucs.Sorszam;
                        relUcsRepo.RelUtvonalUtvonalUtvonalCsomopontRegisztracio(rel);
                    }
                }

                /// Esemény regisztrálása
                EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
                // originalEntity supplies the before text and entity the after text, each limited
                // through CutString to 1000.
                esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));

                if (!wasOpen) _dataProvider.Commit();
                return edor;
            }
            catch (Exception exc)
            {
                if (!wasOpen) _dataProvider.Rollback();
                throw _exceptionHandling(exc, "EszkozUtvonalFrissites", "Hiba az EszkozUtvonal frissítésekor", pars);
            }
        }

        /// <summary>
        /// Marks the route deleted by setting d, leaving the row and its links in place, then logs
        /// a deletion event.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalTorles(DBEszkozUtvonal entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            bool wasOpen = false;
            try
            {
                EntityDBOperationResponse edor = new EntityDBOperationResponse();
                edor.Id = entity.Id;

                wasOpen = _dataProvider.IsTransactionOpen;
                if (!wasOpen) _dataProvider.BeginTransaction(true);

                _log.Info("EszkozUtvonal törlése; id: {0}", entity.Id);
                pars.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                pars.Add(_dataProvider.CreateDataParameter("@par_start_ucs_id", entity.StartUtvonalCsomopontId));

                // d becomes one more than the highest d among routes with the same start
                // checkpoint. For example, with an active row at 0 and earlier deleted rows at 1
                // and 2, this row gets 3. Each deletion on a start checkpoint therefore gets its
                // own d value.
                string sql = string.Format(@"UPDATE utvonal_2 t1 SET t1.D = (SELECT MAX(t2.d) FROM utvonal_2 t2 WHERE t2.start_utvonal_csomopont_id = @par_start_ucs_id) + 1 WHERE t1.id = @par_id;");
                _dataProvider.ExecuteCommand(sql, pars);

				/// Esemény regisztrálása
                EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
                esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));

                if (!wasOpen) _dataProvider.Commit();
                return edor;
            }
            catch (Exception exc)
            {
                if (!wasOpen) _dataProvider.Rollback();
                throw _exceptionHandling(exc, "EszkozUtvonalTorles", "Hiba az EszkozUtvonal törlésekor", pars);
            }
        }

        /// <summary>
        /// Returns all live routes whose csatolo_id is in the list from
        /// _felhasznalo.GetCsatoloIdList() and whose start checkpoint is live, keyed by route id.
        /// </summary>
        public ObservableDictionary<int, DBEszkozUtvonal> EszkozUtvonalOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBEszkozUtvonal> eszkozUtvonalok = new ObservableDictionary<int, DBEszkozUtvonal>();

                _log.Debug("Eszköz útvonalak lekérdezése.");
                // The inner join to csatolo also drops routes whose csatolo_id has no matching
                // csatolo row. The id list is placed verbatim inside IN (...), so it must already
                // be a comma-separated list.
                string sql = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido "
                                        + "FROM utvonal_2 t1 "
                                        + "INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) " 
                                        + "INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  " 
                                        + "WHERE ((t1.d = 0) AND t1.csatolo_id in ({0}) AND (t3.d = 0)) " 
                                        + "ORDER BY t1.id ASC", _felhasznalo.GetCsatoloIdList());

                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow row in dt.Rows)
                {
                    DBEszkozUtvonal tsz = new DBEszkozUtvonal(row);

                    eszkozUtvonalok.Add(tsz.Id, tsz);
                }

                return eszkozUtvonalok;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozUtvonalOsszesLekerdezes", "Hiba az eszköz útvonal lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the live route with this id within the user's csatolo list, or null when no row
        /// matches.
        /// </summary>
        public DBEszkozUtvonal EszkozUtvonalLekerdezesIdAlapjan(int utvonalId)
        {
            try
            {
                _log.Debug("Eszköz útvonal lekérdezése.");

                DBEszkozUtvonal tsz = null;

                string sql = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido "
                                        + "FROM utvonal_2 t1 "
                                        + "INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  "
                                        + "WHERE ((t1.id = {0}) AND (t1.d = 0) AND t1.csatolo_id in ({1}) AND (t3.d = 0)) "
                                        + "ORDER BY t1.id ASC", utvonalId, _felhasznalo.GetCsatoloIdList());

                DataTable dt = _dataProvider.ReadDataTable(sql);
                // Any row count other than exactly one yields null.
                if (dt.Rows.Count == 1)
                {
                    tsz = new DBEszkozUtvonal(dt.Rows[0]);
                }

                return tsz;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozUtvonalLekerdezesIdAlapjan", "Hiba az eszköz útvonal lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Finds the live route starting at the given checkpoint, without the user's csatolo
        /// filter. It returns null when none is found and also when more than one live row matches.
        /// </summary>
        public DBEszkozUtvonal EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan(int utvonalCsomopontId)
        {
            try
            {
                _log.Debug("EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan");

                DBEszkozUtvonal tsz = null;

                string sql = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.start_utvonal_csomopont_id, t3.nev as start_utvonal_csomopont_nev, t1.hatarido "
                                        + "FROM utvonal_2 t1 "
                                        + "INNER JOIN utvonal_csomopont_2 t3 ON (t1.start_utvonal_csomopont_id = t3.id)  "
                                        + "WHERE ((t1.start_utvonal_csomopont_id = {0}) AND (t1.d = 0) AND (t3.d = 0)) "
                                        + "ORDER BY t1.id ASC", utvonalCsomopontId);


                DataTable dt = _dataProvider.ReadDataTable(sql);
                if (dt.Rows.Count == 1)
                {
                    tsz = new DBEszkozUtvonal(dt.Rows[0]);
                }

                return tsz;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan", "Hiba az eszköz útvonal lekérdezésekor", null);
            }
        }

        public List<DBEszkozUtvonal> EszkozUtvonalLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBEszkozUtvonal> eszkozutvonalok = new List<DBEszkozUtvonal>();

                return eszkozutvonalok;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozUtvonalLekerdezesVerzio", "Hiba az útvonalak lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Fills the given route's checkpoint collection from its link rows and returns the same
        /// object, not a copy.
        /// </summary>
        public DBEszkozUtvonal EszkozUtvonalLekerdezes(DBEszkozUtvonal utvonal)
        {
            try
            {
                _log.Debug("Eszköz útvonal csomópontjainak lekérdezése.");
                // Only links with veg_datum_ido null and live checkpoints are read. They are
                // ordered by link id, so the order is the order the links were inserted, while
                // each node keeps its own sorszam value.
                string sql = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.szam, t1.szabvany, t2.sorszam " +
                                            "FROM utvonal_csomopont_2 t1 " +
                                            " INNER JOIN rel_utvonal_ucs_2 t2 on (t1.id = t2.utvonal_csomopont_id AND t2.veg_datum_ido is null) " +
                                            " INNER JOIN utvonal_2 t3 on (t2.utvonal_id = t3.id) " +
                                      "WHERE ((t1.d = 0) and (t3.id = {0})) " +
                                      "ORDER BY t2.id ASC", utvonal.Id);

                DataTable dt = _dataProvider.ReadDataTable(sql);
                // The collection is cleared first, so repeated calls do not duplicate nodes, and
                // an empty result leaves the route with no checkpoints.
                utvonal.OCEszkozUtvonalCsomopont.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    DBEszkozUtvonalCsomopont ucs = new DBEszkozUtvonalCsomopont(row);
                    utvonal.OCEszkozUtvonalCsomopont.Add(ucs);
                }

                return utvonal;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EszkozUtvonalLekerdezes", "Hiba az útvonalhoz tartozó csomópontok lekérdezésekor", null);
            }
        }
    }
}
