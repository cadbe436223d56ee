/*
 * Creates, updates, deletes and reads rows of the felhasznalo_csoport table, along with their
 * jog_fcs_pf rows, which link a group to program_funkcio entries with a jog flag. Each public
 * write and list method opens a transaction only when none is already open, and commits or rolls
 * back only that transaction. This lets the methods run alone or inside a caller's transaction.
 * Successful writes also record a DBEsemeny through EsemenyRepository before the commit. Every
 * query that builds a DBFelhasznaloCsoport fills its FunctionList through the private loader, so
 * callers get each group with its functions attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class FelhasznaloCsoportRepository : ARepository
    {
        public FelhasznaloCsoportRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Inserts a new group, sets its jog_fcs_pf flags from entity.FunctionList, and logs a
        /// creation event. On success it writes the new id back into entity.Id and into the
        /// response.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloCsoportRegisztracio(DBFelhasznaloCsoport entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            // Holds whether a transaction was already open on entry. Commit and Rollback below use
            // it so that only a transaction begun here is closed here.
            bool transOpen = false;
            try
            {
                EntityDBOperationResponse eDBOperationResponse = new EntityDBOperationResponse();
                transOpen = _dataProvider.IsTransactionOpen;
                if (!transOpen)
                {
                    _dataProvider.BeginTransaction(true);
                
                }
                _log.Info("Felhasznalo Csoport Regisztracio;  felhasznalo csoport név: {0}", entity.Nev);
                // The name is cut to at most 250 characters, so a 300-character name is stored as
                // its first 250. A null Nev or Megjegyzes throws on .Length, which lands in the
                // catch and rolls back.
                pars.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                pars.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));                  
                pars.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));
                pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                pars.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                pars.Add(_dataProvider.CreateDataParameter("@par_s", 0));
                // Must stay the last parameter added, because the new id is read from
                // pars[pars.Count - 1] after the insert.
                pars.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                string cmdText = string.Format("insert into felhasznalo_csoport (nev, megjegyzes, csatolo_id, datum_ido, d, s) values (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_datum_ido, @par_d, @par_s) returning id");
                _dataProvider.ExecuteCommand(cmdText, pars);

                int error = 0;
                eDBOperationResponse.Error = error;
                if (error == 0)
                {
                    eDBOperationResponse.Message = "Felhasználó csoport létrehozása sikeres!";
                    
                    // Takes the value of the @id parameter as the new key, via its string form.
                    // Every later step in this branch uses entity.Id, so this must run first.
                    entity.Id = int.Parse(pars[pars.Count - 1].Value.ToString());
                    eDBOperationResponse.Id = entity.Id;
                    // These are updates only, so they change jog_fcs_pf rows that already exist
                    // for the new group id. A function with no such row is left unchanged. Jog
                    // true is written as 1 and false as 0.
                    foreach (DBFelhasznaloCsoportProgramFunkcio fcspf in entity.FunctionList.Values)
                    {
                        cmdText = string.Format("update jog_fcs_pf t1 set t1.jog = {0} where t1.felhasznalo_csoport_id = {1} and t1.program_funkcio_id = {2}", fcspf.Jog ? 1 : 0, entity.Id, fcspf.ProgramFunkcio.Id);
                        _dataProvider.ExecuteCommand(cmdText);
                    }

                    // The event stores the group's ToStringAll text cut to 1000 characters, with
                    // the id cast to uint.
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.FelhasznaloCsoportFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (error == 1)
                    eDBOperationResponse.Message = "Felhasználó csoport létrehozása sikertelen! Ilyen névvel már szerepel felhasználó csoport az adatbázisban!";
                if (!transOpen)
                {
                    _dataProvider.Commit();
                }
                return eDBOperationResponse;
            }
            catch (Exception e)
            {
                if (!transOpen)
                {
                    _dataProvider.Rollback();
                }
                // _exceptionHandling builds the exception that is thrown, given the method name, a
                // message and the parameter list for context. The rollback above runs first, so
                // nothing from this call stays in a transaction it opened.
                throw _exceptionHandling(e, "FelhasznaloCsoportRegisztracio", "Hiba a felhasználó csoport regisztrációjakor", pars);
            }
        }

        /// <summary>
        /// Updates megjegyzes and csatolo_id of an existing group, then its function flags, and
        /// logs an event with both the old and new ToStringAll snapshots. The name column is not
        /// part of this update.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloCsoportFrissites(DBFelhasznaloCsoport originalEntity, DBFelhasznaloCsoport entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            
            string cmdText;
            bool transOpen = false;
            try
            {
                EntityDBOperationResponse eDBOperationResponse = new EntityDBOperationResponse();
                // The response id is set before any database work, so it equals the caller's
                // entity id whatever the outcome.
                eDBOperationResponse.Id = entity.Id;
                transOpen = _dataProvider.IsTransactionOpen;
                if (!transOpen)
                {
                    _dataProvider.BeginTransaction(true);
                
                }

                _log.Info("Felhasznalo Frissites; id: {0}", entity.Id);
                pars.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                pars.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                pars.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));
              
                cmdText = string.Format("update felhasznalo_csoport t1 set t1.megjegyzes = @par_megjegyzes, t1.csatolo_id = @par_csatolo_id  where t1.id = @par_id");
                _dataProvider.ExecuteCommand(cmdText, pars);

                // Hands the whole FunctionList to JogFCSPFRepository. This runs inside the same
                // transaction scope, before the event is recorded.
                new JogFCSPFRepository(_ri).JogFCSPFFrissites(entity.FunctionList.Values.ToList());
                
                
                // originalEntity supplies the before-state text and entity the after-state text,
                // each cut to 1000 characters.
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.FelhasznaloCsoportFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));
                if (!transOpen)
                {
                    _dataProvider.Commit();
                }
                return eDBOperationResponse;
            }
            catch (Exception e)
            {
                if (!transOpen)
                {
                    _dataProvider.Rollback();
                }
                throw _exceptionHandling(e, "FelhasznaloCsoportFrissites", "Hiba a felhasználó csoport frissítésekor", pars);
            }
        }

        /// <summary>
        /// Deletes a group through the sp_d_felhasznalo_csoport stored procedure and turns its
        /// ERROR code into a response message. A creation event is not involved here; a deletion
        /// event is recorded only when the code is 0.
        /// </summary>
        public EntityDBOperationResponse FelhasznaloCsoportTorles(DBFelhasznaloCsoport entity)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            bool transOpen = false;
            try
            {
                EntityDBOperationResponse eDBOperationResponse = new EntityDBOperationResponse();
                eDBOperationResponse.Id = entity.Id;
                transOpen = _dataProvider.IsTransactionOpen;
                if (!transOpen)
                {
                    _dataProvider.BeginTransaction(true);

                }

                _log.Info("Felhasználó csoport törlése; felhasznalo_csoport_id: {0}", entity.Id);

                pars.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // The current server time from DateTimeServer is passed to the procedure along
                // with the id.
                pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow)); 

                DataTable dt = _dataProvider.ReadDataTable("sp_d_felhasznalo_csoport", pars, CommandType.StoredProcedure);
                // Reads ERROR from the first result row. An empty result throws on Rows[0], which
                // is caught and rolled back. For example, ERROR 3 gives the message that users
                // still belong to the group.
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());

                // Codes 1 to 3 are reported through the response and not thrown, so the
                // transaction is still committed below. Any code above 3 leaves Message unset.
                eDBOperationResponse.Error = error;
                if (error == 0)
                {
                    eDBOperationResponse.Message = "Felhasználó csoport törlése sikeres!";
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.FelhasznaloCsoportTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (error == 1)
                    eDBOperationResponse.Message = "Felhasználó csoport törlése sikertelen! Ez a felhasználó csoport nem létezik az adatbázisban!";
                else if (error == 2)
                    eDBOperationResponse.Message = "Felhasználó csoport törlése sikertelen! Rendszer felhasználó csoport nem törölhető!";
                else if (error == 3)
                    eDBOperationResponse.Message = "Felhasználó csoport törlése sikertelen! Létezik olyan felhasználó, aki ebbe a csoportba tartozik!";
                if (!transOpen)
                {
                    _dataProvider.Commit();
                }
                return eDBOperationResponse;               
            }
            catch (Exception e)
            {
                if (!transOpen)
                {
                    _dataProvider.Rollback();
                }
                throw _exceptionHandling(e, "FelhasznaloCsoportTorles", "Hiba a felhasználó csoport törlésekor", pars);
            }
         }
     


        /// <summary>
        /// Loads one group by id, with its csatolo name and function list. It returns null when no
        /// row matches. Because of the inner join, a group whose csatolo_id has no csatolo row is
        /// also not found. This query does not filter on the d column.
        /// </summary>
        public DBFelhasznaloCsoport FelhasznaloCsoportLekerdezes(int id)
        {
            try
            {
                DBFelhasznaloCsoport dbFelhasznaloCsoport = null;
                _log.Info("Felhasznaló csoport lekerdezes. Id: {0}", id);
                string cmdText = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t2.nev as csatolo_nev FROM felhasznalo_csoport t1 " +
                    " INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) WHERE (t1.id = {0})", id);
                DataTable dtResults = _dataProvider.ReadDataTable(cmdText);

                if (dtResults.Rows.Count > 0)
                {
                    dbFelhasznaloCsoport = new DBFelhasznaloCsoport(dtResults.Rows[0]);
                    // Fills the FunctionList of the new object in place; the returned dictionary
                    // is not needed here.
                    FelhasznaloCsoportOsszesProgramFunkcioLekerdezes(dbFelhasznaloCsoport);
                }

                return dbFelhasznaloCsoport;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "FelhasznaloCsoportLekerdezes", "Hiba a felhasználók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Loads every group whose d is 0, whose id is above 0, and whose csatolo_id is in the
        /// current user's csatolo list. The result is keyed by id and built in ascending id order.
        /// All reads, including each group's function query, run within one transaction when none
        /// was open.
        /// </summary>
        public ObservableDictionary<int, DBFelhasznaloCsoport> FelhasznaloCsoportOsszesLekerdezes()
        {
            bool transOpen = false;
            try
            {
                transOpen = _dataProvider.IsTransactionOpen;
                if (!transOpen)
                {
                    _dataProvider.BeginTransaction(true);
                
                }
                ObservableDictionary<int, DBFelhasznaloCsoport> ffm = new ObservableDictionary<int, DBFelhasznaloCsoport>();
                _log.Info("Felhasználó csoportok lekérdezése.");
                string cmdText = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t2.nev as csatolo_nev FROM felhasznalo_csoport t1 INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) " +
                                                        " WHERE ((t1.d = 0) and (t1.id > 0) and (t1.csatolo_id in ({0}))) order by t1.id asc", _felhasznalo.GetCsatoloIdList());
                DataTable dtResults = _dataProvider.ReadDataTable(cmdText);

                foreach (DataRow drFelhasznaloCsoport in dtResults.Rows)
                {
                    DBFelhasznaloCsoport felhasznaloCsoport = new DBFelhasznaloCsoport(drFelhasznaloCsoport);
                    FelhasznaloCsoportOsszesProgramFunkcioLekerdezes(felhasznaloCsoport);
                    // Add throws on a repeated key, but ids come from the table's id column, so
                    // each appears once here.
                    ffm.Add(felhasznaloCsoport.Id, felhasznaloCsoport);
                }
                if (!transOpen)
                {
                    _dataProvider.Commit();
                }
                return ffm;
            }
            catch (Exception e)
            {
                if (!transOpen)
                {
                    _dataProvider.Rollback();
                }
                throw _exceptionHandling(e, "FelhasznaloCsoportOsszesLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
            }
        }

       

        /// <summary>
        /// Returns groups whose verzio is greater than the given value, so passing 5 returns those
        /// at version 6 or later. Deleted rows are included, since there is no d filter, and marked
        /// through SetIsDeletedFromRow from the d column. When _felhasznalo is null it returns an
        /// empty list and still commits any transaction it opened.
        /// </summary>
        public List<DBFelhasznaloCsoport> FelhasznaloCsoportLekerdezes(uint verzio)
        {

            bool transOpen = false;
            try
            {
                transOpen = _dataProvider.IsTransactionOpen;
                if (!transOpen)
                {
                    _dataProvider.BeginTransaction(true);
                
                }
                List<DBFelhasznaloCsoport> felhasznaloCsoportList = new List<DBFelhasznaloCsoport>();
                if (_felhasznalo != null)
                {
                    _log.Info("Felhasználó csoportok lekérdezése.");
                    string cmdText = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.d, t1.csatolo_id, t2.nev as csatolo_nev FROM felhasznalo_csoport t1 " +
                        " INNER JOIN csatolo t2 ON (t1.csatolo_id = t2.id) where ((t1.id > 0) and (t1.verzio > {0}) and (t1.csatolo_id in ({1}))) order by t1.id asc", verzio, _felhasznalo.GetCsatoloIdList());
                    DataTable dtResults = _dataProvider.ReadDataTable(cmdText);

                    foreach (DataRow drFelhasznaloCsoport in dtResults.Rows)
                    {
                        DBFelhasznaloCsoport felhasznaloCsoport = new DBFelhasznaloCsoport(drFelhasznaloCsoport);
                        // Functions are loaded for deleted groups too, so callers get the full
                        // state of each changed row.
                        FelhasznaloCsoportOsszesProgramFunkcioLekerdezes(felhasznaloCsoport);
                        felhasznaloCsoport.SetIsDeletedFromRow(drFelhasznaloCsoport);
                        felhasznaloCsoportList.Add(felhasznaloCsoport);
                    }
                }
                if (!transOpen)
                {
                    _dataProvider.Commit();
                }
                return felhasznaloCsoportList;
            }
            catch (Exception e)
            {
                if (!transOpen)
                {
                    _dataProvider.Rollback();
                }
                throw _exceptionHandling(e, "FelhasznaloCsoportLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Adds a group's jog_fcs_pf rows to its FunctionList, keyed by program_funkcio_id, and
        /// returns that same dictionary. Only rows where both link and function have d = 0 and the
        /// function has s = 0 are taken. The FEJLESZTO group also gets functions whose aktiv is not
        /// above 0; other groups only get active ones.
        /// </summary>
        private Dictionary<int, DBFelhasznaloCsoportProgramFunkcio> FelhasznaloCsoportOsszesProgramFunkcioLekerdezes(DBFelhasznaloCsoport felhasznaloCsoport)
        {
            try
            {
                string cmdText = "";
                if (felhasznaloCsoport.Id == DBFelhasznaloCsoport.FEJLESZTO.Id)
                    cmdText = string.Format("select t1.id, t1.program_funkcio_id, t1.jog, t2.nev as program_funkcio_nev " +
                        " from jog_fcs_pf t1 inner join program_funkcio t2 on (t1.program_funkcio_id = t2.id) " +
                        " where ((t1.felhasznalo_csoport_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0)) order by t2.id"
                        , felhasznaloCsoport.Id);
                else
                    cmdText = string.Format("select t1.id, t1.program_funkcio_id, t1.jog, t2.nev as program_funkcio_nev " +
                        " from jog_fcs_pf t1 inner join program_funkcio t2 on (t1.program_funkcio_id = t2.id) " +
                        " where ((t1.felhasznalo_csoport_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0) and (t2.aktiv > 0)) order by t2.id"
                        , felhasznaloCsoport.Id);
                DataTable dtResults = _dataProvider.ReadDataTable(cmdText);
                foreach (DataRow drJogFCSPF in dtResults.Rows)
                {
                    // Dictionary.Add throws if a function id is already in FunctionList, so the
                    // list must not already hold these ids. Calling this twice on one object lands
                    // in the catch.
                    felhasznaloCsoport.FunctionList.Add(int.Parse(drJogFCSPF["program_funkcio_id"].ToString()), new DBFelhasznaloCsoportProgramFunkcio(drJogFCSPF));
                }
                return felhasznaloCsoport.FunctionList;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "FelhasznaloCsoportOsszesProgramFunkcioLekerdezes", "Hiba a felhasználó csoport funkciók lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Loads the functions of felhasznaloCsoport, limited to those the given user's own group
        /// holds with jog = 1. The t3 join drops every other function. Each row keeps the target
        /// group's own jog value. For example, if the user's group has jog 1 on function 7 and the
        /// target group has jog 0 on it, function 7 is returned with jog 0. Functions the user's
        /// group lacks are left out whatever the target holds.
        /// </summary>
        public Dictionary<int, DBFelhasznaloCsoportProgramFunkcio> FelhasznaloCsoportProgramFunkcioLekerdezes(DBFelhasznaloCsoport felhasznaloCsoport, DBFelhasznalo felhasznalo)
        {
            try
            {
                string cmdText = string.Format("select t1.id, t1.program_funkcio_id, t1.jog, t2.nev as program_funkcio_nev " +
                    " from jog_fcs_pf t1 inner join program_funkcio t2 on (t1.program_funkcio_id = t2.id) " +
                    " inner join jog_fcs_pf t3 on (t1.program_funkcio_id = t3.program_funkcio_id and t3.felhasznalo_csoport_id = {0} and t3.jog = 1) " +
                    " where ((t1.felhasznalo_csoport_id = {1}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0) and (t2.aktiv > 0)) order by t2.id"
                    , felhasznalo.FelhasznaloCsoport.Id, felhasznaloCsoport.Id);
                DataTable dtResults = _dataProvider.ReadDataTable(cmdText);
                foreach (DataRow drJogFCSPF in dtResults.Rows)
                {
                    // Like the private loader, this adds into the object's existing FunctionList.
                    // It throws on any function id already there.
                    felhasznaloCsoport.FunctionList.Add(int.Parse(drJogFCSPF["program_funkcio_id"].ToString()), new DBFelhasznaloCsoportProgramFunkcio(drJogFCSPF));
                }
                return felhasznaloCsoport.FunctionList;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "FelhasznaloCsoportProgramFunkcioLekerdezes", "Hiba a felhasználó csoport funkciók lekérdezésekor", null);
            }
        }

    }
}
