/*
 * Writes and reads rows of the beallitas_valtozas table, which records settings changes per
 * device. One method inserts a change record and returns its new id; the other lists a device's
 * records within a time window. The insert joins a transaction already open on the shared
 * _dataProvider, and otherwise opens, commits or rolls back its own, so it can run alone or as one
 * step of a larger unit of work. Both methods pass failures to _exceptionHandling and throw what
 * it returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository over the shared _dataProvider and _log inherited from ARepository.
    /// </summary>
    public class BeallitasValtozasRepository : ARepository
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ri"></param>
        public BeallitasValtozasRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }
        #endregion Constructors
        /// <summary>
        /// Inserts entity as a new row, stores the database-generated id back into entity.Id and
        /// returns the same id in an EntityDBOperationResponse. The parameter list is declared
        /// outside the try so the catch can pass the values bound so far to _exceptionHandling for
        /// the error text.
        /// </summary>
        public EntityDBOperationResponse BeallitasValtozasRegisztracio(DBBeallitasValtozas entity)
        {

            //Hiba string összeállításához paraméter lista
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            bool isTransactionOpen = false;
            try
            {
                EntityDBOperationResponse ret = new EntityDBOperationResponse();

                // Remember whether a caller already owns a transaction. Only when none is open
                // does this method begin, commit and roll back, so a caller's transaction is never
                // ended here.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);
                // Logging runs inside the try after the transaction starts, so a failure in
                // ToStringAll also rolls back an owned transaction.
                _log.Info("BeallitasValtozasRegisztracio: {0}",entity.ToStringAll());

                parList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.EszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@par_esemeny_datum_ido", entity.EsemenyDatumIdo, DbType.DateTime));
                parList.Add(_dataProvider.CreateDataParameter("@par_beallitas_verzio", entity.BeallitasVerzio));
                parList.Add(_dataProvider.CreateDataParameter("@par_adat_string", DM.StaticCutString(entity.AdatString,1000)));
                // datum_ido gets the current time from DateTimeServer, while esemeny_datum_ido
                // keeps the event time carried by the entity.
                parList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                // This ReturnValue parameter must stay the last entry, because after execution the
                // id produced by the returning clause is read from parList[parList.Count - 1].
                parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                string sqlCommand = string.Format("insert into beallitas_valtozas(eszkoz_id, esemeny_datum_ido, beallitas_verzio, adat_string, datum_ido) " +
                                                                 "VALUES (@par_eszkoz_id, @par_esemeny_datum_ido, @par_beallitas_verzio, @par_adat_string, @par_datum_ido) returning id");

                _dataProvider.ExecuteCommand(sqlCommand, parList);
                // If the returned value is null or not an integer, the parse throws and the catch
                // rolls back an owned transaction.
                entity.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                ret.Id = entity.Id;

                if (!isTransactionOpen)
                    _dataProvider.Commit();
                return ret;
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "BeallitasValtozasRegisztracio", "", parList);
            }
        }
        /// <summary>
        /// Beallitas valtozasok lekérdezése
        /// </summary>
        /// <param name="eszkozId">Az eszköz azonosítója</param>
        /// <param name="filter">Szűrési paraméterek</param>
        /// <returns>BeallitasValtozas lista</returns>
        public List<DBBeallitasValtozas> BeallitasValtozasLekerdezes(uint eszkozId,FilterDateTime filter)
        {
            string msg = "BeallitasValtozasLekerdezes";
            try
            {
                // Return érték
                List<DBBeallitasValtozas> retList = new List<DBBeallitasValtozas>();
                _log.Info(msg);
                // Both ends of the window are inclusive, so a record stamped exactly at
                // MettolDatumIdo or MeddigDatumIdo is returned. The dates enter the SQL text in
                // quotes through their default string form. Rows come back in ascending id order.
                string sqlCommand = string.Format(
                    "SELECT * FROM beallitas_valtozas t1"
                    + " WHERE t1.eszkoz_id = {0}"
                    + " and t1.esemeny_datum_ido >= '{1}' "
                    + "AND t1.esemeny_datum_ido <='{2}' "
                    + "ORDER BY t1.id ASC", eszkozId,filter.MettolDatumIdo,filter.MeddigDatumIdo);
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                // Each row is mapped by the DBBeallitasValtozas row constructor. An empty result
                // gives an empty list, not null.
                foreach (DataRow dr in dt.Rows)
                {
                    DBBeallitasValtozas bv = new DBBeallitasValtozas(dr);
                    retList.Add(bv);
                }

                _log.Info("Beállítás változás lekérdezése kész. Count: {0}", retList.Count);
                return retList;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasValtozasLekerdezes", "Hiba a beállítás változás lekérdezésekor");
            }
        }

    }
}
