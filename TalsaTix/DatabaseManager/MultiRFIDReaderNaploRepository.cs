/*
 * Stores log data from one reader device type and reads it back for reporting. A log file is
 * inserted first through a stored procedure, which sets logFile.RekordId. Each entry of that file
 * is then inserted with INSERT text that copies that RekordId into naplo_file_id, so the file must
 * be stored before its entries. The entry insert gets its new key back through a RETURNING clause
 * and a return-value parameter. The report reads one shared table filtered by device id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Devices.MultiRFIDReader;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager
{
    public class MultiRFIDReaderNaploRepository : ARepository
    {
        public MultiRFIDReaderNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }

        /// <summary>
        /// The file index is sent as sorszam, the receive time comes from the server clock and the
        /// read index from the header's WriteIndex. The key from the first result row is stored in
        /// logFile.RekordId.
        /// </summary>
        public void MultiRFIDReaderInsertNaploFile(uint eszkozId, TalsaTix.Devices.MultiRFIDReader.LogFileWithFileId logFile)
        {
            try
            {
                _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_id: {1}", eszkozId, logFile.LogFileHeader.FileIndex);

                IDbDataParameter[] paramList = new IDbDataParameter[]
                {
                    _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                    _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),
                    _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", DateTimeServer.Instance.DTNow),
                    _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                    _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                    _dataProvider.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                    _dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                    _dataProvider.CreateDataParameter("@par_serult", logFile.Serult)
                };

                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", paramList, CommandType.StoredProcedure);
                logFile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MultiRFIDReaderInsertNaploFile", "Hiba a napló logfile beszúrásakor", null);
            }
        }

        /// <summary>
        /// Writes one log entry and returns its new key, which is also stored in
        /// baseLog.NaploLogFileRekordId. logFile.RekordId must already hold the key of the stored
        /// file, because it is written as naplo_file_id.
        /// </summary>
        public UInt32 MultiRFIDReaderInsertNaploRekord(uint eszkozId, TalsaTix.Devices.MultiRFIDReader.BaseLogPacket baseLog, TalsaTix.Devices.MultiRFIDReader.LogFileWithFileId logFile)
        {

            List<IDbDataParameter> listParameterek = new List<IDbDataParameter>();
            try
            {
                UInt32 belepesiAzon = 0;
                int db_kartya_id = 0;
                _log.Debug("Naplo mentése;  eszkoz_id: {0}, log_id: {1}", eszkozId, baseLog.LogIndex);
                // Only status packets supply an entry id and a card id; for any other packet both
                // stay 0.
                if (baseLog.ILog is MultiRFIDReaderStatusBasePacket)
                {
                    MultiRFIDReaderStatusBasePacket temp = baseLog.ILog as MultiRFIDReaderStatusBasePacket;
                    belepesiAzon = temp.BelepesiAzonosito;
                    db_kartya_id = temp.KartyaId;
                }
                // With no ILog the payload is an empty array, which is still converted to a hex
                // string for @par_adat_string.
                byte[] adatTomb = new byte[0];
                if (baseLog.ILog != null)
                    adatTomb = baseLog.ILog.Adat;

                StringBuilder query = new StringBuilder();
                // The table name comes from Parser.GetNaploTablaNev for the device type id, with 0
                // as the second argument. The column list and the values list must stay in the
                // same order.
                query.Append(string.Format("insert into {0} (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id, belepesi_azonosito, kartya_id, kartya_szam, kartya_szabvany) ", Parser.GetNaploTablaNev(DBEszkozTipus.MULTI_RFID_READER.Id,0)));
                // The values list is left open here; the closing parenthesis is added together
                // with the RETURNING clause after all parameters are built.
                query.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID, @par_belepesi_azonosito, @par_kartya_id, @par_kartya_szam, @par_kartya_szabvany ");

                listParameterek.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_sorszam", baseLog.LogIndex));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_adat_string", Communications.Packets.GetHexStringFromByteArray(adatTomb)));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzon));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_kartya_id", db_kartya_id));

                // Card number and card standard are filled only for PacketKartyaSzam packets.
                // Otherwise DBNull.Value is sent, so those columns get NULL.
                if (baseLog.ILog is PacketKartyaSzam)
                {
                    listParameterek.Add(_dataProvider.CreateDataParameter("@par_kartya_szam", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzam()));
                    listParameterek.Add(_dataProvider.CreateDataParameter("@par_kartya_szabvany", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzabvany()));
                }
                else
                {
                    listParameterek.Add(_dataProvider.CreateDataParameter("@par_kartya_szam", DBNull.Value));
                    listParameterek.Add(_dataProvider.CreateDataParameter("@par_kartya_szabvany", DBNull.Value));
                }


                // This return-value parameter must stay the last element of the list, because the
                // new id is read back by index Count - 1 after execution.
                listParameterek.Add(_dataProvider.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));
                query.Append(") returning id");
                _dataProvider.ExecuteCommand(query.ToString(), listParameterek);
                // The value is converted to text and parsed, so an id such as 5021 becomes 5021u.
                // A value that is not a non-negative number in UInt32 range throws and goes to the
                // catch.
                baseLog.NaploLogFileRekordId = UInt32.Parse(listParameterek[listParameterek.Count - 1].Value.ToString());

                return baseLog.NaploLogFileRekordId;

            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MultiRFIDReaderInsertNaploRekord", "Hiba a napló státusz beszúrásakor", listParameterek);
            }
        }

        /// <summary>
        /// Uses SP_I_NAPLO_FILE rather than SP_I_NAPLO_FILE_2 and sends no receive time. The read
        /// index comes from the caller rather than from the header.
        /// </summary>
        public void MultiRFIDReaderInsertJeloloNaploFile(uint eszkozId, TalsaTix.Devices.MultiRFIDReader.LogFileWithFileId logfile, int readIndex)
        {

            // Kept outside the try so the partly built parameter list can be handed to
            // _exceptionHandling.
            List<IDbDataParameter> listParameterek = new List<IDbDataParameter>();
            try
            {
                _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.LogFileHeader.FileIndex);
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.LogFileHeader.FileIndex));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                listParameterek.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

                var result = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE", listParameterek, CommandType.StoredProcedure);
                logfile.RekordId = uint.Parse((string)result.Rows[0]["ID"].ToString());
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MultiRFIDReaderInsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", listParameterek);
            }
        }

        /// <summary>
        /// Reads a fixed column set from NR_MULTI_RFIDREADER for one device, capped at
        /// SELECT_MAX_COUNT rows in datum_ido order. The rows are returned in that order with no
        /// further sort.
        /// </summary>
        public List<MultiRFIDReaderDBNaploRekord> EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {

            try
            {
                int tI = Environment.TickCount;
                List<MultiRFIDReaderDBNaploRekord> listResult = new List<MultiRFIDReaderDBNaploRekord>();
                _log.Debug("Eszköz Multi RFID Reader fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);
                if (!_dataProvider._checkEszkozId(eszkozId))
                    return listResult;

                string logTipusWhere = "";
                // An empty listLogTipus means no log-type filter; the list itself must not be
                // null.
                if (listLogTipus.Count > 0)
                    logTipusWhere = string.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                StringBuilder query = new StringBuilder();
                query.Append(string.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id,  t1.adat_string, t1.kartya_id, t1.kartya_szam, t1.kartya_szabvany, t1.belepesi_azonosito ", SELECT_MAX_COUNT));
                // The device id is written into the SQL text directly, as in eszkoz_id = 17, while
                // the date condition comes from _createDTWhereClause.
                query.Append(string.Format(" FROM NR_MULTI_RFIDREADER t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido", eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"), logTipusWhere));

                var table = _dataProvider.ReadDataTable(query.ToString());
                foreach (DataRow row in table.Rows)
                {
                    MultiRFIDReaderDBNaploRekord rekord = new MultiRFIDReaderDBNaploRekord(row);
                    listResult.Add(rekord);
                }
                _log.Debug("Ido: {0}", Environment.TickCount - tI);
                return listResult;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo", "Hiba az EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo eljárásban", null);
            }
        }
    }
}
