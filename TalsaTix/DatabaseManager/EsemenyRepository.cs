/*
 * Writes and reads rows of the esemeny table. EsemenyRegisztracioBase inserts through the stored
 * procedure sp_i_esemeny, stamping the repository's _felhasznalo and the server time, and stores
 * the returned id on the entity. EsemenyRegisztracio does the same, but only while the
 * IsEsemenyNaplozas flag is on. The two readers build their WHERE text with the inherited
 * _createDTWhereClause and _createEntityListWhereClause helpers and turn each row, ordered by id,
 * into a DBEsemeny.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    // naplozási tábla
    public class EsemenyRepository : ARepository
    {
        public EsemenyRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }
        /// <summary>
        /// Regisztráció, ami nem függ a naplózás paraméterétől.
        /// Felhasználó belépésekor használjuk
        /// </summary>
        /// <param name="entity"></param>
        public void EsemenyRegisztracioBase(DBEsemeny entity)
        {
            // Declared outside the try so the catch can pass the parameters built so far to
            // _exceptionHandling.
            List<IDbDataParameter> listIDPs = new List<IDbDataParameter>();
            try
            {
                // Any Felhasznalo the caller set is replaced by the repository's _felhasznalo, so
                // the event is recorded for that user.
                entity.Felhasznalo = _felhasznalo;
                _log.Info("Esemény Regisztracio;  esemény: {0}", entity.Uzenet);

                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_FELHASZNALO_ID", entity.Felhasznalo.Id));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", entity.Eszkoz.Id));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_TIPUS", entity.EsemenyTipus));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_REKORD_ID", entity.RekordId));
                // Each text is cut to its first 1000 characters: a 1500-character message keeps
                // characters 0 to 999, and a shorter one is unchanged. A null Uzenet, Megjegyzes1
                // or Megjegyzes2 throws on Length and ends in _exceptionHandling.
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_UZENET", entity.Uzenet.Substring(0, Math.Min(entity.Uzenet.Length, 1000))));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES_1", entity.Megjegyzes1.Substring(0, Math.Min(entity.Megjegyzes1.Length, 1000))));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_MEGJEGYZES_2", entity.Megjegyzes2.Substring(0, Math.Min(entity.Megjegyzes2.Length, 1000))));
                listIDPs.Add(_dataProvider.CreateDataParameter("@PAR_DATUM_IDO", DateTimeServer.Instance.DTNow));

                // The procedure runs through ReadDataTable so its result set can be read. The new
                // id is parsed from the ID column of the first row, and an empty result throws
                // IndexOutOfRangeException into the catch.
                DataTable dt = _dataProvider.ReadDataTable("sp_i_esemeny", listIDPs, CommandType.StoredProcedure);
                entity.Id = Int32.Parse(dt.Rows[0]["ID"].ToString());
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EsemenyRegisztracioBase", "Hiba az esemény regisztrációjakor", listIDPs);
            }
        }
        /// <summary>
        /// Regisztráció, ami függ a naplózás paraméterétől
        /// </summary>
        /// <param name="entity"></param>
        public void EsemenyRegisztracio(DBEsemeny entity)
        {
            // The flag is checked before anything is logged or sent, so while it is off the call
            // does nothing.
            if (DM.IsEsemenyNaplozas == false) return;
            EsemenyRegisztracioBase(entity);
        }



        /// <summary>
        /// Visszaadja a listFelhasznalo-ban lévő felhasználók eseményeinek,
        /// és az időben benne lévő eseményeinek listáját.
        /// ha listFelhasznalo == null vagy üres, akkor az összes felhasználóra
        /// </summary> 
        /// <param name="listFelhasznalo"></param>
        /// <returns></returns>
        public List<DBEsemeny> EsemenyLekerdezes(FilterDateTime fdt, List<int> listFelhasznalo)
        {
            try
            {
                List<DBEsemeny> list = new List<DBEsemeny>();

                string qFelhasznalo = "";
                // The user filter, with its leading and, is added only for a non-empty list; a
                // null or empty list leaves just the date clause, covering all users.
                if (listFelhasznalo != null && listFelhasznalo.Count > 0)
                {
                    qFelhasznalo = string.Format(" and {0}", _createEntityListWhereClause(listFelhasznalo, "felhasznalo_id", "t1"));
                }
                string query = string.Format(
                    "select t1.id, t1.uzenet, t1.megjegyzes_1, t1.megjegyzes_2, t1.tipus, t1.datum_ido, "
                    + " t1.eszkoz_id, t2.nev as eszkoz_nev, t1.felhasznalo_id, t3.nev as felhasznalo_nev "
                    + " from esemeny t1 "
                    + " inner join eszkoz t2 on (t1.eszkoz_id = t2.id) "
                    + " inner join felhasznalo t3 on (t1.felhasznalo_id = t3.id) "
                    + "  where {0} {1} order by t1.id ", _createDTWhereClause(fdt, "datum_ido", "t1"), qFelhasznalo);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBEsemeny de = new DBEsemeny(dr);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "EsemenyLekerdezes", "Hiba az EsemenyLekerdezes eljárásban", null);
            }
        }
        /// <summary>
        /// Visszaadja a felhasználók bejelentkezéseit és kijelentkezéseit 
        /// </summary>
        /// <param name="fdt"></param>
        /// <param name="listFelhasznalo"></param>
        /// <returns></returns>
        public List<DBEsemeny> FelhasznaloBejelentkezesLekerdezes(FilterDateTime fdt, List<int> listFelhasznalo)
        {
            try
            {
                List<DBEsemeny> list = new List<DBEsemeny>();
                // Keeps only Bejelentkezes and Kijelentkezes rows, compared as uint codes. Unlike
                // in EsemenyLekerdezes, the user clause from _createEntityListWhereClause is
                // always joined with and, so a null or empty list is handled only by that helper.
                // No eszkoz join is made, so these rows carry no eszkoz columns.
                string query = string.Format("select t1.id, t1.felhasznalo_id, t2.nev as felhasznalo_nev, t1.tipus, t1.datum_ido "
                + " from esemeny t1 "
                + " inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id) "
                + " where {0} and {1} and {2} order by t1.id ",
                    string.Format(" (t1.tipus = {0} or t1.tipus = {1}) ",(uint)EsemenyTipus.Bejelentkezes, (uint)EsemenyTipus.Kijelentkezes),
                    _createDTWhereClause(fdt, "datum_ido", "t1"), _createEntityListWhereClause(listFelhasznalo, "felhasznalo_id", "t1"));

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBEsemeny de = new DBEsemeny(dr);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FelhasznaloBejelentkezesLekerdezes", "Hiba a FelhasznaloBejelentkezesLekerdezes eljárásban", null);
            }
        }
    }
}
