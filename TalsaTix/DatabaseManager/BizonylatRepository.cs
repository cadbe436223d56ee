/*
 * Inserts a bizonylat row. The serial number is set to one above the highest existing sorszam for
 * the same ceg and tipus, the entity's fields and its XML form are stored, and the new id is read
 * back into the entity. The work runs in a transaction the method opens itself unless the caller
 * already has one open.
 */
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class BizonylatRepository : ARepository
    {
        public BizonylatRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// BizonylatRegisztracio
        /// </summary>
        /// <param name="entity"></param>
        public void BizonylatRegisztracio(DBBizonylat entity)
        {
            // The list is created outside the try so the catch can pass the parameters added so
            // far to _exceptionHandling.
            var parameters = new List<IDbDataParameter>();
            bool startTransaction = false;
            try
            {
                // startTransaction is true when a caller's transaction is already open; in that
                // case this method neither commits nor rolls back.
                startTransaction = _dataProvider.IsTransactionOpen;
                if (!startTransaction)
                    _dataProvider.BeginTransaction(true);
                _log.Info("BizonylatRegisztracio");
                // Numbering is counted separately for each pair of ceg and tipus. With sorszam 1
                // to 7 for one company and type, the new row gets 8, while a different type of the
                // same company counts on from its own maximum.
                var querysorszam =
                        string.Format("SELECT MAX(t1.sorszam) FROM bizonylat t1 WHERE ((t1.ceg_id = {0}) AND (t1.tipus = {1}))",
                            entity.Ceg.Id, (int)entity.BizonylatTipus);
                var strsorszam = _dataProvider.ReadOneData(querysorszam);
                // MAX over no rows returns NULL, which is read as empty, so the first bizonylat of
                // a pair gets sorszam 1.
                if (!string.IsNullOrEmpty(strsorszam))
                    entity.Sorszam = int.Parse(strsorszam) + 1;
                else
                    entity.Sorszam = 1;

                parameters.Add(_dataProvider.CreateDataParameter("@par_sorszam", entity.Sorszam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_ceg_id", entity.Ceg.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_tipus", (int)entity.BizonylatTipus));
                // An EgyedId of 0 or less is stored as NULL rather than as a number.
                parameters.Add(_dataProvider.CreateDataParameter("@par_egyed_id_1", entity.EgyedId1 > 0 ? entity.EgyedId1 : (object)System.DBNull.Value));
                parameters.Add(_dataProvider.CreateDataParameter("@par_egyed_id_2", entity.EgyedId2 > 0 ? entity.EgyedId2 : (object)System.DBNull.Value));
                parameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", entity.DatumIdoKezdet));
                parameters.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", entity.DatumIdoVeg));
                parameters.Add(_dataProvider.CreateDataParameter("@par_verzio", entity.Verzio));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                // The whole entity is also kept in serialized form in the xml column, produced by
                // SaveToXml.
                parameters.Add(_dataProvider.CreateDataParameter("@par_xml", entity.SaveToXml()));
                // The return-value parameter is added last, and the id is read back from the last
                // parameter, so nothing may be added after it.
                parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                var queryString =
                    string.Format(
                        "INSERT INTO bizonylat(sorszam, ceg_id, tipus, egyed_id_1, egyed_id_2, kezdo_datum_ido, veg_datum_ido, " +
                        " verzio, datum_ido, xml) VALUES (@par_sorszam, @par_ceg_id, @par_tipus, @par_egyed_id_1, @par_egyed_id_2, @par_kezdo_datum_ido, @par_veg_datum_ido, @par_verzio, @par_datum_ido, @par_xml) returning id"
                        );
                _dataProvider.ExecuteCommand(queryString, parameters);
                // The returned id is parsed as an int and then cast to uint for entity.Id.
                entity.Id = (uint)int.Parse(parameters[parameters.Count - 1].Value.ToString());
                if (!startTransaction)
                    _dataProvider.Commit();
            }
            catch (System.Exception exception)
            {
                // The method rolls back only a transaction it opened itself, then passes the error
                // on with the parameters built so far.
                if (!startTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exception, "BizonylatRegisztracio", "Hiba a bizonylat regisztrációjakor", parameters);
            }
        }
    }
}
