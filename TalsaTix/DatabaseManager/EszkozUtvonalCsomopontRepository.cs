/*
 * Manages route node rows in the utvonal_csomopont_2 table. Each one is tied to a csatolo id and
 * identified by a card number (szam) and a card standard (szabvany). The three write methods share
 * one pattern: they join an open transaction or start their own, run their statement, record an
 * event through an EsemenyRepository built from the same repository info, and only then commit. A
 * failure anywhere rolls back the transaction, but only if this method opened it. Deletion is
 * soft: d = 0 marks a live row, and every read filters on it. The list queries are also limited to
 * the csatolo ids returned by _felhasznalo.GetCsatoloIdList().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    public class EszkozUtvonalCsomopontRepository : ARepository
    {
        public EszkozUtvonalCsomopontRepository(IRepositoryInfo ri) : base(ri) { }

        #region EszkozUtvonalCsomopontRegisztracio
        /// <summary>
        /// Inserts a new node and lets the database assign its id. That id is written back into the
        /// entity and the response before the creation event is logged.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalCsomopontRegisztracio(DBEszkozUtvonalCsomopont entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // Remembers whether a transaction was already open before this call. When it was, this
            // method neither begins, commits nor rolls back, so the caller's transaction stays in
            // control.
            Boolean trans = false;
            
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();

                trans = _dataProvider.IsTransactionOpen;
                if (!trans)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz útvonal csomópont regisztráció; név: {0}", entity.Nev);
                
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                // Both name and comment are clipped to 250 characters here. For example, a
                // 400-character comment is stored as its first 250 characters.
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szam", entity.Szam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szabvany", entity.Szabvany));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // New nodes always start live, with d set to 0.
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                
                // The ReturnValue parameter receives the id produced by RETURNING id. It must stay
                // the last entry in the list, because the id is read from parameters[Count - 1]
                // after the command runs.
                parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                string cmd = string.Format(@"INSERT INTO utvonal_csomopont_2(nev, megjegyzes, csatolo_id, szam, szabvany, datum_ido, d) " +
                                            @" VALUES  (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_szam, @par_szabvany, @par_datum_ido, @par_d) " +
                                            @" RETURNING id");

                _dataProvider.ExecuteCommand(cmd, parameters);

                // The returned value is parsed through its string form into an Int32 and becomes
                // the entity's id. Because the event below uses this id, this step has to come
                // before it.
                entity.Id = Int32.Parse(parameters[parameters.Count - 1].Value.ToString());

                response.Id = entity.Id;

                // esemeny rögzítése
                EsemenyRepository esemenyrepo = new EsemenyRepository(this._ri);
                // The event stores the entity's full text form, limited through CutString to 1000,
                // as its first text. It is written before the commit, so a failing event
                // registration reaches the catch and rolls back the insert when this method owns
                // the transaction.
                esemenyrepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalCsomopontFelvetel, "", (UInt32)entity.Id, 
                    CutString(entity.ToStringAll(), 1000), "", 0u));

                if (!trans)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception e)
            {
                if (!trans)
                    _dataProvider.Rollback();

                throw _exceptionHandling(e, "EszkozUtvonalCsomopontRegisztracio", "Hiba az útvonal csomópont regisztrációjakor", parameters);
            }
        }
        #endregion

        #region EszkozUtvonalCsomopontFrissites
        /// <summary>
        /// Updates name, comment, csatolo id, card number and card standard of the row with
        /// entity.Id. originalEntity is used only to give the event its before text, and entity
        /// supplies the after text.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalCsomopontFrissites(DBEszkozUtvonalCsomopont originalEntity, DBEszkozUtvonalCsomopont entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            Boolean trans = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;

                trans = _dataProvider.IsTransactionOpen;
                if (!trans)
                    _dataProvider.BeginTransaction(true);

                _log.Info("EszkozUtvonalCsomopont frissítés; id: {0}", entity.Id);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                // Both text columns are clipped to 250 characters, the same limits used at
                // registration. The d and datum_ido columns are left unchanged.
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.CsatoloId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szam", entity.Szam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szabvany", entity.Szabvany));

                string cmd = string.Format(@"UPDATE utvonal_csomopont_2 t1 SET t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, " +
                                            @" t1.csatolo_id = @par_csatolo_id, t1.szam = @par_szam, " +
                                            @" t1.szabvany = @par_szabvany WHERE t1.id = @par_id");

                _dataProvider.ExecuteCommand(cmd, parameters);
                
                // esemeny rögzítése
                EsemenyRepository esemenyrepo = new EsemenyRepository(this._ri);
                esemenyrepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalCsomopontFrissites, "", (UInt32)entity.Id,
                    CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0u));

                if (!trans)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception e)
            {
                if (!trans)
                    _dataProvider.Rollback();

                throw _exceptionHandling(e, "EszkozUtvonalCsomopontFrissites", "Hiba az EszkozUtvonalCsomopont frissítésekor", parameters);
            }
        }
        #endregion

        #region EszkozUtvonalCsomopontTorles
        /// <summary>
        /// Soft-deletes a node by giving its d column a positive value instead of removing the row.
        /// The card number and standard are passed only so the new d can be computed.
        /// </summary>
        public EntityDBOperationResponse EszkozUtvonalCsomopontTorles(DBEszkozUtvonalCsomopont entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            Boolean trans = false;

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;

                trans = _dataProvider.IsTransactionOpen;
                if (!trans)
                    _dataProvider.BeginTransaction(true);

                _log.Info("EszkozUtvonalCsomopont törlése; id: {0}", entity.Id);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szam", entity.Szam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_szabvany", entity.Szabvany));

                // The new d is one more than the highest d among all rows with the same card
                // number and standard, this row included. Example: the live row has d = 0 and two
                // earlier deleted rows for that card have d = 1 and d = 2, so this row gets d = 3.
                // With no other rows, it gets 0 + 1 = 1. This keeps the live row for a card
                // distinct from the deleted ones, which the card lookup relies on.
                string cmd = string.Format(@"UPDATE utvonal_csomopont_2 t1 SET t1.D = (SELECT MAX(t2.d) FROM utvonal_csomopont_2 t2 " +
                                            @" WHERE (t2.szam = @par_szam AND t2.szabvany = @par_szabvany )) + 1 WHERE t1.id = @par_id;");

                _dataProvider.ExecuteCommand(cmd, parameters);
                
                // esemeny rögzítése
                EsemenyRepository esemenyrepo = new EsemenyRepository(this._ri);
                // The deletion event stores the deleted entity's text as its first text and leaves
                // the second empty, the same layout as the creation event.
                esemenyrepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozUtvonalCsomopontTorles, "", (UInt32)entity.Id,
                    CutString(entity.ToStringAll(), 1000), "", 0u));

                if (!trans)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception e)
            {
                if (!trans)
                    _dataProvider.Rollback();

                throw _exceptionHandling(e, "EszkozUtvonalCsomopontTorles", "Hiba az EszkozUtvonalCsomopont törlésekor", parameters);
            }
        }                
        #endregion

        #region EszkozUtvonalCsomopontOsszesLekerdezes
        /// <summary>
        /// Returns all live nodes whose csatolo id is in the current user's list, keyed by id in
        /// ascending order. The inner join also drops nodes whose csatolo row does not exist.
        /// </summary>
        public ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> EszkozUtvonalCsomopontOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> ret = new ObservableDictionary<Int32, DBEszkozUtvonalCsomopont>();

                _log.Debug("Eszköz útvonal csomópontok lekérdezése.");

                string cmd = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.szam, " +
                                            @" t1.szabvany FROM utvonal_csomopont_2 t1 INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) " +
                                            @"  WHERE ((t1.d = 0) and t1.csatolo_id IN ({0})) ORDER BY t1.id ASC", _felhasznalo.GetCsatoloIdList());

                DataTable dataTable = _dataProvider.ReadDataTable(cmd);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBEszkozUtvonalCsomopont uEsHomersekletMeres = new DBEszkozUtvonalCsomopont(row);
                    ret.Add(uEsHomersekletMeres.Id, uEsHomersekletMeres);
                }

                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalCsomopontOsszesLekerdezes", "Hiba az eszköz útvonal csomópontok lekérdezésekor");
            }
        }

        /// <summary>
        /// Like the full list, but it leaves out any node that is the start node of a live route.
        /// </summary>
        public ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> EszkozUtvonalCsomopontOsszesNemStartLekerdezes()
        {
            try
            {
                ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> ret = new ObservableDictionary<Int32, DBEszkozUtvonalCsomopont>();

                _log.Debug("Eszköz útvonal nem start csomópontok lekérdezése.");

                string cmd = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.szam, " +
                                            @" t1.szabvany FROM utvonal_csomopont_2 t1 INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) " +
                                            @" LEFT JOIN utvonal_2 t3 ON (t1.id = t3.start_utvonal_csomopont_id AND t3.d = 0) " +
                                            @"  WHERE ((t1.d = 0) AND (t3.id IS NULL) AND t1.csatolo_id IN ({0})) ORDER BY t1.id ASC", _felhasznalo.GetCsatoloIdList());

                DataTable dataTable = _dataProvider.ReadDataTable(cmd);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBEszkozUtvonalCsomopont uEsHomersekletMeres = new DBEszkozUtvonalCsomopont(row);
                    ret.Add(uEsHomersekletMeres.Id, uEsHomersekletMeres);
                }

                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalCsomopontOsszesNemStartLekerdezes", "Hiba az EszkozUtvonalCsomopontOsszesNemStartLekerdezes eljárásban");
            }
        }

        /// <summary>
        /// Returns live nodes not currently assigned to any live route, restricted to the user's
        /// csatolo ids. Unlike the other two lists, it does not join the csatolo table.
        /// </summary>
        public ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> EszkozUtvonalCsomopontOsszesSzabadLekerdezes()
        {
            try
            {
                ObservableDictionary<Int32, DBEszkozUtvonalCsomopont> ret = new ObservableDictionary<Int32, DBEszkozUtvonalCsomopont>();

                _log.Debug("Eszköz útvonal szabad csomópontok lekérdezése.");

                string cmd = string.Format(@"SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t1.szam, " +
                                            @" t1.szabvany FROM utvonal_csomopont_2 t1 " +
                                            @" WHERE ((t1.d = 0) AND (t1.id NOT IN " +
                                            @" (SELECT DISTINCT t2.utvonal_csomopont_id FROM rel_utvonal_ucs_2 t2 " +
                                            @"  INNER JOIN utvonal_2 t3 ON (t2.utvonal_id = t3.id) WHERE t2.veg_datum_ido is null AND t3.d = 0)) " +
                                             @"AND t1.csatolo_id IN ({0}))  ORDER BY t1.id ASC", _felhasznalo.GetCsatoloIdList());

                DataTable dataTable = _dataProvider.ReadDataTable(cmd);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBEszkozUtvonalCsomopont uEsHomersekletMeres = new DBEszkozUtvonalCsomopont(row);
                    ret.Add(uEsHomersekletMeres.Id, uEsHomersekletMeres);
                }

                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalCsomopontOsszesSzabadLekerdezes", "Hiba az EszkozUtvonalCsomopontOsszesSzabadLekerdezes eljárásban");
            }
        }
        #endregion

        #region EszkozUtvonalCsomopontLekerdezesKartyaSzamAlapjan
        /// <summary>
        /// Finds the live node registered for one card number and card standard. Only id and name
        /// are loaded into the result, and every other property keeps the default set by the
        /// parameterless constructor.
        /// </summary>
        public DBEszkozUtvonalCsomopont EszkozUtvonalCsomopontLekerdezesKartyaSzamAlapjan(Int64 kartyaszam, Int16 kartyaSzabvany)
        {
            try
            {
                DBEszkozUtvonalCsomopont ret = null;

                _log.Info("EszkozUtvonalCsomopontLekerdezesKartyaSzamAlapjan. Kártyaszám: {0}, Kártya szabvány: {1}", kartyaszam, kartyaSzabvany);

                string cmd = string.Format(@"SELECT t1.id, t1.nev FROM utvonal_csomopont_2 t1 " +
                                           @"  WHERE (t1.szam = {0} and t1.szabvany = {1} and t1.d = 0)", kartyaszam, kartyaSzabvany);

                DataTable dataTable = _dataProvider.ReadDataTable(cmd);
                // The result stays null unless exactly one live row matches, so both no match and
                // several matches return null to the caller.
                if (dataTable.Rows.Count == 1)
                {
                    ret = new DBEszkozUtvonalCsomopont();
                    ret.SetIdFromRow(dataTable.Rows[0]);
                    ret.SetNevFromRow(dataTable.Rows[0]);
                }
                
                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozUtvonalCsomopontLekerdezesKartyaSzamAlapjan", "Hiba a kártyához tartozó útvonal csomópont lekérdezésekor");
            }
        }

        #endregion
    }
}
