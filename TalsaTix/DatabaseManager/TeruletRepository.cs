/*
 * Manages area records. Insert, update and delete run in a transaction that each method opens only
 * when none is already open, and each logs an event before committing. Insert and update go
 * through stored procedures that report an ERROR code: 0 for success, 1 for a duplicate name.
 * Reads cover the active list, an incremental list by version that includes deleted rows, and
 * images, which are loaded separately from the lists. One image read finds the area through a
 * device setting and returns a generated 500 by 500 image wherever no stored image can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    public class TeruletRepository : ARepository
    {
        public TeruletRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Inserts through sp_i_terulet. On ERROR 0 the returned ID is stored and a creation event
        /// is logged; on ERROR 1 only the duplicate-name message is set. Other codes come back with
        /// no message, and unlike the update no success message is set either.
        /// </summary>
        public EntityDBOperationResponse TeruletRegisztracio(DBTerulet entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Terület regisztráció;  név: {0}",
                    entity.Nev);
                // Name and note are cut to at most 1000 characters. A 1200-character name is sent
                // as its first 1000, while a 40-character name is sent whole because Math.Min
                // picks its length.
                lip.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 1000))));
                lip.Add(this._dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                lip.Add(this._dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
                // The image parameter is created with an explicit DbType.Binary; the other
                // parameters are created without a type argument.
                lip.Add(_dataProvider.CreateDataParameter("@par_kep", entity.KepBytes, DbType.Binary));
                lip.Add(this._dataProvider.CreateDataParameter("@par_datum_ido", Classes.DateTimeServer.Instance.DTNow));
                DataTable dt = this._dataProvider.ReadDataTable("sp_i_terulet", lip, CommandType.StoredProcedure);
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());
                retval.Error = error;
                if (error == 0)
                {
                    // lekérjük az id-t
                    entity.Id = int.Parse(dt.Rows[0]["ID"].ToString());
                    retval.Id = entity.Id;
                   
                    // esemény hozzáadása
                    EsemenyRepository eer = new EsemenyRepository(this._ri);
                    eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.TeruletFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (error == 1)
                    retval.Message = "Terület létrehozása sikertelen! Ilyen névvel már szerepel terület az adatbázisban!";
                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "TeruletRegisztracio", "Hiba a terület regisztrációjakor", lip);
            }
        }


        /// <summary>
        /// Updates name, note, type and image through SP_U_TERULET, with the same 1000-character
        /// truncation as the insert. ERROR handling matches the insert, but the event stores both
        /// the original and the new entity text, each passed through CutString with 1000.
        /// </summary>
        public EntityDBOperationResponse TeruletFrissites(DBTerulet originalEntity, DBTerulet entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                retval.Id = entity.Id;
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Terület frissítés; id: {0}",
                    entity.Id);


                lip.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
                lip.Add(this._dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 1000))));
                lip.Add(this._dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                lip.Add(this._dataProvider.CreateDataParameter("@par_tipus", entity.Tipus));
                lip.Add(_dataProvider.CreateDataParameter("@par_kep", entity.KepBytes, DbType.Binary));
                DataTable dt = this._dataProvider.ReadDataTable("SP_U_TERULET", lip, CommandType.StoredProcedure);
                int error = int.Parse(dt.Rows[0]["ERROR"].ToString());
                retval.Error = error;
                if (error == 0)
                {
                    retval.Message = "Terület frissítése sikeres!";
                    // esemény hozzáadása
                    EsemenyRepository eer = new EsemenyRepository(this._ri);
                    eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.TeruletFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));
                }
                else if (error == 1)
                    retval.Message = "Terület frissítése sikertelen! Ilyen névvel már szerepel terület az adatbázisban!";
                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "TeruletFrissites", "Hiba a terület frissítésekor", lip);
            }
        }

        /// <summary>
        /// Sets d = 1 on the area row instead of removing it. TeruletOsszesLekerdezes then skips
        /// the row, while TeruletLekerdezes still returns it with the deleted state set from the
        /// row.
        /// </summary>
        public EntityDBOperationResponse TeruletTorles(DBTerulet entity)
        {
            List<IDbDataParameter> lip = new List<IDbDataParameter>();
            bool istransaction = false;
            try
            {
                EntityDBOperationResponse retval = new EntityDBOperationResponse();
                retval.Id = entity.Id;
                istransaction = this._dataProvider.IsTransactionOpen;
                if (!istransaction)
                    this._dataProvider.BeginTransaction(true);

                _log.Info("Terület törlése; terület id: {0}", entity.Id);


                lip.Add(this._dataProvider.CreateDataParameter("@par_id", entity.Id));
                // String.Format adds nothing here; the id is bound through @par_id.
                String sql = String.Format("update terulet t1 set t1.d = 1 where t1.id = @par_id");
                this._dataProvider.ExecuteCommand(sql, lip);

                // esemény hozzáadása
                EsemenyRepository eer = new EsemenyRepository(this._ri);
                eer.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.TeruletTorles, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
            
                if (!istransaction)
                    this._dataProvider.Commit();
                return retval;
            }
            catch (Exception e)
            {
                if (!istransaction)
                    this._dataProvider.Rollback();
                throw _exceptionHandling(e, "TeruletTorles", "Hiba a terület törlésekor", lip);
            }
        }

        /// <summary>
        /// Returns active areas (d = 0 and s = 0) keyed by id, read in ascending id order. The kep
        /// column is not selected, so images have to be fetched one at a time through
        /// TeruletKepLekerdezes.
        /// </summary>
        public Classes.ObservableDictionary<int, DBTerulet> TeruletOsszesLekerdezes()
        {
            try
            {
                Classes.ObservableDictionary<int, DBTerulet> retval = new Classes.ObservableDictionary<int, DBTerulet>();
                _log.Info("Területek lekérdezése.");
                string sql = String.Format(
                    "select t1.id, t1.nev, t1.megjegyzes, t1.tipus,  t1.datum_ido" +
                    " from terulet t1 " +
                    " where ((t1.d = 0) and (t1.s = 0)) order by t1.id asc");
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBTerulet de = new DBTerulet(dr);
                    retval.Add(de.Id, de);
                }
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TeruletOsszesLekerdezes", "Hiba a területek lekérdezésekor");
            }
        }

        /// <summary>
        /// Returns areas whose verzio is above the given value, including rows with d = 1, and sets
        /// each object's deleted state from the d column. For example, a caller holding version 7
        /// gets rows with verzio 8 and above, deletions included.
        /// </summary>
        public List<DBTerulet> TeruletLekerdezes(uint verzio)
        {
            try
            {
                List<DBTerulet> retval = new List<DBTerulet>();
                _log.Info("Terület lekérdezése. verzio: {0}", verzio);
                string sql = String.Format(
                    "select t1.id, t1.nev, t1.megjegyzes, t1.tipus,  t1.datum_ido, t1.d" +
                    " from terulet t1 " +
                    " where (t1.verzio > {0}) order by t1.id asc", verzio);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DBTerulet de = new DBTerulet(dr);
                    de.SetIsDeletedFromRow(dr);
                    retval.Add(de);
                }
                return retval;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TeruletLekerdezes", "Hiba a területek lekérdezésekor");
            }
        }

        /// <summary>
        /// Reads the image of one area. A missing row makes dt.Rows[0] throw, and an empty array is
        /// given to GetRowValue as its default value.
        /// </summary>
        public byte[] TeruletKepLekerdezes(DBTerulet entity)
        {
            try
            {
                string sql = String.Format(
                    "select t1.kep " +
                     " from terulet t1 " +
                     " where (t1.id = {0}) "
                     , entity.Id);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                return DataRowValue.GetRowValue(dt.Rows[0], "KEP", new byte[] { });
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TeruletKepLekerdezes", "Hiba a terület képének lekérdezésekor");
            }
        }

        /// <summary>
        /// Finds the area image for a device in three steps: read the first beallitas value for the
        /// device id and setting name, parse it as an area id, then load that area's kep. Any
        /// failing step returns the fallback image: no setting row, an empty value, text that is
        /// not an unsigned number such as "-3" or "abc", not exactly one area row, or a DBNull
        /// image. A value of "12" returns the image of area 12.
        /// </summary>
        public byte[] TeruletKepLekerdezesParkolohelyFigyelohoz(uint eszkozId, string parametername)
        {
            try
            {
                // The fallback image is built before any query, so it is produced on every call,
                // including calls that end up returning a stored image.
                byte[] alternateImage = Classes.ImageProcessing.ConvertBitmapToByteArray(Classes.ImageProcessing.DrawFilledRectangle(500, 500));
                string sql = String.Format(
                    "select first 1 t1.ertek " +
                     " from beallitas t1 " +
                     " where ((t1.eszkoz_id = {0}) and (t1.nev = @par_nev))"
                     , eszkozId);
                List<IDbDataParameter> lip = new List<IDbDataParameter>();
                lip.Add(this._dataProvider.CreateDataParameter("@par_nev", parametername));
                DataTable dtBeallitas = this._dataProvider.ReadDataTable(sql, lip, CommandType.Text);
                // The value is read from the first column as text. A DBNull value turns into an
                // empty string here, which leads to the fallback.
                string beallitasertek = dtBeallitas.Rows.Count > 0 ? dtBeallitas.Rows[0][0].ToString() : null;
                if (String.IsNullOrEmpty(beallitasertek))
                    return alternateImage;
                UInt32 terulet_id = 0;
                if (!UInt32.TryParse(beallitasertek, out terulet_id))
                    return alternateImage;
                sql = String.Format(
                    "select t1.kep from terulet t1 where (t1.id = {0}) "
                     , terulet_id);
                DataTable dt = this._dataProvider.ReadDataTable(sql);
                if (dt.Rows.Count!=1)
                {
                    return alternateImage;
                }
                if (dt.Rows[0]["kep"] is System.DBNull)
                    return alternateImage;
                // At this point exactly one area row with a non-null kep exists, and its value is
                // cast to byte[].
                return (byte[])dt.Rows[0]["kep"];
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TeruletKepLekerdezesParkolohelyFigyelohoz", "Hiba a terület képének lekérdezésekor");
            }
        }
    }
}
