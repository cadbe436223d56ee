/*
 * Stores and reads flow meter log data for one device. The two insert methods send a log file's
 * header fields and data string to the stored procedure SP_I_NAPLO_FILE_2 and write the returned
 * ID back into the passed object as RekordId. The two lookup methods read the last log record id
 * or last log file id kept in eszkoz_seged, inside their own transaction. When a device has no
 * eszkoz_seged row, they create one with zeros and return an empty entity. The report method lists
 * a device's log records for a date range, optionally narrowed to given log types.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Devices.AtfolyasMero;
using System.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace TalsaTix.DatabaseManager
{
  public class AtfolyasMeroNaploRepository : ARepository
  {
    /// <summary>
    /// Passes the repository info to ARepository, which supplies the _dataProvider, _log and
    /// _exceptionHandling members that every method here uses.
    /// </summary>
    public AtfolyasMeroNaploRepository(IRepositoryInfo ri) : base(ri) {}
    
    /// <summary>
    /// Takes the index, entry count and write index from logFile.LogFileHeader, while the receive
    /// time comes from DateTimeServer rather than from the device. On success logFile.RekordId
    /// holds the stored row's id, so later steps can link to it.
    /// </summary>
    public void AtfolyasMeroInsertNaploFileWithFileId(UInt32 eszkozId, LogFileWithFileId logFile)
    {
      try
      {
        _log.Debug("Logfile beszúrása;  eszkoz_id: {0}, logfile_sorszám: {1}", eszkozId, logFile.LogFileHeader.FileIndex);
        // Parameter names must match the stored procedure's inputs. The array is built inside try,
        // so the error handler gets null instead of the parameters.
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

        DataTable data = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", paramList, CommandType.StoredProcedure);
        // Reads the ID column of the first result row. An empty result, or a value UInt32.Parse
        // rejects, throws here and goes to the catch.
        logFile.RekordId = UInt32.Parse(data.Rows[0]["ID"].ToString());
      }
      catch (Exception ex)
      {
        // _exceptionHandling returns an exception that is thrown here, so a failed insert never
        // returns normally with RekordId unset.
        throw _exceptionHandling(ex, "AtfolyasMeroInsertNaploFileWithFileId", "Hiba a napló logfile beszúrásakor", null);
      }
    }

    /// <summary>
    /// Calls the same procedure as the method above. Here the caller supplies the read index, and
    /// the header time is sent as both receive time and log time.
    /// </summary>
    public void AtfolyasMeroInsertJeloloNaploFile(UInt32 eszkozId, LogFileWithFileId logfile, int readIndex)
    {
      // Declared before try so the catch can hand whatever parameters were already added to the
      // error handler.
      List<IDbDataParameter> paramList = new List<IDbDataParameter>();
      try
      {
        _log.Debug("InsertNaploRekord;  eszkoz_id: {0}, log_id: {1}", eszkozId, logfile.LogFileHeader.FileIndex);
        paramList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
        paramList.Add(_dataProvider.CreateDataParameter("@par_sorszam", logfile.LogFileHeader.FileIndex));
        paramList.Add(_dataProvider.CreateDataParameter("@par_fogadas_datum_ido", logfile.LogFileHeader.DTDatumIdo));
        paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", logfile.LogFileHeader.DTDatumIdo));
        paramList.Add(_dataProvider.CreateDataParameter("@par_bejegyzesek_szama", logfile.LogFileHeader.LogFileCount));
        paramList.Add(_dataProvider.CreateDataParameter("@par_adat_string", logfile.GetAdatString()));
        paramList.Add(_dataProvider.CreateDataParameter("@par_read_index", readIndex));
        paramList.Add(_dataProvider.CreateDataParameter("@par_serult", logfile.Serult));

        DataTable data = _dataProvider.ReadDataTable("SP_I_NAPLO_FILE_2", paramList, CommandType.StoredProcedure);
        logfile.RekordId = UInt32.Parse(data.Rows[0]["ID"].ToString());
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "AtfolyasMeroInsertJeloloNaploFile", "Hiba a jelölő napló file beszúrásakor", paramList);
      }
    }

    /// <summary>
    /// Returns the nr_atfolyas_mero row whose id is stored in eszkoz_seged.utolso_naplo_rekord_id.
    /// A missing eszkoz_seged row, or a stored id with no matching record, yields a
    /// default-constructed entity.
    /// </summary>
    public AtfolyasMeroDBNaploRekord AtfolyasMeroUtolsoNaploRekordLekerdezesSegedTablabol(UInt32 eszkozId)
    {
      try
      {
        // The transaction opened here is committed before returning and rolled back in the catch,
        // so the read and the possible insert take effect together.
        _dataProvider.BeginTransaction(true);
        String sql = String.Format("select t1.utolso_naplo_rekord_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);

        String strNaploId = _dataProvider.ReadOneData(sql);

        AtfolyasMeroDBNaploRekord naplo = new AtfolyasMeroDBNaploRekord();

        // ha nincs seged táblába sor bejegyzés létrehozása
        if ((String.IsNullOrEmpty(strNaploId)))
        {
          // Both ids start at 0. On the next call "0" is parsed, the id query finds no row with id
          // 0, and the default entity is returned again.
          String insertString = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
          _dataProvider.ExecuteCommand(insertString);
        }
        else
        {
          // A non-numeric stored value throws here, which rolls back the transaction.
          UInt32 naploId = UInt32.Parse(strNaploId);
          String sql1 = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.log_tipus, t1.adat_string, t1.read_index, t1.naplo_file_id  from nr_atfolyas_mero t1 where (t1.id = {0})", naploId);
          DataTable data1 = _dataProvider.ReadDataTable(sql1);
          if (data1.Rows.Count > 0)
            naplo = new AtfolyasMeroDBNaploRekord(data1.Rows[0]);
        }

        _dataProvider.Commit();

        return naplo;
      }
      catch (Exception ex)
      {
        _dataProvider.Rollback();
        throw _exceptionHandling(ex, "AtfolyasMeroUtolsoNaploRekordLekerdezesSegedTablabol", "Hiba az eszköz utolsó napló rekordjának lekérdezésekor", null);
      }
    }

    /// <summary>
    /// Same steps as the record lookup above, but reads utolso_naplo_file_id and the naplo_file
    /// table and returns a DBNaploFile.
    /// </summary>
    public DBNaploFile AtfolyasMeroUtolsoNaploFileLekerdezesSegedTablabol(UInt32 eszkozId)
    {
      try
      {
        _dataProvider.BeginTransaction(true);
        String sql = String.Format("select t1.utolso_naplo_file_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);

        String strNaploId = _dataProvider.ReadOneData(sql);

        DBNaploFile naplo = new DBNaploFile();

        // ha nincs seged táblába sor bejegyzés létrehozása
        if ((String.IsNullOrEmpty(strNaploId)))
        {
          String insertString = String.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId);
          _dataProvider.ExecuteCommand(insertString);
        }
        else
        {
          UInt32 naploId = UInt32.Parse(strNaploId);
          String sql1 = String.Format(" select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.bejegyzesek_szama, t1.adat_string,  t1.read_index, t1.serult from naplo_file t1 where (t1.id = {0})", naploId);
          DataTable data1 = _dataProvider.ReadDataTable(sql1);
          if (data1.Rows.Count > 0)
            naplo = new DBNaploFile(data1.Rows[0]);
        }

        _dataProvider.Commit();

        return naplo;
      }
      catch (Exception ex)
      {
        _dataProvider.Rollback();
        throw _exceptionHandling(ex, "AtfolyasMeroUtolsoNaploFileLekerdezesSegedTablabol", "Hiba az eszköz utolsó napló file-jának lekérdezésekor", null);
      }
    }

    /// <summary>
    /// Returns at most SELECT_MAX_COUNT records of the device, ordered by datum_ido. For an unknown
    /// device it returns an empty list without querying.
    /// </summary>
    public List<AtfolyasMeroDBNaploRekord> EszkozKimutatasAtfolyasMeroFejlesztoiNaplo(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
    {
      try
      {
        int t0 = Environment.TickCount;
        List<AtfolyasMeroDBNaploRekord> list = new List<AtfolyasMeroDBNaploRekord>();
        _log.Debug("Eszköz ÁtfolyásMérő fejlesztői napló lekérdezése. eszközId:{0}", eszkozId);

        if (!_dataProvider._checkEszkozId(eszkozId)) // ha nincs ilyen eszköz visszatérés üres listával
          return list;

        String logFilter = "";
        // An empty listLogTipus adds no type filter, so all types are returned. The list must not
        // be null, because Count is read.
        if (listLogTipus.Count > 0)
          logFilter = String.Format(" AND {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

        StringBuilder sb = new StringBuilder();
        sb.Append(String.Format("SELECT FIRST {0} t1.id, t1.datum_ido, t1.log_tipus, t1.sorszam, t1.read_index, t1.naplo_file_id,  t1.adat_string, t1.adat1, t1.adat2 ",SELECT_MAX_COUNT));
        // The date clause from _createDTWhereClause is always added. logFilter is either empty or
        // already begins with AND, so the WHERE clause stays valid either way.
        sb.Append(String.Format(" FROM NR_ATFOLYAS_MERO t1 WHERE t1.eszkoz_id = {0} AND {1} {2} ORDER BY t1.datum_ido",eszkozId, _createDTWhereClause(filter,"datum_ido", "t1"), logFilter));
        
        DataTable data = _dataProvider.ReadDataTable(sb.ToString());

        foreach (DataRow row in data.Rows)
        {
          var item = new AtfolyasMeroDBNaploRekord(row);
          list.Add(item);
        }
        
        // Logs the query time in milliseconds as the difference of two Environment.TickCount
        // readings.
        _log.Debug("Ido: {0}", Environment.TickCount - t0);

        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "EszkozKimutatasAtfolyasMeroFejlesztoiNaplo", "Hiba az EszkozKimutatasAtfolyasMeroFejlesztoiNaplo eljárásban", null);
      }
    }
  }
}
