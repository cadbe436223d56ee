/*
 * Stores Kullancs2 device log files through the stored procedure SP_I_NAPLO_FILE_2, sending eight
 * parameters each time. Every method writes the ID from the first result row back into the log
 * file's RekordId. The methods differ in where the sequence number, the receive time and the read
 * index come from. Kullancs2InsertNaploFile2 uses Sorszam, Kullancs2InsertNaploFileWithFileId uses
 * the header FileIndex, and Kullancs2InsertJeloloNaploFile takes the read index from its caller.
 * In all three, the log content is sent as the string from GetAdatString, not as binary.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TalsaTix.Devices.Kullancs2;
using TalsaTix.DatabaseManager.Entities;
namespace TalsaTix.DatabaseManager
{
    public class Kullancs2NaploRepository:ARepository
    {
               public Kullancs2NaploRepository(IRepositoryInfo ri)
            : base(ri)
        { }

               /// <summary>
               /// Saves a LogFile, using its Sorszam as the sequence number and the header
               /// WriteIndex as the read index, and sets RekordId from the returned ID.
               /// </summary>
               public void Kullancs2InsertNaploFile2(UInt32 eszkozId, LogFile logFile)
               {
                   try
                   {
                       _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                           eszkozId, logFile.Sorszam);

                       IDbDataParameter[] fps = {
                  _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                  _dataProvider.CreateDataParameter("@par_sorszam", logFile.Sorszam),
                  _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", TalsaTix.Classes.DateTimeServer.Instance.DTNow),
                  _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                  _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                  _dataProvider.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                  _dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                  _dataProvider.CreateDataParameter("@par_serult", logFile.Serult)
                 };

                       DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", fps, CommandType.StoredProcedure);

                       // A result without rows, without an ID column or with an ID that does not
                       // parse as UInt32 throws here, and the catch wraps it.
                       logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
                   }
                   catch (Exception ex)
                   {
                       throw _exceptionHandling(ex, "Kullancs2InsertNaploFile2", "Hiba a napló logfile beszúrásakor", null);
                   }

               }

               /// <summary>
               /// Same procedure and parameters as Kullancs2InsertNaploFile2, except that the
               /// sequence number comes from the header FileIndex of a LogFileWithFileId.
               /// </summary>
               public void Kullancs2InsertNaploFileWithFileId(UInt32 eszkozId, LogFileWithFileId logFile)
               {
                   try
                   {
                       _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}",
                           eszkozId, logFile.LogFileHeader.FileIndex);

                       IDbDataParameter[] fps = {
                  _dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId),
                  _dataProvider.CreateDataParameter("@par_sorszam", logFile.LogFileHeader.FileIndex),       
                  _dataProvider.CreateDataParameter("@par_fogadas_datum_ido", TalsaTix.Classes.DateTimeServer.Instance.DTNow),
                  _dataProvider.CreateDataParameter("@par_datum_ido", logFile.LogFileHeader.DTDatumIdo),
                  _dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logFile.LogFileHeader.LogFileCount),
                  _dataProvider.CreateDataParameter("@par_adat_string", logFile.GetAdatString()),
                  _dataProvider.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex),
                  _dataProvider.CreateDataParameter("@par_serult", logFile.Serult)
                 };

                       DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", fps, CommandType.StoredProcedure);

                       logFile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
                   }
                   catch (Exception ex)
                   {
                       throw _exceptionHandling(ex, "Kullancs2InsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor", null);
                   }

               }
               /// <summary>
               /// Saves a LogFile with a read index given by the caller instead of the header
               /// WriteIndex, and sets RekordId from the returned ID.
               /// </summary>
               public void Kullancs2InsertJeloloNaploFile(UInt32 eszkozId, LogFile logfile, int readIndex)
               {
                   // The list is declared before the try so that the catch can pass the parameters
                   // built so far to _exceptionHandling.
                   var paramsList = new List<IDbDataParameter>();
                   try
                   {
                       _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.Sorszam);

                       paramsList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.Sorszam));
                       // Here the receive time and the log time are both taken from the header
                       // DTDatumIdo rather than from DateTimeServer.
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_fogadas_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
                       paramsList.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

                       DataTable dt = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", paramsList, CommandType.StoredProcedure);

                       logfile.RekordId = UInt32.Parse(dt.Rows[0]["ID"].ToString());
                   }
                   catch (Exception ex)
                   {
                       // Unlike the other two methods, this one passes the parameter list so that
                       // _exceptionHandling receives the values that were sent.
                       throw _exceptionHandling(ex, "Kullancs2InsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", paramsList);
                   }

               }
    }
}
