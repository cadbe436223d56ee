/*
 * Reads and updates log file records that are kept in a separate table for each device, named by
 * appending the device id to a fixed prefix. The query returns a batch of rows not yet marked as
 * processed, in id order. The update writes a record's damaged flag, processed flag and processing
 * time back by id. Setting Feldolgozva to 1 therefore drops that row from later query results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;

using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// TalsaTixWeatherStation RTK bázis napló file adatkezelő repository
    /// </summary>
    public class TalsaTixWeatherStationRTKBazisNaploRepository : ARepository
    {
        public TalsaTixWeatherStationRTKBazisNaploRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        /// Example: with eszkozId 5 and the default first of 10, this reads at most 10 rows from
        /// eszkoz_naplo_file_5.
        /// </summary>
        public List<DBNaploFile3> EszkozNaploFileNincsFeldolgozvaLekerdezes(UInt32 eszkozId, int first = 10)
        {
            string fuggveny = "EszkozNaploFileNincsFeldolgozvaLekerdezes";
            try
            {
                List<DBNaploFile3> result = new List<DBNaploFile3>();
                _log.Debug(fuggveny);
                int startIdo = Environment.TickCount;
                string naplofileTabla = string.Format("eszkoz_naplo_file_{0}", eszkozId);
                // The explicit null test is needed because in SQL a comparison with null is
                // unknown, so "<> 1" alone would skip rows that were never marked.
                string sql = string.Format("SELECT FIRST {0} t1.* " +
                    "FROM {1} t1 " +
                    "  WHERE t1.FELDOLGOZVA is null OR t1.FELDOLGOZVA <> 1 " +
                    "ORDER BY t1.id ", first, naplofileTabla);
                DataTable dataTable = _dataProvider.ReadDataTable(sql);
                foreach (DataRow row in dataTable.Rows)
                {
                    DBNaploFile3 enItem = new DBNaploFile3(row);
                    result.Add(enItem);
                }
                // Logs the elapsed milliseconds as the difference of two TickCount readings.
                _log.Debug("Ido: {0}", Environment.TickCount - startIdo);
                return result;
            }
            catch (Exception ex)
            {
                // The error is passed to _exceptionHandling, and whatever that returns is thrown.
                throw _exceptionHandling(ex, "EszkozNaploFileNincsFeldolgozvaLekerdezes", "", null);
            }
        }
        
        public void EszkozNaploFileFeldolgozva(UInt32 eszkozId, DBNaploFile3 nf)
        {
            string fuggveny = "EszkozNaploFileFeldolgozva";
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            try
            {
                _log.Debug(fuggveny);
                int startIdo = Environment.TickCount;
                // The table name has to be formatted into the SQL text, because parameters can
                // only carry values, not names.
                string naplofileTabla = string.Format("eszkoz_naplo_file_{0}", eszkozId);
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_id", nf.Id));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_serult", nf.Serult));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_feldolgozva", nf.Feldolgozva));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_feldolgozas_datum_ido", nf.FeldolgozasDatumIdo));
                string sql=string.Format("UPDATE {0} t1 set t1.serult = @par_serult, t1.feldolgozva = @par_feldolgozva, t1.feldolgozas_datum_ido = @par_feldolgozas_datum_ido " +
                        " WHERE t1.id = @par_id",naplofileTabla);
                // If no row has the given id, nothing is updated, and this method reports nothing.
                _dataProvider.ExecuteCommand(sql, sqlParameters);
                _log.Debug("Ido: {0}", Environment.TickCount - startIdo);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozNaploFileFeldolgozva", "", null);
            }
        }
    }
}
