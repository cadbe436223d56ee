/*
 * Stores and reads card rows in the kartya table, joined with the guest, guest group and card
 * group tables, and logs every card change as an event. Registration, update and deletion each
 * begin a transaction only when the shared data provider has none open. Each commits or rolls back
 * only the transaction it began, so the methods can nest. Registration reuses this: for a
 * soft-deleted card with the same number and standard it calls the update path inside its own
 * transaction. After writing a card, registration and update read a program setting that picks one
 * of two ways to write device rights: a stored procedure, or per-device rights from the card's
 * JogList. The list queries build their SQL by formatting values into the text; most of them skip
 * ids up to 100, and two limit rows to the current user's csatolo ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Repository for card rows. Every database call goes through the inherited _dataProvider, and
    /// every failure is rethrown through _exceptionHandling, which receives the method name, a
    /// message and, where one exists, the parameter list.
    /// </summary>
    public class KartyaRepository : ARepository
    {
        public KartyaRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Registers a card. If an active card (d = 0) with the same number and standard exists,
        /// nothing is written: Error is set to 1 and Message explains why. If a soft-deleted card
        /// (d &gt; 0) matches, its id is reused and that row is rewritten and undeleted through
        /// KartyaFrissites instead of inserting. Otherwise a new row is inserted. In both write
        /// cases resp.Id receives the card id, and the rights and event steps follow.
        /// </summary>
        public EntityDBOperationResponse KartyaRegisztracio(DBKartya entity)
        {

            // Used only as the prefix of the log line.
            string nev = "KartyaRegisztracio";

            // Declared outside the try so the catch can hand the parameters of the last statement
            // to the exception handler.
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            // True when a caller's transaction is already open; only a transaction begun here is
            // committed or rolled back here.
            bool inTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // Transaction megnyitása
                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction) _dataProvider.BeginTransaction(true);

                _log.Info("{0}: {1}", nev, entity.ToStringAll());

                // Ha az adatbázisban megtalálható egy kártya ezzel a számmal és szabvánnyal, akkor nem adható hozzá azzal a szabvánnyal, írunk egy errort
                DBKartya kartya = KartyatLekerdezesSzamAlapjan(entity.Szam, entity.Szabvany);
                // The lookup matches only d = 0 rows, and it returns a card only when exactly one
                // row matches.
                if (kartya != null)
                {
                    // Duplicate case: nothing is written, but a transaction begun here is still
                    // committed and the response is returned without an exception.
                    resp.Error = 1;
                    resp.Message = "Kártya létrehozása sikertelen! Ilyen kártya számmal és szabvánnyal már szerepel kártya az adatbázisban!";
                }
                else
                {

                    // Megnézzük, hogy regisztráció előtt létezett-e ilyen adatokkal kártya és csak a d=1 jelölte
                    DBKartya kartyaTorolt = KartyaToroltLekerdezesSzamAlapjan(entity.Szam, entity.Szabvany);
                    // Ha létezett, akkor az id-t kiveszem
                    if (kartyaTorolt != null)
                    {
                        // Átírjuk a a kártya id-t arra, amelyik korábban ezzel az azonosítóval volt definiálva, ezzel
                        // visszaállítva ugyanazt a kártyát
                        entity.Id = kartyaTorolt.Id;
                        // KartyaFrissites runs inside this transaction because IsTransactionOpen
                        // is now true, so it neither commits nor rolls back. It sets d to 0 and
                        // logs its own update event. The rights step and the registration event
                        // below run after it as well.
                        resp.Id = entity.Id;

                        // Kártyát frissítjük
                        KartyaFrissites(kartyaTorolt, entity);
                    }
                    else
                    {
                        // Parameters for a fresh insert. Their names must match the placeholders
                        // in the INSERT text.
                        pl.Add(_dataProvider.CreateDataParameter("@par_szam", entity.Szam));
                        pl.Add(_dataProvider.CreateDataParameter("@par_szabvany", entity.Szabvany));
                        pl.Add(_dataProvider.CreateDataParameter("@par_pin", entity.Pin));
                        pl.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Vendeg.Id));
                        pl.Add(_dataProvider.CreateDataParameter("@par_kartya_csoport_id", entity.KartyaCsoport.Id));
                        // The note is cut to at most 1000 characters; a 1500-character note stores
                        // its first 1000.
                        pl.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                        pl.Add(_dataProvider.CreateDataParameter("@par_csatolmany", entity.Csatolmany, DbType.Binary));
                        // The creation time comes from DateTimeServer.Instance.DTNow.
                        pl.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow, DbType.DateTime));
                        pl.Add(_dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
                        pl.Add(_dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));
                        // @id must stay the last parameter: it is read back by position
                        // (pl[pl.Count - 1]) as the id produced by the RETURNING clause.
                        pl.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                        string sql = string.Format("INSERT INTO kartya (szam, szabvany, pin, vendeg_id, kartya_csoport_id, megjegyzes, csatolmany, datum_ido, d, s) " +
                            " VALUES (@par_szam, @par_szabvany, @par_pin, @par_vendeg_id, @par_kartya_csoport_id, @par_megjegyzes, @par_csatolmany, @par_datum_ido, @par_d, @par_s) returning id");
                        _dataProvider.ExecuteCommand(sql, pl);

                        // If the returned value cannot be parsed as an int, int.Parse throws, the
                        // catch rolls back any transaction begun here, and the error is rethrown.
                        entity.Id = int.Parse(pl[pl.Count - 1].Value.ToString());
                        resp.Id = entity.Id;
                    }

                    // The same success message is set for both the insert and the reuse paths.
                    resp.Message = "Kártya létrehozása sikeres!";

                    // Jogosultsági beállítások lekérdezése és ez alapján a green yellow red jelölés
                    DBProgramBeallitas pb = new ProgramBeallitasokRepository(_ri).ProgramBeallitasokLekerdezes();
                    // The setting is queried again on every registration, so a change to it takes
                    // effect on the next call.
                    _log.Debug("Csoportonkénti jog állítás: {0}", pb.IsCsoportonkentiJogAllitas);

                    // True: the stored procedure receives only the card id and the guest id.
                    // False: each JogList entry is written to jog_eszkoz_kartya individually.
                    if (pb.IsCsoportonkentiJogAllitas == true)
                    {
                        // Kártya és eszköz összerendések és jog trigger => Egyszerű esemény
                        pl = new List<IDbDataParameter>();
                        // pl is replaced, so the procedure, and the error handler if the procedure
                        // fails, see only these two parameters.
                        pl.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Id));
                        pl.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Vendeg.Id));

                        _dataProvider.ExecuteStoredProcedure("SP_U_JOG_ESZKOZ_KARTYA_V", pl);
                    }
                    else
                    {
                        // JogList-ben levő alapján a jogismétlődési esemény
                        // Eszközök jog frissítése
                        foreach (DBEszkozKartya dbek in entity.JogList.Values)
                        {
                            // Jog true becomes 1 and false becomes 0. For example, card 205 with
                            // Jog true on device 3 gives "set t1.jog = 1 where t1.kartya_id = 205
                            // and t1.eszkoz_id = 3". This is an UPDATE only, so a card/device pair
                            // with no row changes nothing.
                            string sql2 = string.Format("update jog_eszkoz_kartya t1 set t1.jog = {0} where t1.kartya_id = {1} and t1.eszkoz_id = {2}",
                            dbek.Jog ? 1 : 0, entity.Id, dbek.Eszkoz.Id);
                            _dataProvider.ExecuteCommand(sql2);
                        }
                    }

                    // Logs a KartyaFelvetel event with the id cast to uint and the card's full
                    // text passed through CutString with a 1000 limit.
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }

                // A transaction opened by a caller is left for that caller to finish.
                if (inTransaction == false)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                // A rollback happens only for a transaction begun here; the exception is rethrown
                // in every case, wrapped by _exceptionHandling.
                if (inTransaction == false)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaRegisztracio", "Hiba a kártya regisztrációjakor", pl);
            }
        }

        /// <summary>
        /// Rewrites pin, guest, card group, note and attachment of the row with entity.Id, and
        /// always sets d to 0, which also undeletes a soft-deleted card. Number and standard are
        /// not changed. originalEntity is used only to detect a guest change and as the before-text
        /// of the event. The response carries only Id.
        /// </summary>
        public EntityDBOperationResponse KartyaFrissites(DBKartya originalEntity, DBKartya entity)
        {
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            bool inTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // Id is set before any database call, so it is filled in even in a response built
                // for an update that matched no row.
                resp.Id = entity.Id;

                // Transaction megnyitása
                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction) _dataProvider.BeginTransaction(true);

                _log.Info("Kártya frissítés; id: {0}", entity.Id);

                pl.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                pl.Add(_dataProvider.CreateDataParameter("@par_pin", entity.Pin));
                pl.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Vendeg.Id));
                pl.Add(_dataProvider.CreateDataParameter("@par_kartya_csoport_id", entity.KartyaCsoport.Id));
                pl.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                pl.Add(_dataProvider.CreateDataParameter("@par_csatolmany", entity.Csatolmany, DbType.Binary));
                // d is forced to 0 whatever the entity's IsDeleted holds.
                pl.Add(_dataProvider.CreateDataParameter("@par_d", 0));

                string sql = string.Format("update kartya t1 set t1.pin = @par_pin, t1.vendeg_id = @par_vendeg_id, t1.kartya_csoport_id = @par_kartya_csoport_id, " +
                " t1.megjegyzes = @par_megjegyzes, t1.csatolmany = @par_csatolmany, t1.d = @par_d " +
                "WHERE t1.id = @par_id");
                // If no row has this id, the UPDATE changes nothing and the method still continues
                // to the rights and event steps.
                _dataProvider.ExecuteCommand(sql, pl);

                // Jogosultsági beállítások lekérdezése és ez alapján a green yellow red jelölés
                DBProgramBeallitas pb = new ProgramBeallitasokRepository(_ri).ProgramBeallitasokLekerdezes();
                _log.Debug("Csoportonkénti jog állítás: {0}", pb.IsCsoportonkentiJogAllitas);

                if (pb.IsCsoportonkentiJogAllitas == true)
                {
                    // Ha megváltozott a vendég, akkor csak a jogot állítjuk
                    // Kártya és eszköz összerendések és jog trigger => Egyszerű esemény
                    if (!(originalEntity.Vendeg.Id == entity.Vendeg.Id))
                    {
                        pl = new List<IDbDataParameter>();
                        pl.Add(_dataProvider.CreateDataParameter("@par_kartya_id", entity.Id));
                        pl.Add(_dataProvider.CreateDataParameter("@par_vendeg_id", entity.Vendeg.Id));

                        _dataProvider.ExecuteStoredProcedure("SP_U_JOG_ESZKOZ_KARTYA_V", pl);
                    }
                }
                else
                {
                    // In per-device mode the whole JogList is passed on every update, whether or
                    // not the guest changed.
                    new JogEszkozKartyaRepository(_ri).JogEszkozKartyaFrissites(entity.JogList.Values.ToList());
                }

                // The event stores the before and after texts, each passed through CutString with
                // a 1000 limit.
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000),
                CutString(entity.ToStringAll(), 1000), 0));

                if (inTransaction == false)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                if (inTransaction == false)
                    _dataProvider.Rollback();
                // The same transaction rule applies: a rollback happens only for a transaction
                // begun here, and the exception is always rethrown.
                throw _exceptionHandling(ex, "KartyaFrissites", "Hiba a kártya regisztrációjakor", pl);
            }
        }

        /// <summary>
        /// Deletes through the stored procedure sp_d_kartya. The ERROR column of its first result
        /// row becomes resp.Error: 0 sets the success message and logs an event, 1 means the card
        /// does not exist, 2 means it is a system card. Any other code leaves Message unset. A
        /// transaction begun here is committed in every case that does not throw.
        /// </summary>
        public EntityDBOperationResponse KartyaTorles(DBKartya entity)
        {
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            bool inTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                resp.Id = entity.Id;

                // Transaction megnyitása
                inTransaction = _dataProvider.IsTransactionOpen;
                if (!inTransaction) _dataProvider.BeginTransaction(true);

                _log.Info("Kártya törlése; id: {0}", entity.Id);

                pl.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // The deletion time is passed to the procedure from DateTimeServer.Instance.DTNow.
                pl.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                
                var d = _dataProvider.ReadDataTable("sp_d_kartya", pl, CommandType.StoredProcedure);
                // An empty result table, or an ERROR value that is not an integer, throws here and
                // goes to the rollback.
                int error = int.Parse(d.Rows[0]["ERROR"].ToString());
                resp.Error = error;

                if (error == 0)
                {
                    resp.Message = "Kártya törlése sikeres!";
                    // The event is logged only when ERROR is 0.
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (error == 1)
                    resp.Message = "Kártya törlése sikertelen! Ez a kártya nem létezik az adatbázisban!";
                else if (error == 2)
                    resp.Message = "Kártya törlése sikertelen! Rendszer kártya nem törölhető!";

                if (inTransaction == false)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                if (inTransaction == false)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaTorles", "Hiba a kártya törlésekor", pl);
            }
        }

        /// <summary>
        /// Counts every card row, with no filter on d or on id. A result that does not parse leaves
        /// retVal at 0, so 0 is returned instead of an exception.
        /// </summary>
        public int KartyaTablaMeretLekerdezes()
        {
            try
            {
                _log.Info("Kártya tábla méretének lekérdezése.");

                string sql = string.Format("select count(t1.id) from kartya t1 ");
                string s = _dataProvider.ReadOneData(sql);
                int retVal = 0;
                Int32.TryParse(s, out retVal);
                return retVal;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaTablaMeretLekerdezes", "Hiba a kártya tábla méretének lekérdezésekor");
            }
        }
        /// <summary>
        /// Shared SELECT with aliases t1 card, t2 guest, t3 guest group and t4 card group. Callers
        /// append WHERE clauses that use these aliases. Because the joins are inner joins, a card
        /// whose guest, guest group or card group row is missing never appears.
        /// </summary>
        private string _kartyaLekerdezesBase()
        {
            string sql = string.Format(" SELECT t1.id, t1.szabvany, t1.szam, t1.pin, t1.vendeg_id, t1.kartya_csoport_id, t1.megjegyzes, t1.verzio, t1.verzio_eszkoz, t1.d, t1.s, t1.datum_ido, " +
                " t2.nev as vendeg_nev, t2.vendeg_csoport_id, t3.nev as vendeg_csoport_nev, t4.nev as kartya_csoport_nev " +
                " FROM kartya t1 INNER JOIN vendeg t2 ON (t1.vendeg_id = t2.id)  " +
                " INNER JOIN vendeg_csoport t3 ON (t2.vendeg_csoport_id = t3.id)  " +
                " INNER JOIN kartya_csoport t4 ON (t1.kartya_csoport_id = t4.id) ");

            return sql;
        }

        /// <summary>
        /// Finds the active card (d = 0) with this number and standard. Returns null when no row or
        /// more than one row matches.
        /// </summary>
        public DBKartya KartyatLekerdezesSzamAlapjan(Int64 szam, int szabvany)
        {
            string nev = "KartyatLekerdezesSzamAlapjan";
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            try
            {
                DBKartya kartya = null;

                _log.Debug("{0}: szám: {1}, szabvány: {2}", nev, szam, szabvany);

                pl.Add(_dataProvider.CreateDataParameter("@par_szam", szam));
                pl.Add(_dataProvider.CreateDataParameter("@par_szabvany", szabvany));

                // Number and standard are passed as parameters and are not formatted into the SQL
                // text.
                string sql = string.Format("{0} WHERE t1.szabvany = @par_szabvany AND t1.szam = @par_szam AND t1.d = 0",
                    _kartyaLekerdezesBase());
                DataTable dt = _dataProvider.ReadDataTable(sql, pl);
                if (dt.Rows.Count == 1)
                {
                    kartya = new DBKartya(dt.Rows[0]);
                }

                return kartya;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyatLekerdezesSzamAlapjan", "");
            }
        }

        /// <summary>
        /// Same lookup as the active one, but for soft-deleted rows (d &gt; 0). It also returns
        /// null for several matches: if one number and standard were deleted under two ids,
        /// registration inserts a new row.
        /// </summary>
        public DBKartya KartyaToroltLekerdezesSzamAlapjan(Int64 szam, int szabvany)
        {
            string nev = "KartyaToroltLekerdezesSzamAlapjan";
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            try
            {
                DBKartya kartya = null;

                _log.Debug("{0}: szám: {1}, szabvány: {2}", nev, szam, szabvany);

                pl.Add(_dataProvider.CreateDataParameter("@par_szam", szam));
                pl.Add(_dataProvider.CreateDataParameter("@par_szabvany", szabvany));

                string sql = string.Format("{0} WHERE t1.szabvany = @par_szabvany AND t1.szam = @par_szam AND t1.d > 0",
                    _kartyaLekerdezesBase());
                DataTable dt = _dataProvider.ReadDataTable(sql, pl);
                if (dt.Rows.Count == 1)
                {
                    kartya = new DBKartya(dt.Rows[0]);
                }

                return kartya;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaToroltLekerdezesSzamAlapjan", "");
            }
        }

        /// <summary>
        /// Returns active cards with id above 100 whose guest group csatolo_id is in the current
        /// user's list, ordered by id and keyed by id. Only the fields set in the loop are filled;
        /// other properties keep what DBKartya's parameterless constructor gives them.
        /// </summary>
        public ObservableDictionary<int, DBKartya> KartyaOsszesSajatLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBKartya> retVal = new ObservableDictionary<int, DBKartya>();
                _log.Info("Kártyák lekérdezése.");

                // IDE KIMENTÉS, NE ISMÉTELJÜK MEG MÁSHONNÉT
                string sql = string.Format("{0}  WHERE ((t1.d = 0) and (t1.id > {1}) and t3.csatolo_id in ({2})) ORDER BY t1.id ASC",
                _kartyaLekerdezesBase(), 100, _felhasznalo.GetCsatoloIdList());
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBKartya entity = new DBKartya();
                    entity.SetIdFromRow(dr);
                    entity.SetSzamFromRow(dr);
                    entity.SetPinFromRow(dr);
                    entity.SetSzabvanyFromRow(dr);
                    entity.SetMegjegyzesFromRow(dr);
                    entity.SetVendegFromRow(dr);
                    // Must follow SetVendegFromRow, because it works on the Vendeg object that
                    // call sets.
                    entity.Vendeg.SetVendegCsoportFromRow(dr);
                    entity.SetKartyaCsoportFromRow(dr);

                    retVal.Add(entity.Id, entity);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaOsszesSajatLekerdezes", "Hiba a kártyák lekérdezésekor");
            }
        }

        /// <summary>
        /// Incremental read that includes soft-deleted cards: it returns rows whose verzio exceeds
        /// the given version, with id above 100 and within the user's csatolo ids. Unlike the
        /// shared SELECT, here t3 is the card group and t4 the guest group.
        /// </summary>
        public List<DBKartya> KartyaLekerdezes(uint verzio)
        {
            try
            {
                List<DBKartya> retVal = new List<DBKartya>();
                _log.Info("Kártyák lekérdezése.");

                // IDE KIMENTÉS, NE ISMÉTELJÜK MEG MÁSHONNÉT
                string sql = string.Format("SELECT t1.id, t1.szam, t1.szabvany, t1.pin, t1.megjegyzes, t1.vendeg_id, t2.nev as vendeg_nev, t1.d, t1.kartya_csoport_id, t3.nev as kartya_csoport_nev, " +
                    " t2.vendeg_csoport_id, t4.nev as vendeg_csoport_nev " +
                " FROM kartya t1 INNER JOIN vendeg t2 on (t1.vendeg_id = t2.id) INNER JOIN kartya_csoport t3 on (t1.kartya_csoport_id = t3.id) " +
                " INNER JOIN vendeg_csoport t4 ON (t2.vendeg_csoport_id = t4.id) " +
                " WHERE ((t1.id > {0}) and (t1.verzio > {1}) and t4.csatolo_id in ({2})) ORDER BY t1.id asc", 100, verzio, _felhasznalo.GetCsatoloIdList());
                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBKartya entity = new DBKartya();
                    entity.SetIdFromRow(dr);
                    entity.SetSzamFromRow(dr);
                    entity.SetPinFromRow(dr);
                    entity.SetSzabvanyFromRow(dr);
                    entity.SetMegjegyzesFromRow(dr);
                    entity.SetVendegFromRow(dr);
                    entity.Vendeg.SetVendegCsoportFromRow(dr);
                    entity.SetKartyaCsoportFromRow(dr);
                    // IsDeleted is read so the caller can see deletions among the changed rows.
                    entity.SetIsDeletedFromRow(dr);

                    retVal.Add(entity);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaLekerdezes", "Hiba a kártyák lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns the raw vw_kartya_2 rows for one device, with verzio_eszkoz renamed to verzio.
        /// For example, device 4 with version 120 yields that device's rows with verzio_eszkoz 121
        /// and up, in ascending order.
        /// </summary>
        public DataTable KartyaTablaLekerdezesEszkozhoz(uint eszkozId, uint verzio)
        {
            try
            {
                string sql = string.Format("select t1.id, t1.verzio_eszkoz as verzio, t1.szam, t1.szabvany, t1.pin, t1.kartya_csoport_id, t1.jog, " +
                " t1.eszkoz_id, t1.d from vw_kartya_2 t1 where t1.eszkoz_id = {0} and t1.verzio_eszkoz > {1} " +
                " order by verzio_eszkoz asc", eszkozId, verzio);

                return _dataProvider.ReadDataTable(sql);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaTablaLekerdezesEszkozhoz", "Hiba a kártya tábla lekérdezésekor");
            }
        }


        /// <summary>
        /// Returns one card's device rights keyed by device id, taking only active rights rows for
        /// active, non-system devices. Two rows for the same device make Add throw, and the error
        /// is rethrown through the handler.
        /// </summary>
        public Dictionary<int, DBEszkozKartya> KartyaEszkozJogLekerdezes(DBKartya kartya)
        {
            try
            {
                Dictionary<int, DBEszkozKartya> retVal = new Dictionary<int, DBEszkozKartya>();

                string sql = string.Format("select t1.id, t1.eszkoz_id, t1.jog, t2.nev as eszkoz_nev " +
                " from jog_eszkoz_kartya t1 inner join eszkoz t2 on (t1.eszkoz_id = t2.id) " +
                " where ((t1.kartya_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0)) ", kartya.Id);

                DataTable dt = _dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    retVal.Add(int.Parse(dr["eszkoz_id"].ToString()), new DBEszkozKartya(dr));
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaEszkozJogLekerdezes", "Hiba a kártya eszköz jogok lekérdezésekor");
            }
        }

        public DataTable KartyaIndexTabla()
        {
            try
            {
                _log.Debug("Kártya Index Tábla lekérdezese.");

                // The index table comes entirely from sp_get_kartya_index_tabla.
                return _dataProvider.ReadDataTable("sp_get_kartya_index_tabla", CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaIndexTabla", "Hiba a kártya index tábla lekérdezésekor");
            }
        }

        /// <summary>
        /// Builds the index in code over all cards, soft-deleted ones included, sorted by standard
        /// and then by number.
        /// </summary>
        public DataTable KartyaIndexTabla2()
        {
            try
            {
                _log.Debug("Kártya Index Tábla lekérdezese.");

                string sql = string.Format("select t1.id as kartya_id " +
                "from kartya t1 " +
                "order by t1.szabvany asc, t1.szam asc");

                DataTable dt = _dataProvider.ReadDataTable(sql);
                // The column is added after the read, so each row holds DBNull until the loop
                // fills it.
                dt.Columns.Add("index_id", typeof(Int32));
                int sorszam = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // Numbering starts at 0. Cards (std 1, num 500), (std 1, num 20) and (std 2,
                    // num 5) get index_id 1, 0 and 2.
                    dr["index_id"] = sorszam++;
                }

                return dt;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaIndexTabla2", "Hiba a kártya index tábla lekérdezésekor");
            }
        }

        /// <summary>
        /// Lists active cards with id above 100 together with guest and guest group names, with no
        /// csatolo filter. Sorszam numbers the rows from 1 in id order.
        /// </summary>
        public List<DBImportVendegKartya> VendegKartyaAdatokLekerdezes()
        {
            try
            {
                List<DBImportVendegKartya> retVal = new List<DBImportVendegKartya>();
                _log.Info("Vendég és Kártya adatok lekérdezése.");

                string sql = string.Format("select t1.id, t1.szam, t1.pin, t1.szabvany, t1.vendeg_id, t2.nev as vendeg_nev, t3.nev as vendeg_csoport_nev " +
                " from kartya t1 inner join vendeg t2 on (t1.vendeg_id = t2.id) " +
                " inner join vendeg_csoport t3 on (t2.vendeg_csoport_id = t3.id ) " +
                " where ((t1.d = 0) and (t1.id > {0})) order by t1.id asc", 100);
                DataTable dt = _dataProvider.ReadDataTable(sql);
                int sorszam = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    DBImportVendegKartya entity = new DBImportVendegKartya(dr);
                    entity.Sorszam = sorszam++;

                    retVal.Add(entity);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegKartyaAdatokLekerdezes", "Hiba a vendég kártya adatok lekérdezésekor");
            }
        }
    }
}
