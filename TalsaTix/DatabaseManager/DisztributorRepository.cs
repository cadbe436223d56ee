/*
 * Reads and updates the csatolmany binary column of the disztributor table. The lookup returns the
 * first row, and the update targets the row by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Transactions;

namespace TalsaTix.DatabaseManager
{
  public class DisztributorRepository : ARepository
  {
    public DisztributorRepository(IRepositoryInfo ri)
        : base(ri)
    {

    }

    /// <summary>
    /// Overwrites the attachment of the row with entity.Id. The response carries only that Id, and
    /// it is returned even when no row matched.
    /// </summary>
    public EntityDBOperationResponse DisztributorFrissites(DBDisztributor entity)
    {
      List<IDbDataParameter> parList = new List<IDbDataParameter>();
      try
      {
        EntityDBOperationResponse resp = new EntityDBOperationResponse();
        resp.Id = entity.Id;

        _log.Info("Disztributor frissítés; id: {0}", entity.Id);

        parList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        // The attachment is passed as a DbType.Binary parameter rather than written into the SQL
        // text.
        parList.Add(_dataProvider.CreateDataParameter("@par_csatolmany", entity.Csatolmany, DbType.Binary));

        string sqlCmd = string.Format(
            @"update disztributor t1 set t1.csatolmany = @par_csatolmany where t1.id = @par_id");
        _dataProvider.ExecuteCommand(sqlCmd, parList);

        return resp;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "DisztributorFrissites", "Hiba a Disztributor frissítésekor", parList);
      }
    }

    /// <summary>
    /// Returns a default DBDisztributor when the table is empty. Otherwise it builds the entity
    /// from the first row, then loads the attachment, then the image.
    /// </summary>
    public DBDisztributor DisztributorLekerdezes()
    {
      try
      {
        DBDisztributor entity = new DBDisztributor();

        _log.Info("Disztributor lekérdezése.");

        // first 1 with no order by takes whichever row the database returns first, so Rows.Count
        // is only 0 or 1.
        string sqlCmd = string.Format(@"select first 1 t1.id, t1.csatolmany  from disztributor t1");
        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
       
           if (dt.Rows.Count == 1) {
             entity = new DBDisztributor(dt.Rows[0]);
             entity.SetCsatolmanyFromRow(dt.Rows[0]);
             entity.SetCsatolmanyKepFromCsatlomany();
           }
        
        return entity;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "DisztributorLekerdezes", "Hiba a Disztributor lekérdezésekor");
      }
    }


  }
}
