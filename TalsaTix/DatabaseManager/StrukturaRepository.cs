/*
 * Writes and reads structure records, each tied to one device and holding an XML string. A new
 * record is inserted through a stored procedure inside a transaction that is opened only if none
 * is already open, and a creation event is logged before the commit. Reads come in three forms:
 * every record above a given version, one record by id, and the latest record for a device. The
 * last two return null unless exactly one row comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    public class StrukturaRepository : ARepository
    {
        public StrukturaRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Inserts entity.XmlString for entity.Eszkoz through sp_i_struktura and writes the
        /// returned ID back to the entity and the response. There is no ERROR check here. A missing
        /// or non-numeric ID makes UInt32.Parse throw, which rolls back a transaction this method
        /// opened.
        /// </summary>
        public EntityDBOperationResponse StrukturaRegisztracio(DBStruktura entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                // entity.Id is logged before it is assigned, so the logged id is whatever the
                // entity held on entry.
                _log.Info("Struktúra Regisztracio;  id: {0}, eszköz: {1}",
                    entity.Id, entity.Eszkoz.Id);
                lip.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
                lip.Add(this._dataProvider.CreateDataParameter("@par_xml", entity.XmlString));
                lip.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", Classes.DateTimeServer.Instance.DTNow));
                DataTable dt = this._dataProvider.ReadDataTable("sp_i_struktura", lip, CommandType.StoredProcedure);
                // lekérjük az id-t
                entity.Id = UInt32.Parse(dt.Rows[0]["ID"].ToString());
                retval.Id = entity.Id;

                // esemény hozzáadása
                EsemenyRepository eer = new EsemenyRepository(this._ri);
                // Unlike the other DBEsemeny calls shown here, which pass 0 as the last argument,
                // this one passes the device id.
                eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.StrukturaFelvetel, "", entity.Id,
                    CutString(entity.ToStringAll(), 1000), "", entity.Eszkoz.Id));

                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "StrukturaRegisztracio", "Hiba a struktúra regisztrációjakor", lip);
            }
        }

        /// <summary>
        /// Returns every structure whose verzio is strictly greater than the argument, in no set
        /// order because the query has no ORDER BY. For example, verzio 5 returns rows with
        /// versions 6 and above and skips 5 itself. No transaction is used.
        /// </summary>
        public List<DBStruktura> StrukturaLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBStruktura> retval = new List<DBStruktura>();
                _log.Info("Struktúrák lekérdezése.");
                string sql = String.Format(
                   " select t1.id, t1.eszkoz_id, t1.xml, t1.datum_ido, t1.verzio from struktura t1 " +
                   " where (t1.verzio > {0}) ", verzio);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBStruktura b = new DBStruktura(dr);
                    retval.Add(b);
                }
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "StrukturaLekerdezesVerzio", "Hiba a struktúrák lekérdezésekor");
            }
        }


        /// <summary>
        /// Reads one record through SP_S_STRUKTURA. Zero or several rows give null, while a single
        /// row whose ID is DBNull gives a default DBStruktura instead. Callers therefore have to
        /// handle both an absent result and an empty one.
        /// </summary>
        public DBStruktura StrukturaLekerdezes(uint id)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            try
            {
                _log.Debug("Struktúra lekérdezése. Id: {0}", id);
                lip.Add(this._dataProvider.CreateDataParameter("@par_id", id));
                DataTable dt = this._dataProvider.ReadDataTable("SP_S_STRUKTURA", lip, CommandType.StoredProcedure);
                if (dt.Rows.Count != 1)
                    return null;
                DBStruktura retval = new DBStruktura();
                if (!(dt.Rows[0]["ID"] is System.DBNull))
                    retval = new DBStruktura(dt.Rows[0]);
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "StrukturaLekerdezes", "Hiba a struktúra lekérdezésekor", lip);
            }
        }

        /// <summary>
        /// Asks SP_S_UTOLSO_STRUKTURA for the device's latest record; which row counts as latest is
        /// up to the procedure. Returns null unless exactly one row comes back, and unlike
        /// StrukturaLekerdezes it does no DBNull check on ID.
        /// </summary>
        public DBStruktura StrukturaUtolsoLekerdezes(uint eszkozId)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            try
            {
                _log.Debug("Utolsó Struktúra lekérdezése.");
                lip.Add(this._dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                DataTable dt = this._dataProvider.ReadDataTable("SP_S_UTOLSO_STRUKTURA", lip, CommandType.StoredProcedure);
                if (dt.Rows.Count != 1)
                    return null;
                return new DBStruktura(dt.Rows[0]);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "StrukturaUtolsoLekerdezes", "Hiba az utolsó Struktúra lekérdezésekor", lip);
            }
        }
    }
}
