/*
 * Stores and reads card groups in the kartya_csoport table. Creation goes through a stored
 * procedure, deletion through another, and updates through a direct SQL statement. Each of these
 * three joins a transaction that is already open, or opens, commits and rolls back its own. A
 * successful change also records an event through EsemenyRepository before the commit. A separate
 * insert writes a row with a caller-chosen id, with no transaction or event. The read methods
 * return active groups keyed by id, rows changed after a given version number, a row count, or a
 * raw table filtered on a second version column.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalsaTix.DatabaseManager
{
    public class KartyaCsoportRepository : ARepository
    {
        public KartyaCsoportRepository(IRepositoryInfo ri) : base(ri)
        {
        }
        #region KartyaCsoport rendszer
        /// <summary>
        /// Writes the row directly with the caller's Id and fixed d = 0, s = 1. Unlike
        /// KartyaCsoportRegisztracio, it neither manages a transaction nor records an event. Nev is
        /// cut to 250 characters and Megjegyzes to 1000. A 300-character name is stored as its
        /// first 250, and a null Nev or Megjegyzes throws inside the try.
        /// </summary>
        public void KartyaCsoportRegisztracioRendszer(DBKartyaCsoport entity)
        {
            // Declared outside the try so the catch can hand the collected parameters to
            // _exceptionHandling for context.
            List<IDbDataParameter> paramList = new List<IDbDataParameter>();
            try
            {
                _log.Info("KartyaCsoportRegisztracioRendszer;  KartyaCsoport név: {0}", entity.Nev);
                paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_tipus_id", entity.KartyaTipus.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));                 
                paramList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                paramList.Add(_dataProvider.CreateDataParameter("@par_dij", entity.Dij));
                paramList.Add(_dataProvider.CreateDataParameter("@par_nyitas", entity.Nyitas));
                paramList.Add(_dataProvider.CreateDataParameter("@par_zaras", entity.Zaras));
                paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                paramList.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                paramList.Add(_dataProvider.CreateDataParameter("@par_s", 1));
                // string.Format has no placeholders here, so the text is unchanged and every value
                // travels only as a parameter.
                string command = string.Format(@"insert into kartya_csoport (id, kartya_tipus_id, nev, megjegyzes, dij, nyitas, zaras, datum_ido, d, s) values (@par_id, @par_kartya_tipus_id, @par_nev, @par_megjegyzes, @par_dij, @par_nyitas, @par_zaras, @par_datum_ido, @par_d, @par_s)");
                _dataProvider.ExecuteCommand(command, paramList);
            }
            catch (Exception ex)
            {
                // The exception built by _exceptionHandling is what the caller receives, not the
                // original one.
                throw _exceptionHandling(ex, "KartyaCsoportRegisztracioRendszer", "Hiba a kártya csoport regisztrációjakor", paramList);
            }
        }

        #endregion

        #region KartyaCsoport
        /// <summary>
        /// The database assigns the id here. The first result row's ERROR column decides the
        /// outcome. On 0, the new ID is written back into entity and resp, and an event is logged.
        /// On 1, the name is taken and Message explains it. Any other code leaves Message unset.
        /// </summary>
        public EntityDBOperationResponse KartyaCsoportRegisztracio(DBKartyaCsoport entity)
        {
            List<IDbDataParameter> paramList = new List<IDbDataParameter>();
            bool transOwner = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // This is true when a transaction was already open, meaning the caller controls
                // it. Begin, commit and rollback below run only when it is false.
                transOwner = _dataProvider.IsTransactionOpen;
                if (!transOwner)
                    _dataProvider.BeginTransaction(true);
                _log.Info("KartyaCsoportRegisztracio regisztráció;  KartyaCsoport név: {0}", entity.Nev);
                paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_tipus_id", entity.KartyaTipus.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                paramList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                paramList.Add(_dataProvider.CreateDataParameter("@par_dij", entity.Dij));
                paramList.Add(_dataProvider.CreateDataParameter("@par_nyitas", entity.Nyitas));
                paramList.Add(_dataProvider.CreateDataParameter("@par_zaras", entity.Zaras));
                paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
										
                // The stored procedure gets the same named parameters. Its result is read as a
                // table so the ERROR and ID columns can be inspected.
                DataTable dt = _dataProvider.ReadDataTable("sp_i_kartya_csoport", paramList, CommandType.StoredProcedure);
								
                // If the procedure returns no row or no ERROR column, this throws. The catch then
                // rolls back an owned transaction.
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());
				resp.Error = error;
                if (error == 0)
                {
					entity.Id = int.Parse(dt.Rows[0]["ID"].ToString());
					resp.Id = entity.Id;
                    // The event gets the new id as uint and a snapshot of the entity cut to 1000
                    // characters. It runs before the commit, so an exception from it rolls back
                    // the insert when this method owns the transaction.
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaCsoportFelvetel,
                                                                    "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000)));
                }
                else if (error == 1)
                    resp.Message = "Kártya csoport létrehozása sikertelen! Ilyen névvel már szerepel kártya csoport az adatbázisban!";
	            // The commit runs for error 1 as well. A rejected insert still ends the owned
	            // transaction normally, and resp carries the code.
	            if (!transOwner)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                // A transaction opened by the caller is left for the caller to roll back, and the
                // exception still propagates.
                if (!transOwner)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaCsoportRegisztracio", "Hiba a kártya csoport regisztrációjakor", paramList);
            }
        }
        /// <summary>
        /// Updates the type, note, fee, opening and closing values plus the timestamp. The name, d
        /// and s are not written. originalEntity only supplies the before-snapshot for the event.
        /// No affected-row count is checked, so the event is recorded whether or not a row matched
        /// the id.
        /// </summary>
        public EntityDBOperationResponse KartyaCsoportFrissites(DBKartyaCsoport originalEntity, DBKartyaCsoport entity)
        {
            List<IDbDataParameter> paramList = new List<IDbDataParameter>();
            bool transOwner = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // The id is set before any database work, so the response carries it regardless of
                // outcome.
                resp.Id = entity.Id;
                transOwner = _dataProvider.IsTransactionOpen;
                if (!transOwner)
                    _dataProvider.BeginTransaction(true);
                _log.Info("Kártya csoport frissítés; id: {0}", entity.Id);
                paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_kartya_tipus_id", entity.KartyaTipus.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                paramList.Add(_dataProvider.CreateDataParameter("@par_dij", entity.Dij));
                paramList.Add(_dataProvider.CreateDataParameter("@par_nyitas", entity.Nyitas));
                paramList.Add(_dataProvider.CreateDataParameter("@par_zaras", entity.Zaras));
                paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                string command = string.Format(@"update kartya_csoport t1 set t1.kartya_tipus_id = @par_kartya_tipus_id, t1.megjegyzes = @par_megjegyzes, t1.dij = @par_dij,  t1.nyitas = @par_nyitas, t1.zaras = @par_zaras, t1.datum_ido = @par_datum_ido  where t1.id = @par_id");
                _dataProvider.ExecuteCommand(command, paramList);
                // Records both snapshots, old then new, each cut to 1000 characters, inside the
                // same owned-or-joined transaction flow.
                new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaCsoportFrissites,
                                                                "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000)));
                if (!transOwner)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                if (!transOwner)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaCsoportFrissites", "Hiba a kártya csoport frissítésekor", paramList);
            }
        }
        /// <summary>
        /// Removal is decided by sp_d_kartya_csoport. Error codes map to messages: 1 means no such
        /// group, 2 means a system group, 3 means cards still belong to it. Only code 0 logs an
        /// event.
        /// </summary>
        public EntityDBOperationResponse KartyaCsoportTorles(DBKartyaCsoport entity)
        {
            List<IDbDataParameter> paramList = new List<IDbDataParameter>();
            bool transOwner = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                resp.Id = entity.Id;
                transOwner = _dataProvider.IsTransactionOpen;
                if (!transOwner)
                    _dataProvider.BeginTransaction(true);
                _log.Info("Kártya csoport törlése; id: {0}", entity.Id);
                paramList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                paramList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                DataTable dt = _dataProvider.ReadDataTable("sp_d_kartya_csoport", paramList, CommandType.StoredProcedure);
                // Parsed the same way as in creation: a missing row or column throws and leads to
                // the rollback path.
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());
                resp.Error = error;
                if (error == 0)
                {
                    new EsemenyRepository(_ri).EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.KartyaCsoportTorles,
                                                                    "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000)));
                }
                else if (error == 1)
                    resp.Message = "Kártya csoport törlése sikertelen! Ez a kártya csoport nem létezik az adatbázisban!";
                else if (error == 2)
                    resp.Message = "Kártya csoport törlése sikertelen! Rendszer kártya csoport nem törölhető!";
                else if (error == 3)
                    resp.Message = "Kártya csoport törlése sikertelen! Létezik olyan kártya, ami ebbe a kártya csoportba tartozik!";
                // The commit also happens on codes 1 to 3, since the procedure reported refusal
                // rather than failing.
                if (!transOwner)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception ex)
            {
                if (!transOwner)
                    _dataProvider.Rollback();
                throw _exceptionHandling(ex, "KartyaCsoportTorles", "Hiba a kártya csoport törlésekor", paramList);
            }
        }
        /// <summary>
        /// Returns only live groups: t1.d = 0, id above 0, and a card type that is itself not
        /// flagged (t2.d = 0). The inner join also drops groups whose type row is missing. Entries
        /// are added in ascending id order, keyed by id.
        /// </summary>
        public ObservableDictionary<int, DBKartyaCsoport> KartyaCsoportOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBKartyaCsoport> lista = new ObservableDictionary<int, DBKartyaCsoport>();
                _log.Info("Kártya csoportok lekérdezése.");
                string command = string.Format(@"select t1.id, t1.kartya_tipus_id, t1.nev, t1.megjegyzes, t1.dij, t1.nyitas, t1.zaras, t2.nev as kartya_tipus_nev  from kartya_csoport t1 inner join kartya_tipus t2 on (t1.kartya_tipus_id = t2.id) where ((t1.d = 0) and (t1.id > 0) and (t2.d = 0)) order by t1.id asc");
                DataTable dt = _dataProvider.ReadDataTable(command);
                foreach (DataRow dr in dt.Rows)
                {
                    // DBKartyaCsoport builds itself from the row's columns, including the joined
                    // kartya_tipus_nev alias.
                    DBKartyaCsoport entity = new DBKartyaCsoport(dr);
                    lista.Add(entity.Id, entity);
                }
                return lista;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaCsoportRegisztracioRendszer", "Hiba a kártya csoportok lekérdezésekor");
            }
        }
        /// <summary>
        /// Returns rows whose verzio exceeds the argument, including flagged rows, so callers can
        /// pass the highest version already seen and get only changes. For example, 0 returns every
        /// group with id above 0 and verzio above 0.
        /// </summary>
        public List<DBKartyaCsoport> KartyaCsoportLekerdezes(uint verzio)
        {
            try
            {
                List<DBKartyaCsoport> lista = new List<DBKartyaCsoport>();
                _log.Info("Kártya csoportok lekérdezése.");
				// The d column is selected only here, so SetIsDeletedFromRow can mark flagged
				// rows. The version number is formatted straight into the SQL text.
				string command = string.Format(@"select t1.id, t1.kartya_tipus_id, t1.nev, t1.megjegyzes, t1.dij, t1.nyitas, t1.zaras, t2.nev as kartya_tipus_nev, t1.d  from kartya_csoport t1 inner join kartya_tipus t2 on (t1.kartya_tipus_id = t2.id) where ((t1.id > 0) and (t1.verzio > {0})) order by t1.id asc", verzio);
                DataTable dt = _dataProvider.ReadDataTable(command);
                foreach (DataRow dr in dt.Rows)
                {
                    DBKartyaCsoport entity = new DBKartyaCsoport(dr);
					entity.SetIsDeletedFromRow(dr);
                    lista.Add(entity);
                }
                return lista;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaCsoportLekerdezes", "Hiba a kártya csoportok lekérdezésekor");
            }
        }
        /// <summary>
        /// Counts every row with a non-null id, without filtering on d or id. If the result cannot
        /// be parsed as an integer, TryParse leaves eredmeny at 0 and that is returned.
        /// </summary>
        public int KartyaCsoportTablaMeretLekerdezes()
        {
            try
            {
                _log.Info("Kártya csoport tábla méretének lekérdezése.");
                string command = string.Format(@"select count(t1.id) from kartya_csoport t1 ");
                string result = _dataProvider.ReadOneData(command);
				int eredmeny = 0;
				int.TryParse(result, out eredmeny);
                return eredmeny;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaCsoportRegisztracioRendszer", "Hiba a kártya csoport tábla méretének lekérdezésekor");
            }
        }
        /// <summary>
        /// Filters and sorts on verzio_eszkoz, exposed under the alias verzio, ascending, so the
        /// last row holds the highest value. Rows come back as a raw DataTable without entity
        /// mapping or logging.
        /// </summary>
        public DataTable KartyaCsoportTablaLekerdezes(uint verzio)
        {
            try
            {
                string command = string.Format(@"select t1.id, t1.verzio_eszkoz as verzio, t1.kartya_tipus_id, t1.dij, t1.nyitas, t1.zaras  from kartya_csoport t1 where t1.verzio_eszkoz > {0} order by verzio_eszkoz asc", verzio);
                return _dataProvider.ReadDataTable(command);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KartyaCsoportTablaLekerdezes", "Hiba a kártya csoport tábla lekérdezésekor");
            }
        }
        #endregion
    }
}
