/*
 * Stores notifications in ertesites, with one felhasznalo_ertesites row per user who gets it, and
 * reads them back through the base repository's _dataProvider. New notifications go in through the
 * sp_i_ertesites stored procedure. Reads build SQL text, and each DataRow becomes a DBErtesites.
 * Per-user read time, the d soft-delete flag and the email and SMS states are changed with direct
 * update commands. Sending works as a loop: ErtesitesNincsEmailKuldveLekerdezes and
 * ErtesitesNincsSMSKuldveLekerdezes pick rows whose state is KuldeniKell, and
 * ErtesitesEmailAllapot and ErtesitesSMSAllapot write back the new state and its time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.NUT2;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Helpers;
using TalsaTix.Meremeny;

namespace TalsaTix.DatabaseManager
{
  public class ErtesitesRepository : ARepository
  {
    public ErtesitesRepository(IRepositoryInfo ri)
        : base(ri)
    {

    }

    /// <summary>
    /// Registers one notification for a device. The procedure gets both state codes and the two
    /// KuldottSMSDarab and KuldottSMSHatar parameter names as values rather than choosing among
    /// them here.
    /// </summary>
    public void ErtesitesRegisztracio(uint eszkozId, int tipus, DateTime dt, string uzenet, string smsUzenet = "")
    {
      // Declared outside the try so the catch can pass the filled parameters to _exceptionHandling
      // for the error report.
      List<IDbDataParameter> parList = new List<IDbDataParameter>();
      try
      {
        // A null or empty SMS text falls back to the full message; for example, ("Door open", "")
        // stores "Door open" in both columns.
        if (string.IsNullOrEmpty(smsUzenet)) smsUzenet = uzenet;

        _log.Info("Értesítés Regisztracio;  eszkoz_id: {0}, tipus:{1}", eszkozId, tipus);

        parList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
        parList.Add(_dataProvider.CreateDataParameter("@par_tipus", tipus));
        parList.Add(_dataProvider.CreateDataParameter("@par_uzenet", uzenet));
        parList.Add(_dataProvider.CreateDataParameter("@par_sms_uzenet", smsUzenet));
        parList.Add(_dataProvider.CreateDataParameter("@par_ertesites_datum_ido", dt));
        parList.Add(_dataProvider.CreateDataParameter("@par_ert_all_nincs_kuldve", (byte)DBErtesitesEmailAllapot.NincsKuldve));
        parList.Add(_dataProvider.CreateDataParameter("@par_ert_all_kuldeni_kell", (byte)DBErtesitesEmailAllapot.KuldeniKell));
        parList.Add(_dataProvider.CreateDataParameter("@par_kuldott_sms_darab_nev", TalsaTix.Devices.ParametersPC.DictParametersPC[Devices.ParameterNamePC.KuldottSMSDarab]));
        parList.Add(_dataProvider.CreateDataParameter("@par_kuldott_sms_hatar_nev", TalsaTix.Devices.ParametersPC.DictParametersPC[Devices.ParameterNamePC.KuldottSMSHatar]));
        _dataProvider.ExecuteStoredProcedure("sp_i_ertesites", parList);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesRegisztracio", "Hiba az értesítés regisztrációjakor", parList);
      }
    }

    /// <summary>
    /// Returns at most 100 of the user's notifications, newest first. Rows whose ertesites or
    /// felhasznalo_ertesites row has d set are left out.
    /// </summary>
    public ObservableDictionary<int, DBErtesites> ErtesitesLekerdezes(int felhasznaloId)
    {
      try
      {
        ObservableDictionary<int, DBErtesites> list = new ObservableDictionary<int, DBErtesites>();
        string sqlCmd = string.Format(
            @"select first 100 t1.id, t1.eszkoz_id, t2.felhasznalo_id, t3.nev as eszkoz_nev, t4.nev as felhasznalo_nev, " +
            @" t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido from ertesites t1 " +
            @" inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) " +
            @" inner join eszkoz t3 on (t1.eszkoz_id = t3.id) " +
            @" inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) " +
            @" where ((t1.d = 0) and (t2.d = 0) and (t2.felhasznalo_id = {0})) order by t1.datum_ido desc",
            felhasznaloId);

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          DBErtesites entity = new DBErtesites(row, true);
          // Keyed by the per-user row id (t2.id), which is the entityId that ErtesitesOlvasva and
          // FelhasznaloErtesitesTorlese expect.
          list.Add(entity.FelhasznaloErtesitesId, entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesLekerdezes", "Hiba az értesítések lekérdezésekor");
      }
    }

    /// <summary>
    /// Returns every notification whose verzio is above the given value, newest first, with no d
    /// filter, so soft-deleted rows come back too with their d column. Passing 0 returns all rows
    /// that have a version above 0.
    /// </summary>
    public List<DBErtesites> ErtesitesLekerdezesVerzio(uint verzio)
    {
      try
      {
        List<DBErtesites> list = new List<DBErtesites>();
        string sqlCmd = string.Format(
            @"select t1.id, t1.eszkoz_id, t2.nev as eszkoz_nev, " +
            @" t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t1.d from ertesites t1 " +
            @" inner join eszkoz t2 on (t1.eszkoz_id = t2.id) " +
            @" where (t1.verzio > {0}) order by t1.datum_ido desc",
            verzio);

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          // Passes false because this query has no felhasznalo_ertesites columns; every query that
          // joins that table passes true.
          DBErtesites entity = new DBErtesites(row, false);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesLekerdezesVerzio", "Hiba az értesítések lekérdezésekor");
      }
    }

    /// <summary>
    /// Returns per-user rows whose own verzio is above the given value, oldest first. Soft-deleted
    /// rows are included, and their flag is returned as felhasznalo_ertesites_d.
    /// </summary>
    public List<DBErtesites> FelhasznaloErtesitesLekerdezesVerzio(uint verzio)
    {
      try
      {
        List<DBErtesites> list = new List<DBErtesites>();
        string sqlCmd = string.Format(
            @"select t1.id, t1.eszkoz_id, t2.felhasznalo_id, t3.nev as eszkoz_nev, t4.nev as felhasznalo_nev, " +
            @" t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido, t2.d as felhasznalo_ertesites_d from ertesites t1 " +
            @" inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) " +
            @" inner join eszkoz t3 on (t1.eszkoz_id = t3.id) " +
            @" inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) " +
            @" where (t2.verzio > {0}) order by t1.datum_ido",
            verzio);

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          DBErtesites entity = new DBErtesites(row, true);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "FelhasznaloErtesitesLekerdezesVerzio", "Hiba a felhasználóhoz tartozó értesítések lekérdezésekor");
      }
    }

    /// <summary>
    /// Sets the read time to server time. The id and the user must both match, so a row that
    /// belongs to another user is left unchanged and no error is raised.
    /// </summary>
    public void ErtesitesOlvasva(int entityId, int felhasznaloId)
    {
      try
      {
        _log.Info("Értesítés olvasottnak jelölése;  értesítés Id: {0}, felhasználó id: {1}", entityId, felhasznaloId);

        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.olvasva_datum_ido = '{0}' where t1.id = {1} and t1.felhasznalo_id = {2}", TalsaTix.Classes.DateTimeServer.Instance.DTNow, entityId, felhasznaloId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesOlvasva", "Hiba az értesítés olvasottnak jelölésekor");
      }
    }

    /// <summary>
    /// Soft delete: the row gets d = 1 and stays in the table. ErtesitesLekerdezes then hides it,
    /// but FelhasznaloErtesitesLekerdezesVerzio still returns it.
    /// </summary>
    public void FelhasznaloErtesitesTorlese(int entityId, int felhasznaloId)
    {
      try
      {
        _log.Info("Értesítés törlése;  értesítés Id: {0} , felhasználó id: {1}", entityId, felhasznaloId);

        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.d = 1 where t1.id = {0} and t1.felhasznalo_id = {1}", entityId, felhasznaloId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "FelhasznaloErtesitesTorlese", "Hiba a felhasználóhoz tartozó értesítés törlésekor");
      }
    }

    /// <summary>
    /// Soft-deletes every per-user row of the user, read or not.
    /// </summary>
    public void FelhasznaloOsszesErtesitesTorlese(int felhasznaloId)
    {
      try
      {
        _log.Info("Összes értesítés törlése;  felhasznaloId: {0}", felhasznaloId);

        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.d = 1 where t1.felhasznalo_id = {0}", felhasznaloId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "FelhasznaloOsszesErtesitesTorlese", "Hiba a felhsaználóhoz tartozó összes értesítés törlésekor");
      }
    }

    /// <summary>
    /// Soft-deletes only the rows the user has read, meaning those whose olvasva_datum_ido is set.
    /// Unread rows stay visible.
    /// </summary>
    public void OlvasottErtesitesTorleseFelhasznalo(int felhasznaloId)
    {
      try
      {
        _log.Info("Összes olvasott értesítés törlése;  felhasznaloId: {0}", felhasznaloId);

        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.d = 1 where t1.felhasznalo_id = {0} and t1.olvasva_datum_ido is not null", felhasznaloId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "OlvasottErtesitesTorleseFelhasznalo", "Hiba a felhsaználóhoz tartozó összes olvasott értesítés törlésekor");
      }
    }

    /// <summary>
    /// Lists every per-user row whose email state is KuldeniKell, with no row limit. The
    /// notification, the per-user row and the user must all have d = 0.
    /// </summary>
    public List<DBErtesites> ErtesitesNincsEmailKuldveLekerdezes()
    {
      try
      {
        List<DBErtesites> list = new List<DBErtesites>();
        string sqlCmd = string.Format(
            @"select t1.id, t1.eszkoz_id, t3.nev as eszkoz_nev, t2.felhasznalo_id, t4.nev as felhasznalo_nev, t4.email, " +
            @"t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido from ertesites t1 " +
            @" inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) " +
            @" inner join eszkoz t3 on (t1.eszkoz_id = t3.id) " +
            @" inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) " +
            @"where (t1.d = 0) and (t2.d = 0) and (t4.d = 0) and (t2.email_allapot = {0})", (byte)DBErtesitesEmailAllapot.KuldeniKell);

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          DBErtesites entity = new DBErtesites(row, true);
          // The email column is read only by this query, so it is copied onto the entity
          // separately from the constructor.
          entity.SetFelhasznaloEmailFromRow(row);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesNincsEmailKuldveLekerdezes", "Hiba az értesítések lekérdezésekor, melyekre nem küldtünk emailt");
      }
    }

    /// <summary>
    /// Same selection for SMS, but it takes at most 10 rows with no order by. It reads sms_uzenet
    /// instead of uzenet, plus the phone number and both version columns.
    /// </summary>
    public List<DBErtesites> ErtesitesNincsSMSKuldveLekerdezes()
    {
      try
      {
        List<DBErtesites> list = new List<DBErtesites>();
        string sqlCmd = string.Format(
            @"select first 10 t1.id, t1.eszkoz_id, t3.nev as eszkoz_nev, t2.felhasznalo_id, t4.nev as felhasznalo_nev, t4.telefonszam, " +
            @" t1.tipus, t1.sms_uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido, t1.verzio, t2.verzio as felhasznalo_ertesites_verzio from ertesites t1 " +
            @" inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) " +
            @" inner join eszkoz t3 on (t1.eszkoz_id = t3.id) " +
            @" inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id)" +
            @" where (t1.d = 0) and (t2.d = 0) and (t4.d = 0) and (t2.sms_allapot = {0})", (byte)DBErtesitesSMSAllapot.KuldeniKell);

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
          DBErtesites entity = new DBErtesites(row, true);
          // These four setters read columns that only this query returns, so they are called here
          // rather than in the constructor.
          entity.SetFelhasznaloTelefonszamFromRow(row);
          entity.SetSMSUzenetFromRow(row);
          entity.SetVerzioFromRow(row);
          entity.SetFelhasznaloErtesitesVerzioFromRow(row);

          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesNincsSMSKuldveLekerdezes", "Hiba az értesítések lekérdezésekor, melyekre nem küldtünk smst");
      }
    }

    /// <summary>
    /// Writes the email state of one per-user row, matched by FelhasznaloErtesitesId alone.
    /// NincsKuldve and KuldeniKell store DateTime.MinValue as the time, and any other state stores
    /// server time. For example, resetting to KuldeniKell clears the time to MinValue.
    /// entity.Felhasznalo must be non-null because the log line reads its Id.
    /// </summary>
    public void ErtesitesEmailAllapot(DBErtesites entity, DBErtesitesEmailAllapot allapot)
    {
      try
      {
        DateTime emailIdo = DateTimeServer.Instance.DTNow;
        if ((allapot == DBErtesitesEmailAllapot.NincsKuldve) || (allapot == DBErtesitesEmailAllapot.KuldeniKell))
          emailIdo = DateTime.MinValue;

        _log.Debug("Értesítés email állapot;  értesítés Id: {0}, felhasználó Id: {1}, allapot:{2}",
            entity.FelhasznaloErtesitesId, entity.Felhasznalo.Id, allapot.ToString());
        
        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.email_allapot = {0}, t1.email_datum_ido = '{1}' where (t1.id = {2})",
                        (byte)allapot, emailIdo, entity.FelhasznaloErtesitesId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesEmailAllapot", "Hiba az értesítés email állapotának frissítésekor");
      }
    }

    /// <summary>
    /// SMS counterpart of ErtesitesEmailAllapot, with the same rule: NincsKuldve and KuldeniKell
    /// store DateTime.MinValue and other states store server time. It also matches by
    /// FelhasznaloErtesitesId and needs a non-null Felhasznalo.
    /// </summary>
    public void ErtesitesSMSAllapot(DBErtesites entity, DBErtesitesSMSAllapot allapot)
    {
      try
      {
        DateTime smsIdo = DateTimeServer.Instance.DTNow;
        if ((allapot == DBErtesitesSMSAllapot.NincsKuldve) || (allapot == DBErtesitesSMSAllapot.KuldeniKell))
          smsIdo = DateTime.MinValue;

        _log.Debug("Értesítés sms allapot;  értesítés Id: {0} felhasználó Id: {1}, allapot:{2}",
            entity.FelhasznaloErtesitesId, entity.Felhasznalo.Id, allapot.ToString());
     
        string sqlCmd = string.Format(@"update felhasznalo_ertesites t1 set t1.sms_allapot = {0}, t1.sms_datum_ido = '{1}' where (t1.id = {2})",
                        (byte)allapot, smsIdo, entity.FelhasznaloErtesitesId);
        _dataProvider.ExecuteCommand(sqlCmd, true);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "ErtesitesSMSAllapot", "Hiba az értesítés sms állapotának frissítésekor");
      }
    }
  }
}
