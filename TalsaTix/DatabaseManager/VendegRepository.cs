/*
 * Reads and writes guest rows in the vendeg table, along with their property, card, attachment and
 * vehicle rows, through the data provider inherited from the base class. The registration and
 * update methods note whether a transaction is already open and begin one if not. They then run
 * their statements, log an event through EsemenyRepository, and commit. On any exception they roll
 * back a transaction they began and rethrow the result of _exceptionHandling, passing the
 * parameter list for context. Before binding, names are cut to 250 characters and notes to 1000.
 * The d and s columns are written from IsDeleted and IsSystem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.DatabaseManager
{
    public class VendegRepository : ARepository
    {
        public VendegRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Inserts a system guest using an id supplied by the caller, not one the database
        /// generates, with d fixed at 0 and s at 1. It does not itself begin, commit or roll back a
        /// transaction, and it logs no event.
        /// </summary>
        public void VendegRegisztracioRendszer(DBVendeg entity)
        {
            var lParameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("Vendég regisztráció rendszer;  vendég név: {0}", entity.Nev);

                lParameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoport.Id));
                // A 300-character name becomes Substring(0, Math.Min(300, 250)), which is its
                // first 250 characters, while a 40-character name passes whole. A null name or
                // note throws here, before any insert runs.
                lParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_s", 1));
                string lQr = string.Format("insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, datum_ido, d, s) values (@par_id, @par_vendeg_csoport_id, @par_nev, @par_megjegyzes, @par_datum_ido, @par_d, @par_s)");
                _dataProvider.ExecuteCommand(lQr, lParameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegRegisztracioRendszer", "Hiba a vendég regisztrációjakor", lParameters);
            }
        }

        /// <summary>
        /// Inserts a new guest and lets the database assign its id, which is written back into
        /// entity.Id and the response. It then stores each of the guest's properties and logs a
        /// VendegFelvetel event, all inside one transaction when none was open.
        /// </summary>
        public EntityDBOperationResponse VendegRegisztracio(DBVendeg entity)
        {
            var lParameters = new List<IDbDataParameter>();
            bool lTranOpenValue = false;
            try
            {
                var response = new EntityDBOperationResponse();
                lTranOpenValue = _dataProvider.IsTransactionOpen;
                if (!lTranOpenValue) _dataProvider.BeginTransaction(true);

                _log.Info("Vendég regisztráció;  vendég név: {0}", entity.Nev);
                lParameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoport.Id));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_csatolmany", entity.Csatolmany, DbType.Binary));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));
                // This parameter must stay the last one added, because the parse below reads the
                // generated id from the final entry of the list. Any parameter appended after it
                // would be read instead.
                lParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                string lQr = string.Format("INSERT INTO vendeg (vendeg_csoport_id, nev, megjegyzes, csatolmany, datum_ido, d, s)  VALUES (@par_vendeg_csoport_id, @par_nev, @par_megjegyzes, @par_csatolmany, @par_datum_ido, @par_d, @par_s) returning id");
                _dataProvider.ExecuteCommand(lQr, lParameters);
                // The Value comes from the insert's returning id clause and goes through ToString
                // and int.Parse. A null or non-numeric value therefore throws, and the
                // registration is rolled back if this method opened the transaction.
                entity.Id = int.Parse(lParameters[lParameters.Count - 1].Value.ToString());
                response.Id = entity.Id;

                // Each property is written through the stored procedure with the new guest id and
                // d set to 0. An empty ODTulajdonsag simply skips the loop.
                foreach (DBVendegTulajdonsag tmp in entity.ODTulajdonsag.Values)
                {
                    var lParameters2 = new List<IDbDataParameter>();
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Id));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_tulajdonsag_id", tmp.Tulajdonsag.Id));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_ertek", tmp.Ertek));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    _dataProvider.ExecuteStoredProcedure("SP_U_REL_VENDEG_TULAJDONSAG", lParameters2);
                }

                var er = new EsemenyRepository(_ri);
                // The event is logged before the commit, so a failure while logging it also rolls
                // back the guest insert when the transaction was begun here. CutString limits the
                // guest's ToStringAll text to 1000 characters.
                er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));

                if (!lTranOpenValue) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!lTranOpenValue) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "VendegRegisztracio", "Hiba a személy regisztrációjakor", lParameters);
            }
        }

        /// <summary>
        /// Updates the group, name, note, attachment and timestamp of the guest with entity.Id,
        /// leaving d and s unchanged. originalEntity is only read: once for the group-change check
        /// and once as the before-image in the logged event. The response carries entity.Id whether
        /// or not a row matched.
        /// </summary>
        public EntityDBOperationResponse VendegFrissites(DBVendeg originalEntity, DBVendeg entity)
        {
            var lParameters = new List<IDbDataParameter>();
            bool lTranOpenValue = false;
            try
            {
                var response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                lTranOpenValue = _dataProvider.IsTransactionOpen;
                if (!lTranOpenValue) _dataProvider.BeginTransaction(true);

                _log.Info("Vendég frissítés; id: {0}", entity.Id);
                lParameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoport.Id));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_csatolmany", entity.Csatolmany, DbType.Binary));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                string lQr = string.Format("update vendeg t1 set t1.vendeg_csoport_id = @par_vendeg_csoport_id, t1.nev = @par_nev,  t1.megjegyzes = @par_megjegyzes, t1.csatolmany = @par_csatolmany, t1.datum_ido = @par_datum_ido where t1.id = @par_id");
                _dataProvider.ExecuteCommand(lQr, lParameters);

                // Every property in the new entity is sent again with d 0, including unchanged
                // ones. Properties missing from ODTulajdonsag are not touched by this loop.
                foreach (DBVendegTulajdonsag tmp in entity.ODTulajdonsag.Values)
                {
                    var lParameters2 = new List<IDbDataParameter>();
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Id));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_tulajdonsag_id", tmp.Tulajdonsag.Id));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_ertek", tmp.Ertek));
                    lParameters2.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    _dataProvider.ExecuteStoredProcedure("SP_U_REL_VENDEG_TULAJDONSAG", lParameters2);
                }

                //Ha változott a vendég dolgozó csoportja és a programbeállításokban csoportonkénti jogosultság-állítás van engedélyezve,
                //akkor a dolgozó kártyáin a jogosultságokat a dolgozó csoportjához állítjuk.
                if (originalEntity.VendegCsoport.Id != entity.VendegCsoport.Id)
                {
                    // The program settings are read only when the group id changed, for example
                    // from 4 to 7. A guest staying in group 4 skips this block even if other
                    // fields changed.
                    DBProgramBeallitas lProgramBeallitas = new ProgramBeallitasokRepository(_ri).ProgramBeallitasokLekerdezes();
                    _log.Debug("Csoportonkénti jog állítás: {0}", lProgramBeallitas.IsCsoportonkentiJogAllitas);
                    if (lProgramBeallitas.IsCsoportonkentiJogAllitas)
                    {
                        // lParameters is replaced here so that, if the card-rights procedure
                        // fails, the error handler receives these two parameters rather than the
                        // update's.
                        lParameters = new List<IDbDataParameter>();
                        lParameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Id));
                        lParameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.VendegCsoport.Id));
                        _dataProvider.ExecuteStoredProcedure("SP_U_JOG_ESZKOZ_KARTYA_VCS", lParameters);
                    }
                }

                var er = new EsemenyRepository(_ri);
                // Both the old and the new ToStringAll text are logged, each cut to 1000
                // characters, before the commit.
                er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0u));

                if (!lTranOpenValue) _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                if (!lTranOpenValue) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "VendegFrissites", "Hiba a vendég frissítésekor", lParameters);
            }
        }

        /// <summary>
        /// Deletes a guest through the sp_d_vendeg procedure, whose first result row carries an
        /// ERROR column. That code is copied into response.Error and mapped to a message. This
        /// method always begins and commits its own transaction, without checking whether one is
        /// already open.
        /// </summary>
        public EntityDBOperationResponse VendegTorles(DBVendeg entity)
        {
            var lParameters = new List<IDbDataParameter>();
            try
            {
                var response = new EntityDBOperationResponse();
                response.Id = entity.Id;
                _dataProvider.BeginTransaction(true);

                _log.Info("Vendég törlése; id: {0}", entity.Id);
                lParameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                lParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                DataTable lDT = _dataProvider.ReadDataTable("sp_d_vendeg", lParameters, CommandType.StoredProcedure);
                // A result with no rows makes Rows[0] throw, and a non-numeric ERROR value makes
                // int.Parse throw; both lead to the rollback below.
                int lDBReturnValue = int.Parse(lDT.Rows[0]["ERROR"].ToString());
                response.Error = lDBReturnValue;

                // Only code 0 logs a VendegTorles event. Codes 1 to 3 set a failure message, and
                // any other code leaves Message unset. The transaction is committed whatever the
                // code, so a refused delete is reported through the response, not through an
                // exception.
                if (lDBReturnValue == 0)
                {
                    response.Message = "Vendég törlése sikeres!";
                    var er = new EsemenyRepository(_ri);
                    er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));
                }
                else if (lDBReturnValue == 1)
                {
                    response.Message = "Vendég törlése sikertelen! Ez a vendég nem létezik az adatbázisban!";
                }
                else if (lDBReturnValue == 2)
                {
                    response.Message = "Vendég törlése sikertelen! Rendszer vendég nem törölhető!";
                }
                else if (lDBReturnValue == 3)
                {
                    response.Message = "Vendég törlése sikertelen! Létezik olyan kártya, ami ehhez a vendéghez tartozik!";
                }

                _dataProvider.Commit();
                return response;
            }
            catch (Exception ex)
            {
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "VendegTorles", "Hiba a vendég törlésekor", lParameters);
            }
        }

        /// <summary>
        /// Returns guests with d 0 and a positive id whose group's csatolo_id is in the current
        /// user's list, keyed by guest id, with id, name, note and group filled in. The text from
        /// GetCsatoloIdList is placed inside in (...) as it stands.
        /// </summary>
        public ObservableDictionary<int, DBVendeg> VendegOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBVendeg> lODVendeg = new ObservableDictionary<int, DBVendeg>();

                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.vendeg_csoport_id, t2.nev as vendeg_csoport_nev  FROM vendeg t1  INNER JOIN vendeg_csoport t2 on (t1.vendeg_csoport_id = t2.id) WHERE ((t1.d = 0) and (t1.id > 0) and (t2.csatolo_id in ({0}))) order by t1.id asc", _felhasznalo.GetCsatoloIdList());
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                foreach (DataRow row in lDT.Rows)
                {
                    DBVendeg lVendeg = new DBVendeg();
                    lVendeg.SetIdFromRow(row);
                    lVendeg.SetNevFromRow(row);
                    lVendeg.SetMegjegyzesFromRow(row);
                    lVendeg.SetVendegCsoportFromRow(row);
                    lODVendeg.Add(lVendeg.Id, lVendeg);
                }

                return lODVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegOsszesLekerdezes", "Hiba a vendégek lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Runs the same query and mapping as VendegOsszesLekerdezes, except that the csatolo_id
        /// list comes from the felhasznalo argument instead of the repository's current user.
        /// </summary>
        public ObservableDictionary<int, DBVendeg> VendegOsszesLekerdezesWebOldal(DBFelhasznalo felhasznalo)
        {
            try
            {
                ObservableDictionary<int, DBVendeg> lODVendeg = new ObservableDictionary<int, DBVendeg>();

                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.vendeg_csoport_id, t2.nev as vendeg_csoport_nev  FROM vendeg t1  INNER JOIN vendeg_csoport t2 on (t1.vendeg_csoport_id = t2.id) WHERE ((t1.d = 0) and (t1.id > 0) and (t2.csatolo_id in ({0}))) order by t1.id asc", felhasznalo.GetCsatoloIdList());
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                foreach (DataRow row in lDT.Rows)
                {
                    DBVendeg lVendeg = new DBVendeg();
                    lVendeg.SetIdFromRow(row);
                    lVendeg.SetNevFromRow(row);
                    lVendeg.SetMegjegyzesFromRow(row);
                    lVendeg.SetVendegCsoportFromRow(row);
                    lODVendeg.Add(lVendeg.Id, lVendeg);
                }

                return lODVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegOsszesLekerdezesWebOldal", "Hiba a vendégek lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns guests whose verzio is greater than the given value, so verzio 0 returns every
        /// guest with a positive id in the user's groups. There is no d filter: deleted guests are
        /// included and marked through SetIsDeletedFromRow, and attachments are loaded too. With no
        /// current user it returns an empty list without querying.
        /// </summary>
        public List<DBVendeg> VendegLekerdezes(uint verzio)
        {
            try
            {
                var lLVendeg = new List<DBVendeg>();
                if (_felhasznalo == null) return lLVendeg;

                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("select t1.id, t1.nev, t1.megjegyzes, t1.csatolmany, t1.vendeg_csoport_id, t2.nev as vendeg_csoport_nev, t1.d  FROM vendeg t1  INNER JOIN vendeg_csoport t2 on (t1.vendeg_csoport_id = t2.id) WHERE ((t1.id > 0) and (t1.verzio > {0}) and t2.csatolo_id in ({1})) order by t1.id asc", verzio, _felhasznalo.GetCsatoloIdList());
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                foreach (DataRow row in lDT.Rows)
                {
                    DBVendeg thisVendeg = new DBVendeg(row);
                    thisVendeg.SetIsDeletedFromRow(row);
                    thisVendeg.SetCsatolmanyFromRow(row);
                    lLVendeg.Add(thisVendeg);
                }

                return lLVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegLekerdezes", "Hiba a vendégek lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns one page of guests with d 0, in id order, using first/skip. For example, index
        /// 20 and count 10 skip 20 rows and return at most the next 10. This reader applies no
        /// csatolo_id filter.
        /// </summary>
        public List<DBVendeg> VendegLekerdezes(int index, int count)
        {
            try
            {
                var lLVendeg = new List<DBVendeg>();

                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("select first {0} skip {1} t1.id, t1.vendeg_csoport_id, t1.nev, t1.megjegyzes, t2.nev as vendeg_csoport_nev  from vendeg t1 inner join vendeg_csoport t2 on (t1.vendeg_csoport_id = t2.id) where ((t1.d = 0) and (t1.id > 0)) order by t1.id asc", count, index);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                foreach (DataRow row in lDT.Rows)
                {
                    DBVendeg lVendeg = new DBVendeg(row);
                    lLVendeg.Add(lVendeg);
                }

                return lLVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegLekerdezes", "Hiba a vendégek lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the guest's property values, keyed by tulajdonsag_id rather than by link row id.
        /// A row is kept only if the link and the property both have d 0, the property has s 0, and
        /// the link's jog is above 0.
        /// </summary>
        public Dictionary<int, DBVendegTulajdonsag> VendegTulajdonsagLekerdezes(DBVendeg vendeg)
        {
            bool lTranOpenValue = false;
            try
            {
                lTranOpenValue = _dataProvider.IsTransactionOpen;
                if (!lTranOpenValue) _dataProvider.BeginTransaction(true);

                var lDVendegTulajdonsag = new Dictionary<int, DBVendegTulajdonsag>();

                string lQr = string.Format("select t1.id, t1.tulajdonsag_id, t1.ertek, t2.nev as tulajdonsag_nev "
                                        + " from rel_vendeg_tulajdonsag t1 "
                                        + " inner join tulajdonsag t2 on (t1.tulajdonsag_id = t2.id) "
                                        + " where ((t1.vendeg_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0) and (t1.jog > 0) ) ", vendeg.Id);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);
                foreach (DataRow row in lDT.Rows)
                {
                    // Two rows with the same tulajdonsag_id make Dictionary.Add throw, which rolls
                    // back a transaction begun here and rethrows.
                    lDVendegTulajdonsag.Add(int.Parse(row["tulajdonsag_id"].ToString()), new DBVendegTulajdonsag(row));
                }

                if (!lTranOpenValue) _dataProvider.Commit();
                return lDVendegTulajdonsag;
            }
            catch (Exception ex)
            {
                if (!lTranOpenValue) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "VendegTulajdonsagLekerdezes", "Hiba a vendég tulajdonságok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Looks up the guest by kartya.Vendeg.Id with no d filter, so a guest with d set is still
        /// returned. No matching row gives null.
        /// </summary>
        public DBVendeg VendegLekerdezesKartyahoz(DBKartya kartya)
        {
            try
            {
                DBVendeg retval = null;

                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("select  t1.id, t1.vendeg_csoport_id, t1.nev, t1.megjegyzes, t2.nev as vendeg_csoport_nev  from vendeg t1 inner join vendeg_csoport t2 on (t1.vendeg_csoport_id = t2.id) where (t1.id = {0})", kartya.Vendeg.Id);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                if (lDT.Rows.Count > 0)
                {
                    retval = new DBVendeg(lDT.Rows[0]);
                }

                return retval;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegLekerdezesKartyahoz", "Hiba a kártya tulajdonosának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Finds the guest owning the card with this number and standard, where neither the card
        /// nor the guest has d set. Only id and name are filled, taken from the first row if
        /// several match, and null comes back when none does.
        /// </summary>
        public DBVendeg VendegLekerdezesKartyaszamAlapjan(long kartyaszam, uint kartyaSzabvany)
        {
            try
            {
                DBVendeg lVendeg = null;

                _log.Info("Vendég lekérdezése. Kártyaszám: {0}, Kártya szabvány: {1}", kartyaszam, kartyaSzabvany);
                string lQr = string.Format("SELECT  t1.id, t1.nev FROM vendeg t1 INNER JOIN kartya t2 ON (t1.id = t2.vendeg_id)  WHERE (t2.szam = {0} and t2.szabvany = {1} and t2.d = 0 and t1.d = 0)", kartyaszam, kartyaSzabvany);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                if (lDT.Rows.Count > 0)
                {
                    lVendeg = new DBVendeg();
                    lVendeg.SetIdFromRow(lDT.Rows[0]);
                    lVendeg.SetNevFromRow(lDT.Rows[0]);
                }

                return lVendeg;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegLekerdezesKartyaszamAlapjan", "Hiba a kártya tulajdonosának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the card's vendeg_id only when exactly one kartya row has that id. Zero rows, or
        /// more than one, give 0.
        /// </summary>
        public int VendegIdLekerdezesKartyahoz(DBKartya kartya)
        {
            try
            {
                _log.Info("Vendégek lekérdezése.");
                string lQr = string.Format("select  t1.vendeg_id  from kartya t1 where (t1.id = {0})", kartya.Id);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                if (lDT.Rows.Count == 1)
                {
                    return int.Parse(lDT.Rows[0][0].ToString());
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegIdLekerdezesKartyahoz", "Hiba a kártya tulajdonosának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the card id and guest id for the card with this number and standard that has d
        /// 0. It returns null when no card matches, or when more than one does.
        /// </summary>
        public DBKartyaIdVendegId KartyaIdVendegIdLekerdezesKartyaszamAlapjan(long kartyaSzam, short kartyaSzabvany)
        {
            try
            {
                _log.Debug("Kártya id és Vendég id lekérdezése.");
                string lQr = string.Format("SELECT t1.id AS kartya_id, t1.vendeg_id  FROM kartya t1 where (t1.szam = {0} AND t1.szabvany = {1} AND t1.d = 0)", kartyaSzam, kartyaSzabvany);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);

                if (lDT.Rows.Count == 1)
                {
                    return new DBKartyaIdVendegId(lDT.Rows[0]);
                }

                return null;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaIdVendegIdLekerdezesKartyaszamAlapjan", "Hiba a kártya tulajdonosának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Loads only the attachment column, stores it into the passed vendeg through
        /// SetCsatolmanyFromRow, and returns it. If no guest has that id, Rows[0] throws and the
        /// error handler's exception is thrown instead.
        /// </summary>
        public byte[] VendegCsatolmanyLekerdezes(DBVendeg vendeg)
        {
            try
            {
                string lQr = string.Format("select t1.csatolmany  from vendeg t1  where (t1.id = {0}) ", vendeg.Id);
                DataTable lDT = _dataProvider.ReadDataTable(lQr);
                vendeg.SetCsatolmanyFromRow(lDT.Rows[0]);
                return vendeg.Csatolmany;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegCsatolmanyLekerdezes", "Hiba a vendég csatolmány lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns vehicle periods that overlap [mettol, meddig]: the period starts or ends inside
        /// the range, spans it, or it is open-ended and starts before meddig. Results are ordered
        /// by start.
        /// </summary>
        public List<DBRelVendegJarmu> VendegJarmuLekerdezesIdoszak(DBVendeg entity, DateTime mettol, DateTime meddig)
        {
            try
            {
                var lLRVJ = new List<DBRelVendegJarmu>();
                _log.Debug("Vendéghez tartozó járművek lekérdezése. vendég: {0}", entity.ToStringAll());

                // The dates go as parameters, so they parse in any culture.
                List<IDbDataParameter> parList = new List<IDbDataParameter>();
                parList.Add(_dataProvider.CreateDataParameter("@par_mettol", mettol, DbType.DateTime));
                parList.Add(_dataProvider.CreateDataParameter("@par_meddig", meddig, DbType.DateTime));
                // For the range 10 to 20, a period 12–25 matches the first clause, 5–15 the
                // second, 5–30 the third, and an open period from 18 the fourth. Periods 22–30, or
                // open from 21, match none. Vehicles whose d is set, and rows with jarmu_id 0, are
                // left out.
                string lQr = string.Format("SELECT t1.jarmu_id, t1.kezdo_datum_ido, t1.veg_datum_ido FROM rel_vendeg_jarmu t1 inner join jarmu t2 on (t1.jarmu_id = t2.id) "
                                         + "WHERE (t1.vendeg_id = {0} and t2.d = 0 and t1.jarmu_id <> 0) "
                                         + "and ((t1.kezdo_datum_ido >= @par_mettol and t1.kezdo_datum_ido <= @par_meddig) "
                                         + "or  (t1.veg_datum_ido >= @par_mettol and t1.veg_datum_ido <= @par_meddig) "
                                         + "or  (t1.kezdo_datum_ido <= @par_mettol and t1.veg_datum_ido >= @par_meddig) "
                                         + "or  (t1.veg_datum_ido is null and t1.kezdo_datum_ido <= @par_meddig)) "
                                         + " ORDER BY t1.kezdo_datum_ido", entity.Id);
                DataTable lDT = _dataProvider.ReadDataTable(lQr, parList);

                foreach (DataRow row in lDT.Rows)
                {
                    var lRVJ = new DBRelVendegJarmu(row);
                    lLRVJ.Add(lRVJ);
                }

                return lLRVJ;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegJarmuLekerdezesIdoszak",
                    "Hiba a vendéghez tartozó járművek lekérdezésekor", null);
            }
        }
    }
}
