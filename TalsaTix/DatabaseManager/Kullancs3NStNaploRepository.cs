/*
 * Stores one log file received from a device as a database row through a stored procedure, then
 * writes the new row's key back onto the log file object so callers can read it from
 * logFile.RekordId.
 */
using System;
using System.Data;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class Kullancs3NStNaploRepository : ARepository
    {
        public Kullancs3NStNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public void Kullancs3NSInsertNaploFileWithFileId(uint eszkozId, TalsaTix.Devices.Kullancs3NS.LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                // The receive time comes from DateTimeServer.Instance.DTNow at insert time, not
                // from the log header. The payload is the only parameter given an explicit
                // DbType.Binary.
                IDbDataParameter[] paramList = new IDbDataParameter[]
                {
                    _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                    _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                    _dataProvider.CreateDataParameter("@par_olvasasi_index", logFile.LogFileHeader.ReadFileIndex),
                    _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_hossza", logFile.LogFileHeader.LogFileLength),
                    _dataProvider.CreateDataParameter("@par_szoftver_verzio", logFile.LogFileHeader.SzoftverVerzio),
                    _dataProvider.CreateDataParameter("@par_crc_add", logFile.CRC[0]),
                    _dataProvider.CreateDataParameter("@par_crc_xor", logFile.CRC[1]),
                    _dataProvider.CreateDataParameter("@par_serult", logFile.Serult),
                    _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                    _dataProvider.CreateDataParameter("@par_adat", logFile.Adat, DbType.Binary)
                };

                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2_1", paramList, CommandType.StoredProcedure);
                // The ID cell is converted to text and parsed, so a value such as 1234 becomes
                // 1234u. An empty result fails at Rows[0], and a negative or non-numeric ID fails
                // in uint.Parse; both end in the catch.
                logFile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "Kullancs3NSInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor", null);
            }
        }




    }
}
