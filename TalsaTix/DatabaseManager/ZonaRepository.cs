/*
 * Creates, updates, deletes and lists zones. The three write methods follow the same steps. Each
 * joins a transaction the data provider already has open, or else opens, commits or rolls back its
 * own. Each calls a stored procedure that returns an ERROR code and logs an event through
 * EsemenyRepository when that code is 0. Known nonzero codes are turned into a message in
 * EntityDBOperationResponse. The read methods return either the active zones keyed by id, or every
 * zone changed after a given version, including those marked by the d column.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Data;
using System;
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager
{
  public class ZonaRepository : ARepository
  {
    public ZonaRepository(IRepositoryInfo ri) : base(ri) {}

    /// <summary>
    /// Returns the procedure's error code. On success it also returns the new id, which is written
    /// into both the entity and the response.
    /// </summary>
    public EntityDBOperationResponse ZonaRegisztracio(DBZona entity)
    {
      List<IDbDataParameter> paramList = new List<IDbDataParameter>();
      bool transactionIsOpen = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();
       
        // Only the method that opened the transaction commits or rolls it back. When a caller
        // already has one open, the zone write and its event both belong to the caller's
        // transaction.
        transactionIsOpen = _dataProvider.IsTransactionOpen;
        if (!transactionIsOpen)
          _dataProvider.BeginTransaction(true);

        _log.Info("Zóna regisztráció;  zóna név: {0}", entity.Nev);
        // Nev and Megjegyzes must not be null. Math.Min leaves short strings whole, while a
        // 300-character name is cut to its first 250.
        paramList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0,Math.Min(entity.Nev.Length,250))));
        paramList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kapacitas", entity.Kapacitas));
        paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

        DataTable data = _dataProvider.ReadDataTable("sp_i_zona", paramList, CommandType.StoredProcedure);

        // Only the first result row is read. Error 0 means success and 1 means a duplicate name.
        // Any other code returns with Message unset.
        int error = int.Parse(data.Rows[0]["ERROR"].ToString());
        response.Error = error;

        if (error == 0)
        {
          entity.Id = int.Parse(data.Rows[0]["ID"].ToString());
          response.Id = entity.Id;
          EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
          // The event is written in the same transaction, so when this method owns the
          // transaction, a failed event insert also rolls back the new zone.
          esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.ZonaFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));
        }
        else if (error == 1)
          response.Message = "Zóna létrehozása sikertelen! Ilyen névvel már szerepel zóna az adatbázisban!";

        if (!transactionIsOpen)
          _dataProvider.Commit();
          return response;
      }
      catch (Exception ex)
      {
        if (!transactionIsOpen)
          _dataProvider.Rollback();
        throw _exceptionHandling(ex, "ZonaRegisztracio", "Hiba a zóna regisztrációjakor", paramList);
      }
    }

    /// <summary>
    /// originalEntity is used only for the before text of the event. The stored values come from
    /// entity, whose Id must identify the zone.
    /// </summary>
    public EntityDBOperationResponse ZonaFrissites(DBZona originalEntity, DBZona entity)
    {
      List<IDbDataParameter> paramList = new List<IDbDataParameter>();
      bool transactionIsOpen = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();
        response.Id =  entity.Id;
        
        transactionIsOpen = _dataProvider.IsTransactionOpen;
        if (!transactionIsOpen)
          _dataProvider.BeginTransaction(true);

        _log.Info("Zóna frissítés; id: {0}", entity.Id);
        paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        paramList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
        paramList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kapacitas", entity.Kapacitas));
        paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

        DataTable data = _dataProvider.ReadDataTable("SP_U_ZONA", paramList, CommandType.StoredProcedure);

        // Error 0 logs the update event and error 1 means a duplicate name. Other codes set only
        // response.Error.
        int error = int.Parse(data.Rows[0]["ERROR"].ToString());
        response.Error = error;

        if (error == 0)
        {
          EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
          esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.ZonaFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0u));
        }
        else if (error == 1)
          response.Message = "Zóna frissítése sikertelen! Ilyen névvel már szerepel zóna az adatbázisban!";

        if (!transactionIsOpen)
          _dataProvider.Commit();
        return response;
      }
      catch (Exception ex)
      {
        if (!transactionIsOpen)
          _dataProvider.Rollback();
        throw _exceptionHandling(ex, "ZonaFrissites", "Hiba a zóna frissítésekor", paramList);
      }
    }

    /// <summary>
    /// Deletion is done by the sp_d_zona procedure. Codes 1 to 3 mean, in turn, a missing zone, a
    /// system zone, and a zone that still has devices. No event is logged for any of them.
    /// </summary>
    public EntityDBOperationResponse ZonaTorles(DBZona entity)
    {
      List<IDbDataParameter> paramList = new List<IDbDataParameter>();
      bool transactionIsOpen = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();
        response.Id = entity.Id;

        transactionIsOpen = _dataProvider.IsTransactionOpen;
        if (!transactionIsOpen)
          _dataProvider.BeginTransaction(true);

        _log.Info("Zóna törlése; zóna_id: {0}", entity.Id);
        paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

        DataTable data = _dataProvider.ReadDataTable("sp_d_zona", paramList, CommandType.StoredProcedure);

        int error = int.Parse(data.Rows[0]["ERROR"].ToString());
        response.Error = error;

        if (error == 0)
        {
          EsemenyRepository esemenyRepo = new EsemenyRepository(_ri);
          esemenyRepo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.ZonaTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0u));
        }
        else if (error == 1)
          response.Message = "Zóna törlése sikertelen! Ez a zóna nem létezik az adatbázisban!";
        else if (error == 2)
          response.Message = "Zóna törlése sikertelen! Rendszer zóna nem törölhető!";
        else if (error == 3)
          response.Message = "Zóna törlése sikertelen! Létezik olyan eszköz, ami ebbe a zónába tartozik!";

        if (!transactionIsOpen)
          _dataProvider.Commit();
        return response;
      }
      catch (Exception ex)
      {
        if (!transactionIsOpen)
          _dataProvider.Rollback();
        throw _exceptionHandling(ex, "ZonaTorles", "Hiba a zóna törlésekor", paramList);
      }
    }

    /// <summary>
    /// Lists zones with d equal to 0 and an id above 0, keyed by id, in ascending id order.
    /// </summary>
    public ObservableDictionary<int, DBZona> ZonaOsszesLekerdezes()
    {
      try
      {
        ObservableDictionary<int, DBZona> list = new ObservableDictionary<int, DBZona>();

        _log.Info("Zónák lekérdezése.");
        String sql = String.Format("select t1.id, t1.nev, t1.megjegyzes, t1.kapacitas from zona t1 where ((t1.d = 0) and (t1.id > 0)) order by t1.id asc");

        DataTable data = _dataProvider.ReadDataTable(sql);

        foreach (DataRow row in data.Rows)
        {
          DBZona entity = new DBZona(row);
          list.Add(entity.Id, entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ZonaOsszesLekerdezes", "Hiba a zónák lekérdezésekor", null);
      }
    }

    /// <summary>
    /// Returns zones whose verzio is greater than the given one, regardless of d.
    /// SetIsDeletedFromRow reads the extra d column, so callers can tell deleted zones apart.
    /// </summary>
    public List<DBZona> ZonaLekerdezes(UInt32 verzio){
      try
      {
        List<DBZona> list = new List<DBZona>();

        _log.Info("Zónák lekérdezése. verzio:{0}", verzio);
        String sql = String.Format("select t1.id, t1.nev, t1.megjegyzes, t1.kapacitas, t1.d from zona t1 where ((t1.id > 0) and (t1.verzio > {0})) order by t1.id asc", verzio);

        DataTable data = _dataProvider.ReadDataTable(sql);

        foreach (DataRow row in data.Rows)
        {
          DBZona entity = new DBZona(row);
          entity.SetIsDeletedFromRow(row);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ZonaLekerdezes", "Hiba a zónák lekérdezésekor", null);
      }
    }
  }
}
