/*
 * Reads and writes user rows of the felhasznalo table, together with their links to devices
 * (through the SP_U_REL_ESZKOZ_FELHASZNALO procedure) and to csatolo records (through
 * rel_felhasznalo_csatolo), all via the inherited _dataProvider. Most methods follow one
 * transaction pattern: they note whether a transaction is already open, begin one only if none is,
 * and commit or roll back only the one they began, so they can run inside a caller's transaction.
 * Deletion is soft: live rows keep d = 0, and every lookup of active users filters on t1.d = 0.
 * Registration, update and deletion each record an event through EsemenyRepository before
 * committing. Failures go to _exceptionHandling, and the exception it returns is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Classes;
using System.Timers;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository for users. All database work goes through _dataProvider, _log and
    /// _exceptionHandling, and the repository info _ri given to the constructor is passed on to the
    /// other repositories this class creates.
    /// </summary>
    public class FelhasznaloRepository : ARepository
    {
        /// <summary>
        /// Only forwards the repository info to ARepository; no state of its own is set here.
        /// </summary>
        public FelhasznaloRepository(IRepositoryInfo ri)
            : base(ri)            
        {            
        }

        /// <summary>
        /// Inserts a user row under the caller's own id. It opens no transaction, checks no
        /// duplicate name and records no event. Unlike FelhasznaloRegisztracio, it writes the
        /// entity's IsDeleted and IsSystem flags into d and s and sets no vendeg_id.
        /// </summary>
        public void FelhasznaloRegisztracioRendszer(DBFelhasznalo entity)
        {
            // Declared before the try so that the catch can hand the parameters built so far to
            // _exceptionHandling.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("Felhasznalo Regisztracio;  felhasznalo_nev: {0}", entity.Nev);
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));                
                parameters.Add(_dataProvider.CreateDataParameter("@par_jelszo", entity.Jelszo));
                parameters.Add(_dataProvider.CreateDataParameter("@par_csoport_id", entity.FelhasznaloCsoport.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam));
                // Boolean flags are stored as 1 or 0. Here they are passed as short, while d and s
                // below are passed as int.
                parameters.Add(_dataProvider.CreateDataParameter("@par_sms_ertesites", entity.IsSMSErtesites ? (short)1 : (short)0));
                // The email is stored in lowercase. The email lookups further down rely on this,
                // because they lowercase their input before comparing.
                parameters.Add(_dataProvider.CreateDataParameter("@par_email", entity.Email.ToLower()));
                parameters.Add(_dataProvider.CreateDataParameter("@par_email_ertesites", entity.IsEmailErtesites ? (short)1 : (short)0));
                // The timestamp comes from DateTimeServer.Instance.DTNow rather than from the
                // local clock.
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));

                // Settings start as the fixed '<SETTINGS/>' literal written into the SQL;
                // FelhasznaloBeallitasokFrissites replaces them later.
                string query = string.Format("insert into felhasznalo (id, nev, jelszo, felhasznalo_csoport_id, telefonszam, sms_ertesites, email, email_ertesites, beallitasok, datum_ido, d, s) " +
                                    "values (@par_id, @par_nev, @par_jelszo, @par_csoport_id,  @par_telefonszam, @par_sms_ertesites, @par_email, @par_email_ertesites,  '<SETTINGS/>', @par_datum_ido, @par_d, @par_s)");
                _dataProvider.ExecuteCommand(query, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FelhasznaloRegisztracioRendszer", "Hiba a felhasználó regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Registers a new user and lets the database assign the id. If the name is taken, the
        /// response has Error = 1 and a message; otherwise Id holds the new id. In both cases a
        /// transaction opened here is committed, so a taken name is reported in the response and is
        /// not thrown.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloRegisztracio(DBFelhasznalo entity)
        {
            
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The catch reads this flag to decide whether this method owns the transaction and
            // must roll it back.
            bool wasTransactionOpen = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                // A transaction is begun only when none is open. A caller's transaction is joined
                // and left for the caller to finish.
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Felhasznalo Regisztracio;  felhasznalo_nev: {0}", entity.Nev);
                List<IDbDataParameter> checkParameters = new List<IDbDataParameter>();
                checkParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                // The name check ignores case and looks at active rows only. With an active
                // "Admin", registering "admin" fails, while a soft-deleted "admin" does not block
                // it.
                string query1 = string.Format("SELECT FIRST 1 t1.id FROM felhasznalo t1 WHERE (t1.d = 0 AND UPPER (t1.nev) = UPPER (@par_nev) )");
                DataTable checkTabla = _dataProvider.ReadDataTable(query1, checkParameters);
                // f_id is null when no row came back, so the IsNullOrEmpty test below treats "no
                // row" as a free name.
                string f_id = checkTabla.Rows.Count > 0 ? checkTabla.Rows[0][0].ToString() : null;

                if (!string.IsNullOrEmpty(f_id))
                {
                    response.Error = 1;
                    response.Message = "Felhasználó felvétele sikertelen! Felhasználónév foglalt!";
                }
                else
                {
                    parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_jelszo", entity.Jelszo));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_csoport_id", entity.FelhasznaloCsoport.Id));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_sms_ertesites", entity.IsSMSErtesites ? (short)1 : (short)0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_email", entity.Email.ToLower()));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_email_ertesites", entity.IsEmailErtesites ? (short)1 : (short)0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.VendegId));
                    // Here settings are passed as a parameter with the value "<SETTINGS />". d and
                    // s are always 0, so a user registered here is active and is not a system
                    // user.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_beallitasok", "<SETTINGS />"));
                    // The timestamp is given DbType.DateTime explicitly, unlike the system
                    // registration above.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow, System.Data.DbType.DateTime));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_s", 0));
                    // This output parameter receives the id produced by RETURNING id. It must stay
                    // the last one added, because the id is read by position below.
                    parameters.Add(_dataProvider.CreateDataParameter("@id", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.ReturnValue));

                    string query = string.Format("INSERT INTO felhasznalo (nev, jelszo, felhasznalo_csoport_id, telefonszam, " +
                        " sms_ertesites, email, email_ertesites, vendeg_id, beallitasok, datum_ido, d, s) "
                        + " values (@par_nev, @par_jelszo, @par_csoport_id,  @par_telefonszam, @par_sms_ertesites, " +
                        " @par_email, @par_email_ertesites, @par_vendeg_id, @par_beallitasok, @par_datum_ido, @par_d, @par_s) RETURNING id");

                    _dataProvider.ExecuteCommand(query, parameters);
                    // The id is read from the last parameter after the command runs, parsed from
                    // its string form. A returned 42, for example, becomes entity.Id = 42 and
                    // response.Id = 42.
                    entity.Id = Int32.Parse(parameters[parameters.Count-1].Value.ToString());
                    response.Id = entity.Id;

                    // Each device in ODEszkozok is linked through the stored procedure with d = 0.
                    // This needs the new id, so it has to follow the insert.
                    foreach (DBDevice eszkoz in entity.ODEszkozok.Values)
                    {
                        List<IDbDataParameter> eszkozFelhasznaloParameters = new List<IDbDataParameter>();
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkoz.Id));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                        _dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_FELHASZNALO", eszkozFelhasznaloParameters);
                    }

                    // Each csatolo is linked with a plain insert into rel_felhasznalo_csatolo,
                    // which also needs the id obtained above.
                    foreach (DBCsatolo csatolo in entity.ListCsatolo.Values)
                    {
                        List<IDbDataParameter> csatoloParameters = new List<IDbDataParameter>();
                        csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                        csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", csatolo.Id));
                        string queryCsatolo = string.Format("INSERT INTO rel_felhasznalo_csatolo(felhasznalo_id, csatolo_id) " +
                                                "VALUES (@par_felhasznalo_id, @par_csatolo_id)");
                        _dataProvider.ExecuteCommand(queryCsatolo, csatoloParameters);
                    }
                    // The success message is set only in this branch; the taken-name branch keeps
                    // its own message and Error = 1.
                    response.Message = "Felhasználó felvétele sikeres!";

                    // Records the registration as a FelhasznaloFelvetel event with the user id and
                    // the ToStringAll text passed through CutString with 1000. Because this runs
                    // inside the try, an error here rolls back the whole registration when this
                    // method owns the transaction.
                    EsemenyRepository esemenyRepository = new EsemenyRepository(_ri);
                    DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.FelhasznaloFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0);
                    esemenyRepository.EsemenyRegisztracio(esemeny);
                }

                // Commits only if this method began the transaction, on both the success path and
                // the taken-name path.
                if (!wasTransactionOpen)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                // Rolls back only what this method began. A caller's transaction is left to the
                // caller, who receives the rethrown exception.
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloRegisztracio", "Hiba a felhasználó regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Updates a user from its edited copy, entity. originalEntity is the state before editing
        /// and is used to work out which device and csatolo links to remove and which to add.
        /// Returns Error = 1 when another active user already has the name, otherwise a success
        /// message; Id is always entity.Id.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloFrissites(DBFelhasznalo originalEntity, DBFelhasznalo entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool wasTransactionOpen = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                // Id is set before the name check, so even a rejected update reports which user it
                // was about.
                response.Id = entity.Id;

                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Felhasznalo Frissites; id: {0}", entity.Id);

                List<IDbDataParameter> checkParameters = new List<IDbDataParameter>();
                checkParameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                // The user's own id is written into the SQL so that its own row is excluded.
                // Keeping one's own name passes, while taking another active user's name, in any
                // letter case, fails.
                string query1 = string.Format("SELECT FIRST 1 t1.id FROM felhasznalo t1 WHERE (t1.d = 0 AND UPPER (t1.nev) = UPPER (@par_nev) AND t1.id <> {0})", entity.Id);               
                DataTable checkTabla = _dataProvider.ReadDataTable(query1, checkParameters);
                string f_id = checkTabla.Rows.Count > 0 ? checkTabla.Rows[0][0].ToString() : null;
                
                if (!string.IsNullOrEmpty(f_id))
                {
                    response.Error = 1;
                    response.Message = "Felhasználó frissítése sikertelen! Felhasználónév foglalt!";        
                }
                else
                {
                    parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_jelszo", entity.Jelszo));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_csoport_id", entity.FelhasznaloCsoport.Id));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_sms_ertesites", entity.IsSMSErtesites ? (short)1 : (short)0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_email", entity.Email.ToLower()));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_email_ertesites", entity.IsEmailErtesites ? (short)1 : (short)0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.VendegId));

                    // Overwrites every listed column from entity, jelszo included. Settings,
                    // timestamp, d and s are not touched.
                    string query = string.Format("UPDATE felhasznalo t1 SET t1.nev = @par_nev, t1.jelszo = @par_jelszo, t1.felhasznalo_csoport_id = @par_csoport_id,  " 
                            + "t1.telefonszam = @par_telefonszam, t1.sms_ertesites = @par_sms_ertesites, t1.email = @par_email,  t1.email_ertesites = @par_email_ertesites, t1.vendeg_id = @par_vendeg_id " 
                            + "WHERE t1.id = @par_id");
                    _dataProvider.ExecuteCommand(query, parameters);

                    // torlesre kerulo eszkozok
                    List<uint> torlesreKeruloEszkozIds = new List<uint>();
                    // Devices that are in the original set but not in the new one are each passed
                    // to the procedure with d = 1. Example: original {1, 2} and new {2, 3} gives d
                    // = 1 for device 1 here and d = 0 for device 3 below, while device 2 is left
                    // alone.
                    foreach (uint enityId in originalEntity.ODEszkozok.Keys)
                    {
                        if (!entity.ODEszkozok.ContainsKey(enityId)) torlesreKeruloEszkozIds.Add(enityId);
                    }
                    // The removals are collected into a list first and then sent, one procedure
                    // call per device id.
                    foreach (uint eszkozId in torlesreKeruloEszkozIds)
                    {
                        List<IDbDataParameter> eszkozFelhasznaloParameters = new List<IDbDataParameter>();
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_d", 1));
                        _dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_FELHASZNALO", eszkozFelhasznaloParameters);
                    }
                    // hozzáadandó eszközök
                    List<uint> hozzaadandoEszkozIds = new List<uint>();
                    // Devices found only in the new set are linked with d = 0. This runs after the
                    // removals and uses the same procedure.
                    foreach (uint enityId in entity.ODEszkozok.Keys)
                    {
                        if (!originalEntity.ODEszkozok.ContainsKey(enityId)) hozzaadandoEszkozIds.Add(enityId);
                    }
                    foreach (uint eszkozId in hozzaadandoEszkozIds)
                    {
                        List<IDbDataParameter> eszkozFelhasznaloParameters = new List<IDbDataParameter>();
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                        eszkozFelhasznaloParameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                        _dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_FELHASZNALO", eszkozFelhasznaloParameters);
                    }

                    // torlesre kerulo csatolok
                    // NE akkor is toroljon ha azonos paraméterek lettek megadva
                    foreach (var originalCsatolok in originalEntity.ListCsatolo.Values)
                    {
                        // Csatolo links are matched by csatolo Id. A link dropped from the edit is
                        // deleted outright rather than flagged, unlike device links.
                        if (!entity.ListCsatolo.ContainsKey(originalCsatolok.Id))
                        {
                            List<IDbDataParameter> csatoloParameters = new List<IDbDataParameter>();
                            csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                            csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", originalCsatolok.Id));
                            string queryCsatolo = string.Format("DELETE FROM rel_felhasznalo_csatolo t1 WHERE t1.felhasznalo_id = @par_felhasznalo_id and t1.csatolo_id = @par_csatolo_id ");
                            _dataProvider.ExecuteCommand(queryCsatolo, csatoloParameters);
                        }
                    }

                    // hozzáadandó csatolok
                    // NE akkor is add hozzá ha azonosak a paraméterek
                    foreach (var csatolo in entity.ListCsatolo.Values)
                    {
                        // Only new csatolo Ids are inserted; Ids present in both sets produce no
                        // statement at all.
                        if (!originalEntity.ListCsatolo.ContainsKey(csatolo.Id))
                        {
                            List<IDbDataParameter> csatoloParameters = new List<IDbDataParameter>();
                            csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", entity.Id));
                            csatoloParameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", csatolo.Id));
                            string queryCsatolo = string.Format("INSERT INTO rel_felhasznalo_csatolo(felhasznalo_id, csatolo_id) " +
                                                    "VALUES (@par_felhasznalo_id, @par_csatolo_id)");
                            _dataProvider.ExecuteCommand(queryCsatolo, csatoloParameters);
                        }
                    }

                    // Reached only when the name was free and all link changes ran without an
                    // exception.
                    response.Message = "Felhasználó frissítése sikeres!";

                    EsemenyRepository esemenyRepository = new EsemenyRepository(_ri);
                    // The FelhasznaloFrissites event keeps both the before and after ToStringAll
                    // texts, each passed through CutString with 1000.
                    DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.FelhasznaloFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000) , 0);
                    esemenyRepository.EsemenyRegisztracio(esemeny);                    
                }

                if (!wasTransactionOpen)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloFrissites", "Hiba a felhasználó frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Soft-deletes a user by raising its d column above zero. The row itself stays, and its
        /// device and csatolo links are not changed here.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloTorles(DBFelhasznalo entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool wasTransactionOpen = false;
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                // The response always carries the id of the user being deleted; no Error value is
                // set on this path.
                response.Id = entity.Id;

                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Felhasznalo Torles; felhasznalo_id: {0}", entity.Id);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));

                // The new d is one more than the largest d among rows of the same name, so deleted
                // rows of one name get distinct d values. Example: rows named "anna" with d 0
                // (this row) and 1 (deleted earlier) give MAX 1, so this row gets d = 2 and drops
                // out of every d = 0 query.
                string query = string.Format("UPDATE felhasznalo t1 SET t1.D = (SELECT MAX(t2.d) FROM felhasznalo t2 WHERE t2.nev = @par_nev) + 1 WHERE t1.id = @par_id;");
                _dataProvider.ExecuteCommand(query, parameters);

                response.Message = "Felhasználó törlése sikeres!";

                EsemenyRepository esemenyRepository = new EsemenyRepository(_ri);
                // The FelhasznaloTorles event stores the entity's state as passed in, with an
                // empty second text.
                DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.FelhasznaloTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0);
                esemenyRepository.EsemenyRegisztracio(esemeny);

                if (!wasTransactionOpen)
                    _dataProvider.Commit();

                return response;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloTorles", "Hiba a felhasználó törlésekor", parameters);
            }
        }

        /// <summary>
        /// Saves only the user's settings XML, inside its own transaction unless one is already
        /// open. It returns nothing and records no event.
        /// </summary>
        public void FelhasznaloBeallitasokFrissites(DBFelhasznalo felhasznalo)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool wasTransactionOpen = false;
            try
            {
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // OuterXml yields the whole Beallitasok node, its own tag included, as the text
                // that is stored.
                string settingsXml = felhasznalo.Beallitasok.OuterXml;

                // Logged at Debug level with the full XML, while the other write methods log at
                // Info without their values.
                _log.Debug("Felhasznalo beállítások Frissites; id: {0} beállítások: {1}", felhasznalo.Id,settingsXml);                

                parameters.Add(_dataProvider.CreateDataParameter("@par_beallitasok", settingsXml));

                // The id is formatted straight into the SQL, while the XML is passed as a
                // parameter.
                string query = string.Format("UPDATE felhasznalo t1 SET t1.beallitasok = @par_beallitasok WHERE t1.id = {0}", felhasznalo.Id);
                _dataProvider.ExecuteCommand(query, parameters);

                if (!wasTransactionOpen)
                    _dataProvider.Commit();

            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloBeallitasokFrissites", "Hiba a kártya csoport regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Sets only the jelszo column to the given value. It neither opens nor ends a transaction,
        /// so it runs in whatever transaction is open on _dataProvider, if any, and it records no
        /// event.
        /// </summary>
        public void FelhasznaloJelszoFrissites(DBFelhasznalo felhasznalo, string jelszo)
        {
            try
            {

                _log.Info("Felhasznalo jelszavának Frissites; id: {0}", felhasznalo.Id);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(_dataProvider.CreateDataParameter("@par_jelszo", jelszo));
                string query = string.Format("update felhasznalo t1 set t1.jelszo = @par_jelszo where t1.id = {0}", felhasznalo.Id);
                _dataProvider.ExecuteCommand(query, parameters);
                
            }
            catch (Exception ex)
            {
                // Passes null instead of the parameter list, so the password value is not handed
                // to the exception handler.
                throw _exceptionHandling(ex, "FelhasznaloJelszoFrissites", "Hiba a felhasználó jelszavának frissítésekor", null);
            }
        }

        /// <summary>
        /// Works like the password update but for telefonszam, with no transaction handling of its
        /// own. The new number is also written to the log.
        /// </summary>
        public void FelhasznaloTelefonFrissites(DBFelhasznalo felhasznalo, string tel)
        {
            try
            {

                _log.Info("Felhasznalo telefonszámának Frissites; id: {0}; telefon: {1}", felhasznalo.Id, tel);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", tel));
                string query = string.Format("update felhasznalo t1 set t1.telefonszam = @par_telefonszam where t1.id = {0}", felhasznalo.Id);
                _dataProvider.ExecuteCommand(query, parameters);

            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FelhasznaloTelefonFrissites", "Hiba a felhasználó jelszavának frissítésekor", null);
            }
        }

        /// <summary>
        /// Loads the active users whose group belongs to one of the csatolo ids from
        /// _felhasznalo.GetCsatoloIdList(). The result is keyed by user id and filled in ascending
        /// id order.
        /// </summary>
        public ObservableDictionary<int, DBFelhasznalo> FelhasznaloOsszesLekerdezes()
        {
            bool wasTransactionOpen = false;
            try
            {
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBFelhasznalo> entities = new ObservableDictionary<int, DBFelhasznalo>();

                _log.Info("Felhasznalók lekerdezes.");

                // The csatolo ids are inserted as text into IN (...). The inner joins drop any
                // user whose group, csatolo or vendeg row is missing. t1.id > 0 leaves out rows
                // with id 0 or below, and users of deleted groups (t2.d not 0) are hidden too.
                string query = string.Format("SELECT t1.id, t1.nev, t1.jelszo, t1.telefonszam, t1.sms_ertesites, t1.email, t1.email_ertesites, " 
                    +" t1.felhasznalo_csoport_id, t1.s, t2.nev AS felhasznalo_csoport_nev, t2.csatolo_id, t3.nev as csatolo_nev, t1.vendeg_id, t4.nev AS vendeg_nev " 
                    +" FROM felhasznalo t1 INNER JOIN felhasznalo_csoport t2 on (t1.felhasznalo_csoport_id = t2.id) INNER JOIN csatolo t3 ON (t2.csatolo_id = t3.id) " 
                    +" INNER JOIN vendeg t4 ON (t1.vendeg_id = t4.id) " 
                    +" WHERE ((t1.d = 0) and (t1.id > 0) and (t2.d = 0) and t2.csatolo_id in ({0})) order by t1.id asc",_felhasznalo.GetCsatoloIdList());
                DataTable tabla = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in tabla.Rows)
                {
                    // Each row builds a user from its columns, then SetCsatoloFromRow fills the
                    // group's csatolo from the same row.
                    DBFelhasznalo felhasznalo = new DBFelhasznalo( row);
                    felhasznalo.FelhasznaloCsoport.SetCsatoloFromRow(row);
                    entities.Add(felhasznalo.Id, felhasznalo);
                }

                if (!wasTransactionOpen)
                    _dataProvider.Commit();
                return entities;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloOsszesLekerdezes", "Hiba a felhasználók lekérdezésekor", null);
            }
        }
        
        /// <summary>
        /// Runs the same query and mapping as FelhasznaloOsszesLekerdezes but without the csatolo
        /// filter. It therefore returns active users of every csatolo and does not use
        /// _felhasznalo.
        /// </summary>
        public ObservableDictionary<int, DBFelhasznalo> FelhasznaloOsszesLekerdezesHTTPListener()
        {
            bool wasTransactionOpen = false;
            try
            {
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                ObservableDictionary<int, DBFelhasznalo> entities = new ObservableDictionary<int, DBFelhasznalo>();

                _log.Info("Felhasznalók lekerdezes.");

                string query = string.Format("SELECT t1.id, t1.nev, t1.jelszo, t1.telefonszam, t1.sms_ertesites, t1.email, t1.email_ertesites, "
                    + " t1.felhasznalo_csoport_id, t1.s, t2.nev as felhasznalo_csoport_nev, t2.csatolo_id, t3.nev as csatolo_nev, t1.vendeg_id, t4.nev AS vendeg_nev "
                    + " FROM felhasznalo t1 INNER JOIN felhasznalo_csoport t2 on (t1.felhasznalo_csoport_id = t2.id) INNER JOIN csatolo t3 ON (t2.csatolo_id = t3.id) "
                    + " INNER JOIN vendeg t4 ON (t1.vendeg_id = t4.id) "
                    + " WHERE ((t1.d = 0) and (t1.id > 0) and (t2.d = 0)) order by t1.id asc");
                DataTable tabla = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in tabla.Rows)
                {
                    DBFelhasznalo felhasznalo = new DBFelhasznalo(row);
                    felhasznalo.FelhasznaloCsoport.SetCsatoloFromRow(row);
                    entities.Add(felhasznalo.Id, felhasznalo);
                }

                if (!wasTransactionOpen)
                    _dataProvider.Commit();
                return entities;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloOsszesLekerdezesHTTPListener", "Hiba a felhasználók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the users whose verzio is greater than the given one, limited to the csatolo
        /// list of _felhasznalo. For example, verzio 5 returns rows with verzio 6 and up. There is
        /// no d filter, so deleted users are returned as well, with IsDeleted set from the d
        /// column.
        /// </summary>
        public List<DBFelhasznalo> FelhasznaloLekerdezes(uint verzio)
        {
            bool wasTransactionOpen = false;
            try
            {
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                List<DBFelhasznalo> felhasznalok = new List<DBFelhasznalo>();
                // When _felhasznalo is null, nothing is queried and an empty list is returned,
                // still after committing a transaction opened here.
                if (_felhasznalo != null)
                {
                    _log.Info("Felhasznalók lekerdezes.");
                    
                    string query = string.Format("SELECT t1.id, t1.nev, t1.jelszo, t1.telefonszam, t1.sms_ertesites, t1.email, t1.email_ertesites, " 
                        +" t1.felhasznalo_csoport_id, t1.s, t2.nev AS felhasznalo_csoport_nev, t1.d, t2.csatolo_id, t3.nev AS csatolo_nev, t1.vendeg_id, t4.nev AS vendeg_nev " 
                        +" FROM felhasznalo t1 INNER JOIN felhasznalo_csoport t2 ON (t1.felhasznalo_csoport_id = t2.id)  "
                        +" INNER JOIN csatolo t3 ON (t2.csatolo_id = t3.id) INNER JOIN vendeg t4 ON (t1.vendeg_id = t4.id) " 
                        +" WHERE ((t1.id > 0) and (t1.verzio > {0}) and (t2.csatolo_id in ({1}))) order by t1.id asc",verzio,_felhasznalo.GetCsatoloIdList());
                    DataTable tabla = _dataProvider.ReadDataTable(query);

                    foreach (DataRow row in tabla.Rows)
                    {
                        DBFelhasznalo felhasznalo = new DBFelhasznalo(row);
                        // d is selected only by this query, so only the users returned here get
                        // IsDeleted set from the row.
                        felhasznalo.SetIsDeletedFromRow(row);
                        // One extra query per user loads its linked devices, so a result of n
                        // users costs n + 1 queries in all.
                        felhasznalo.ODEszkozok = SajatEszkozLekerdezes(felhasznalo);
                        felhasznalok.Add(felhasznalo);
                    }
                }

                if (!wasTransactionOpen)
                    _dataProvider.Commit();
                return felhasznalok;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloLekerdezes", "Hiba a felhasználók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the jelszo of an active user with the given email, or null if there is none. The
        /// input is lowercased to match the stored form. There is no ORDER BY, so which row comes
        /// first when several users share an email is up to the database.
        /// </summary>
        public string FelhasznaloJelszoLekerdezesEmailAlapjan(string email)
        {
            try
            {
                List<DBFelhasznalo> felhasznalok = new List<DBFelhasznalo>();
                _log.Info("Felhasznalók jelszavának lekérdezése. Email: {0}", email);
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(_dataProvider.CreateDataParameter("@par_email", email.ToLower()));
                string query = string.Format("select t1.jelszo from felhasznalo t1 where ((t1.d = 0) and (t1.email = @par_email))");
                DataTable tabla = _dataProvider.ReadDataTable(query, parameters);
                return tabla.Rows.Count > 0 ? tabla.Rows[0][0].ToString() : null;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FelhasznaloJelszoLekerdezesEmailAlapjan", "Hiba a Felhasznaló Jelszavának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Runs the same lookup as the one above but returns the nev column. It gives null when no
        /// active user has the email.
        /// </summary>
        public string FelhasznaloNevLekerdezesEmailAlapjan(string email)
        {
            try
            {
                List<DBFelhasznalo> felhasznalok = new List<DBFelhasznalo>();
                _log.Info("Felhasznalók nevének lekérdezése. Email: {0}",email);
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(_dataProvider.CreateDataParameter("@par_email", email.ToLower()));
                string query = string.Format("select t1.nev from felhasznalo t1 where ((t1.d = 0) and (t1.email = @par_email))");
                DataTable tabla = _dataProvider.ReadDataTable(query, parameters);
                return tabla.Rows.Count > 0 ? tabla.Rows[0][0].ToString() : null;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FelhasznaloNevLekerdezesEmailAlapjan", "Hiba a Felhasznaló nevének lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the active user whose name matches without regard to case and whose jelszo
        /// matches exactly, or null when none does. On a match, the user is first filled from the
        /// row and then completed by further repository calls, all before the commit.
        /// </summary>
        public DBFelhasznalo FelhasznaloEllenorzes(string felhasznalo_nev, string jelszo)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool wasTransactionOpen = false;
            try
            {
                _log.Debug("Felhasználó ellenőrzése: név: {0}", felhasznalo_nev);
                wasTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!wasTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                DBFelhasznalo felhasznalo = null;

                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", felhasznalo_nev));
                parameters.Add(_dataProvider.CreateDataParameter("@par_jelszo", jelszo));

                string query = string.Format("SELECT FIRST 1 t1.id, t1.nev, t1.jelszo, t1.telefonszam, t1.sms_ertesites,"
                    + " t1.email, t1.email_ertesites, t1.beallitasok, t1.s, "
                    + " t1.felhasznalo_csoport_id, t2.nev AS felhasznalo_csoport_nev, t1.vendeg_id, t3.nev AS vendeg_nev "
                    + " FROM felhasznalo t1 INNER JOIN felhasznalo_csoport t2 ON (t1.felhasznalo_csoport_id = t2.id) "
                    + " INNER JOIN vendeg t3 ON (t1.vendeg_id = t3.id) "
                    + " WHERE (UPPER(t1.nev) = UPPER(@par_nev) AND t1.jelszo = @par_jelszo AND t1.d = 0) ");
                DataTable tabla = _dataProvider.ReadDataTable(query, parameters);

                if (tabla.Rows.Count > 0)
                {
                    DataRow row = tabla.Rows[0];
                    felhasznalo = new DBFelhasznalo(row);
                    // The device groups are loaded through SajatEszkozCsoportRepository, and the
                    // devices through this class's own SajatEszkozLekerdezes.
                    felhasznalo.ListEszkozCsoport = new SajatEszkozCsoportRepository(_ri).SajatEszkozCsoportLekerdezes(felhasznalo);
                    felhasznalo.ODEszkozok = SajatEszkozLekerdezes(felhasznalo);
                    // Settings are read from the beallitasok column, which only this query selects
                    // among the user lookups.
                    felhasznalo.SetBeallitasokFromRow(row);
                    // The group built from the row is replaced by a full load by id. The id is
                    // read from the row-built group, so this step must come after the constructor.
                    felhasznalo.FelhasznaloCsoport = new FelhasznaloCsoportRepository(_ri).FelhasznaloCsoportLekerdezes(felhasznalo.FelhasznaloCsoport.Id);
                    felhasznalo.ListCsatolo = new CsatoloRepository(_ri).CsatoloLekerdezesFelhasznalohoz(felhasznalo);
                }

                if (!wasTransactionOpen)
                    _dataProvider.Commit();

                return felhasznalo;
            }
            catch (Exception ex)
            {
                if (!wasTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "FelhasznaloEllenorzes", "Hiba a felhasználó ellenőrzésekor", parameters);
            }
        }

        /// <summary>
        /// Loads a user's linked devices, keyed by device id in ascending order. Only devices with
        /// d = 0 and s = 0 and links with d = 0 are returned, so a link flagged with d = 1 by
        /// FelhasznaloFrissites no longer shows. It opens no transaction and runs in the caller's,
        /// as when called from FelhasznaloLekerdezes or FelhasznaloEllenorzes.
        /// </summary>
        public ObservableDictionary<uint, DBDevice> SajatEszkozLekerdezes(DBFelhasznalo felhasznalo)
        {
            try
            {
                ObservableDictionary<uint, DBDevice> eszkozok = new ObservableDictionary<uint, DBDevice>();

                _log.Debug("Felhasználó Eszközeinek lekérdezése, felhasznaloId: {0}", felhasznalo.Id);

                // The user id is formatted into the SQL; a user with no active links gives an
                // empty dictionary.
                string query = string.Format("SELECT t1.id, t1.gyari_szam, t1.nev, t1.eszkoz_tipus_id, t4.nev as eszkoz_tipus_nev " 
                                        +" FROM eszkoz t1 inner join rel_eszkoz_felhasznalo t2 on (t1.id = t2.eszkoz_id) " 
                                        +" INNER JOIN felhasznalo t3 on (t2.felhasznalo_id = t3.id) "
                                        +" INNER JOIN eszkoz_tipus t4 ON (t1.eszkoz_tipus_id = t4.id) "
                                        +" WHERE (t1.d = 0) and (t1.s = 0) and (t2.d = 0) and (t3.id = {0}) order by t1.id asc", felhasznalo.Id);
                DataTable tabla = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in tabla.Rows)
                {
                    // Each device is filled from the row's id, gyari_szam, nev and type columns.
                    // The id is set first, because it is used as the key.
                    DBDevice eszkoz = new DBDevice();
                    eszkoz.SetIdFromRow(row);
                    eszkoz.SetGyariSzamFromRow(row);
                    eszkoz.SetNevFromRow(row);                    
                    eszkoz.SetEszkozTipusFromRow(row);
                    eszkozok.Add(eszkoz.Id, eszkoz);
                }

                return eszkozok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "SajatEszkozLekerdezes", "Hiba a felhasználóhoz tartozó eszközök lekérdezésekor", null);
            }
        }
    }
}
