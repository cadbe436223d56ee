/*
 * Stores and reads movement entitlement records (mozgas_jogcim rows) through the shared data
 * provider. Each write method joins a transaction the caller already holds, or else opens one,
 * commits it and rolls it back on error itself. It then rethrows any failure through
 * _exceptionHandling together with its parameter list. Registration, update and deletion check the
 * MOZGAS_JOGCIM permission first and record the change as an event. Update and deletion also queue
 * a SEND_MOZGAS_JOGCIM command for every RFID terminal device. Deletion only sets d = 1, and the
 * list query returns only rows with d = 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    public class MozgasJogcimRepository : ARepository
    {
        public MozgasJogcimRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// Mozgás jogcím regisztráció rendszer
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MozgasJogcimRegisztracioRendszer(DBMozgasJogcim entity)
        {
            // Inserts a row with a caller-supplied id and s = 1. There is no permission check,
            // event entry or id read-back, so the returned response carries neither Id nor
            // Message.
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                var ret = new EntityDBOperationResponse();

                // Records whether an outer caller already holds a transaction. Only when none is
                // open does this method begin, commit or roll back, so a call made from another
                // repository stays inside that caller's unit of work.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                //Adatok feltöltése
                var now = DateTimeServer.Instance.DTNow;
                iparParams.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_szin", entity.Szin));
                // The timestamp comes from DateTimeServer.Instance.DTNow, and the same value
                // pattern is used by the other insert below.
                iparParams.Add(_dataProvider.CreateDataParameter("@par_datum_ido", now));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                // Rows inserted here carry s = 1, while rows from MozgasJogcimRegisztracio carry s
                // = 0; both start with d = 0.
                iparParams.Add(_dataProvider.CreateDataParameter("@par_s", 1));

                var sql = String.Format(@"INSERT INTO mozgas_jogcim (id, nev, szin, datum_ido, d, s) VALUES (@par_id, @par_nev, @par_szin, @par_datum_ido, @par_d, @par_s)");

                _dataProvider.ExecuteCommand(sql, iparParams);

                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                // _exceptionHandling receives the method name, a message and the parameters, and
                // the exception it returns is what the caller sees.
                throw _exceptionHandling(ex, "MozgasJogcimRegisztracioRendszer", "Hiba a mozgás jogcím regisztrációjakor", iparParams);
            }
        }


        /// <summary>
        /// Mozgás jogcím regisztráció
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MozgasJogcimRegisztracio(DBMozgasJogcim entity)
        {
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                var ret = new EntityDBOperationResponse();

                // A missing permission returns Error 1000 before any transaction is begun, so
                // nothing has to be rolled back.
                if (!_dataProvider._checkJog(DBProgramFunkcio.MOZGAS_JOGCIM.Id))
                {
                    ret.Error = 1000;
                    ret.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return ret;
                }

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mozgás jogcím regisztráció: {0}", entity.ToStringAll());

                //Mozgás jogcim id ellenőrzése
                if (_dataProvider.GetGeneratorValue("GEN_MOZGAS_JOGCIM_ID") >= 254)
                {
                    // When the id generator has reached 254, Error 1 is returned and no row is
                    // written. The commit below still runs, closing a transaction that holds no
                    // insert.
                    ret.Error = 1;
                    ret.Message = "Nem vehető fel több mozgás jogcím!";
                }

                else 
                {
                    //Adatok feltöltése
                    var now = DateTimeServer.Instance.DTNow;
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_szin", entity.Szin));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_napi_munkaido", entity.NapiMunkaido, DbType.Time));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_napi_munkaido_osszes", entity.NapiMunkaidoOsszesJogcimmel, DbType.Time));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_kezdet", entity.Kezdet, DbType.Time));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_veg", entity.Veg, DbType.Time));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_datum_ido", now));
                    // The boolean flags are stored as integers, with true as 1 and false as 0.
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_ma", entity.IsMaSzamit ? 1 : 0));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_holnaptol", entity.IsHolnaptolSzamit ? 1 : 0));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    iparParams.Add(_dataProvider.CreateDataParameter("@par_s", 0));

                    // This must stay the last parameter, because after execution its Value, filled
                    // from the statement's returning id, is read back by index Count - 1.
                    iparParams.Add(_dataProvider.CreateDataParameter("@id", (short)0, DbType.Int16, ParameterDirection.ReturnValue));

                    var sql = String.Format(@"INSERT INTO mozgas_jogcim (nev, szin, napi_munkaido, napi_munkaido_osszes, kezdet, veg, datum_ido, ma, holnaptol, d, s) VALUES (@par_nev, @par_szin, @par_napi_munkaido, @par_napi_munkaido_osszes, @par_kezdet, @par_veg, @par_datum_ido, @par_ma, @par_holnaptol, @par_d, @par_s) returning id");

                    _dataProvider.ExecuteCommand(sql, iparParams);

                    // The value is parsed as Int16 to match the short id. For example, a returned
                    // 17 sets entity.Id and ret.Id to 17, which the event entry below then uses.
                    entity.Id = Int16.Parse(iparParams[iparParams.Count - 1].Value.ToString());
                    ret.Id = entity.Id;
                    ret.Message = "Mozgás jogcím regisztráció sikeres!";

                    // Események naplózása
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                        EsemenyTipus.MozgasJogcimFelvetel,
                        "",
                        (uint)entity.Id,
                        CutString(entity.ToStringAll(), 1000),
                        "",
                        0u)); 
                }

                // Only the transaction this method opened is committed; otherwise the caller
                // decides when the insert and its event become permanent.
                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MozgasJogcimRegisztracio", "Hiba a mozgás jogcím regisztrációjakor", iparParams);
            }
        }

        /// <summary>
        /// Mozgás jogcím frissítés
        /// </summary>
        /// <param name="originalEntity"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MozgasJogcimFrissites(DBMozgasJogcim originalEntity, DBMozgasJogcim entity)
        {

            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

                if (!_dataProvider._checkJog(DBProgramFunkcio.MOZGAS_JOGCIM.Id))
                {
                    ret.Error = 1000;
                    ret.Message = EntityDBOperationResponseError.GetJogErrorString();
                    return ret;
                }

                // The id is copied into the response up front, so even a successful update returns
                // the id it targeted.
                ret.Id = entity.Id;

                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Mozgás jogcím frissítés: {0}", entity.ToStringAll());

                iparParams.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_szin", entity.Szin));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_napi_munkaido", entity.NapiMunkaido, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_napi_munkaido_osszes", entity.NapiMunkaidoOsszesJogcimmel, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_kezdet", entity.Kezdet, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_veg", entity.Veg, DbType.Time));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_ma", entity.IsMaSzamit ? 1 : 0));
                iparParams.Add(_dataProvider.CreateDataParameter("@par_holnaptol", entity.IsHolnaptolSzamit ? 1 : 0));

                var sql = String.Format(@"UPDATE mozgas_jogcim t1 SET t1.nev = @par_nev, t1.szin = @par_szin, t1.napi_munkaido = @par_napi_munkaido,  t1.napi_munkaido_osszes = @par_napi_munkaido_osszes, t1.kezdet = @par_kezdet, t1.veg = @par_veg, t1.ma = @par_ma, t1.holnaptol = @par_holnaptol WHERE t1.id = @par_id");

                // Every stored column except id, datum_ido, d and s is overwritten. An id matching
                // no row makes the UPDATE affect nothing.
                _dataProvider.ExecuteCommand(sql, iparParams);

                // Érintett eszközökre frissités parancs küldése
                var sql1 = string.Format("SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id = {0}", (int)EszkozTipus.RFIDTerminal);
                // The device query embeds the integer value of EszkozTipus.RFIDTerminal, and every
                // returned device gets one SEND_MOZGAS_JOGCIM command queued. With no terminals
                // the loop does nothing.
                var dt1 = _dataProvider.ReadDataTable(sql1);
                var parancsRepo = new ParancsRepository(_ri);

                foreach (DataRow r in dt1.Rows)
                {
                    // The id column is parsed from its string form into uint, because DBDevice.Id
                    // is built only from that.
                    uint eid = uint.Parse(r["id"].ToString());
                    var dbEszkoz = new DBDevice() { Id = eid };
                    parancsRepo.InsertParancs(dbEszkoz, Devices.Command.SEND_MOZGAS_JOGCIM, "", 0);
                }

                ret.Message = "Mozgás jogcím frissítése sikeres!";

                // Események naplózása
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                    EsemenyTipus.MozgasJogcimFrissites,
                    "",
                    (uint)entity.Id,
                    CutString(originalEntity.ToStringAll(), 1000),
                    CutString(entity.ToStringAll(), 1000),
                    0u));

                // The update, the queued commands and the event entry end together. A failure in
                // any of them reaches the catch, which rolls back if this method began the
                // transaction.
                if (!isTransactionOpen)
                    _dataProvider.Commit();

                return ret;
            }
            catch (Exception ex)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "MozgasJogcimFrissites", "Hiba a mozgás jogcím frissítésekor", iparParams);
            }
        }

        /// <summary>
        /// Mozgás jogcím törlése
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse MozgasJogcimTorles(DBMozgasJogcim entity)
        {
            var iparParams = new List<IDbDataParameter>();
            bool isTransactionOpen = false;

            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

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

                _log.Info("Mozgás jogcím törlése: {0}", entity.ToStringAll());

                iparParams.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));

                // This is a soft delete: the row stays, but d = 1 excludes it from
                // MozgasJogcimOsszesLekerdezes.
                var sql = String.Format(@"UPDATE mozgas_jogcim t1 SET t1.d = 1 WHERE t1.id = @par_id");

                _dataProvider.ExecuteCommand(sql, iparParams);

                // Érintett eszközökre frissités parancs küldése
                var sql1 = string.Format("SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id = {0}", (int)EszkozTipus.RFIDTerminal);
                // The same terminal notification as in MozgasJogcimFrissites runs here, so a
                // deletion also queues one command per RFID terminal.
                var dt1 = _dataProvider.ReadDataTable(sql1);
                var parancsRepo = new ParancsRepository(_ri);

                foreach (DataRow r in dt1.Rows)
                {
                    uint eid = uint.Parse(r["id"].ToString());
                    var dbEszkoz = new DBDevice() { Id = eid };
                    parancsRepo.InsertParancs(dbEszkoz, Devices.Command.SEND_MOZGAS_JOGCIM, "", 0);
                }

                // Események naplózása
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(
                    EsemenyTipus.MozgasJogcimTorles,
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

                throw _exceptionHandling(ex, "MozgasJogcimTorles", "Hiba a Mozgás Jogcim törlésekor", iparParams);
            }
        }

        /// <summary>
        /// Mozgás jogcímek összes lekérdezés
        /// </summary>
        /// <returns>ObservableDictionary<short, DBMozgasJogcim>objektum példány</returns>
        public ObservableDictionary<short, DBMozgasJogcim> MozgasJogcimOsszesLekerdezes()
        {
            try
            {
                // The dictionary is keyed by the short id and filled in ascending id order from
                // the query.
                var ret = new ObservableDictionary<short, DBMozgasJogcim>();
                _log.Debug("Mozgás jogcímek lekérdezése");

                var select = string.
                    Format(@"SELECT t1.id, t1.nev, t1.szin, t1.napi_munkaido, t1.napi_munkaido_osszes, t1.kezdet, t1.veg, t1.ma, t1.holnaptol, t1.s  FROM mozgas_jogcim t1 WHERE (t1.d = 0) ORDER BY t1.id asc");

                var dt = _dataProvider.ReadDataTable(select);
                foreach (DataRow r in dt.Rows)
                {
                    // DBMozgasJogcim builds itself from the selected columns. The d column is not
                    // selected, since only rows with d = 0 are returned.
                    var entity = new DBMozgasJogcim(r);
                    ret.Add(entity.Id, entity);
                }
                return ret;
            }
            catch (Exception ex)
            {
                // The query has no parameters, so null is passed in place of a parameter list.
                throw _exceptionHandling(ex, "MozgasJogcimOsszesLekerdezes", "Hiba a mozgás jogcímek lekérdezésekor", null);
            }
        }

        

        
    }
}
