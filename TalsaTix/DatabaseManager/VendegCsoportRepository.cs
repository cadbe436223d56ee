/*
 * Reads and writes guest-group rows in the vendeg_csoport table through the shared data provider,
 * and writes an event log entry for each change. Registration, update and deletion each start
 * their own transaction only when none is open, then commit or roll it back themselves; otherwise
 * they leave that to whoever opened it. Registration and update write the group row first and then
 * pass the same entity to the property, work-schedule and device-group right repositories. The
 * reads filter rows by the current user's csatolo id list and turn each row into entities through
 * the DBVendegCsoport row constructor.
 */
using System;
using System.Data;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
  /// <summary>
  /// DataAccessLayer-ben levő vendég csoport repository osztálya
  /// Reszponzibilitása főbb pontokban:
  ///  - Vendég csoport regisztráció
  ///  - Vendég csoport frissítése
  ///  - Vendég csoport törlése
  ///  - Vendég csoport lekérdezése (összes, verzió szerint és tulajdonságok)
  /// </summary>
  public class VendegCsoportRepository : ARepository
  {
    /// <summary>
    /// VendegCsoportRepository konstruktora
    /// </summary>
    /// <param name="ri">Repository információk</param>
    public VendegCsoportRepository(IRepositoryInfo ri) : base(ri) { }

    /// <summary>
    /// Vendég csoport regisztráció
    /// </summary>
    /// <param name="entity">Vendég csoport</param>
    /// <param name="tulajdonsagok">Tulajdonságok</param>
    /// <param name="torolt">Törölt tulajdonságok</param>
    /// <param name="listJog">Vendég csoport jog eszköz csoport jog lista</param>
    /// <param name="isCsoportosJog">Is csoportos jog (1), vagy Jogok lapon lévő jog (0)</param>
    /// <returns>Válasz a törzs adatok leküldésére az entitás azonosítójával</returns>
    public EntityDBOperationResponse VendegCsoportRegisztracio(DBVendegCsoport entity, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, bool isCsoportosJog)
    {
      List<IDbDataParameter> parameters = new List<IDbDataParameter>();
      // Despite its name, this flag ends up holding whether a transaction was already open on
      // entry; it starts false so the catch block can still roll back if the failure comes before
      // the check.
      bool closeConnection = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();

        // When a caller already holds a transaction, this method neither begins, commits nor rolls
        // back, so its writes succeed or fail together with the caller's.
        closeConnection = _dataProvider.IsTransactionOpen;
        if (!closeConnection)
          _dataProvider.BeginTransaction(true);

        _log.Info("Vendég Csoport Regisztracio;  vendég csoport név: {0}", entity.Nev);

        // Name and comment are cut to at most 250 and 1000 characters before binding, e.g. a
        // 300-character name is stored as its first 250 characters.
        parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
        parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
        parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));
        // The timestamp comes from the shared DateTimeServer instance, not from a local DateTime
        // call.
        parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
        // Both flags start at 0; the read queries below keep only rows with d = 0, so a new row
        // shows up in them at once.
        parameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
        parameters.Add(_dataProvider.CreateDataParameter("@par_s", 0));
        // The return-value parameter must stay last in the list, because the new id is read back
        // by position after the insert.
        parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
        
        string commandText = string.Format("INSERT INTO vendeg_csoport (nev, megjegyzes, csatolo_id, datum_ido, d, s) " +
          "VALUES (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_datum_ido, @par_d, @par_s) returning id");
        // The "returning id" clause fills the @id return-value parameter, which is parsed into the
        // entity just below.
        _dataProvider.ExecuteCommand(commandText, parameters);

        TulajdonsagRepository tulajdonsagRep = new TulajdonsagRepository(_ri);
        JogVCSTulRepository jogVCSTulRep = new JogVCSTulRepository(_ri);
        RelVendegCsoportMunkaidoSablonRepository relVendegCsoportMunkaidoSablonRep = new RelVendegCsoportMunkaidoSablonRepository(_ri);
        JogEszkozCsoportVendegCsoportRepository jogEszkozCsopVendCsopRep = new JogEszkozCsoportVendegCsoportRepository(_ri);

        // The id is written back onto the entity before the link tables are filled, because the
        // links and the event entry all need it.
        entity.Id = int.Parse(parameters[parameters.Count - 1].Value.ToString());
        response.Id = entity.Id;
        
        //Tulajdonságok törlése és eltárolása
        foreach (DBTulajdonsag tul in torolt)
        {
          // Properties marked as removed are deleted one by one before the remaining links are
          // stored.
          tulajdonsagRep.TulajdonsagTorles(tul);
        }

        //Vendég csoport - tulajdonsag kapcsoló eltárolása
        foreach (DBVendegCsoportTulajdonsag ttul in tulajdonsagok)
        {
          jogVCSTulRep.JogVCSTulFrissites(entity, entity.TulajdonsagList, tulajdonsagok);
        }

        // A work-schedule link is registered only for a positive MunkaidoSablonId; 0 or a negative
        // value stores no link.
        if (entity.MunkaidoSablonId > 0)
        {
          //Vendég csoport-munkaidősablon kapcsoló eltárolása
          DBRelVendegCsoportMunkaidoSablon dbRelVendegCsoportMunkaidoSablon = new DBRelVendegCsoportMunkaidoSablon();
          dbRelVendegCsoportMunkaidoSablon.VendegCsoportId = entity.Id;
          dbRelVendegCsoportMunkaidoSablon.MunkaidoSablonId = entity.MunkaidoSablonId;
          relVendegCsoportMunkaidoSablonRep.RelVendegCsoportMunkaidoSablonRegisztracio(dbRelVendegCsoportMunkaidoSablon);
        }

        // Device-group rights are stored only when the call comes from the group-rights path;
        // otherwise listJog is not touched.
        if (isCsoportosJog)
        {
          //Vendég csoport - jogeszközcsoport jog eltárolása
          foreach (VWJogEszkozCsoportVendegCsoport jec in listJog)
          {
            // Each right row gets the freshly inserted group id before it is saved, since it could
            // not carry that id earlier.
            jec.JogEszkozCsoportVendegCsoport.VendegCsoportId = entity.Id;
            jogEszkozCsopVendCsopRep.JogEszkozCsoportVendegCsoportFrissites(jec.JogEszkozCsoportVendegCsoport);
          }
        }

        //Esemény regisztráció
        EsemenyRepository esemenyRep = new EsemenyRepository(_ri);
        // The event stores the full text form of the new group, cut to 1000 characters, with an
        // empty second text.
        esemenyRep.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));

        if (!closeConnection)
          _dataProvider.Commit();
        return response;
      }
      catch (Exception exc)
      {
        if (!closeConnection)
          _dataProvider.Rollback();
        // Only a rollback opened here is done; the exception is passed through _exceptionHandling
        // along with the parameters built so far, and whatever it returns is thrown.
        throw _exceptionHandling(exc, "VendegCsoportRegisztracio", "Hiba a vendég csoport regisztrációjakor", parameters);
      }
    }

    /// <summary>
    /// Vendég csoport frissítése
    /// </summary>
    /// <param name="originalEntity">Eredeti vendég csoport</param>
    /// <param name="entity">Vendég csoport</param>
    /// <param name="tulajdonsagok">Tulajdonságok</param>
    /// <param name="torolt">Törölt tulajdonságok</param>
    /// <param name="listJog">Vendég csoport jog eszköz csoport jog lista</param>
    /// <param name="isCsoportosJog">Is csoportos jog (1), vagy Jogok lapon lévő jog (0)</param>
    /// <returns>Válasz a törzs adatok leküldésére az entitás azonosítójával</returns>
    public EntityDBOperationResponse VendegCsoportFrissites(DBVendegCsoport originalEntity, DBVendegCsoport entity, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, bool isCsoportosJog)
    {
      List<IDbDataParameter> parameters = new List<IDbDataParameter>();
      // Holds whether a transaction was already open on entry, exactly like the flag in the
      // registration method.
      bool openConnection = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();
        // The response id is known up front, since the row already exists.
        response.Id = entity.Id;
        
        openConnection = _dataProvider.IsTransactionOpen;
        if (!openConnection)
          _dataProvider.BeginTransaction(true);

        _log.Info("Vendég csoport Frissités; id: {0}", entity.Id);

        parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
        parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
        parameters.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));

        // Only name, comment and csatolo id are changed; the d, s and datum_ido columns keep their
        // stored values.
        string commandText = string.Format("update vendeg_csoport t1 set t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.csatolo_id = @par_csatolo_id where t1.id = @par_id");
        _dataProvider.ExecuteCommand(commandText, parameters);

        TulajdonsagRepository tulajdonsagRep = new TulajdonsagRepository(_ri);
        JogVCSTulRepository jogVCSTulRep = new JogVCSTulRepository(_ri);
        RelVendegCsoportMunkaidoSablonRepository relVendegCsoportMunkaidoSablonRep = new RelVendegCsoportMunkaidoSablonRepository(_ri);
        JogEszkozCsoportVendegCsoportRepository jogEszkozCsopVendCsopRep = new JogEszkozCsoportVendegCsoportRepository(_ri);

        //Tulajdonságok törlése és eltárolása
        foreach (DBTulajdonsag tul in torolt)
        {
          // Removed properties are deleted before the group-property links are refreshed from the
          // new lists.
          tulajdonsagRep.TulajdonsagTorles(tul);
        }

        //Vendég csoport - tulajdonsag kapcsoló eltárolása
        jogVCSTulRep.JogVCSTulFrissites(entity, entity.TulajdonsagList, tulajdonsagok);

        //Vendég csoport - munkaidősablon kapcsoló eltárolása
        if (entity.MunkaidoSablonId != originalEntity.MunkaidoSablonId)
          relVendegCsoportMunkaidoSablonRep.RelVendegCsoportMunkaidoSablonOsszesTorles(entity.Id);

        // A new link is added only when the id changed and is positive; changing it to 0 just
        // leaves the group with no schedule link, and an unchanged id leaves the links as they
        // are.
        if (entity.MunkaidoSablonId != originalEntity.MunkaidoSablonId && entity.MunkaidoSablonId > 0)
        {
          DBRelVendegCsoportMunkaidoSablon dbRelVendegCsoportMunkaidoSablon = new DBRelVendegCsoportMunkaidoSablon();
          dbRelVendegCsoportMunkaidoSablon.VendegCsoportId = entity.Id;
          dbRelVendegCsoportMunkaidoSablon.MunkaidoSablonId = entity.MunkaidoSablonId;
          relVendegCsoportMunkaidoSablonRep.RelVendegCsoportMunkaidoSablonRegisztracio(dbRelVendegCsoportMunkaidoSablon);
        }

        if (isCsoportosJog)
        {
          //Vendég csoport - jogeszközcsoport jog eltárolása
          foreach (VWJogEszkozCsoportVendegCsoport jec in listJog)
          {
            jogEszkozCsopVendCsopRep.JogEszkozCsoportVendegCsoportFrissites(jec.JogEszkozCsoportVendegCsoport);
          }
        }

        //Esemény regisztráció
        EsemenyRepository esemenyRep = new EsemenyRepository(_ri);
        // The event records the text form of the group before and after the change, each cut to
        // 1000 characters, so both states can be compared later.
        esemenyRep.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));

        if (!openConnection)
          _dataProvider.Commit();
        return response;
      }
      catch (Exception exc)
      {
        if (!openConnection)
          _dataProvider.Rollback();
        // Same error path as in registration: roll back only an own transaction, then throw what
        // _exceptionHandling returns.
        throw _exceptionHandling(exc, "VendegCsoportFrissites", "Hiba a vendég csoport frissítésekor", parameters);
      }
    }

    /// <summary>
    /// Vendég csoport törlése
    /// </summary>
    /// <param name="entity">Vendég csoport</param>
    /// <returns>Válasz a törzs adatok leküldésére az entitás azonosítójával</returns>
    public EntityDBOperationResponse VendegCsoportTorles(DBVendegCsoport entity)
    {
      List<IDbDataParameter> parameters = new List<IDbDataParameter>();
      bool closeConnection = false;
      try
      {
        EntityDBOperationResponse response = new EntityDBOperationResponse();
        response.Id = entity.Id;
        
        // Holds whether a transaction was already open on entry; commit and rollback are done here
        // only when it was not.
        closeConnection = _dataProvider.IsTransactionOpen;
        if (!closeConnection)
          _dataProvider.BeginTransaction(true);

        _log.Info("Vendég csoport törlése; vendeg_csoport_id: {0}", entity.Id);

        parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

        // Deletion is done by the sp_d_vendeg_csoport stored procedure, which returns its outcome
        // as a table, not by an exception.
        DataTable dt = _dataProvider.ReadDataTable("sp_d_vendeg_csoport", parameters, CommandType.StoredProcedure);
        // The outcome is taken from the ERROR column of the first row; an empty result would throw
        // here and take the rollback path.
        int status = int.Parse(dt.Rows[0]["ERROR"].ToString());

        // The status is always copied into the response; a value other than 0 to 3 leaves Message
        // unset.
        response.Error = status;
        if (status == 0)
        {
          // Only a successful deletion (status 0) writes an event entry, holding the group's text
          // form cut to 1000 characters.
          response.Message = "Vendég csoport törlése sikeres!";
          EsemenyRepository esemenyRep = new EsemenyRepository(_ri);
          esemenyRep.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportTorles, "Vendég csoport törlése", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
        }
        else if (status == 1)
          response.Message = "Vendég csoport törlése sikertelen! Ez a vendég csoport nem létezik az adatbázisban!";
        else if (status == 2)
          response.Message = "Vendég csoport törlése sikertelen! Rendszer vendég csoport nem törölhető!";
        else if (status == 3)
          response.Message = "Vendég csoport törlése sikertelen! Létezik olyan vendég, aki ebbe a csoportba tartozik!";
        
        // The commit runs for every status code, including refused deletions, so the procedure's
        // own writes are kept either way.
        if (!closeConnection)
          _dataProvider.Commit();
        return response;
      }
      catch (Exception exc)
      {
        if (!closeConnection)
          _dataProvider.Rollback();
        throw _exceptionHandling(exc, "VendegCsoportTorles", "Hiba a felhasználó csoport törlésekor", parameters);
      }
    }
    
    /// <summary>
    /// Vendég csoport lekérdezés összes
    /// </summary>
    /// <returns>Vendég csoport lista</returns>
    public ObservableDictionary<int, DBVendegCsoport> VendegCsoportOsszesLekerdezes()
    {
      try
      {
        ObservableDictionary<int, DBVendegCsoport> dict = new ObservableDictionary<int, DBVendegCsoport>();
        _log.Info("Vendég csoportok lekérdezése.");

        // The csatolo id list is put into the SQL text through string.Format, not as a bound
        // parameter.
        string commandText = string.Format(
          "SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t2.nev as csatolo_nev " +
          "FROM vendeg_csoport t1 " +
          " INNER JOIN csatolo t2 on (t1.csatolo_id = t2.id) " +
          "  WHERE ((t1.d = 0) and (t1.id > 0) and t1.csatolo_id in ({0})) ORDER BY t1.id asc", _felhasznalo.GetCsatoloIdList());

        DataTable dt = _dataProvider.ReadDataTable(commandText);
        foreach (DataRow dr in dt.Rows)
        {
          DBVendegCsoport vendegcsoport = new DBVendegCsoport(dr);
          // The dictionary is keyed by group id; a repeated id would make Add throw, and that
          // error is wrapped like any other.
          dict.Add(vendegcsoport.Id, vendegcsoport);
        }
        return dict;
      }
      catch (Exception exc)
      {
        throw _exceptionHandling(exc, "VendegCsoportOsszesLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
      }
    }
    
    /// <summary>
    /// Vendég csoport lekérdezés
    /// </summary>
    /// <param name="verzio">Adatbázis verzió</param>
    /// <returns>Vendég csoport lista</returns>
    public List<DBVendegCsoport> VendegCsoportLekerdezes(uint verzio)
    {
      try
      {
        List<DBVendegCsoport> lista = new List<DBVendegCsoport>();
        // With no current user, an empty list is returned without touching the database.
        if (_felhasznalo == null)
          return lista;
        _log.Info("Vendég csoportok lekérdezése.");

        string commandText = string.Format(
          "SELECT t1.id, t1.nev, t1.megjegyzes, t1.d, t1.verzio, t1.csatolo_id, t2.nev as csatolo_nev " +
          "FROM vendeg_csoport t1 " +
          " INNER JOIN csatolo t2 on (t1.csatolo_id = t2.id) " +
          " WHERE ((t1.id > 0) and t1.verzio > {0} and t1.csatolo_id in ({1})) ORDER BY t1.id asc", verzio, _felhasznalo.GetCsatoloIdList());
        DataTable dt = _dataProvider.ReadDataTable(commandText);
        foreach (DataRow dr in dt.Rows)
        {
          DBVendegCsoport vendegcsoport = new DBVendegCsoport(dr);
          // The deleted flag is set from the d column, so a caller can tell removed groups apart
          // from changed ones.
          vendegcsoport.SetIsDeletedFromRow(dr);
          lista.Add(vendegcsoport);
        }
        return lista;
      }
      catch (Exception exc)
      {
        throw _exceptionHandling(exc, "VendegCsoportLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
      }
    }
    
    /// <summary>
    /// Vendég csoport tulajdonságok lekérdezése
    /// </summary>
    /// <param name="vendegCsoport">Vendég csoport</param>
    /// <returns>Vendég csoport tulajdonság lista</returns>
    public Dictionary<int, DBVendegCsoportTulajdonsag> VendegCsoportTulajdonsagLekerdezes(DBVendegCsoport vendegCsoport)
    {
      try
      {
        _log.Info("Vendég csoportok tulajdonságok lekérdezése. Vendég csoport id: {0}", vendegCsoport.Id);

        Dictionary<int, DBVendegCsoportTulajdonsag> dict = new Dictionary<int, DBVendegCsoportTulajdonsag>();
        string commandText = string.Format(
          "select t1.id, t1.tulajdonsag_id, t1.jog, t2.nev as tulajdonsag_nev, t2.megjegyzes as tulajdonsag_megjegyzes " +
          " from jog_vcs_tul t1 " +
          "inner join tulajdonsag t2 on (t1.tulajdonsag_id = t2.id) " +
          " where ((t1.vendeg_csoport_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0)) ORDER BY t1.id ", vendegCsoport.Id);
        DataTable dt = _dataProvider.ReadDataTable(commandText);
        // The entity's own property list is emptied here and is not refilled; the rows go only
        // into the returned dictionary.
        vendegCsoport.TulajdonsagList.Clear();
        foreach (DataRow dr in dt.Rows)
        {
          // Entries are keyed by tulajdonsag_id, so two links to the same property would make Add
          // throw.
          int index = int.Parse(dr["tulajdonsag_id"].ToString());
          dict.Add(index, new DBVendegCsoportTulajdonsag(dr));
        }
        return dict;
      }
      catch (Exception exc)
      {
        throw _exceptionHandling(exc, "VendegCsoportTulajdonsagLekerdezes", "Hiba a vendég csoport tulajdonságok lekérdezésekor", null);
      }
    }
  }
}
