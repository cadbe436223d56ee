/*
 * Stores and reads device commands in the parancs table. InsertParancs creates a command through a
 * stored procedure and records a creation event, and the list variant repeats that for each
 * device. The query methods return pending, single, versioned or distinct-value views of the same
 * table, while state, response text and soft deletion each update one row. Methods that write two
 * things (insert plus event, delete plus event) open their own transaction only when none is open
 * yet, so they can join a caller's transaction and leave commit or rollback to it. Every catch
 * here throws what the inherited _exceptionHandling returns.
 */
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// The _dataProvider, _log, _felhasznalo and _ri members used below are not declared in this
    /// class and come from ARepository.
    /// </summary>
    public class ParancsRepository : ARepository
    {
        public ParancsRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Új parancs regisztrálása.
        /// </summary>
        public DBParancs InsertParancs(DBDevice eszkoz, uint kod, string parameterek, byte cim = 0)
        {
            // The parameter list is created outside the try so the catch can pass it to the
            // exception wrapper for the error report.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool beginTransactionStatus = false;

            try
            {
                // Records whether a caller already opened a transaction. Only when it did not does
                // this method begin, commit or roll back, so a call made inside an outer
                // transaction is committed or undone together with it.
                beginTransactionStatus = _dataProvider.IsTransactionOpen;
                if (!beginTransactionStatus)
                    _dataProvider.BeginTransaction(true);

                // The returned entity holds the results of Copy() on the device and on the current
                // user, not the passed objects themselves.
                DBParancs parancs = new DBParancs
                {
                    Eszkoz = eszkoz.Copy() as DBDevice,
                    Kod = kod,
                    ParameterekString = parameterek,
                    Cim = cim,
                    DatumIdo = DateTimeServer.Instance.DTNow,
                    AllapotDatumIdo = DateTimeServer.Instance.DTNow,
                    Felhasznalo = _felhasznalo.Copy() as DBFelhasznalo
                };

                _log.Info("Eszkoz parancs beszúrása. eszkoz_id: {0}, kod:{1}, paraméterek:{2}", eszkoz.Id, kod, parameterek);

                parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkoz.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_kod", kod));
                parameters.Add(_dataProvider.CreateDataParameter("@par_parameterek", parameterek));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                parameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", parancs.Felhasznalo.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_cim", cim));

                // sp_i_parancs performs the insert and returns a result set, and the new record id
                // is read from column ID of its first row. An empty result makes Rows[0] throw,
                // which sends control to the rollback below.
                DataTable dataTable = _dataProvider.ReadDataTable("sp_i_parancs", parameters, CommandType.StoredProcedure);

                parancs.Id = uint.Parse(dataTable.Rows[0]["ID"].ToString());

                EsemenyRepository esemenyRepository = new EsemenyRepository(_ri);
                // Registers a ParancsFelvetel event for the new id, with the command's full text
                // passed through CutString with a limit of 1000. It runs before the commit, so if
                // registration throws, the catch also rolls back the insert when this method owns
                // the transaction.
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.ParancsFelvetel, "", parancs.Id, CutString(parancs.ToStringAll(), 1000), "", 0));

                if (!beginTransactionStatus)
                    _dataProvider.Commit();

                return parancs;
            }
            catch (Exception ex)
            {
                // Only a transaction begun here is rolled back; an outer transaction is left to
                // its owner after the rethrow.
                if (!beginTransactionStatus)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "InsertParancs", "Hiba a parancs beszúrásakor", parameters);
            }
        }

        /// <summary>
        /// Parancs felvétele a megadott eszközökhöz
        /// </summary>
        /// <param name="listDI">Eszköz azonosítók listája</param>
        public void InsertParancsEszkozLista(List<DBDevice> listDI, uint kod, string parameterek, byte cim = 0)
        {
            try
            {
                // Each device goes through InsertParancs separately, so with no outer transaction
                // each insert commits on its own. If the third of five devices fails, the first
                // two commands stay stored and the last two are not attempted. An empty list does
                // nothing.
                foreach (DBDevice eszkoz in listDI)
                {
                    InsertParancs(eszkoz, kod, parameterek, cim);
                }
            }
            catch (Exception ex)
            {
                // The exception has already been wrapped once by InsertParancs and is wrapped
                // again here, without parameters.
                throw _exceptionHandling(ex, "InsertParancsEszkozLista", "Hiba a parancs beszúrásakor a eszközhöz", null);
            }
        }

        /// <summary>
        /// A megadott eszközhöz tartozó parancsok lekérdezése.
        /// </summary>
        public List<DBParancs> EszkozParancsLekerdezes(uint id)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                List<DBParancs> parancsok = new List<DBParancs>();

                _log.Info("Parancs lekerdezése. eszkoz_id: {0}", id);

                // The query returns the device's commands that are not Elvegezve and not deleted
                // (d = 0). The state is passed as Int16, the same cast the other queries use.
                parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_allapot", (Int16)DBParancsAllapot.Elvegezve));

                // String.Format without format items returns the text unchanged. This query
                // selects cim but not valasz or the timestamps, so DBParancs(row) gets a different
                // column set here than in ParancsLekerdezes.
                string query = String.Format(
                "select t1.id, t1.eszkoz_id, t1.kod, t1.parameterek,\r\nt1.allapot, t1.cim from parancs t1\r\nwhere (t1.eszkoz_id = @par_eszkoz_id and t1.allapot <> @par_allapot and t1.d = 0)");

                DataTable dataTable = _dataProvider.ReadDataTable(query, parameters);

                foreach (DataRow row in dataTable.Rows)
                {
                    // A row that cannot be turned into a DBParancs is wrapped here without
                    // parameters and then wrapped once more by the outer catch, this time with
                    // them.
                    try
                    {
                        parancsok.Add(new DBParancs(row));
                    }
                    catch (Exception ex)
                    {
                        throw _exceptionHandling(ex, "EszkozParancsLekerdezes", "Hiba eszközhöz tartozó függő parancsok lekérdezésekor", null);
                    }
                }

                _log.Info("Parancsok száma {0}, eszkoz_id: {1}", parancsok.Count, id);

                return parancsok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozParancsLekerdezes", "Hiba eszközhöz tartozó függő parancsok lekérdezésekor", parameters);
            }
        }

        public DBParancs ParancsLekerdezes(uint rekordId)
        {
            try
            {
                // Starts with an empty DBParancs, which is returned unchanged when no row, or more
                // than one row, matches the id.
                DBParancs parancs = new DBParancs();

                string query = String.Format("select t1.id, t1.eszkoz_id, t1.kod, t1.parameterek, t1.valasz, t1.datum_ido, t1.allapot, t1.allapot_datum_ido, t1.d  from parancs t1 where t1.id = {0} ", rekordId);

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                if (dataTable.Rows.Count == 1)
                {
                    parancs = new DBParancs(dataTable.Rows[0]);
                }

                return parancs;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsLekerdezes", "Hiba a parancs lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Az el nem végzett parancsok lekérdezése
        /// </summary>
        public List<DBParancs> ParancsLekerdezes()
        {
            try
            {
                List<DBParancs> parancsok = new List<DBParancs>();

                // Unlike the device query, this one covers all devices and returns valasz,
                // datum_ido, allapot_datum_ido and d, but not cim.
                string query = String.Format("select t1.id, t1.eszkoz_id, t1.kod, t1.parameterek, t1.valasz, t1.datum_ido, t1.allapot, t1.allapot_datum_ido, t1.d  from parancs t1 where (t1.allapot <> {0}) and (t1.d = 0)", (Int16)DBParancsAllapot.Elvegezve);

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBParancs parancs = new DBParancs(row);
                    parancsok.Add(parancs);
                }

                return parancsok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsLekerdezes", "Hiba az el nem végzett parancsok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns up to 1000 commands whose verzio is greater than the given one, deleted ones
        /// included, so a caller can pull changes in batches; rows are ordered by verzio, so the
        /// 1000 lowest versions come back.
        /// </summary>
        public List<DBParancs> ParancsLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBParancs> parancsok = new List<DBParancs>();

                _log.Debug("Parancs lekerdezése. verzio: {0}", verzio);

                // "first 1000" limits the row count, and the order by verzio makes those rows the
                // lowest versions above the argument. For example, with versions 1 to 2500 stored,
                // a call with 0 returns 1 to 1000, and passing the last returned verzio (1000)
                // fetches 1001 to 2000. Unlike the other queries, there is no d = 0 filter here.
                string query = String.Format("select first 1000 t1.id, t1.eszkoz_id, t1.kod, t1.parameterek, t1.valasz, t1.datum_ido, t1.allapot, t1.allapot_datum_ido, t1.d, t1.verzio  from parancs t1 where (t1.verzio > {0}) order by t1.verzio", verzio);

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    DBParancs parancs = new DBParancs(row);
                    // Only this query selects verzio, so it is set apart from the constructor.
                    parancs.SetVerzioFromRow(row);
                    parancsok.Add(parancs);
                }

                return parancsok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsLekerdezesVerzio", "Hiba a parancsok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the ids of devices that have at least one pending, non-deleted command, each id
        /// once, in the order first met. For example, eszkoz_id rows 5, 7, 5 give [5, 7]. Contains
        /// is a linear search, so the loop's cost grows with the square of the number of distinct
        /// ids.
        /// </summary>
        public List<uint> FuggoParancsEszkozIdLekerdezes()
        {
            try
            {
                List<uint> eszkozIdk = new List<uint>();

                string query = String.Format("select t1.eszkoz_id from parancs t1 where (t1.allapot <> {0}) and (t1.d = 0)", (Int16)DBParancsAllapot.Elvegezve);

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    uint eszkozId = uint.Parse(row["eszkoz_id"].ToString());

                    if (!eszkozIdk.Contains(eszkozId))
                        eszkozIdk.Add(eszkozId);
                }

                return eszkozIdk;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FuggoParancsEszkozIdLekerdezes", "Hiba az el nem végzett parancsok eszköz id-jának lekérdezésekor", null);
            }
        }


        /// <summary>
        /// Calls sp_u_parancs_allapot with the new state and the current server time as the state
        /// timestamp. Only parancs.Id is read from the entity, and the entity itself is not
        /// updated.
        /// </summary>
        public void ParancsAllapot(DBParancs parancs, short allapot)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                _log.Info("Parancs allapot. rekord_id: {0}, allapot: {1}", parancs.Id, allapot);
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", parancs.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_allapot", allapot));
                parameters.Add(_dataProvider.CreateDataParameter("@par_allapot_datum_ido", DateTimeServer.Instance.DTNow));

                _dataProvider.ExecuteStoredProcedure("sp_u_parancs_allapot", parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsAllapot", "Hiba a parancs állapotának módosításakor", parameters);
            }
        }

        /// <summary>
        /// Writes only the valasz column, taken from parancs.Valasz, for the row with parancs.Id.
        /// No transaction is opened here, so the update runs in whatever transaction state the
        /// provider has.
        /// </summary>
        public void ParancsValasz(DBParancs parancs)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                _log.Info("Parancs válasz frissítés. id: {0}", parancs.Id);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", parancs.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_valasz", parancs.Valasz));

                string updateQuery = "update parancs t1 set t1.valasz = @par_valasz where t1.id = @par_id";

                _dataProvider.ExecuteCommand(updateQuery, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsValasz", "Hiba a parancs válaszának frissítésekor", null);
            }
        }

        /// <summary>
        /// A soft delete: d is set to 1 instead of removing the row. That is why the pending and
        /// device queries filter on d = 0, while ParancsLekerdezesVerzio still returns the row. The
        /// passed entity is not changed, and the result only carries its Id.
        /// </summary>
        public EntityDBOperationResponse ParancsTorles(DBParancs parancs)
        {
            bool beginTransactionStatus = false;

            try
            {
                EntityDBOperationResponse result = new EntityDBOperationResponse();
                result.Id = parancs.Id;

                _log.Info("Parancs törlése. id: {0}", parancs.Id);

                beginTransactionStatus = _dataProvider.IsTransactionOpen;
                if (!beginTransactionStatus)
                    _dataProvider.BeginTransaction(true);

                string deleteQuery = String.Format("update parancs t1 set t1.d = 1 where t1.id = {0}", parancs.Id);

                _dataProvider.ExecuteCommand(deleteQuery);

                EsemenyRepository esemenyRepository = new EsemenyRepository(_ri);
                // Registers a ParancsTorles event with the command's text, under the same
                // transaction handling as InsertParancs. A failing registration therefore undoes
                // the flag when this method began the transaction.
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.ParancsTorles, "", parancs.Id, CutString(parancs.ToStringAll(), 1000), "", 0));

                if (!beginTransactionStatus)
                    _dataProvider.Commit();

                return result;
            }
            catch (Exception ex)
            {
                if (!beginTransactionStatus)
                    _dataProvider.Rollback();

                throw _exceptionHandling(ex, "ParancsTorles", "Hiba a parancs törlésekor", null);
            }
        }

        public List<string> ParancsKodLekerdezes()
        {
            try
            {
                List<string> kodok = new List<string>();

                string query = String.Format("select distinct t1.kod from parancs t1");

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    // Codes come from every row, deleted and completed ones included, without
                    // repeats. Each is formatted as upper-case hex with at least two digits: 10
                    // gives "0A", 255 gives "FF" and 300 gives "12C". DataTable column lookup
                    // falls back to a case-insensitive match, so "KOD" finds the kod column.
                    kodok.Add(uint.Parse(row["KOD"].ToString()).ToString("X2"));
                }

                return kodok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsKodLekerdezes", "Hiba a parancs kódok lekérdezésekor", null);
            }
        }

        public List<string> ParancsParameterLekerdezes()
        {
            try
            {
                List<string> parameterek = new List<string>();

                // Returns the distinct parameter strings over the whole table, deleted and
                // completed commands included, in no set order since the query has no order by.
                string query = String.Format("select distinct t1.parameterek from parancs t1");

                DataTable dataTable = _dataProvider.ReadDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    parameterek.Add(row["PARAMETEREK"].ToString());
                }

                return parameterek;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ParancsParameterLekerdezes", "Hiba a parancs paraméterek lekérdezésekor", null);
            }
        }

    }
}
