/*
 * Reads and writes beallitas_din rows, which are name/value settings keyed by eszkoz_id and nev.
 * It also manages a per-eszkoz_id version number kept in the verzio table under the name
 * beallitas_dinamikus. The reads format the values into SQL text, with single quotes in names
 * doubled. AddOrUpdate looks up an existing row by eszkoz_id and nev, then inserts or updates it
 * using parameters, inside a transaction it opens only when none is already open.
 * ValtozottBeallitasEszkozIdLekerdezes returns the distinct eszkoz_id values of rows whose verzio
 * is above a given number.
 */
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Data;

namespace TalsaTix.DatabaseManager
{
    public class BeallitasokDinamikusRepository : ARepository
    {
        public BeallitasokDinamikusRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Rows that fail to convert to DBBeallitasDinamikus are logged and skipped, so the list
        /// can be shorter than the result set. A failure of the query itself is rethrown as a
        /// DBException.
        /// </summary>
        public List<DBBeallitasDinamikus> Lekerdezes(uint eszkozId)
        {
            _log.Debug(string.Format("BeallitasokDinamikusRepository lekerdezese EszközId: {0}", eszkozId));
            try
            {
                var list = new List<DBBeallitasDinamikus>();

                string queryBeallitas = string.Format("select t1.id, t1.nev, t1.ertek, t1.eszkoz_id, t1.d, t1.verzio from beallitas_din t1 where t1.eszkoz_id = '{0}'", eszkozId);

                DataTable dt = _dataProvider.ReadDataTable(queryBeallitas);

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var beallitas = new DBBeallitasDinamikus(dr);

                        list.Add(beallitas);
                    }
                    catch (Exception exin)
                    {
                        // The returned DBException is discarded here, so the error is only logged
                        // and the loop moves on to the next row.
                        _exceptionHandling(exin, "Lekerdezes", "HIBA a dinamikus beállítások kiolvasásakor az adatbázisból");
                    }
                }

