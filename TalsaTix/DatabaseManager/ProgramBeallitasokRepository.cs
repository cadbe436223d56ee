/*
 * Reads and saves the program settings kept by name in program_beallitas. Reading fills the
 * parameters already present in a new DBProgramBeallitas, matched by the NEV column. Saving writes
 * each given AParameter's value through a stored procedure and then its deletion flag, all inside
 * one transaction unless a caller already has one open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    public class ProgramBeallitasokRepository : ARepository
    {
        public ProgramBeallitasokRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Program beállítások lekérdezése.
        /// </summary>
        public DBProgramBeallitas ProgramBeallitasokLekerdezes()
        {
            try
            {
                DBProgramBeallitas programBeallitasok = new DBProgramBeallitas();

                string query = String.Format("SELECT t1.nev, t1.ertek, t1.verzio, t1.d FROM program_beallitas t1");

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                // For each row, the named entry gets its text value, its verzio and a deletion
                // flag that is true when D is above 0. The catch does not throw what
                // _exceptionHandling returns, so when a row's lookup or parsing throws, the
                // handler is called and the loop continues with the next row.
                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        string name = row["NEV"].ToString();
                        programBeallitasok.DictParameters[name].Value = row["ERTEK"].ToString();
                        programBeallitasok.DictParameters[name].Verzio = long.Parse(row["verzio"].ToString());

                        bool isDeleted = int.Parse(row["D"].ToString()) > 0 ? true : false;
                        programBeallitasok[name].IsDeleted = isDeleted;
                    }
                    catch (Exception ex)
                    {
                        _exceptionHandling(ex, "ProgramBeallitasokLekerdezes", "Hiba a program beállítások lekérdezésekor", null);
                    }
                }

                return programBeallitasok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ProgramBeallitasokLekerdezes", "Hiba a program beállítások lekérdezésekor", null);
            }
        }

        /// <summary>
        /// The value is sent as its ToString() text, so ertek must not be null; a null value throws
        /// inside the try and is wrapped with the parameters collected so far.
        /// </summary>
        private void ProgramBeallitasSet(string nev, object ertek)
        {
            List<System.Data.IDbDataParameter> parameters = new List<System.Data.IDbDataParameter>();

            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_NEV", nev));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", ertek.ToString()));

                _dataProvider.ExecuteStoredProcedure("SP_U_PROGRAM_BEALLITAS", parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ProgramBeallitasSet", "Hiba a program beállítás frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Sets only the d column of the named row, to 1 or 0; nev and ertek are left as they are.
        /// </summary>
        private void ProgramBeallitasDFrissites(string nev, bool isDeleted)
        {
            List<System.Data.IDbDataParameter> parameters = new List<System.Data.IDbDataParameter>();

            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_NEV", nev));
                parameters.Add(_dataProvider.CreateDataParameter("@PAR_D", isDeleted ? 1 : 0));

                string query = string.Format("update program_beallitas t1 set t1.d = @par_d where t1.nev = @par_nev");

                _dataProvider.ExecuteCommand(query, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ProgramBeallitasDFrissites", "Hiba a program beállítás d oszlopának frissítésekor", parameters);
            }
        }

        public void ProgramBeallitasokSet(List<AParameter> ujBeallitasok)
        {
            bool beginTransactionStatus = false;

            try
            {
                _log.Debug("Program Beállítások mentése.");

                beginTransactionStatus = _dataProvider.IsTransactionOpen;
                if (!beginTransactionStatus)
                    _dataProvider.BeginTransaction(true);

                // For each setting in list order, the value is written first and then the flag. If
                // any call throws, a transaction opened here is rolled back, so none of the list's
                // changes remain. An empty list opens and commits an empty transaction.
                foreach (var uj in ujBeallitasok)
                {
                    ProgramBeallitasSet(uj.DBName, uj.Value);
                    ProgramBeallitasDFrissites(uj.DBName, uj.IsDeleted);
                }

                if (!beginTransactionStatus)
                    _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                if (!beginTransactionStatus)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "ProgramBeallitasokSet", "Hiba a program beállítások frissítésekor", null);
            }
        }
    }
}
