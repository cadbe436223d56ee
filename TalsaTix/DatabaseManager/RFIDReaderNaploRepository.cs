/*
 * Stores and reads an RFID reader's log data: log files, which are headers with their raw data,
 * and single log records that point to the database id of their file. Each file insert writes the
 * new row's ID into LogFile.RekordId, and the record inserts pass that value as naplo_file_id, so
 * a file has to be inserted before its records. The lookup methods return the highest stored file
 * or record sequence number, or the read index of the latest file for a device, and give 0 when
 * the stored value cannot be parsed. A separate method creates a device's eszkoz_seged row when it
 * is missing, and a filtered listing returns stored records for a date range. Database access goes
 * through the inherited _dataProvider, and errors are rethrown through _exceptionHandling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.RFIDReader;


namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Holds no state of its own and uses _dataProvider, _log, _exceptionHandling and
    /// SELECT_MAX_COUNT from ARepository.
    /// </summary>
    public class RFIDReaderNaploRepository : ARepository
    {
        /// <summary>
        /// Passes the repository info straight to the base class.
        /// </summary>
        public RFIDReaderNaploRepository(IRepositoryInfo ri) : base(ri)
        {
        }
        /// <summary>
        /// Inserts one log file through the SP_I_NAPLO_FILE_2 procedure. It then stores the ID from
        /// the procedure's first result row in logFile.RekordId, so later record inserts can refer
        /// to the file.
        /// </summary>
        public void RFIDReaderInsertNaploFile(uint eszkozId, LogFile logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_id: {1}", eszkozId, logFile.Sorszam);

                // The reception time comes from the server clock, DateTimeServer.Instance.DTNow,
                // while @par_datum_ido carries the timestamp from the file header. The read index
                // is the header's WriteIndex.
                IDbDataParameter[] pars = { _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                                          _dataProvider.CreateDataParameter("@par_sorszam", logFile.Sorszam),
                                          _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                                          _dataProvider.CreateDataParameter("@par_datum_ido",logFile.LogFileHeader.DTDatumIdo),
                                          _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                                          _dataProvider.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),                                     
                                          _dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                                          _dataProvider.CreateDataParameter("@par_serult", logFile.Serult)};

                DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", pars, CommandType.StoredProcedure);
                // The ID is turned into text and then parsed. If the procedure returns no row,
                // Rows[0] throws, and the catch below handles it.
                logFile.RekordId = Convert.ToUInt32(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                // The exception built by _exceptionHandling from the method name and message is
                // what reaches the caller.
                throw _exceptionHandling(ex, "RFIDReaderInsertNaploFile", "Hiba a napló logfile beszúrásakor");
            }

        }
        /// <summary>
        /// Inserts one log record with a plain SQL insert into the table that
        /// Parser.GetNaploTablaNev names for the RFID reader type, and returns the generated id.
        /// logFile.RekordId must already be set by a file insert, since it becomes naplo_file_id.
        /// </summary>
        public uint RFIDReaderInsertNaploRekord(uint eszkozId, BaseLogPacket baseLog, LogFile logFile)
        {
            // Declared outside the try block so the catch can hand the parameters to
            // _exceptionHandling.
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            try
            {

                // These stay 0 unless the payload is an RFIDReaderStatusBasePacket.
                uint belepesiAzonosito = 0;
                int kartyaId = 0;

                _log.Debug("Napló mentése;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);
                if (baseLog.ILog is RFIDReaderStatusBasePacket)
                {
                    RFIDReaderStatusBasePacket stPack = (baseLog.ILog as RFIDReaderStatusBasePacket);
                    belepesiAzonosito = stPack.BelepesiAzonosito;
                    kartyaId = stPack.KartyaId;
                }

                // Starting from an empty array means a null payload is stored as the hex text of
                // zero bytes instead of failing.
                byte[] adat = new byte[0];
                if (baseLog.ILog != null)
                    adat = baseLog.ILog.Adat;


                StringBuilder sb = new StringBuilder();
                // The column list and the values list below must stay in the same order.
                sb.Append(String.Format("insert into {0} (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id, belepesi_azonosito, kartya_id, kartya_szam, kartya_szabvany) ", Devices.Parser.GetNaploTablaNev(DBEszkozTipus.RFID_READER.Id)));
                sb.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID, @par_belepesi_azonosito, @par_kartya_id, @par_kartya_szam, @par_kartya_szabvany ");
                
                pars.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                pars.Add(_dataProvider.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                pars.Add(_dataProvider.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                pars.Add(_dataProvider.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                pars.Add(_dataProvider.CreateDataParameter("@par_adat_string", Communications.Packets.GetHexStringFromByteArray(adat)));
                pars.Add(_dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
                pars.Add(_dataProvider.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                pars.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                pars.Add(_dataProvider.CreateDataParameter("@par_kartya_id", kartyaId));
                // Card number fields are filled only for PacketKartyaSzam payloads, with the
                // standard fixed at 1. Any other payload stores NULL in both columns.
                if (baseLog.ILog is PacketKartyaSzam)
                {
                    pars.Add(_dataProvider.CreateDataParameter("@par_kartya_szam", (baseLog.ILog as PacketKartyaSzam).KartyaSzam));
                    pars.Add(_dataProvider.CreateDataParameter("@par_kartya_szabvany", (byte)1));
                }
                else
                {
                    pars.Add(_dataProvider.CreateDataParameter("@par_kartya_szam", DBNull.Value));
                    pars.Add(_dataProvider.CreateDataParameter("@par_kartya_szabvany", DBNull.Value));
                }
                // The return-value parameter has to be the last one added, because the result is
                // read from pars[pars.Count - 1]. The "returning id" clause appended next sends
                // the new row id into it.
                pars.Add(_dataProvider.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                sb.Append(") returning id");
               
                _dataProvider.ExecuteCommand(sb.ToString(), pars);

                // The generated id is converted through its string form, kept on baseLog and
                // returned.
                baseLog.NaploLogFileRekordId = Convert.ToUInt32(pars[pars.Count - 1].Value.ToString());

                return baseLog.NaploLogFileRekordId;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "RFIDReaderInsertNaploRekord", "Hiba a napló mentésekor", pars);
            }
        }
        /// <summary>
        /// Inserts a log file through SP_I_NAPLO_FILE using a read index given by the caller, not
        /// the header's WriteIndex, and passes no reception time. The returned ID goes into
        /// logfile.RekordId.
        /// </summary>
        public void RFIDReaderInsertJeloloNaploFile(uint eszkozId, LogFile logfile, int readIndex)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            try
            {

                _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.Sorszam);

                pars.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                pars.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.Sorszam));
                pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                pars.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                pars.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                pars.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                pars.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

                DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE", pars, CommandType.StoredProcedure);

                // A result with no rows makes Rows[0] throw, which ends up in the catch below.
                logfile.RekordId = Convert.ToUInt32(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "RFIDReaderInsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", pars);
            }
        }
        /// <summary>
        /// Inserts a log record through SP_I_NAPLO_REKORD_RFIDREADER with the caller's read index.
        /// Unlike RFIDReaderInsertNaploRekord, it passes no card number or card standard, returns
        /// nothing and reads the new id from the procedure's first result row.
        /// </summary>
        public void RFIDReaderInsertJeloloNaploRekord(uint eszkozId, BaseLogPacket baseLog, LogFile logFile, int readIndex)
        {
            List<IDbDataParameter> pars = new List<IDbDataParameter>();
            try
            {
 
                // These keep 0 unless the payload is an RFIDReaderStatusBasePacket.
                uint belepesiAzonosito = 0;
                int kartyaId = 0;

                _log.Debug("NaploStátusz beszúrása;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);
                if (baseLog.ILog is RFIDReaderStatusBasePacket)
                {
                    RFIDReaderStatusBasePacket stPack = (baseLog.ILog as RFIDReaderStatusBasePacket);
                    belepesiAzonosito = stPack.BelepesiAzonosito;
                    kartyaId = stPack.KartyaId;
                }
          
                byte[] adat = new byte[0];

                pars.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                pars.Add(_dataProvider.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                pars.Add(_dataProvider.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                pars.Add(_dataProvider.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                pars.Add(_dataProvider.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                pars.Add(_dataProvider.CreateDataParameter("@par_adat_string", Communications.Packets.GetHexStringFromByteArray(adat)));
                pars.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                pars.Add(_dataProvider.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                pars.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                pars.Add(_dataProvider.CreateDataParameter("@par_kartya_id", kartyaId));

                DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_REKORD_RFIDREADER", pars, CommandType.StoredProcedure);

                // The id is stored on baseLog, the same property the other record insert fills.
                baseLog.NaploLogFileRekordId = Convert.ToUInt32(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "RFIDReaderInsertJeloloNaploRekord", "Hiba a napló státusz beszúrásakor", pars);
            }
        }
        /// <summary>
        /// Creates the device's eszkoz_seged row, with last file and last record ids set to 0, only
        /// when the select finds none. The check and the insert share one transaction, which is
        /// committed at the end and rolled back on any failure.
        /// </summary>
        public void RFIDReaderEszkozSegedLetrehozas(uint eszkozId)
        {
            try
            {
                _dataProvider.BeginTransaction(true);

                //letezik-e az eszkoz_id???
                string sql = string.Format("select t1.id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                string id = _dataProvider.ReadOneData(sql);
                // A null or empty result counts as "no row yet", so calling this more than once
                // adds no duplicate.
                if (string.IsNullOrEmpty(id))
                {
                    sql = string.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
                    _dataProvider.ExecuteCommand(sql);
                }
                _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "RFIDReaderEszkozSegedLetrehozas");
            }
        }
        /// <summary>
        /// Returns the highest naplo_file sequence number stored for the device. If the text read
        /// back cannot be parsed, for example when the device has no files, TryParse leaves No at 0
        /// and the caller gets 0.
        /// </summary>
        public long RFIDReaderUtolsoFileSorszamLekerdezes(uint eszkozId)
        {
            try
            {
                // Even this read-only query opens a transaction, and it is committed before
                // returning or rolled back in the catch.
                _dataProvider.BeginTransaction(true);

                string sql = string.Format("select max(t1.sorszam) from naplo_file t1 where t1.eszkoz_id ={0}", eszkozId);
                string sorszam = _dataProvider.ReadOneData(sql);
                
                long No = 0;
                long.TryParse(sorszam, out No);

                _dataProvider.Commit();
                _log.Debug("RFIDReaderUtolsoFileSorszamLekerdezes:{0}", No);
                return No;            
            }
            catch (Exception ex)
            {
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "RFIDReaderUtolsoFileSorszamLekerdezes");
            }
        }
        /// <summary>
        /// Returns the read_index of the device's naplo_file row with the highest id, which is the
        /// most recently inserted row and not the one with the highest sequence number. It gives 0
        /// when the result does not parse.
        /// </summary>
        public long RFIDReaderUtolsoOlvasasiIndexLekerdezes(uint eszkozId)
        {
            try
            {
                _dataProvider.BeginTransaction(true);

                string sql = string.Format("select t1.read_index from naplo_file t1 where  t1.id = (select max(t2.id) from naplo_file t2 where t2.eszkoz_id ={0})", eszkozId);
                string sorszam = _dataProvider.ReadOneData(sql);
               
                long No = 0;
                long.TryParse(sorszam, out No);

                _dataProvider.Commit();
                _log.Debug("RFIDReaderUtolsoOlvasasiIndexLekerdezes:{0}", No);
                return No;
            }
            catch (Exception ex)
            {
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "RFIDReaderUtolsoOlvasasiIndexLekerdezes");
            }
        }
        /// <summary>
        /// Works like the file sequence lookup but over naplo_rekord_rfidreader, returning 0 for a
        /// device with no parseable result.
        /// </summary>
        public long RFIDReaderUtolsoRekordSorszamLekerdezes(uint eszkozId)
        {
            try
            {
                _dataProvider.BeginTransaction(true);

                string sql = string.Format("select max(t1.sorszam) from naplo_rekord_rfidreader t1 where t1.eszkoz_id ={0}", eszkozId);
                string sorszam = _dataProvider.ReadOneData(sql);
              
                long No = 0;
                long.TryParse(sorszam, out No);

                _dataProvider.Commit();
                _log.Debug("RFIDReaderUtolsoRekordSorszamLekerdezes:{0}", No);
                return No;
            }
            catch (Exception ex)
            {
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "RFIDReaderUtolsoRekordSorszamLekerdezes");
            }
        }
        /// <summary>
        /// Lists at most SELECT_MAX_COUNT records for a device within the date filter, ordered by
        /// datum_ido. The listing can be narrowed to the given log types.
        /// </summary>
        public List<RFIDReaderDBNaploRekord> EszkozKimutatasRFIDReaderFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            try
            {
                int startTick = System.Environment.TickCount;
                List<RFIDReaderDBNaploRekord> ret = new List<RFIDReaderDBNaploRekord>();
                _log.Debug("Eszköz RFID Reader fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);
                
                // If the provider's _checkEszkozId check fails, an empty list is returned and no
                // query runs.
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return ret;

                string sqlLogTipusWhere = "";
                // An empty type list adds no condition, so records of every log type match.
                if (listLogTipus.Count > 0)
                    sqlLogTipusWhere = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder sb = new StringBuilder();
                // FIRST limits the result to SELECT_MAX_COUNT rows, taken after the ordering by
                // datum_ido.
                sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id,  t1.adat_string, t1.kartya_id, t1.kartya_szam, t1.kartya_szabvany, t1.belepesi_azonosito ", SELECT_MAX_COUNT));
                sb.Append(String.Format(" FROM NAPLO_REKORD_RFIDREADER t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"),sqlLogTipusWhere));
                DataTable dt = _dataProvider.ReadDataTable(sb.ToString());
               
                // Each row is turned into an entity by the RFIDReaderDBNaploRekord constructor,
                // keeping the query's order.
                foreach (DataRow row in dt.Rows)
                {
                    RFIDReaderDBNaploRekord IDB = new RFIDReaderDBNaploRekord(row);
                    ret.Add(IDB);
                }
                // Logs how many milliseconds the query and conversion took, measured with
                // Environment.TickCount.
                _log.Debug("Ido: {0}", System.Environment.TickCount - startTick);                
                return ret;                
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozKimutatasRFIDReaderFejlesztoiNaplo", "Hiba az EszkozKimutatasRFIDReaderFejlesztoiNaplo eljárásban");
            }

        }
    }
}
