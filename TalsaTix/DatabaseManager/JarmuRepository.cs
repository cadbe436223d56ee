/*
 * Writes and reads jarmu records and their links to an eszkoz, to vendeg entries, and to the
 * Gyartmany, Tipus, Ceg and csatolo rows. The write methods (JarmuRegisztracio, JarmuFrissites,
 * JarmuTorles) share one pattern: check the user's right with _checkJog, join the caller's
 * transaction or open their own, run the SQL, log an Esemeny, then commit. On an exception they
 * roll back only a transaction they opened themselves. JarmuFrissites compares the old and new
 * entity to close or open link rows, so it needs originalEntity filled by JarmuEszkozLezerdezes
 * and JarmuSzemelyLekerdezes first. The list queries limit jarmu rows to the user's csatolo ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;


namespace TalsaTix.DatabaseManager
{
    public class JarmuRepository : ARepository
    {
        public JarmuRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Creates a jarmu in the database, together with any new Gyartmany or Tipus it names and
        /// its eszkoz and vendeg links. The result comes from the ERROR column of sp_i_jarmu. On
        /// success the new id is written back into entity.Id and eRes.Id. Error 1000 means the user
        /// lacks the JARMU right, and nothing is written in that case.
        /// </summary>
        public EntityDBOperationResponse JarmuRegisztracio(DBJarmu entity)
        {
            // parList is declared outside the try so the catch can pass the parameters in use at
            // failure time to _exceptionHandling.
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            // Remembers whether a transaction was already open before this call. If it was, the
            // caller owns it, and this method neither commits nor rolls back.
            bool isTransactionOpenModositas = false;
            try
            {
                EntityDBOperationResponse eRes = new EntityDBOperationResponse();
                // The right is checked before any transaction is opened, so a denied call returns
                // early without touching the database.
                if (!_checkJog(DBProgramFunkcio.JARMU.Id))
                {
                    eRes.Error = 1000;
                    eRes.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return eRes;
                }
                isTransactionOpenModositas = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpenModositas)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Jármű regisztráció: {0}", entity.ToStringAll());
                // A Gyartmany with Id 0 and a non-empty Nev is treated as new and inserted first.
                // If Id is 0 and Nev is empty, nothing is inserted, and 0 goes to the stored
                // procedure as @par_gyartmany_id.
                if (entity.Gyartmany.Id == 0 && !string.IsNullOrEmpty(entity.Gyartmany.Nev))
                {
                    _log.Info("Jármű gyártmány regisztráció: {0}", entity.Gyartmany.ToStringAll());

                    // Nev is cut to at most 32 characters, so a 40-character name is stored as its
                    // first 32. A shorter name is passed whole, because Math.Min picks its own
                    // length.
                    parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Gyartmany.Nev.Substring(0, Math.Min(entity.Gyartmany.Nev.Length, 32))));
                    parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    string query = string.Format("insert into jarmu_gyartmany(nev) values (@par_nev) returning id");
                    _dataProvider.ExecuteCommand(query, parList);


                    // The new id comes back through the ReturnValue parameter, which is the last
                    // one in the list. parList is then cleared so the next statement starts with
                    // an empty list.
                    entity.Gyartmany.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                    parList.Clear();
                }

                // This must run after the Gyartmany insert. A new Tipus takes Gyartmany.Id as its
                // parent, which at this point may be the id that was just created.
                if (entity.Tipus.Id == 0 && !string.IsNullOrEmpty(entity.Tipus.Nev))
                {
                    entity.Tipus.GyartmanyId = entity.Gyartmany.Id;
                    _log.Info("Jármű tipus regisztráció: {0}", entity.Tipus.ToStringAll());

                    parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Tipus.Nev.Substring(0, Math.Min(entity.Tipus.Nev.Length, 32))));
                    parList.Add(_dataProvider.CreateDataParameter("@par_jarmu_gyartmany_id", entity.Tipus.GyartmanyId));
                    parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    string query = string.Format("insert into jarmu_tipus(nev, jarmu_gyartmany_id) values (@par_nev, @par_jarmu_gyartmany_id) returning id");
                    _dataProvider.ExecuteCommand(query, parList);


                    entity.Tipus.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                    parList.Clear();
                }

                // One timestamp is taken here and used both as @par_datum_ido and later as
                // RogzitettKilometeroraDT. This keeps the in-memory entity equal to what the
                // stored procedure received.
                DateTime manualNowDT = DateTimeServer.Instance.DTNow;

                parList.Add(_dataProvider.CreateDataParameter("@par_csatolo", entity.Csatolo.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_rendszam", entity.Rendszam));
                // Megjegyzes must not be null, because its Length is read. It is cut to 250
                // characters.
                parList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parList.Add(_dataProvider.CreateDataParameter("@par_ossztomeg", entity.Ossztomeg));
                parList.Add(_dataProvider.CreateDataParameter("@par_sajat_tomeg", entity.SajatTomeg));
                parList.Add(_dataProvider.CreateDataParameter("@par_uzemanyag_norma", entity.UzemanyagNorma));
                parList.Add(_dataProvider.CreateDataParameter("@par_rogzitett_kilometerora", entity.RogzitettKilometerora));
                parList.Add(_dataProvider.CreateDataParameter("@par_gyartmany_id", entity.Gyartmany.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_tipus_id", entity.Tipus.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_ceg_id", entity.Ceg.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_csatolmany", System.DBNull.Value));
                parList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", manualNowDT));

                DataTable dtRes = _dataProvider.ReadDataTable("sp_i_jarmu", parList, CommandType.StoredProcedure);

                // Only the first row of the result is read. ERROR 0 means success, and 1 is
                // reported as a duplicate Rendszam. For any other value, Error is set but Message
                // keeps its default.
                int error = int.Parse(dtRes.Rows[0]["ERROR"].ToString());
                eRes.Error = error;
                if (error == 0)
                {
                    eRes.Message = "Jármű regisztráció sikeres!";
                    entity.Id = int.Parse(dtRes.Rows[0]["ID"].ToString());
                    eRes.Id = entity.Id;

                    entity.RogzitettKilometeroraDT = manualNowDT;

                    // An EszkozId of 0 means no eszkoz, so no link row is written. Otherwise an
                    // open link starting now is inserted, with no veg_datum_ido.
                    if (entity.EszkozId != 0)
                    {
                        List<IDbDataParameter> parList1 = new List<IDbDataParameter>();
                        parList1.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.EszkozId));
                        parList1.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));
                        parList1.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                        string query1 = string.Format("insert into rel_eszkoz_jarmu(eszkoz_id, jarmu_id, kezdo_datum_ido) values (@par_eszkoz_id, @par_jarmu_id, @par_datum_ido)");
                        _dataProvider.ExecuteCommand(query1, parList1);
                    }

                    // Each vendeg in ODVendeg gets its own open rel_vendeg_jarmu row. An empty
                    // dictionary writes none.
                    foreach (DBVendeg v in entity.ODVendeg.Values)
                    {
                        List<IDbDataParameter> parList1 = new List<IDbDataParameter>();
                        parList1.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", v.Id));
                        parList1.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));
                        parList1.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                        string query1 = string.Format("insert into rel_vendeg_jarmu(vendeg_id, jarmu_id, kezdo_datum_ido) values (@par_vendeg_id, @par_jarmu_id, @par_datum_ido)");
                        _dataProvider.ExecuteCommand(query1, parList1);
                    }

                    // The event stores the entity text, cut to 1000 characters by CutString. The
                    // id is cast to uint for DBEsemeny.
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.JarmuFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));

                }
                else if (error == 1)
                    eRes.Message = "Jármű létrehozása sikertelen! Ilyen rendszámmal már szerepel jármű az adatbázisban!";

                // The commit runs for every ERROR value that did not throw. A Gyartmany or Tipus
                // inserted above therefore stays even when the jarmu itself was refused with error
                // 1.
                if (!isTransactionOpenModositas)
                    _dataProvider.Commit();
                return eRes;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpenModositas)
                    _dataProvider.Rollback();
                // The exception is wrapped by _exceptionHandling and rethrown, so callers never
                // receive an eRes for a failure.
                throw _exceptionHandling(ex, "JarmuRegisztracio", "Hiba a jármű regisztrációjakor", parList);
            }

        }
        /// <summary>
        /// Returns true only if the user's group lists the function id and its Jog flag is set. If
        /// the id is missing from FunctionList, the result is false.
        /// </summary>
        private bool _checkJog(int funkcio)
        {
            bool retval = false;
            if (_felhasznalo.FelhasznaloCsoport.FunctionList.ContainsKey(funkcio))
                retval = _felhasznalo.FelhasznaloCsoport.FunctionList[funkcio].Jog;

            return retval;
        }
        /// <summary>
        /// Updates a jarmu through SP_U_JARMU, then brings the eszkoz and vendeg link rows in line
        /// with entity by comparing it against originalEntity. originalEntity must hold the state
        /// as loaded, including EszkozRelDatumIdo, because the old eszkoz link is found by its
        /// start time.
        /// </summary>
        public EntityDBOperationResponse JarmuFrissites(DBJarmu originalEntity, DBJarmu entity)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            bool isTransactionOpenModositas = false;
            try
            {

                EntityDBOperationResponse eRes = new EntityDBOperationResponse();
                // Id is set before the right check, so even a denied response carries the jarmu
                // id.
                eRes.Id = entity.Id;
                if (!_checkJog(DBProgramFunkcio.JARMU.Id))
                {
                    eRes.Error = 1000;
                    eRes.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return eRes;
                }

                isTransactionOpenModositas = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpenModositas)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Jármű frissítés: {0}", entity.ToStringAll());

                // Same new-Gyartmany and new-Tipus handling as in JarmuRegisztracio. The order
                // matters for the same reason: the Tipus takes the Gyartmany id.
                if (entity.Gyartmany.Id == 0 && !string.IsNullOrEmpty(entity.Gyartmany.Nev))
                {
                    _log.Info("Jármű gyártmány regisztráció: {0}", entity.Gyartmany.ToStringAll());

                    parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Gyartmany.Nev.Substring(0, Math.Min(entity.Gyartmany.Nev.Length, 32))));
                    parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    string query = string.Format("insert into jarmu_gyartmany(nev) values (@par_nev) returning id");
                    _dataProvider.ExecuteCommand(query, parList);


                    entity.Gyartmany.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                    parList.Clear();
                }

                if (entity.Tipus.Id == 0 && !string.IsNullOrEmpty(entity.Tipus.Nev))
                {
                    entity.Tipus.GyartmanyId = entity.Gyartmany.Id;
                    _log.Info("Jármű tipus regisztráció: {0}", entity.Tipus.ToStringAll());

                    parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Tipus.Nev.Substring(0, Math.Min(entity.Tipus.Nev.Length, 32))));
                    parList.Add(_dataProvider.CreateDataParameter("@par_jarmu_gyartmany_id", entity.Tipus.GyartmanyId));
                    parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    string query = string.Format("insert into jarmu_tipus(nev, jarmu_gyartmany_id) values (@par_nev, @par_jarmu_gyartmany_id) returning id");
                    _dataProvider.ExecuteCommand(query, parList);


                    entity.Tipus.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                    parList.Clear();
                }

                // This timestamp goes to the procedure as @par_rogzitett_kilometerora_dt and is
                // copied back to the entity further down.
                DateTime manualNowDT = DateTimeServer.Instance.DTNow;

                parList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_csatolo", entity.Csatolo.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_rendszam", entity.Rendszam));
                parList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 250))));
                parList.Add(_dataProvider.CreateDataParameter("@par_ossztomeg", entity.Ossztomeg));
                parList.Add(_dataProvider.CreateDataParameter("@par_sajat_tomeg", entity.SajatTomeg));
                parList.Add(_dataProvider.CreateDataParameter("@par_uzemanyag_norma", entity.UzemanyagNorma));
                parList.Add(_dataProvider.CreateDataParameter("@par_rogzitett_kilometerora", entity.RogzitettKilometerora));
                parList.Add(_dataProvider.CreateDataParameter("@par_rogzitett_kilometerora_dt", manualNowDT));
                parList.Add(_dataProvider.CreateDataParameter("@par_gyartmany_id", entity.Gyartmany.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_tipus_id", entity.Tipus.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_ceg_id", entity.Ceg.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_csatolmany", System.DBNull.Value));

                DataTable dtRes = _dataProvider.ReadDataTable("SP_U_JARMU", parList, CommandType.StoredProcedure);

                int error = int.Parse(dtRes.Rows[0]["ERROR"].ToString());
                eRes.Error = error;
                if (error == 0)
                {
                    // Link rows are changed only when the eszkoz actually differs. With equal ids,
                    // the existing open link is left as it is.
                    if (originalEntity.EszkozId != entity.EszkozId)
                    {
                        // The old link is closed by setting veg_datum_ido. It is matched on
                        // eszkoz, jarmu and its exact kezdo_datum_ido, so a wrong
                        // EszkozRelDatumIdo matches no row and leaves the old link open.
                        if (originalEntity.EszkozId != 0)
                        {
                            List<IDbDataParameter> parList1 = new List<IDbDataParameter>();
                            parList1.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", DateTimeServer.Instance.DTNow));
                            parList1.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", originalEntity.EszkozId));
                            parList1.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", originalEntity.Id));
                            parList1.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", originalEntity.EszkozRelDatumIdo));
                            string query1 = string.Format("update rel_eszkoz_jarmu t1 set t1.veg_datum_ido = @par_veg_datum_ido WHERE t1.eszkoz_id = @par_eszkoz_id and t1.jarmu_id = @par_jarmu_id and t1.kezdo_datum_ido = @par_kezdo_datum_ido");
                            _dataProvider.ExecuteCommand(query1, parList1);
                        }

                        // A new link is inserted whenever the id changed. When the new EszkozId is
                        // 0, a row with eszkoz_id 0 is written. JarmuEszkozLekerdezesIdoszak
                        // filters such rows out with eszkoz_id <> 0.
                        List<IDbDataParameter> parList3 = new List<IDbDataParameter>();
                        parList3.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.EszkozId));
                        parList3.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));
                        parList3.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                        string query2 = string.Format("insert into rel_eszkoz_jarmu(eszkoz_id, jarmu_id, kezdo_datum_ido) values (@par_eszkoz_id, @par_jarmu_id, @par_datum_ido)");
                        _dataProvider.ExecuteCommand(query2, parList3);
                    }
                    //rel_vendeg_jarmu
                    foreach (DBVendeg v in originalEntity.ODVendeg.Values)
                    {
                        // Vendeg entries in the old set but missing from the new one get their
                        // open links closed. Example: old {3, 5} and new {5, 7} closes 3, inserts
                        // 7 in the next loop, and leaves 5 untouched.
                        if (!entity.ODVendeg.ContainsKey(v.Id))
                        {
                            List<IDbDataParameter> parList1 = new List<IDbDataParameter>();
                            parList1.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", DateTimeServer.Instance.DTNow));
                            parList1.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", v.Id));
                            parList1.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", originalEntity.Id));
                            // Only rows with veg_datum_ido null are closed, so earlier closed
                            // periods for the same pair keep their end time.
                            string query3 = string.Format("UPDATE rel_vendeg_jarmu t1 set t1.veg_datum_ido = @par_veg_datum_ido WHERE t1.vendeg_id = @par_vendeg_id and t1.jarmu_id = @par_jarmu_id and t1.veg_datum_ido is null ");
                            _dataProvider.ExecuteCommand(query3, parList1);
                        }
                    }
                    foreach (DBVendeg v in entity.ODVendeg.Values)
                    {
                        // Vendeg entries that are new in entity get a fresh open link starting
                        // now.
                        if (!originalEntity.ODVendeg.ContainsKey(v.Id))
                        {
                            List<IDbDataParameter> parList2 = new List<IDbDataParameter>();
                            parList2.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", v.Id));
                            parList2.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));
                            parList2.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                            string query4 = string.Format("INSERT INTO rel_vendeg_jarmu(vendeg_id, jarmu_id, kezdo_datum_ido) VALUES (@par_vendeg_id, @par_jarmu_id, @par_datum_ido)");
                            _dataProvider.ExecuteCommand(query4, parList2);
                        }
                    }


                    eRes.Message = "Jarmű frissítése sikeres!";

                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.JarmuFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(),1000), 0u));
                }
                else if (error == 1)
                    eRes.Message = "Jármű frissítése sikertelen! Ilyen rendszámmal már szerepel jármű az adatbázisban!";

                // The stored timestamp is copied to the entity here, outside the error check, so
                // it is set for every ERROR value that did not throw.
                entity.RogzitettKilometeroraDT = manualNowDT;

                if (!isTransactionOpenModositas)
                    _dataProvider.Commit();
                return eRes;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpenModositas)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "JarmuFrissites", "Hiba a jármű frissítésekor", parList);
            }
        }

        /// <summary>
        /// Marks a jarmu as deleted by setting its d column to 1 instead of removing the row.
        /// JarmuOsszesLekerdezes only returns rows with d = 0, so the jarmu disappears from that
        /// list. JarmuLekerdezesVerzio still returns it, flagged through SetIsDeletedFromRow. Link
        /// rows are not touched here.
        /// </summary>
        public EntityDBOperationResponse JarmuTorles(DBJarmu entity)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();

            bool isTransactionOpenModositas = false;
            try
            {
                EntityDBOperationResponse eRes = new EntityDBOperationResponse();
                eRes.Id = entity.Id;
                if (!_checkJog(DBProgramFunkcio.JARMU.Id))
                {
                    eRes.Error = 1000;
                    eRes.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return eRes;
                }

                isTransactionOpenModositas = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpenModositas)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Jármű törlése: {0}", entity.ToStringAll());

                parList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                string query = string.Format("UPDATE jarmu t1 SET t1.d = 1 where t1.id = @par_id");
                // The number of affected rows is not checked. An id with no row still logs the
                // event and returns Error 0.
                _dataProvider.ExecuteCommand(query, parList);

                // The deletion event holds the entity text cut to 1000 characters, with an empty
                // second text.
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.JarmuTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));

                if (!isTransactionOpenModositas)
                    _dataProvider.Commit();
                return eRes;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpenModositas)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "JarmuTorles", "Hiba a Jármű törlésekor", parList);
            }
        }
        /// <summary>
        /// csak azokat a jarmuveket adja vissza amik a felhasznalo csatolojához vannak rendelve
        /// </summary>
        public ObservableDictionary<int, DBJarmu> JarmuOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBJarmu> jl = new ObservableDictionary<int, DBJarmu>();
                _log.Debug("Járművek lekérdezése");

                // The csatolo id list is placed into the SQL text through {0}, while the other
                // values are bound as parameters. Because all joins are inner joins, a jarmu
                // without a matching Gyartmany, Tipus, csatolo or Ceg row is left out.
                string query = string.Format("SELECT t1.id, t1.csatolo_id, t1.rendszam, t1.megjegyzes, t1.ossztomeg,"+ 
                    " t1.sajat_tomeg, t1.uzemanyag_norma, t1.rogzitett_kilometerora,"+
                    "  t1.rogzitett_kilometerora_dt, t1.tipus_id, t1.gyartmany_id, t2.nev as gyartmany_nev, t3.nev as tipus_nev, t4.nev as csatolo_nev, t1.ceg_id, t5.nev as ceg_nev " +
                    "FROM jarmu t1 inner join jarmu_gyartmany t2 on (t1.gyartmany_id = t2.id)  "+
                    "inner join jarmu_tipus t3 on (t1.tipus_id = t3.id)  inner join csatolo t4 on (t1.csatolo_id = t4.id) "+
                    " inner join ceg t5 on (t1.ceg_id = t5.id) " +
                    " WHERE (t1.d = 0 and t1.csatolo_id in ({0})) ORDER BY t1.id asc", _felhasznalo.GetCsatoloIdList());

                // This overload is called without parameters, because nothing in this query is
                // bound.
                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBJarmu j = new DBJarmu(dr);
                    // Rows are keyed by jarmu id and arrive in ascending id order.
                    jl.Add(j.Id, j);
                }
                return jl;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuOsszesLekerdezes", "Hiba a járművek lekérdezésekor", null);
            }
        }
        /// <summary>
        /// csak azokat a jarmuveket adja vissza amik a felhasznalo csatolojához vannak rendelve
        /// </summary>
        public List<DBJarmu> JarmuLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBJarmu> jl = new List<DBJarmu>();
                _log.Debug("Jármű lekérdezése. verzio: {0}", verzio);

                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_verzio", verzio));

                // No d filter is applied here, unlike JarmuOsszesLekerdezes, so rows with d set
                // are returned as well. The query selects t1.verzio and t1.d so the row setters
                // below can read them.
                string query = string.Format("SELECT t1.id, t1.csatolo_id, t1.rendszam, t1.megjegyzes, t1.ossztomeg,"+
                    " t1.sajat_tomeg, t1.uzemanyag_norma, t1.rogzitett_kilometerora,"+
                    "  t1.rogzitett_kilometerora_dt, t1.tipus_id, t1.gyartmany_id, t1.verzio, t1.d, t2.nev as gyartmany_nev, t3.nev as tipus_nev, t4.nev as csatolo_nev, t1.ceg_id, t5.nev as ceg_nev " +
                    "FROM jarmu t1 inner join jarmu_gyartmany t2 on (t1.gyartmany_id = t2.id)  "+
                    "inner join jarmu_tipus t3 on (t1.tipus_id = t3.id)  inner join csatolo t4 on (t1.csatolo_id = t4.id) "+
                    " inner join ceg t5 on (t1.ceg_id = t5.id) " +
                    " WHERE (t1.verzio > @par_verzio and t1.csatolo_id in ({0})) ORDER BY t1.verzio asc", _felhasznalo.GetCsatoloIdList());

                // Example: with verzio 10, only rows with verzio 11 or higher come back, in
                // ascending order, so the last element holds the highest verzio.
                DataTable dt = _dataProvider.ReadDataTable(query, parList, CommandType.Text);

                foreach (DataRow dr in dt.Rows)
                {
                    DBJarmu j = new DBJarmu(dr);
                    // These two setters fill fields that the DBJarmu(DataRow) constructor is not
                    // relied on for here, using the extra verzio and d columns.
                    j.SetIsDeletedFromRow(dr);
                    j.SetVerzioFromRow(dr);
                    jl.Add(j);
                }
                return jl;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuLekerdezesVerzio", "Hiba a járművek lekérdezésekor", null);
            }
        }

        

        /// <summary>
        /// Loads the jarmu's current eszkoz link into the given entity and returns that same
        /// instance. A link counts as current when veg_datum_ido is null and the eszkoz row has d =
        /// 0.
        /// </summary>
        public DBJarmu JarmuEszkozLekerdezes(DBJarmu entity)
        {
            try
            {
                _log.Debug("Járműhöz tartozó eszkoz lekérdezése. jármű: {0}", entity.ToStringAll());

                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));

                string query = string.Format("SELECT t1.eszkoz_id, t1.kezdo_datum_ido as eszkoz_rel_datum_ido FROM rel_eszkoz_jarmu t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id) WHERE (t1.jarmu_id = @par_jarmu_id and t1.veg_datum_ido is null and t2.d = 0) ");

                DataTable dt = _dataProvider.ReadDataTable(query, parList, CommandType.Text);

                // Only the first matching row is used. If none match, the entity is returned
                // unchanged, so any EszkozId it already held stays.
                if(dt.Rows.Count > 0)
                {
                    entity.SetEszkozIdFromRow(dt.Rows[0]);
                    // EszkozRelDatumIdo is set here because JarmuFrissites uses it to find and
                    // close this exact link later.
                    entity.SetEszkozRelDatumIdoFromRow(dt.Rows[0]);
                }

                
                return entity;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuEszkozLekerdezes", "Hiba a járműhöz tartozó eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the vendeg entries with an open link to the jarmu, leaving out vendeg rows whose
        /// d is not 0. Each DBVendeg gets only its id and nev. This fills the ODVendeg sets that
        /// JarmuFrissites compares.
        /// </summary>
        public ObservableDictionary<int, DBVendeg> JarmuSzemelyLekerdezes(DBJarmu entity)
        {
            try
            {
                _log.Debug("Járműhöz tartozó személyek lekérdezése. jármű: {0}", entity.ToStringAll());

                ObservableDictionary<int, DBVendeg> vl = new ObservableDictionary<int, DBVendeg>();
                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));

                // The vendeg id is aliased as id so SetIdFromRow can read it under that column
                // name.
                string query = string.Format("SELECT t1.vendeg_id as id, t2.nev FROM rel_vendeg_jarmu t1 inner join vendeg t2 on (t1.vendeg_id = t2.id) WHERE (t1.jarmu_id = @par_jarmu_id and t1.veg_datum_ido is null and t2.d = 0) ");

                DataTable dt = _dataProvider.ReadDataTable(query, parList, CommandType.Text);

                foreach (DataRow dr in dt.Rows)
                {
                    DBVendeg v = new DBVendeg();
                    v.SetIdFromRow(dr);
                    v.SetNevFromRow(dr);
                    // Rows are keyed by vendeg id. A vendeg with two open links to the same jarmu
                    // would be added twice under one key.
                    vl.Add(v.Id, v);
                }


                return vl;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuSzemelyLekerdezes", "Hiba a járműhöz tartozó személyek lekérdezésekor", null);
            }
        }
        /// <summary>
        /// Reloads the jarmu's Ceg together with its cim, using entity.Ceg.Id. It updates the
        /// entity in place and returns entity.Ceg.
        /// </summary>
        public DBCeg JarmuCegLekerdezes(DBJarmu entity)
        {
            try
            {
                _log.Debug("Járműhöz tartozó cég lekérdezése. jármű: {0}", entity.ToStringAll());

                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_ceg_id", entity.Ceg.Id));

                // Columns are aliased with ceg_ and cim_ prefixes to fit the row setters below.
                // The inner join means a Ceg without a matching cim yields no row.
                string query = string.Format("SELECT t1.id as ceg_id, t1.nev as ceg_nev, t1.cim_id, t2.iranyitoszam as cim_iranyitoszam, t2.varos as cim_varos, t2.utca_hazszam as cim_utca_hazszam FROM ceg t1 inner join cim t2 on (t1.cim_id = t2.id) WHERE (t1.id = @par_ceg_id) ");

                DataTable dt = _dataProvider.ReadDataTable(query, parList, CommandType.Text);

                // With no row, entity.Ceg is returned as it was passed in.
                if (dt.Rows.Count > 0)
                {
                    entity.SetCegFromRow(dt.Rows[0]);
                    // This runs after SetCegFromRow so the cim is set on the Ceg object the entity
                    // holds at that point.
                    entity.Ceg.SetCimFromRow(dt.Rows[0]);
                }

                return entity.Ceg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuCegLekerdezes", "Hiba a járműhöz tartozó cég lekérdezésekor", null);
            }
        }
        /// <summary>
        /// Lists the eszkoz links of the jarmu that overlap the mettol–meddig range, ordered by
        /// start time. Deleted eszkoz rows and eszkoz_id 0 rows are excluded.
        /// </summary>
        public List<DBRelEszkozJarmu> JarmuEszkozLekerdezesIdoszak(DBJarmu entity, DateTime mettol, DateTime meddig)
        {
            try
            {
                List<DBRelEszkozJarmu> elj = new List<DBRelEszkozJarmu>();
                _log.Debug("Járműhöz tartozó eszkoz lekérdezése. jármű: {0}", entity.ToStringAll());

                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_jarmu_id", entity.Id));
                // Each placeholder in the SQL has its own parameter, even where the value repeats.
                // The mettol/meddig numbering has to match the names used in the query text below.
                parList.Add(_dataProvider.CreateDataParameter("@par_mettol1", mettol));
                parList.Add(_dataProvider.CreateDataParameter("@par_meddig1", meddig));
                parList.Add(_dataProvider.CreateDataParameter("@par_mettol2", mettol));
                parList.Add(_dataProvider.CreateDataParameter("@par_meddig2", meddig));
                parList.Add(_dataProvider.CreateDataParameter("@par_meddig3", meddig));
                parList.Add(_dataProvider.CreateDataParameter("@par_mettol3", mettol));
                parList.Add(_dataProvider.CreateDataParameter("@par_meddig4", meddig));

                // Four cases count as overlap. Example with range day 10 to 20: a link 12–30
                // starts inside, 5–15 ends inside, 5–25 spans the whole range, and 15 with no end
                // is open and started before day 20. A link that ended on day 8 matches none of
                // these, and neither does an open link starting on day 25.
                string query = string.Format("SELECT t1.eszkoz_id, t1.kezdo_datum_ido, t1.veg_datum_ido FROM rel_eszkoz_jarmu t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id) "+ 
                    "WHERE (t1.jarmu_id = @par_jarmu_id and t2.d = 0 and t1.eszkoz_id <> 0) "+
                    "and ((t1.kezdo_datum_ido >= @par_mettol1 and t1.kezdo_datum_ido <= @par_meddig1) or " +
                    " (t1.veg_datum_ido >= @par_mettol2 and t1.veg_datum_ido <= @par_meddig2) or " +
                    " (t1.kezdo_datum_ido <= @par_mettol3 and t1.veg_datum_ido >= @par_meddig4) or " +
                    " (t1.veg_datum_ido is null and t1.kezdo_datum_ido <= @par_meddig3)) " +
                    " ORDER BY t1.kezdo_datum_ido");

                DataTable dt = _dataProvider.ReadDataTable(query, parList, CommandType.Text);

                foreach (DataRow dr in dt.Rows)
                {
                    DBRelEszkozJarmu el = new DBRelEszkozJarmu(dr);
                    elj.Add(el);
                }



                return elj;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuEszkozLekerdezesIdoszak", "Hiba a járműhöz tartozó eszköz lekérdezésekor", null);
            }
        }


        /// <summary>
        /// Returns every Gyartmany with an id above 0, keyed by id and ordered by nev. The
        /// jarmu_gyartmany row with id 0, if present, is excluded.
        /// </summary>
        public ObservableDictionary<int, DBJarmuGyartmany> JarmuGyartmanyokOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBJarmuGyartmany> jl = new ObservableDictionary<int, DBJarmuGyartmany>();
                _log.Debug("Jármű gyártmányok lekérdezése");

                string query = string.Format("SELECT t1.id, t1.nev FROM jarmu_gyartmany t1 WHERE (t1.id > 0) ORDER BY t1.nev asc");

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBJarmuGyartmany j = new DBJarmuGyartmany(dr);
                    jl.Add(j.Id, j);
                }
                return jl;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuGyartmanyokOsszesLekerdezes", "Hiba a jármű gyártmányok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns every Tipus with an id above 0, keyed by id and ordered by nev, with its
        /// jarmu_gyartmany_id loaded so callers can group Tipus entries by Gyartmany.
        /// </summary>
        public ObservableDictionary<int, DBJarmuTipus> JarmuTipusokOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBJarmuTipus> jl = new ObservableDictionary<int, DBJarmuTipus>();
                _log.Debug("Jármű tipusok lekérdezése");

                string query = string.Format("SELECT t1.id, t1.jarmu_gyartmany_id, t1.nev FROM jarmu_tipus t1 WHERE (t1.id > 0) ORDER BY t1.nev asc");

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBJarmuTipus j = new DBJarmuTipus(dr);
                    jl.Add(j.Id, j);
                }
                return jl;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JarmuTipusokOsszesLekerdezes", "Hiba a jármű tipusok lekérdezésekor", null);
            }
        }
    }
}
