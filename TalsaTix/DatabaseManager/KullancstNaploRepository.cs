/*
 * Writes log files of one device family through the SP_I_NAPLO_FILE_2 stored procedure and fetches
 * the device's latest log record through SP_S_UTOLSO_NR_KULLANCS. Both insert methods send the
 * payload as text from GetAdatString and store the key from the first result row in RekordId. They
 * differ only in where the times and the read index come from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs;

namespace TalsaTix.DatabaseManager
{
    public class KullancstNaploRepository : ARepository
    {
        public KullancstNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }

        /// <summary>
        /// The receive time is the server clock now, and the log time comes from
        /// LogFileHeader.DateTime.ToDateTime(). The read index is taken from the header's
        /// WriteIndex.
        /// </summary>
        public void KullancsInsertNaploFile(uint eszkozId, LogFile logFile)
        {

            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_id: {1}", eszkozId, logFile.Sorszam);

                IDbDataParameter[] paramList = new IDbDataParameter[]
                {
                    _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                    _dataProvider.CreateDataParameter("@par_sorszam", logFile.Sorszam),
                    _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                    _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DateTime.ToDateTime()),
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                    _dataProvider.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                    _dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                    _dataProvider.CreateDataParameter("@par_serult", logFile.Serult)
                };

                // ReadDataTable is used for the stored procedure because the new ID comes back as
                // a result row.
                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", paramList, CommandType.StoredProcedure);
                // An empty result, or an ID that is non-numeric or negative, throws here and goes
                // to the catch.
                logFile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KullancsInsertNaploFile", "Hiba a napló logfile beszúrásakor", null);
            }
        }

        /// <summary>
        /// Both the receive time and the log time are set from LogFileHeader.DTDatumIdo, and the
        /// read index is the caller's readIndex instead of a header field.
        /// </summary>
        public void KullancsInsertJeloloNaploFile(uint eszkozId, LogFile logfile, int readIndex)
        {

            // Declared before the try so the parameters already added can be passed to
            // _exceptionHandling when a later step fails.
            List<IDbDataParameter> listParameterek = new List<IDbDataParameter>();
            try
            {
                _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.Sorszam);
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.Sorszam));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_fogadas_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", listParameterek, CommandType.StoredProcedure);
                logfile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KullancsInsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", listParameterek);
            }
        }

        public KullancsDBNaploRekord KullancsUtolsoNaploRekordLekerdezes(uint eszkozId)
        {
            List<IDbDataParameter> listParameterek = new List<IDbDataParameter>();
            try
            {
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                var table = _dataProvider.ReadDataTable("SP_S_UTOLSO_NR_KULLANCS", listParameterek, CommandType.StoredProcedure);
                // Only a result of exactly one row is converted. Zero or several rows give a
                // record from the parameterless constructor, so the method does not return null.
                if (table.Rows.Count == 1)
                {
                    return new KullancsDBNaploRekord(table.Rows[0]);
                }
                return new KullancsDBNaploRekord();
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KullancsUtolsoNaploRekordLekerdezes", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor", listParameterek);
            }
        }

    }
}
