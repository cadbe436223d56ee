/*
 * Records and reads transaction events (card movements tied to a device, a zone and a guest) in
 * the tranzakcio_esemeny table, using the data provider, logger and exception handler inherited
 * from ARepository. Registration methods turn a DBTranzakcioEsemeny into named parameters, insert
 * it through a stored procedure or a direct INSERT, and write the new id back onto the entity. The
 * manual variants first register the linked Esemeny and may update guest presence through
 * BentlevoRepository, all within one transaction. Most later methods begin, commit or roll back a
 * transaction only when none is already open, so they can run inside a caller's transaction. Query
 * methods map joined rows to entities, and the camera-image methods find events by kamera_kep
 * state and update that column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using FirebirdSql.Data.FirebirdClient;
using System.Windows;

namespace TalsaTix.DatabaseManager
{
  /// <summary>
  /// Repository for transaction events; it creates sibling repositories from the same repository
  /// info (_ri) so their work shares this repository's data provider settings.
  /// </summary>
  public class TranzakcioEsemenyRepository : ARepository
  {
    public TranzakcioEsemenyRepository(IRepositoryInfo ri)
      : base(ri)
    {
    }

    /// <summary>
    /// Inserts one event through the sp_i_tranzakcio_esemeny_2 procedure without opening a
    /// transaction of its own, so it commits as part of whatever transaction the caller has open.
    /// It returns the new id and also stores it in entity.Id.
    /// </summary>
    public EntityDBOperationResponse TranzakcioEsemenyRegisztracio(DBTranzakcioEsemeny entity)
    {
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();

      try
      {
        EntityDBOperationResponse _ret = new EntityDBOperationResponse();

        _log.Info("Tranzakció esemény regisztráció");

        // Parameter names must match the procedure's inputs. Kartya, Kartya.Vendeg, Eszkoz, Zona
        // and Esemeny must all be non-null, or a NullReferenceException is raised and wrapped in
        // the catch below.
        _paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));
        // The guest id comes from the card's guest, not from a separate property of the event.
        _paramList.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Kartya.Vendeg.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_zona_id", entity.Zona.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", entity.BelepesiAzonosito));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_naplo_rekord_id", entity.NaploRekordId));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_fizetett_osszeg", entity.FizetettOsszeg));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_esemeny_id", entity.Esemeny.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));

        // The procedure returns the new key as a one-row result set with an ID column, so it is
        // read as a table rather than executed as a command.
        DataTable dt = _dataProvider.ReadDataTable("sp_i_tranzakcio_esemeny_2", _paramList, CommandType.StoredProcedure);
        // An empty result makes Rows[0] throw; that exception is reported through
        // _exceptionHandling like any other failure.
        entity.Id = int.Parse(dt.Rows[0]["ID"].ToString());

        _ret.Id = entity.Id;

        return _ret;
      }
      catch (Exception ex)
      {
        // The parameter list goes to the handler so the values in use at the moment of failure can
        // be logged; the handler's result is what gets thrown.
        throw _exceptionHandling(ex, "TranzakcioEsemenyRegisztracio", "Hiba a tranzakció esemény regisztrációjakor", _paramList);
      }
    }


    /// <summary>
    /// Same insert as TranzakcioEsemenyRegisztracio plus the mozgas_jogcim_id column, done with a
    /// direct INSERT … RETURNING instead of the procedure. It has no transaction handling of its
    /// own, which lets TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel call it inside its own
    /// transaction.
    /// </summary>
    public EntityDBOperationResponse TranzakcioEsemenyRegisztracioMozgasJogcimmel(DBTranzakcioEsemeny entity)
    {
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();

      try
      {
        EntityDBOperationResponse _ret = new EntityDBOperationResponse();

        _log.Info("Tranzakció esemény regisztráció");

        _paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Kartya.Vendeg.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_zona_id", entity.Zona.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", entity.BelepesiAzonosito));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_naplo_rekord_id", entity.NaploRekordId));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_fizetett_osszeg", entity.FizetettOsszeg));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_esemeny_id", entity.Esemeny.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_mozgas_jogcim_id", entity.MozgasJogcimId));

        // Output slot for the RETURNING id value. The id is read back below as the last list
        // element, so this parameter has to stay last; adding another parameter after it would
        // make the code read the wrong value.
        _paramList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

        string _cmdText = string.Format("INSERT INTO tranzakcio_esemeny (kartya_id, vendeg_id, eszkoz_id, zona_id, belepesi_azonosito, tipus, " +
            " naplo_rekord_id, fizetett_osszeg, esemeny_id, datum_ido, mozgas_jogcim_id) " +
            " VALUES (@par_kartya_id, @par_vendeg_id, @par_eszkoz_id, @par_zona_id, @par_belepesi_azonosito, @par_tipus, @par_naplo_rekord_id, " +
            " @par_fizetett_osszeg, @par_esemeny_id, @par_datum_ido, @par_mozgas_jogcim_id) returning id");

        _dataProvider.ExecuteCommand(_cmdText, _paramList);


        // Takes the generated key from the return-value parameter. For example, with eleven inputs
        // plus @id, Count - 1 = 11 points at @id.
        entity.Id = int.Parse(_paramList[_paramList.Count - 1].Value.ToString());

        _ret.Id = entity.Id;

        return _ret;

      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "TranzakcioEsemenyRegisztracioMozgasJogcimmel", "Hiba a tranzakció esemény regisztrációjakor mozgás jogcímmel", _paramList);
      }
    }



    /// <summary>
    /// Manual registration of an event in one transaction. It first stores the linked Esemeny, with
    /// the entity's full text as its first remark. For entry (1) or exit (4) events it updates
    /// guest presence only if the card has no later entry or exit. Last, it inserts the event
    /// through the stored procedure.
    /// </summary>
    public EntityDBOperationResponse TranzakcioEsemenyKeziRegisztracio(DBTranzakcioEsemeny entity)
    {
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyKeziRegisztracio;   {0}", entity.ToStringAll());

        EntityDBOperationResponse _ret = new EntityDBOperationResponse();

        // When a caller already holds a transaction, this method joins it and leaves commit and
        // rollback to that caller. That way all of the caller's steps succeed or fail together.
        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        // Copies the full event description into the Esemeny remark before it is stored, so the
        // event log carries the details of the manual entry.
        entity.Esemeny.Megjegyzes1 = entity.ToStringAll();

        // Runs before the tranzakcio insert because that insert reads entity.Esemeny.Id.
        new EsemenyRepository(_ri).EsemenyRegisztracioBase(entity.Esemeny);

        #region KULSO_ESETEN_BELEPES_AUTOMATIKUS_REGISZTRACIOJA
        // Type 1 is the case this region pairs with VendegBelepes.
        if (entity.Tipus == 1)
        {
          List<IDbDataParameter> _sqlParamList = new List<IDbDataParameter>();
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));

          // Looks for any entry (1) or exit (4) event on the same card dated after this one.
          // Example: a manual entry at 10:00 for a card that already has an exit at 11:00 finds a
          // row, so presence is left unchanged, because a newer movement already decides where the
          // guest is.
          string _sqlCmd = string.Format(
            "select first 1 t1.id from tranzakcio_esemeny t1 " +
            "where ((t1.tipus = {0}) or (t1.tipus = {1})) and (t1.datum_ido > @par_datum_ido) and (t1.kartya_id = @par_kartya_id)",
            1, 4);
          DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd, _sqlParamList);

          // Called only when no later movement exists. The card id is passed in both id arguments,
          // narrowed to ushort and uint, and the timestamp is the server's current time, not
          // entity.DatumIdo.
          if (_dt.Rows.Count == 0)
            new BentlevoRepository(_ri).VendegBelepes((ushort)entity.Kartya.Id, (uint)entity.Kartya.Id, DBZona.BELTER, DateTimeServer.Instance.DTNow);
        }
        #endregion //KULSO_ESETEN_BELEPES_AUTOMATIKUS_REGISZTRACIOJA

        #region KULSO_ESETEN_KILEPES_AUTOMATIKUS_REGISZTRACIOJA
        // Mirror of the block above: type 4 is paired with VendegKilepes and the outside zone,
        // under the same "no later movement" condition.
        if (entity.Tipus == 4)
        {
          List<IDbDataParameter> _sqlParamList = new List<IDbDataParameter>();
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));

          string _sqlCmd = string.Format(
            "select first 1 t1.id from tranzakcio_esemeny t1 " +
            "where ((t1.tipus = {0}) or (t1.tipus = {1})) and (t1.datum_ido > @par_datum_ido) and (t1.kartya_id = @par_kartya_id)",
            1, 4);
          DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd, _sqlParamList);

          if (_dt.Rows.Count == 0)
            new BentlevoRepository(_ri).VendegKilepes((ushort)entity.Kartya.Id, (uint)entity.Kartya.Id, DBZona.KULTER, DateTimeServer.Instance.DTNow);
        }
        #endregion //KULSO_ESETEN_KILEPES_AUTOMATIKUS_REGISZTRACIOJA

        _log.Info("Tranzakció esemény regisztráció");

        _paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Kartya.Vendeg.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Eszkoz.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_zona_id", entity.Zona.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", entity.BelepesiAzonosito));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_naplo_rekord_id", entity.NaploRekordId));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_fizetett_osszeg", entity.FizetettOsszeg));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_esemeny_id", entity.Esemeny.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));

        // Runs after the presence lookups, so the event being inserted is not itself counted as a
        // "later" movement in the lookups above.
        DataTable dt = _dataProvider.ReadDataTable("sp_i_tranzakcio_esemeny_2", _paramList, CommandType.StoredProcedure);
        entity.Id = int.Parse(dt.Rows[0]["ID"].ToString());

        _ret.Id = entity.Id;

        // Commits only a transaction this method opened itself; a caller-owned transaction is left
        // open.
        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyKeziRegisztracio sikeres");

        return _ret;
      }
      catch (Exception ex)
      {
        // Rolls back only a transaction this method opened. The Esemeny row, the presence change
        // and the insert are undone together.
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyKeziRegisztracio", "Hiba a tranzakció esemény regisztrációjakor", _paramList);
      }
    }


    /// <summary>
    /// Same flow as TranzakcioEsemenyKeziRegisztracio, but the final insert goes through
    /// TranzakcioEsemenyRegisztracioMozgasJogcimmel, so the movement reason id is stored as well.
    /// </summary>
    public EntityDBOperationResponse TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel(DBTranzakcioEsemeny entity)
    {
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel;   {0}", entity.ToStringAll());

        EntityDBOperationResponse _ret = new EntityDBOperationResponse();

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        entity.Esemeny.Megjegyzes1 = entity.ToStringAll();

        new EsemenyRepository(_ri).EsemenyRegisztracioBase(entity.Esemeny);

        #region KULSO_ESETEN_BELEPES_AUTOMATIKUS_REGISZTRACIOJA
        if (entity.Tipus == 1)
        {
          List<IDbDataParameter> _sqlParamList = new List<IDbDataParameter>();
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));

          string _sqlCmd = string.Format(
            "select first 1 t1.id from tranzakcio_esemeny t1 " +
            "where ((t1.tipus = {0}) or (t1.tipus = {1})) and (t1.datum_ido > @par_datum_ido) and (t1.kartya_id = @par_kartya_id)",
            1, 4);
          DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd, _sqlParamList);

          if (_dt.Rows.Count == 0)
            new BentlevoRepository(_ri).VendegBelepes((ushort)entity.Kartya.Id, (uint)entity.Kartya.Id, DBZona.BELTER, DateTimeServer.Instance.DTNow);
        }
        #endregion //KULSO_ESETEN_BELEPES_AUTOMATIKUS_REGISZTRACIOJA

        #region KULSO_ESETEN_KILEPES_AUTOMATIKUS_REGISZTRACIOJA
        if (entity.Tipus == 4)
        {
          List<IDbDataParameter> _sqlParamList = new List<IDbDataParameter>();
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
          _sqlParamList.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Kartya.Id));

          string _sqlCmd = string.Format(
            "select first 1 t1.id from tranzakcio_esemeny t1 " +
            "where ((t1.tipus = {0}) or (t1.tipus = {1})) and (t1.datum_ido > @par_datum_ido) and (t1.kartya_id = @par_kartya_id)",
            1, 4);
          DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd, _sqlParamList);

          if (_dt.Rows.Count == 0)
            new BentlevoRepository(_ri).VendegKilepes((ushort)entity.Kartya.Id, (uint)entity.Kartya.Id, DBZona.KULTER, DateTimeServer.Instance.DTNow);
        }
        #endregion //KULSO_ESETEN_KILEPES_AUTOMATIKUS_REGISZTRACIOJA

        _log.Info("Tranzakció esemény regisztráció");

        // The called method opens no transaction, so its INSERT runs inside the transaction begun
        // here and is committed or rolled back with the Esemeny and presence changes.
        _ret = TranzakcioEsemenyRegisztracioMozgasJogcimmel(entity);

        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyKeziRegisztracio sikeres");

        return _ret;
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel", "Hiba a tranzakció esemény regisztrációjakor", _paramList);
      }
    }


    /// <summary>
    /// Gathers the events for each valid DBTranzakcio, matching on that transaction's start/end
    /// time window and the guest of its card. Invalid entries are skipped, and an empty input list
    /// gives an empty result.
    /// </summary>
    public List<DBTranzakcioEsemeny> TranzakcioEsemenyLekerdezesRekordIdAlapjan(List<DBTranzakcio> tranzakciok)
    {
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyLekerdezesRekordIdAlapjan");
        List<DBTranzakcioEsemeny> _ret = new List<DBTranzakcioEsemeny>();

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        // Results are appended in input order, and each block is sorted by datum_ido on its own.
        // Overlapping windows for the same guest therefore return the same event more than once.
        foreach (DBTranzakcio tranzakcio in tranzakciok)
        {
          if (tranzakcio.IsValid)
          {
            // The inner joins drop events whose card, guest, device or zone row is missing. The
            // left joins keep events with no Esemeny, user or movement reason, and those columns
            // come back as DB nulls.
            string _sqlCmd = string.Format(
            "select t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.naplo_rekord_id, t1.tipus, t1.eszkoz_id, t1.zona_id, t1.datum_ido, t1.kamera_kep, " +
            " t2.szam as kartya_szam, t3.nev as vendeg_nev, t4.nev as eszkoz_nev, t5.nev as zona_nev, " +
            " t6.megjegyzes_2, t6.felhasznalo_id, t7.nev as felhasznalo_nev, t1.mozgas_jogcim_id, t8.nev as mozgas_jogcim_nev from tranzakcio_esemeny t1 " +
            " inner join kartya t2 on (t1.kartya_id = t2.id) " +
            " inner join vendeg t3 on (t2.vendeg_id = t3.id) " +
            " inner join eszkoz t4 on (t1.eszkoz_id = t4.id) " +
            " inner join zona t5 on (t1.zona_id = t5.id) " +
            " left join esemeny t6 on (t1.esemeny_id = t6.id) " +
            " left join felhasznalo t7 on (t6.felhasznalo_id = t7.id) " +
            " left join mozgas_jogcim t8 on (t8.id = t1.mozgas_jogcim_id) " +
            " where ((t1.datum_ido >= '{0}') and (t1.datum_ido <= '{1}') and (t1.vendeg_id = {2})) " +
            " order by t1.datum_ido ",
            tranzakcio.KezdoDatumIdoString, tranzakcio.VegDatumIdoString, tranzakcio.Kartya.Vendeg.Id);

            DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd);

            foreach (DataRow row in _dt.Rows)
            {
              // The row constructor fills the base columns. The joined Esemeny remark, user and
              // movement reason columns are set separately by the calls below.
              DBTranzakcioEsemeny _et = new DBTranzakcioEsemeny(row);
              _et.Esemeny.SetMegjegyzes2FromRow(row);
              _et.Esemeny.SetFelhasznaloFromRow(row);
              _et.SetMozgasJogcimIdFromRow(row);
              _et.SetMozgasJogcimNevFromRow(row);

              _ret.Add(_et);
            }
          }
        }

        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyLekerdezesRekordIdAlapjan sikeres! Darab: {0}", _ret.Count);

        return _ret;
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        // No parameter list exists here because the values are built into the SQL text.
        throw _exceptionHandling(ex, "TranzakcioEsemenyLekerdezesRekordIdAlapjan", "Hiba a tranzakció eseményeinek lekérdezésekor", null);
      }
    }


    /// <summary>
    /// Returns one guest's events within the filter's inclusive date range, ordered by time, with
    /// the same joins and row mapping as the per-transaction query.
    /// </summary>
    public List<DBTranzakcioEsemeny> TranzakcioEsemenyLekerdezesVendeghez(FilterDateTime fdt, DBVendeg vendeg)
    {
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyLekerdezesVendeghez");
        List<DBTranzakcioEsemeny> _ret = new List<DBTranzakcioEsemeny>();

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        // The range bounds come from fdt.MettolDatumIdo and fdt.MeddigDatumIdo as written into the
        // text, so their string form must be one the database accepts as a timestamp literal.
        string _sqlCmd = string.Format(
        "select t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.naplo_rekord_id, t1.tipus, t1.eszkoz_id, t1.zona_id, t1.datum_ido, t1.kamera_kep, " +
        " t2.szam as kartya_szam, t3.nev as vendeg_nev, t4.nev as eszkoz_nev, t5.nev as zona_nev, " +
        " t6.megjegyzes_2, t6.felhasznalo_id, t7.nev as felhasznalo_nev, t1.mozgas_jogcim_id, t8.nev as mozgas_jogcim_nev from tranzakcio_esemeny t1 " +
        " inner join kartya t2 on (t1.kartya_id = t2.id) " +
        " inner join vendeg t3 on (t2.vendeg_id = t3.id) " +
        " inner join eszkoz t4 on (t1.eszkoz_id = t4.id) " +
        " inner join zona t5 on (t1.zona_id = t5.id) " +
        " left join esemeny t6 on (t1.esemeny_id = t6.id) " +
        " left join felhasznalo t7 on (t6.felhasznalo_id = t7.id) " +
        " left join mozgas_jogcim t8 on (t8.id = t1.mozgas_jogcim_id) " +
        " where ((t1.datum_ido >= '{0}') and (t1.datum_ido <= '{1}') and (t1.vendeg_id = {2})) " +
        " order by t1.datum_ido ",
        fdt.MettolDatumIdo, fdt.MeddigDatumIdo, vendeg.Id);

        DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd);

        foreach (DataRow row in _dt.Rows)
        {
          DBTranzakcioEsemeny _et = new DBTranzakcioEsemeny(row);
          _et.Esemeny.SetMegjegyzes2FromRow(row);
          _et.Esemeny.SetFelhasznaloFromRow(row);
          _et.SetMozgasJogcimIdFromRow(row);
          _et.SetMozgasJogcimNevFromRow(row);

          _ret.Add(_et);
        }

        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyLekerdezesVendeghez sikeres! Darab: {0}", _ret.Count);

        return _ret;
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyLekerdezesVendeghez", "Hiba a tranzakció események lekérdezésekor", null);
      }
    }

    /// <summary>
    /// Same query as TranzakcioEsemenyLekerdezesVendeghez, but filtered by device id instead of
    /// guest id.
    /// </summary>
    public List<DBTranzakcioEsemeny> TranzakcioEsemenyLekerdezesEszkozhoz(UInt32 eszkozId, FilterDateTime fdt)
    {
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyLekerdezesEszkozhoz");
        List<DBTranzakcioEsemeny> _ret = new List<DBTranzakcioEsemeny>();

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        string _sqlCmd = string.Format(
        "select t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, t1.naplo_rekord_id, t1.tipus, t1.eszkoz_id, t1.zona_id, t1.datum_ido, t1.kamera_kep, " +
        " t2.szam as kartya_szam, t3.nev as vendeg_nev, t4.nev as eszkoz_nev, t5.nev as zona_nev, " +
        " t6.megjegyzes_2, t6.felhasznalo_id, t7.nev as felhasznalo_nev, t1.mozgas_jogcim_id, t8.nev as mozgas_jogcim_nev from tranzakcio_esemeny t1 " +
        " inner join kartya t2 on (t1.kartya_id = t2.id) " +
        " inner join vendeg t3 on (t2.vendeg_id = t3.id) " +
        " inner join eszkoz t4 on (t1.eszkoz_id = t4.id) " +
        " inner join zona t5 on (t1.zona_id = t5.id) " +
        " left join esemeny t6 on (t1.esemeny_id = t6.id) " +
        " left join felhasznalo t7 on (t6.felhasznalo_id = t7.id) " +
        " left join mozgas_jogcim t8 on (t8.id = t1.mozgas_jogcim_id) " +
        " where ((t1.datum_ido >= '{0}') and (t1.datum_ido <= '{1}') and (t1.eszkoz_id = {2})) " +
        " order by t1.datum_ido ",
        fdt.MettolDatumIdo, fdt.MeddigDatumIdo, eszkozId);

        DataTable _dt = _dataProvider.ReadDataTable(_sqlCmd);

        foreach (DataRow row in _dt.Rows)
        {
          DBTranzakcioEsemeny _et = new DBTranzakcioEsemeny(row);
          _et.Esemeny.SetMegjegyzes2FromRow(row);
          _et.Esemeny.SetFelhasznaloFromRow(row);
          _et.SetMozgasJogcimIdFromRow(row);
          _et.SetMozgasJogcimNevFromRow(row);

          _ret.Add(_et);
        }

        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyLekerdezesEszkozhoz sikeres! Darab: {0}", _ret.Count);

        return _ret;
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyLekerdezesEszkozhoz", "Hiba a tranzakció események lekérdezésekor", null);
      }
    }

    /// <summary>
    /// Sets the movement reason of one event by id. If no row has that id, the UPDATE changes
    /// nothing and no error is raised here.
    /// </summary>
    public void TranzakcioEsemenyMozgasJogcimValtas(int entityId, short mozgasJogcimId)
    {
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();
      bool _isTransOpen = false;

      try
      {
        _log.Info("TranzakcioEsemenyMozgasJogcimValtas;   Id: {0}, Mozgásjogcím Id: {1}", entityId, mozgasJogcimId);

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        _paramList.Add(_dataProvider.CreateDataParameter("@par_id", entityId));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_mozgas_jogcim_id", mozgasJogcimId));

        string _cmdText = string.Format("UPDATE tranzakcio_esemeny t1 set mozgas_jogcim_id = @par_mozgas_jogcim_id " +
                                        "WHERE t1.id = @par_id");

        _dataProvider.ExecuteCommand(_cmdText, _paramList);

        if (!_isTransOpen)
          _dataProvider.Commit();

        _log.Info("TranzakcioEsemenyMozgasJogcimValtas sikeres");
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyMozgasJogcimValtas", "Hiba a tranzakció esemény mozgás jogcímének váltásakor", _paramList);
      }
    }

    /// <summary>
    /// Returns at most the 100 newest events of types 1, 4 or 3 whose kamera_kep is null or 0,
    /// keyed by event id. It runs without transaction handling.
    /// </summary>
    public ObservableDictionary<int, DBTranzakcioEsemeny> TranzakcioEsemenyLekerdezesNincsKameraKep()
    {
      string _s = "TranzakcioEsemenyLekerdezesNincsKameraKep";

      try
      {
        ObservableDictionary<int, DBTranzakcioEsemeny> _rekordok = new ObservableDictionary<int, DBTranzakcioEsemeny>();

        // ORDER BY id DESC together with FIRST 100 picks the newest ones. With 250 matching rows,
        // only the 100 highest ids come back.
        string _cmdText = string.Format("SELECT FIRST 100 t1.id, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, " +
        " t1.naplo_rekord_id, t1.tipus, t1.eszkoz_id, t1.zona_id, t1.datum_ido, " +
        " t1.esemeny_id, " +
        " t1.kamera_kep FROM tranzakcio_esemeny t1 WHERE (t1.tipus IN ({0}, {1}, {2}) AND (t1.kamera_kep is null OR t1.kamera_kep = {3})) ORDER BY t1.id DESC",
        1, 4, 3, 0);

        DataTable _dt = _dataProvider.ReadDataTable(_cmdText);

        foreach (DataRow row in _dt.Rows)
        {
          DBTranzakcioEsemeny _et = new DBTranzakcioEsemeny(row);
          // Keys by event id; because each row is a distinct event id, no key is added twice.
          _rekordok.Add(_et.Id, _et);
        }

        _log.Debug("TranzakcioEsemenyLekerdezesNincsKameraKep Darab: {0}", _rekordok.Count);

        return _rekordok;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "TranzakcioEsemenyLekerdezesNincsKameraKep", string.Format("Hiba a {0} eljárásban!", _s), null);
      }
    }

    /// <summary>
    /// Writes entity.KameraKep into the kamera_kep column of the row with entity.Id, inside a
    /// transaction unless the caller already has one.
    /// </summary>
    public void TranzakcioEsemenyKameraKepFrissites(DBTranzakcioEsemeny entity)
    {
      string _s = "TranzakcioEsemenyKameraKepFrissites";
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();
      bool _isTransOpen = false;

      try
      {
        _log.Debug("{0}: {1}", _s, entity.ToStringAll());

        _isTransOpen = _dataProvider.IsTransactionOpen;

        if (!_isTransOpen)
          _dataProvider.BeginTransaction(true);

        _paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_kamera_kep", entity.KameraKep));

        _dataProvider.ExecuteCommand("UPDATE tranzakcio_esemeny t1 SET t1.kamera_kep = @par_kamera_kep WHERE t1.id = @par_id", _paramList);

        if (!_isTransOpen)
          _dataProvider.Commit();
      }
      catch (Exception ex)
      {
        if (!_isTransOpen)
          _dataProvider.Rollback();

        throw _exceptionHandling(ex, "TranzakcioEsemenyKameraKepFrissites", string.Format("Hiba a {0} eljárásban!", _s), _paramList);
      }
    }

    /// <summary>
    /// Returns up to 5000 events dated at or after datumIdo whose kamera_kep equals 1, keyed by id
    /// and oldest id first. Only the columns selected here are filled on the entities.
    /// </summary>
    public ObservableDictionary<int, DBTranzakcioEsemeny> TranzakcioEsemenyLekerdezesNemTalalhato(DateTime datumIdo)
    {
      string _s = "TranzakcioEsemenyLekerdezesNemTalalhato";
      List<IDbDataParameter> _paramList = new List<IDbDataParameter>();

      try
      {
        ObservableDictionary<int, DBTranzakcioEsemeny> _rekordok = new ObservableDictionary<int, DBTranzakcioEsemeny>();

        _paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", datumIdo));
        _paramList.Add(_dataProvider.CreateDataParameter("@par_kep_allapot", 1));

        // ORDER BY id ASC with FIRST 5000 means a larger backlog is returned oldest first across
        // successive calls, once earlier rows leave state 1.
        string _cmdText = string.Format("SELECT FIRST 5000 t1.id, t1.tipus, t1.kartya_id, t1.vendeg_id, t1.belepesi_azonosito, " +
        " t1.eszkoz_id, " +
        " t1.naplo_rekord_id, " +
        " t1.datum_ido, " +
        " t1.kamera_kep FROM tranzakcio_esemeny t1 WHERE ((t1.datum_ido >= @par_datum_ido) AND (t1.kamera_kep = @par_kep_allapot)) ORDER BY t1.id ASC");

        DataTable _dt = _dataProvider.ReadDataTable(_cmdText, _paramList);

        foreach (DataRow row in _dt.Rows)
        {
          DBTranzakcioEsemeny _et = new DBTranzakcioEsemeny(row);
          _rekordok.Add(_et.Id, _et);
        }

        return _rekordok;
      }
      catch (Exception ex)
      {
        // The parameter list is not passed to the handler here, so the date filter is not included
        // in the error report.
        throw _exceptionHandling(ex, "TranzakcioEsemenyLekerdezesNemTalalhato", string.Format("Hiba a {0} eljárásban!", _s), null);
      }
    }
  }
}
