/*
 * Writes event-log rows to esemeny and reads them back for reports. EsemenyRegisztracio registers
 * only while DM.IsEsemenyNaplozas is on, and otherwise does nothing. The write itself is in
 * EsemenyRegisztracioBase, which stamps the repository's user and server time and cuts the texts
 * to length. The queries build their where clauses with the base helpers _createDTWhereClause and
 * _createEntityListWhereClause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.NUT2;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Helpers;
using System.Transactions;

namespace TalsaTix.DatabaseManager
{
  public class EsemenyRepository : ARepository
  {
    public EsemenyRepository(IRepositoryInfo ri) : base(ri)
    {

    }

    /// <summary>
    /// Inserts the event through sp_i_esemeny and writes the new ID back into entity.Id. Uzenet,
    /// Megjegyzes1 and Megjegyzes2 must be non-null because their Length is read.
    /// </summary>
    public void EsemenyRegisztracioBase(DBEsemeny entity)
    {
      List<IDbDataParameter> parList = new List<IDbDataParameter>();
      try
      {
        // Replaces any user the caller set with the repository's own _felhasznalo, so events are
        // always logged under that user.
        entity.Felhasznalo = _felhasznalo;        
        _log.Info("Esemény Regisztracio;  esemény: {0}", entity.Uzenet);

        parList.Add(_dataProvider.CreateDataParameter("@PAR_FELHASZNALO_ID", entity.Felhasznalo.Id));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.Eszkoz.Id));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_TIPUS", entity.EsemenyTipus));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_REKORD_ID", entity.RekordId));
        // Math.Min keeps Substring in range: a 1500-character text is stored as its first 1000
        // characters, and a 20-character text is stored whole.
        parList.Add(_dataProvider.CreateDataParameter("@PAR_UZENET",
            entity.Uzenet.Substring(0, Math.Min(entity.Uzenet.Length, 1000))));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES_1",
            entity.Megjegyzes1.Substring(0, Math.Min(entity.Megjegyzes1.Length, 1000))));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES_2",
            entity.Megjegyzes2.Substring(0, Math.Min(entity.Megjegyzes2.Length, 1000))));
        parList.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));
        // Read as a table because the procedure returns the new row's ID. If it returns no row,
        // Rows[0] throws and the error goes through _exceptionHandling.
        DataTable dt1 = _dataProvider.ReadDataTable("sp_i_esemeny", parList, System.Data.CommandType.StoredProcedure);
        entity.Id = Int32.Parse(dt1.Rows[0]["ID"].ToString());
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "EsemenyRegisztracioBase", "Hiba az esemény regisztrációjakor", parList);
      }
    }

     public void EsemenyRegisztracio(DBEsemeny entity)
    {
        // With logging off, nothing is written and entity.Id keeps its previous value.
        if (!DM.IsEsemenyNaplozas) return;
        EsemenyRegisztracioBase(entity);
    }

    public List<DBEsemeny> EsemenyLekerdezes(FilterDateTime fdt, List<int> listFelhasznalo)
    {
      try
      {
        List<DBEsemeny> list = new List<DBEsemeny>();
        string whereCondFelhasznalo = "";
        // An empty user list adds no user filter, so events of all users within the date range are
        // returned.
        if (listFelhasznalo.Count > 0)
          whereCondFelhasznalo = string.Format(" and {0}", _createEntityListWhereClause(listFelhasznalo, "felhasznalo_id", "t1"));
        string sqlCmd = string.Format(
            @"select t1.id, t1.uzenet, t1.megjegyzes_1, t1.megjegyzes_2, t1.tipus, t1.datum_ido, " +
            @" t1.eszkoz_id, t2.nev as eszkoz_nev, t1.felhasznalo_id, t3.nev as felhasznalo_nev from esemeny t1 " +
            @" inner join eszkoz t2 on (t1.eszkoz_id = t2.id) " +
            @" inner join felhasznalo t3 on (t1.felhasznalo_id = t3.id)  " + 
            @" where {0} {1} order by t1.id ",_createDTWhereClause(fdt, "datum_ido", "t1"), whereCondFelhasznalo);
        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          DBEsemeny entity = new DBEsemeny(row);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "EsemenyLekerdezes", "Hiba az EsemenyLekerdezes eljárásban");
      }
    }

    /// <summary>
    /// Lists only FelhasznaloBejelentkezes and FelhasznaloKilepCloud events in the date range,
    /// ordered by id. No device is joined. Unlike EsemenyLekerdezes, the user-list clause is added
    /// with no Count check.
    /// </summary>
    public List<DBEsemeny> FelhasznaloBejelentkezesLekerdezes(FilterDateTime fdt, List<int> listFelhasznalo)
    {
      try
      {
        List<DBEsemeny> list = new List<DBEsemeny>();
        string sqlCmd = string.Format(
            @"select t1.id, t1.felhasznalo_id, t2.nev as felhasznalo_nev, t1.tipus, t1.datum_ido " +
            @" from esemeny t1 inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id) where {0} and {1} and {2} order by t1.id ",
            string.Format(" (t1.tipus = {0} or t1.tipus = {1}) ", (byte)EsemenyTipusQuery.FelhasznaloBejelentkezes, 
            (byte)EsemenyTipusQuery.FelhasznaloKilepCloud), _createDTWhereClause(fdt, "datum_ido", "t1"), _createEntityListWhereClause(listFelhasznalo, "felhasznalo_id", "t1"));
        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
         DBEsemeny entity = new DBEsemeny(row);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "FelhasznaloBejelentkezesLekerdezes", "Hiba a FelhasznaloBejelentkezesLekerdezes eljárásban");
      }
    }

    
  }
}
