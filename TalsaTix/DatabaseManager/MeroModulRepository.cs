/*
 * Reads and writes rows of the mero_modul table. Registration and update go through stored
 * procedures that return an ERROR code, deletion sets the d flag, and the other writes are direct
 * UPDATE statements for the xml and analog threshold columns. Registration, update, deletion and
 * the batch position update start a transaction only when none is open, and commit or roll back
 * only a transaction they started themselves. A successful registration, update or deletion also
 * records an event through EsemenyRepository. The queries turn each DataRow into a DBMeroModul,
 * and the version query also returns deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Relies on members inherited from ARepository: _dataProvider for SQL, _log, _ri to build
    /// further repositories, _exceptionHandling to wrap and rethrow errors, and CutString to
    /// shorten event text.
    /// </summary>
    public class MeroModulRepository : ARepository
    {
        public MeroModulRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Mérő modul regisztráció
        /// </summary>
        /// <param name="entity">Mérő modul adatait tároló entitás</param>
        /// <param name="maxMeroModulSzam">Egy eszközhöz tartozó mérő modulok maximális darabszáma</param>
        /// <returns></returns>
        public EntityDBOperationResponse MeroModulRegisztracio(DBMeroModul entity, int maxMeroModulSzam)
        {
            // Declared outside the try block so the catch block can pass the parameters built so
            // far to _exceptionHandling.
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();
            bool inTransaction = false;

            try
            {
                EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();

                // When a caller already holds an open transaction, this method joins it and leaves
                // the commit or rollback to that caller.
                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mérő modul regisztráció;  mérő modul gyári száma: {0}", entity.GyariSzam);

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                // The note is cut to its first 1000 characters, so a 1500-character note is stored
                // as 1000 and a 20-character note is unchanged. A null Megjegyzes throws here,
                // which rolls back and rethrows.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0,Math.Min(entity.Megjegyzes.Length,1000))));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
                // The whole entity is serialized to XML for the xml column, the same column that
                // MeroModulPozicioFrissites later overwrites.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_xml", entity.SaveToXml().OuterXml));
                // The timestamp comes from DateTimeServer.Instance.DTNow, not DateTime.Now.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // The stored procedure enforces the per-device limit and reports a breach as ERROR
                // 2.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_max_mero_modul_szam", maxMeroModulSzam));

                //Tárolt eljárás meghívása
                DataTable dtResult = _dataProvider.ReadDataTable("sp_i_mero_modul", sqlParameterList, CommandType.StoredProcedure);

                //Visszatérési érték értékelése
                int returnValue = int.Parse(dtResult.Rows[0]["ERROR"].ToString());
                // The code is read from the first result row. An empty result throws, which rolls
                // back. Codes other than 0, 1 and 2 still set Error but leave Message unset.
                responseEntity.Error = returnValue;
                if (returnValue == 0)
                {
                    responseEntity.Message = "Mérő modul létrehozása sikeres!";
                    // The new ID is parsed only on success, and it is set on the entity before the
                    // event below, which refers to entity.Id.
                    entity.Id = uint.Parse(dtResult.Rows[0]["ID"].ToString());
                    responseEntity.Id = entity.Id;

                    //Esemény beírása az adatbázisba
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.MeroModulFelvetel, "", entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (returnValue == 1)
                    responseEntity.Message = "Mérő modul létrehozása sikertelen! Ilyen gyári számmal már szerepel mérő modul az adatbázisban!";
                else if (returnValue == 2)
                    responseEntity.Message = string.Format("Mérő modul létrehozása sikertelen! Ehhez az eszközhöz már fel lett véve {0} darab mérő modul!", maxMeroModulSzam);
                
                // Failure codes 1 and 2 throw no exception, so the transaction is still committed
                // and the caller must inspect Error.
                if (!inTransaction)
                    _dataProvider.Commit();

                return responseEntity;
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back. The exception is then rethrown as
                // the object that _exceptionHandling returns, which receives the method name, a
                // message and the parameters.
                if (!inTransaction)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MeroModulRegisztracio", "Hiba a mérő modul regisztrációjakor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modul frissítése
        /// </summary>
        /// <param name="originalEntity">A mérő modul eredeti adatait tároló entitás</param>
        /// <param name="entity">A módosított mérő modul adatait tároló entitás</param>
        /// <param name="maxMeroModulSzam">Egy eszközhöz tartozó mérő modulok maximális darabszáma</param>
        /// <returns></returns>
        public EntityDBOperationResponse MeroModulFrissites(DBMeroModul originalEntity, DBMeroModul entity, int maxMeroModulSzam)
        {
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();
            bool inTransaction = false;

            try
            {
                //Válasz entity létrehozása az id beállításával
                EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
                // The Id is set first so the response carries the module's id even when the
                // procedure reports a failure code.
                responseEntity.Id = entity.Id;

                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mérő modul frissítés; id: {0}", entity.Id);

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length,1000))));
                // For the limit parameter below: with maxMeroModulSzam = 4 and an unchanged
                // Eszkoz.Id, 5 is passed. If the module moves to another device, 4 is passed.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
                // SP_U_MERO_MODUL counts the module itself while it stays on the same device, so
                // the limit is raised by that one module.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_max_mero_modul_szam", originalEntity.Eszkoz.Id == entity.Eszkoz.Id ? maxMeroModulSzam + 1 : maxMeroModulSzam));

                //Tárolt eljárás meghívása
                DataTable dtResult = _dataProvider.ReadDataTable("SP_U_MERO_MODUL", sqlParameterList, CommandType.StoredProcedure);

                //Visszatérési érték értékelése
                int returnValue = int.Parse(dtResult.Rows[0]["ERROR"].ToString());
                // As in registration, unknown codes leave Message unset. The code 2 message shows
                // the unraised maxMeroModulSzam.
                responseEntity.Error = returnValue;
                if (returnValue == 0)
                {
                    // The event stores the original and new ToStringAll texts, each cut to 1000
                    // characters, so the change can be compared.
                    responseEntity.Message = "Mérő modul frissítése sikeres!";

                    //Esemény beírása az adatbázisba
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.MeroModulFrissites, "", entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));
                }
                else if (returnValue == 1)
                    responseEntity.Message = "Mérő modul frissítése sikertelen! Ilyen gyári számmal már szerepel mérő modul az adatbázisban!";
                else if (returnValue == 2)
                    responseEntity.Message = string.Format("Mérő modul létrehozása sikertelen! Ehhez az eszközhöz már fel lett véve {0} darab mérő modul!", maxMeroModulSzam);

                // The transaction is committed even when the procedure returned code 1 or 2.
                if (!inTransaction)
                    _dataProvider.Commit();

                return responseEntity;
            }
            catch (Exception ex)
            {
                if (!inTransaction)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MeroModulFrissites", "Hiba a mérő modul frissítésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modul törlése
        /// </summary>
        /// <param name="entity">A törlendő mérő modul adatait tároló entitás</param>
        /// <returns></returns>
        public EntityDBOperationResponse MeroModulTorles(DBMeroModul entity)
        {
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();
            bool inTransaction = false;

            try
            {
                //Válasz entity létrehozása az id beállításával
                EntityDBOperationResponse responseEntity = new EntityDBOperationResponse();
                // The response carries only the Id. Error and Message are never assigned in this
                // method.
                responseEntity.Id = entity.Id;

                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mérő modul törlése; mérő modul id: {0}", entity.Id);

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                // This soft delete only sets d = 1 and keeps the row. MeroModulOsszesLekerdezes
                // and MeroModulLekerdezesEszkozhoz filter on d = 0. The affected row count is not
                // checked, so an unknown id still produces an event.
                string sqlCommand = string.Format("update mero_modul t1 set t1.d = 1 where t1.id = @par_id");
                _dataProvider.ExecuteCommand(sqlCommand, sqlParameterList);

                //Esemény beírása az adatbázisba
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.MeroModulTorles, "", entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));

                if (!inTransaction)
                    _dataProvider.Commit();

                return responseEntity;
            }
            catch (Exception ex)
            {
                if (!inTransaction)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MeroModulTorles", "Hiba a mérő modul törlésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modul pozíciójának frissítése
        /// </summary>
        /// <param name="entity">A frissítendő mérő modul adatait tároló entitás</param>
        public void MeroModulPozicioFrissites(DBMeroModul entity)
        {
            // No transaction handling here: the update runs in whatever transaction is open, which
            // is how MeroModulokPozicioFrissites groups several calls.
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();

            try
            {
                _log.Info("Mérő modul pozíció frissítés; id: {0}", entity.Id);

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // The entire xml column is replaced with the entity's current serialized form, not
                // only a position value.
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_xml", entity.SaveToXml().OuterXml));

                string sqlCommand = string.Format("update mero_modul t1 set t1.xml = @par_xml where t1.id = @par_id");
                _dataProvider.ExecuteCommand(sqlCommand, sqlParameterList);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MeroModulPozicioFrissites", "Hiba a mérő modul pozíciójának frissítésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modulok pozíciójának frissítése
        /// </summary>
        /// <param name="listEntity">A frissítendő mérő modulok adatait tároló entitások</param>
        public void MeroModulokPozicioFrissites(List<DBMeroModul> listEntity)
        {
            // This list stays empty. A failing inner call has already wrapped its error with its
            // own parameters, and that exception is caught and passed to _exceptionHandling once
            // more here.
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();
            bool inTransaction = false;

            try
            {
                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction)
                    _dataProvider.BeginTransaction(true);

                // If this method opened the transaction, one failing entity rolls back the updates
                // already made for earlier entities. An empty list commits a transaction with no
                // writes.
                foreach (DBMeroModul entity in listEntity)
                {
                    MeroModulPozicioFrissites(entity);
                }

                if (!inTransaction)
                    _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                if (!inTransaction)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MeroModulokPozicioFrissites", "Hiba a mérő modul pozíciójának frissítésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Analóg mérő modul küszöb frissítése
        /// </summary>
        /// <param name="entity"></param>
        public void MeroModulAnalogKuszobFrissites(DBMeroModul entity)
        {
            // No transaction handling and no event record: the statement runs in whatever
            // transaction the caller has open, if any.
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();

            try
            {
                // The log line contains the full ToStringAll text, not just the id.
                _log.Info("Mérő modul analog küszöb frissítés;  MM: {0}", entity.ToStringAll());

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_analog_kuszob", entity.AnalogKuszob));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_analog_kuszob_also", entity.AnalogKuszobAlso));
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                // Only the two threshold columns change, and the xml column and other data stay
                // untouched.
                string sqlCommand = "update mero_modul t1 set t1.analog_kuszob = @par_analog_kuszob, t1.analog_kuszob_also = @par_analog_kuszob_also where t1.id = @par_id";

                _dataProvider.ExecuteCommand(sqlCommand, sqlParameterList);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MeroModulAnalogKuszobFrissites", "Hiba a mérő modul analóg küszöb frissítésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modulok lekérdezése
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<uint, DBMeroModul> MeroModulOsszesLekerdezes()
        {
            try
            {
                // The modules are keyed by Id, and the rows are added in ascending id order.
                ObservableDictionary<uint, DBMeroModul> listEntity = new ObservableDictionary<uint, DBMeroModul>();

                _log.Info("Mérő modulok lekérdezése.");

                //Lekérdezés összeállítása
                string sqlCommand = string.Format("select t1.id, t1.gyari_szam, t1.eszkoz_id, t2.nev as eszkoz_nev, t1.megjegyzes, t1.tipus, t1.analog_kuszob,t1.analog_kuszob_also, t1.xml, t1.datum_ido from mero_modul t1" +
                    " inner join eszkoz t2 on (t1.eszkoz_id = t2.id)" +
                    " where ((t1.d = 0) and (t1.s = 0) and (t2.d = 0)) order by t1.id asc");

                //Lekérdezés végrehajtása
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                //Adatok értelmezése
                foreach (DataRow dr in dt.Rows)
                {
                    // The DBMeroModul(DataRow) constructor reads the selected columns, including
                    // eszkoz_nev from the joined device.
                    DBMeroModul entity = new DBMeroModul(dr);
                    listEntity.Add(entity.Id, entity);
                }

                return listEntity;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MeroModulOsszesLekerdezes", "Hiba a mérő modulok lekérdezésekor");
            }
        }

        /// <summary>
        /// Mérő modulok lekérdezése
        /// </summary>
        /// <returns></returns>
        public List<DBMeroModul> MeroModulLekerdezes(uint verzio)
        {
            // Declared outside the try block so the catch block can report the verzio parameter.
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();

            try
            {
                List<DBMeroModul> listEntity = new List<DBMeroModul>();

                _log.Info("Mérő modul lekérdezése.");

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_verzio", verzio));

                //Lekérdezés összeállítása
                string sqlCommand = "select t1.id, t1.gyari_szam, t1.eszkoz_id, t2.nev as eszkoz_nev, t1.megjegyzes, t1.tipus, t1.xml, " +
                    " t1.datum_ido, t1.d, t1.analog_kuszob, t1.analog_kuszob_also, t1.verzio from mero_modul t1" +
                    " inner join eszkoz t2 on (t1.eszkoz_id = t2.id)" +
                    " where (t1.verzio > @par_verzio)" +
                    " order by t1.id asc";

                //Lekérdezés végrehajtása
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand, sqlParameterList, CommandType.Text);

                //Adatok értelmezése
                foreach (DataRow dr in dt.Rows)
                {
                    DBMeroModul entity = new DBMeroModul(dr);
                    // Only this query selects the d and verzio columns, so only here are the
                    // deletion flag and version copied onto the entity.
                    entity.SetIsDeletedFromRow(dr);
                    entity.SetVerzioFromRow(dr);
                    listEntity.Add(entity);
                }

                return listEntity;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MeroModulLekerdezes", "Hiba a mérő modulok lekérdezésekor", sqlParameterList);
            }
        }

        /// <summary>
        /// Mérő modulok lekérdezése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <returns></returns>
        public List<DBMeroModul> MeroModulLekerdezesEszkozhoz(uint eszkozId)
        {
            List<IDbDataParameter> sqlParameterList = new List<IDbDataParameter>();

            try
            {
                List<DBMeroModul> listEntity = new List<DBMeroModul>();

                _log.Info("Mérő modul gyári számok lekérdezése. eszkozId: {0}", eszkozId);

                //Paraméterek összeállítása
                sqlParameterList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));

                //Lekérdezés összeállítása
                string sqlCommand = "select t1.id, t1.gyari_szam, t1.megjegyzes, t1.eszkoz_id, t1.tipus, t1.analog_kuszob, " + 
                    " t1.analog_kuszob_also from mero_modul t1" +
                                                  " where ((t1.d = 0) and (t1.s = 0) and (t1.eszkoz_id = @par_eszkoz_id)) order by t1.id asc";

                //Lekérdezés végrehajtása
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand, sqlParameterList, CommandType.Text);

                //Adatok értelmezése
                foreach (DataRow dr in dt.Rows)
                {
                    // The same constructor receives a narrower set of columns here than in the
                    // other two queries.
                    DBMeroModul entity = new DBMeroModul(dr);
                    listEntity.Add(entity);
                }

                return listEntity;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MeroModulLekerdezesEszkozhoz", "Hiba a mérő modulok lekérdezésekor", sqlParameterList);
            }
        }
    }
}
