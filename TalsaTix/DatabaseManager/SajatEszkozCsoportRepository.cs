/*
 * Stores and reads a user's own device groups. Each group is a named row owned by one user, plus
 * relation rows that link it to devices. Registration, update and deletion open a transaction only
 * when the data provider has none open, and commit or roll back only a transaction they opened.
 * Registration and deletion also record an event through EsemenyRepository before committing. The
 * query method loads the user's groups that are not marked deleted, then calls this class's device
 * query for each one, so every group comes back with its devices already attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Works through the inherited _dataProvider, _log, _ri and _exceptionHandling members; _ri is
    /// handed on to EsemenyRepository when an event is recorded.
    /// </summary>
    public class SajatEszkozCsoportRepository : ARepository
    {
        public SajatEszkozCsoportRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Inserts a group for the given user through sp_i_eszkoz_csoport, whose first row carries
        /// ERROR and, on success, ID. On ERROR 0 the new id is written back into entity, every
        /// device in entity.ODEszkozok.OC is linked to it, and a creation event is logged. On ERROR
        /// 1 only a duplicate-name message is set and nothing else is written. Any other ERROR
        /// value is returned with no message.
        /// </summary>
        public EntityDBOperationResponse SajatEszkozCsoportRegisztracio(DBFelhasznalo felhasznalo, DBSajatEszkozCsoport entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            // Declared before the try so the catch block can read it. It records whether a
            // caller's transaction was already open; in that case this method neither commits nor
            // rolls back, leaving that to the caller.
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Eszköz csoport Regisztracio;  nev: {0}, felhasznalo_id: {1}",
                    entity.Nev, felhasznalo.Id);
                lip.Add(this._dataProvider.CreateDataParameter("@par_felhasznalo_id", felhasznalo.Id));
                lip.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                lip.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", Classes.DateTimeServer.Instance.DTNow));
                DataTable dt = this._dataProvider.ReadDataTable("sp_i_eszkoz_csoport", lip, CommandType.StoredProcedure);
                // Only the first row is read. int.Parse throws if ERROR is missing or not numeric,
                // which sends control to the catch block and its rollback.
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());
                retval.Error = error;
                if (error == 0)
                {
                    retval.Message = "Eszköz csoport felvétele sikeres!";
                    // lekérjük az id-t
                    entity.Id = int.Parse(dt.Rows[0]["ID"].ToString());
                    // The id is kept on the entity as well as on the response because the relation
                    // calls and the event below use entity.Id.
                    retval.Id = entity.Id;
                    // track all devices
                    foreach (DBDevice d in entity.ODEszkozok.OC)
                    {
                        // Each device gets its own parameter list. @par_d 0 is the value this
                        // class passes when a device joins a group, and the device query below
                        // only returns relations whose d is 0.
                        List<IDbDataParameter> lip2 = new List<IDbDataParameter>();
                        lip2.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", d.Id));
                        lip2.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.Id));
                        lip2.Add(this._dataProvider.CreateDataParameter("@par_d", 0));
                        this._dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_ESZKOZ_CSOPORT", lip2);
                    }
                    
                    // esemény hozzáadása
                    EsemenyRepository eer = new EsemenyRepository(this._ri);
                    // The event is written before the commit, so an exception here goes to the
                    // catch block, which rolls back a transaction this method opened. The id is
                    // cast to uint for DBEsemeny, and the entity text goes through CutString with
                    // a limit of 1000.
                    eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozCsoportFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                    
                }
                else if (error == 1)
                    retval.Message = "Eszköz csoport felvétele sikertelen! Ilyen névvel már szerepel eszköz csoport az adatbázisban!";
                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                // Rolls back only a transaction this method opened, then throws whatever
                // _exceptionHandling returns for the exception and the parameter list.
                throw _exceptionHandling(e, "EszkozCsoportRegisztracio", "Hiba az eszköz csoport regisztrációjakor", lip);
            }
        }

        public EntityDBOperationResponse SajatEszkozCsoportFrissites(DBSajatEszkozCsoport originalEntity, DBSajatEszkozCsoport entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                retval.Id = entity.Id;
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Eszköz Csoport Frissites; id: {0}",
                    entity.Id);
                lip.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
                lip.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                // String.Format has no arguments here; the values are bound through the named
                // parameters.
                String sql = String.Format("update eszkoz_csoport t1 set t1.nev = @par_nev where t1.id = @par_id");
                this._dataProvider.ExecuteCommand(sql, lip);

                // ami benne volt ő pedig most nincs benne.
                List<uint> lostdevices = new List<uint>();
                // Removed devices are the keys present in the original but not in the new entity.
                // They are collected first and written in a separate loop.
                foreach (uint did in originalEntity.ODEszkozok.Keys)
                {
                    if (!entity.ODEszkozok.ContainsKey(did))
                        lostdevices.Add(did);
                }
                foreach(uint did in lostdevices)
                {
                    // The shared lip list is cleared and reused for each removal, so the catch
                    // block reports whichever parameters lip last held. The additions below use
                    // their own lists and never touch lip.
                    lip.Clear();
                    lip.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", did));
                    lip.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.Id));
                    lip.Add(this._dataProvider.CreateDataParameter("@par_d", 1));
                    this._dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_ESZKOZ_CSOPORT", lip);
                }
                // ami nem volt benne és most benne van.
                List<uint> newdevices = new List<uint>();
                // Added devices are the keys present in the new entity but not in the original.
                foreach (uint did in entity.ODEszkozok.Keys)
                {
                    if (!originalEntity.ODEszkozok.ContainsKey(did))
                        newdevices.Add(did);
                }
                foreach (uint did in newdevices)
                {
                    List<IDbDataParameter> lip2 = new List<IDbDataParameter>();
                    lip2.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", did));
                    lip2.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.Id));
                    lip2.Add(this._dataProvider.CreateDataParameter("@par_d", 0));
                    this._dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_ESZKOZ_CSOPORT", lip2);
                }

                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozCsoportFrissites", "Hiba az eszköz csoport frissítésekor", lip);
            }
        }

        /// <summary>
        /// Sets D = 1 on the group row instead of deleting it, so the query in this class, which
        /// filters on d = 0, stops returning it. The device relation rows are left as they are. A
        /// deletion event holding the entity text is logged before the commit.
        /// </summary>
        public EntityDBOperationResponse SajatEszkozCsoportTorles(DBSajatEszkozCsoport entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                retval.Id = entity.Id;
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Eszköz csoport Torles; id: {0}",
                    entity.Id);
                lip.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
                String sql = String.Format("update eszkoz_csoport t1 set t1.D = 1 where t1.id = @par_id");
                this._dataProvider.ExecuteCommand(sql, lip);

                // esemény hozzáadása
                EsemenyRepository eer = new EsemenyRepository(this._ri);
                eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozCsoportTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));

                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozCsoportTorles", "Hiba az eszköz csoport törlésekor", lip);
            }
        }

        /// <summary>
        /// Returns the user's groups keyed by id, read in ascending id order. Each group is filled
        /// with its devices by one extra query, so N groups cost N + 1 queries. A user with no
        /// groups gets an empty dictionary.
        /// </summary>
        public Classes.ObservableDictionary<int, DBSajatEszkozCsoport> SajatEszkozCsoportLekerdezes(DBFelhasznalo felhasznalo)
        {
            try
            {
                Classes.ObservableDictionary<int, DBSajatEszkozCsoport> retval = new Classes.ObservableDictionary<int, DBSajatEszkozCsoport>();
                _log.Info("Saját Eszköz csoportok lekérdezése");
                string sql = String.Format(
                    "select t1.id, t1.felhasznalo_id, t1.nev " +
                    " from eszkoz_csoport t1" +
                    " where (t1.d = 0) and (t1.felhasznalo_id = {0})" +
                    " order by t1.id asc", felhasznalo.Id);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBSajatEszkozCsoport ec = new DBSajatEszkozCsoport(dr);
                    foreach (DBDevice d in this.EszkozLekerdezesSajatEszkozCsoporthoz(ec))
                    {
                        // Devices are keyed by their Id in ODEszkozok, the same keys
                        // SajatEszkozCsoportFrissites compares to find added and removed devices.
                        ec.ODEszkozok.Add(d.Id, d);
                    }
                    retval.Add(ec.Id, ec);
                }
                return retval;
            }
            catch (Exception e)
            {
                // This method only reads, so it opens no transaction, and the catch block just
                // wraps the exception without a parameter list.
                throw _exceptionHandling(e, "SajatEszkozCsoportLekerdezes", "Hiba a saját eszköz csoport lekérdezésekor");
            }
        }

        public List<DBDevice> EszkozLekerdezesSajatEszkozCsoporthoz(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                List<DBDevice> retval = new List<DBDevice>();
                // The log line dereferences eszkozCsoport.Felhasznalo, so the group passed in must
                // carry its owner.
                _log.Info("Eszközök lekérdezése saját eszköz csoporthoz. felhasznaloId: {0}", eszkozCsoport.Felhasznalo.Id);
                string sql = String.Format(
                    "select t1.id, t1.gyari_szam, t1.nev " +
                    " from eszkoz t1" +
                    " inner join rel_eszkoz_eszkoz_csoport t2 on (t1.id = t2.eszkoz_id)" +
                    " inner join eszkoz_csoport t3 on (t2.eszkoz_csoport_id = t3.id)" +
                    " where (t1.d = 0) and (t1.s = 0) and (t2.d = 0) and (t3.id = {0})" +
                    " order by t1.id asc"
                    , eszkozCsoport.Id);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    // Only id, gyari_szam and nev are read, each through its own setter; other
                    // DBDevice fields keep their default values.
                    DBDevice dbdevice = new DBDevice();
                    dbdevice.SetIdFromRow(dr);
                    dbdevice.SetGyariSzamFromRow(dr);
                    dbdevice.SetNevFromRow(dr);
                    retval.Add(dbdevice);
                }
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozLekerdezesSajatEszkozCsoporthoz", "Hiba az eszköz csoporthoz tartozó eszközök lekérdezésekor");
            }
        }
    }
}
