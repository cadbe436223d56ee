/*
 * Builds fueling (tankolás) entries from flow meter log records and reads them back.
 * AtfolyasMeroTankolasGeneralas first gets the last stored fueling through
 * UtolsoAtfolyasMeroTankolasLekerdezes. It then reads the log records of types 60 to 65 that
 * follow that fueling's end record, up to a given record id, and assembles them into entities.
 * AtfolyasMeroTankolasRegisztracio inserts these entities one by one. Sorszam continues from the
 * last stored fueling, so numbering stays consecutive per device across calls. Two queries return
 * fuelings after a given id, or a device's fuelings within a date range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.AtfolyasMero;

namespace TalsaTix.DatabaseManager
{
  public class AtfolyasMeroTankolasRepository : ARepository
  {
    public AtfolyasMeroTankolasRepository(IRepositoryInfo ri) : base(ri) { }

    /// <summary>
    /// Returns the device's fueling with the highest id, or a default entity when there is none.
    /// The generator uses that entity's VegNaploRekordId and Sorszam as its starting values.
    /// </summary>
    public DBAtfolyasMeroTankolas UtolsoAtfolyasMeroTankolasLekerdezes(uint eszkozId)
    {
      try
      {
        String sql = String.Format("select max(t1.id) from atfolyas_mero_tankolas t1 where t1.eszkoz_id = {0}", eszkozId);

        String str = _dataProvider.ReadOneData(sql);
        int id = 0;
        // When str is empty or not a number, as when the device has no fuelings and max yields no
        // value, TryParse leaves id at 0 and the default entity is returned.
        int.TryParse(str, out id);
        if (id == 0)
          return new DBAtfolyasMeroTankolas();

        String sql1 = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.jarmu_kod,  t1.kiado_kod, t1.vetelezo_kod, t1.kiadott_impulzus, t1.ossz_kiadott_impulzus, t1.kiadott_uzemanyag,  t1.homerseklet, t1.idotartam, t1.kezdo_nr_id, t1.veg_nr_id from atfolyas_mero_tankolas t1 where t1.id = {0}", id);

        DataTable data1 = _dataProvider.ReadDataTable(sql1);

        // Rows[0] is read without a check, since the id was just read from this same table.
        return new DBAtfolyasMeroTankolas(data1.Rows[0]);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "InsertNaploAdat", "Hiba a napló logfile beszúrásakor", null);
      }
    }

    /// <summary>
    /// Returns up to 10 fuelings with an id above the given one, across all devices, each with its
    /// device's gyari_szam. The inner join leaves out fuelings whose device has no eszkoz row.
    /// There is no ORDER BY, so the database decides which 10 rows are returned.
    /// </summary>
    public List<DBAtfolyasMeroTankolas> UtolsoAtfolyasMeroTankolasLekerdezesIdTol(uint id)
    {
      try
      {
        List<DBAtfolyasMeroTankolas> list = new List<DBAtfolyasMeroTankolas>();
        String sql = String.Format("select first 10 t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.jarmu_kod,  t1.kiado_kod, t1.vetelezo_kod, t1.kiadott_impulzus, t1.ossz_kiadott_impulzus, t1.kiadott_uzemanyag,  t1.homerseklet, t1.idotartam, t1.kezdo_nr_id, t1.veg_nr_id, t2.gyari_szam as eszkoz_gyari_szam from atfolyas_mero_tankolas t1  inner join eszkoz t2 on (t1.eszkoz_id = t2.id) where t1.id > {0}", id);

        DataTable data1 = _dataProvider.ReadDataTable(sql);

        foreach (DataRow row in data1.Rows)
        {
          list.Add(new DBAtfolyasMeroTankolas(row));
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "UtolsoAtfolyasMeroTankolasLekerdezesIdTol", "Hiba az UtolsoAtfolyasMeroTankolasLekerdezesIdTol eljárásban", null);
      }
    }

    /// <summary>
    /// Walks the records in id order. A type 64 record closes the open fueling and stores it. A
    /// type 65 record stores a separate one-record entry and drops any open fueling. Records after
    /// the last 64 or 65 are not stored. Because the next call starts again after the last stored
    /// VegNaploRekordId, those records are read again once more records exist.
    /// </summary>
    public void AtfolyasMeroTankolasGeneralas(UInt32 eszkozId, long naploRekordId)
    {
      try
      {
        _log.Debug("AtfolyasMeroTankolasGeneralas; eszkoz_id: {0}, naploRekordId: {1}", eszkozId, naploRekordId);

        DBAtfolyasMeroTankolas utolsoTankolas = UtolsoAtfolyasMeroTankolasLekerdezes(eszkozId);

        // Reads the range after VegNaploRekordId up to and including naploRekordId. For example,
        // if the last fueling ended at record 500 and naploRekordId is 520, records 501 to 520 are
        // read.
        String sql = String.Format("select t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.log_tipus, t1.adat_string,  t1.read_index, t1.naplo_file_id, t1.adat1, t1.adat2 from nr_atfolyas_mero t1  where (t1.eszkoz_id = {0}) and (t1.id > {1} and t1.id <= {2}) and (t1.log_tipus IN (60,61,62,63,64,65))  order by t1.id", eszkozId, utolsoTankolas.VegNaploRekordId, naploRekordId);

        DataTable data = _dataProvider.ReadDataTable(sql);

        // Running counter for Sorszam, seeded from the last stored fueling, or from the default
        // entity's value when none exists.
        int sorszam = utolsoTankolas.Sorszam;
        DBAtfolyasMeroTankolas tankolas = null;

        foreach (DataRow row in data.Rows)
        {
          AtfolyasMeroDBNaploRekord naplo = new AtfolyasMeroDBNaploRekord(row);

          // a tankolás toltése
          if (tankolas == null)
          {
            // The first record of any handled type opens a new fueling, and its id becomes the
            // starting record id.
            tankolas = new DBAtfolyasMeroTankolas();
            tankolas.EszkozId = eszkozId;
            tankolas.KezdoNaploRekordId = naplo.Id;
          }

          // Types 60 to 62 fill the issuer, receiver and vehicle codes. Type 63 marks the start,
          // 64 the end, and 65 a separate entry.
          switch (naplo.LogTipus)
          {
            case 60:
              tankolas.KiadoKod = naplo.GetKiado();
              break;

            case 61:
              tankolas.VetelezoKod = naplo.GetVetelezo();
              break;

            case 62:
              tankolas.JarmuKod = naplo.GetEszkozAzonosito();
              break;

            case 63:
              tankolas.DatumIdoStart = naplo.DatumIdo;
              tankolas.KiadottImpulzusStart = naplo.GetImpulzus();
              tankolas.Homerseklet = naplo.GetHomerseklet();
              break;

            case 64:

              tankolas.KiadottUzemanyag = naplo.GetMennyiseg();
              tankolas.DatumIdo = naplo.DatumIdo;
              // If no 63 record came before, DatumIdoStart stays MinValue and Idotartam keeps its
              // default. With a start of 10:00:00 and an end of 10:02:30, Idotartam is 150
              // seconds.
              if (tankolas.DatumIdoStart != DateTime.MinValue)
              {
                tankolas.Idotartam = (UInt32)((tankolas.DatumIdo - tankolas.DatumIdoStart).TotalSeconds);
              }
              // Issued impulses are the end counter minus the start counter, for example 12500 -
              // 12000 = 500. The end counter is also kept as OsszKiadottImpulzus.
              tankolas.KiadottImpulzus = naplo.GetImpulzus() - tankolas.KiadottImpulzusStart;
              tankolas.VegNaploRekordId = naplo.Id;
              tankolas.OsszKiadottImpulzus = naplo.GetImpulzus();
              // Pre-increment: if the last stored Sorszam was 7, this fueling gets 8, and the next
              // one gets 9.
              tankolas.Sorszam = ++sorszam;
              // Each fueling is inserted as soon as it closes. This method opens no transaction,
              // so entries inserted before a later failure remain unless the caller rolls back.
              this.AtfolyasMeroTankolasRegisztracio(tankolas);
              tankolas = null;
              break;

            case 65:  // BAL esetén az eddig nyitott töltést le kell zárni
              // The 65 entry starts and ends on this single record and carries only time,
              // temperature and total impulses. Its other fields keep their defaults.
              DBAtfolyasMeroTankolas bal = new DBAtfolyasMeroTankolas();
              bal.EszkozId = eszkozId;
              bal.Sorszam = ++sorszam;

              bal.KezdoNaploRekordId = naplo.Id;
              bal.VegNaploRekordId = naplo.Id;
              bal.DatumIdo = naplo.DatumIdo;
              bal.Homerseklet = naplo.GetHomerseklet();
              bal.OsszKiadottImpulzus = naplo.GetImpulzus();
              this.AtfolyasMeroTankolasRegisztracio(bal);
              // The dropped open fueling is never stored. Its records also lie before this entry's
              // VegNaploRekordId, so later calls do not read them again.
              tankolas = null;
              break;

          }
        }

      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "AtfolyasMeroTankolasGeneralas", "Hiba a tankolás generáláaskor", null);
      }
    }

    /// <summary>
    /// Inserts one row from the entity as given. Sorszam and the record ids must already be set by
    /// the caller.
    /// </summary>
    public void AtfolyasMeroTankolasRegisztracio(DBAtfolyasMeroTankolas entity)
    {
      // Declared before try so the catch can pass the parameters already built to the error
      // handler.
      List<IDbDataParameter> paramList = new List<IDbDataParameter>();
      try
      {
        _log.Debug("AtfolyasMeroTankolasRegisztracio; {0}", entity.ToStringAll());
        paramList.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.EszkozId));
        paramList.Add(_dataProvider.CreateDataParameter("@par_sorszam", entity.Sorszam));
        paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
        paramList.Add(_dataProvider.CreateDataParameter("@par_jarmu_kod", entity.JarmuKod));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kiado_kod", entity.KiadoKod));
        paramList.Add(_dataProvider.CreateDataParameter("@par_vetelezo_kod", entity.VetelezoKod));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kiadott_impulzus", entity.KiadottImpulzus));
        paramList.Add(_dataProvider.CreateDataParameter("@par_ossz_kiadott_impulzus", entity.OsszKiadottImpulzus));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kiadott_uzemanyag", entity.KiadottUzemanyag));
        paramList.Add(_dataProvider.CreateDataParameter("@par_homerseklet", entity.Homerseklet));
        paramList.Add(_dataProvider.CreateDataParameter("@par_idotartam", entity.Idotartam));
        paramList.Add(_dataProvider.CreateDataParameter("@par_kezdo_nr_id", entity.KezdoNaploRekordId));
        paramList.Add(_dataProvider.CreateDataParameter("@par_veg_nr_id", entity.VegNaploRekordId));

        String insertString = String.Format("insert into atfolyas_mero_tankolas(eszkoz_id, sorszam, datum_ido, jarmu_kod, kiado_kod, vetelezo_kod,  kiadott_impulzus, ossz_kiadott_impulzus, kiadott_uzemanyag, homerseklet, idotartam, kezdo_nr_id, veg_nr_id)  values(@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_jarmu_kod, @par_kiado_kod, @par_vetelezo_kod, @par_kiadott_impulzus,  @par_ossz_kiadott_impulzus, @par_kiadott_uzemanyag, @par_homerseklet, @par_idotartam, @par_kezdo_nr_id, @par_veg_nr_id)");
        _dataProvider.ExecuteCommand(insertString, paramList);
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "UtolsoAtfolyasMeroTankolasLekerdezesIdTol", "Hiba az AtfolyasMeroTankolas regisztrációjakor", paramList);
      }
    }

    /// <summary>
    /// Returns at most SELECT_MAX_COUNT fuelings of the device within the date filter, ordered by
    /// id. For an unknown device it returns an empty list without querying.
    /// </summary>
    public List<DBAtfolyasMeroTankolas> EszkozKimutatasAtfolyasMeroTankolas(UInt32 eszkozId, FilterDateTime filter)
    {
      try
      {
        int t0 = Environment.TickCount;
        List<DBAtfolyasMeroTankolas> list = new List<DBAtfolyasMeroTankolas>();
        _log.Debug("Eszköz Átfolyásmérő tankolás lekérdezése. eszközId:{0}", eszkozId);

        if (!_dataProvider._checkEszkozId(eszkozId)) // ha nincs ilyen eszköz visszatérés üres listával
          return list;

        String selectString = "";
        selectString = String.Format("SELECT FIRST {0} t1.id, t1.eszkoz_id, t1.sorszam, t1.datum_ido, t1.jarmu_kod, t1.kiado_kod, t1.vetelezo_kod, t1.kiadott_impulzus,  t1.ossz_kiadott_impulzus, t1.kiadott_uzemanyag, t1.homerseklet, t1.idotartam, t1.kezdo_nr_id, t1.veg_nr_id from ATFOLYAS_MERO_TANKOLAS t1  where t1.eszkoz_id = {1} and {2} order by t1.id ", SELECT_MAX_COUNT, eszkozId, _createDTWhereClause(filter, "datum_ido", "t1"));
        DataTable data = _dataProvider.ReadDataTable(selectString);

        foreach (DataRow row in data.Rows)
        {
          var tankolas = new DBAtfolyasMeroTankolas(row);
          list.Add(tankolas);
        }

        _log.Debug("Ido: {0}", Environment.TickCount - t0);

        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "EszkozKimutatasAtfolyasMeroTankolas", "Hiba az eszköz Átfolyásmérő tankolás lekérdezésekor", null);
      }
    }

  }
}