                _log.Debug("Beallitasok Dinamikus lekerdezese sikeres.");
                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "Lekerdezes", "Hiba a dinamikus beállítások lekérdezésekor");
            }
        }

        public DBBeallitasDinamikus Lekerdezes(uint eszkozId, string nev)
        {
            _log.Debug(string.Format("BeallitasokDinamikusRepository lekerdezese EszközId: {0}, nev: {1}", eszkozId, nev));
            try
            {
                DBBeallitasDinamikus beallitas = null;

                // Doubling single quotes lets a name such as O'x match as literal text, and a null
                // name is searched as an empty string.
                string queryBeallitas = string.Format("select t1.id, t1.nev, t1.ertek, t1.eszkoz_id, t1.d, t1.verzio from beallitas_din t1 where t1.eszkoz_id = '{0}' and t1.nev = '{1}'", eszkozId, (nev ?? "").Replace("'", "''"));

                DataTable dt = _dataProvider.ReadDataTable(queryBeallitas);

                // Only exactly one matching row gives a result. Zero rows, several rows, or a row
                // that fails to convert all return null.
                if (dt.Rows.Count == 1)
                {
                    try
                    {
                        beallitas = new DBBeallitasDinamikus(dt.Rows[0]);
                    }
                    catch (Exception exin)
                    {
                        _exceptionHandling(exin, "Lekerdezes", "HIBA a dinamikus paraméter kiolvasásakor az adatbázisból");
                    }
                }

                _log.Debug("Beallitasok dinamikus lekerdezese sikeres.");
                return beallitas;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "Lekerdezes", "Hiba a dinamikus beállítások lekérdezésekor");
            }
        }

        public UInt16 BeallitasokDinamikusVerzioLekerdezes(uint eszkozId)
        {
            try
            {
                string queryVerzio = string.Format("select t1.ertek from verzio t1 where (t1.eszkoz_id = '{0}') and (t1.nev = 'beallitas_dinamikus')", eszkozId);

                string ertek = _dataProvider.ReadOneData(queryVerzio);

                // A missing or empty version value is reported as 0.
                if (string.IsNullOrEmpty(ertek))
                    return 0;

                // The value is parsed as UInt32 and then cast. In an unchecked context, values
                // above 65535 keep only their low 16 bits, so 65537 becomes 1. Non-numeric text
                // throws and is rethrown as a DBException.
                return (UInt16)UInt32.Parse(ertek);

            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "BeallitasokDinamikusVerzioLekerdezes", "Hiba a beállítások verzió lekérdezésekor");
            }
        }

        public void BeallitasokDinamikusVerzioModositas(uint eszkozId, UInt16 ujertek)
        {
            _log.Debug("BeallitasokDinamikusVerzioModositas : {0}", ujertek);
            try
            {
                // This only updates an existing verzio row. If no row matches the eszkoz_id and
                // the name, nothing changes.
                string queryVerzio = string.Format("UPDATE verzio t1 SET t1.ertek = {0} WHERE (t1.eszkoz_id = '{1}') and (t1.nev = 'beallitas_dinamikus')", ujertek, eszkozId);

                _dataProvider.ExecuteCommand(queryVerzio);

            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "BeallitasokDinamikusVerzioModositas", "Hiba a beállítások verzió módosításakor");
            }
        }

        public void AddOrUpdate(DBBeallitasDinamikus e)
        {
            var dbparams = new List<System.Data.IDbDataParameter>();
            // localtrans records whether a transaction was already open. If one was, the caller
            // owns it, and this method neither commits nor rolls back.
            bool localtrans = false;
            try
            {
                localtrans = _dataProvider.IsTransactionOpen;
                if (!localtrans)
                    _dataProvider.BeginTransaction(true);

                // The id lookup runs inside the transaction and decides between insert and update.
                // The name is quote-doubled here, just as in Lekerdezes.
                string id = _dataProvider.ReadOneData(string.Format("select t1.id from beallitas_din t1 where(t1.eszkoz_id = '{0}' and t1.nev = '{1}')", e.EszkozId, (e.Nev ?? "").Replace("'", "''")));

                if (string.IsNullOrEmpty(id))
                {
                    // New rows get datum_ido from DateTimeServer.Instance.DTNow, with d and s set
                    // to 0.
                    DateTime now = DateTimeServer.Instance.DTNow;

                    dbparams.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", e.EszkozId));
                    dbparams.Add(_dataProvider.CreateDataParameter("@PAR_NEV", e.Nev));
                    dbparams.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", e.Ertek));
                    dbparams.Add(_dataProvider.CreateDataParameter("@par_datum_ido", now));
                    dbparams.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    dbparams.Add(_dataProvider.CreateDataParameter("@par_s", 0));

                    string insertBeallitas = "insert into beallitas_din (eszkoz_id,nev,ertek,datum_ido,d,s) values (@PAR_ESZKOZ_ID, @PAR_NEV, @PAR_ERTEK, @par_datum_ido, @par_d, @par_s) returning id";

                    _dataProvider.ExecuteCommand(insertBeallitas, dbparams);

                    e.Id = Int32.Parse(dbparams[dbparams.Count - 1].Value.ToString());
                }
                else
                {
                    // On update only ertek changes, and the id found by the lookup selects the
                    // row.
                    dbparams.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", e.Ertek));
                    dbparams.Add(_dataProvider.CreateDataParameter("@PAR_ID", id));

                    string updateBeallitas = string.Format("update beallitas_din set ertek = @par_ertek where id = @PAR_ID");

                    _dataProvider.ExecuteCommand(updateBeallitas, dbparams);
                }

                if (!localtrans)
                    _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                // The rollback happens only when this call began the transaction. An outer
                // transaction is left to its owner, which receives the rethrown DBException.
                if (!localtrans)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "AddOrUpdate", "Hiba a dinamikus beállítások módosításakor", dbparams);
            }
        }

        public List<uint> ValtozottBeallitasEszkozIdLekerdezes(uint verzio)
        {
            try
            {
                List<uint> list = new List<uint>();

                // Rows are ordered by verzio ascending, and the Contains check keeps only the
                // first occurrence of each eszkoz_id. For example, rows (5, v3), (2, v4), (5, v6)
                // give [5, 2].
                string queryBeallitas = string.Format("select t1.eszkoz_id from beallitas_din t1 where (t1.verzio > {0}) order by t1.verzio asc", verzio);

                DataTable dt = _dataProvider.ReadDataTable(queryBeallitas);

                foreach (DataRow dr in dt.Rows)
                {
                    // The value is parsed from the column's text, so a null or negative eszkoz_id
                    // throws and is rethrown as a DBException.
                    uint val = uint.Parse(dr[0].ToString());
                    if (!list.Contains(val))
                        list.Add(val);
                }
                return list;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ValtozottBeallitasEszkozIdLekerdezes", "Hiba a dinamikus beaállítások eszköz id-jának lekérdezésekor");
            }
        }
    }
}
