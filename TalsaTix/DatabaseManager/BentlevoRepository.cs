/*
 * Reads and maintains the bentlevo table, whose rows join a kartya, a zona, an amount and a time,
 * through the base class's _dataProvider. The version methods return the stored bentlevo version
 * and the rows newer than a given version, either as DBBentlevo objects with the guest attachment
 * filled in or as a raw DataTable. Guest entry, exit and pass-through are handed to stored
 * procedures with the same four parameters. BentlevoTablaEpites rebuilds the table at a new
 * capacity: it reuses BentlevoFoglalt and Bentlevok to read the current state, runs the rebuild
 * procedure, then registers the saved rows again. Each method passes a caught exception to
 * _exceptionHandling and throws what that returns.
 */
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class BentlevoRepository : ARepository
    {
        public BentlevoRepository(IRepositoryInfo ri) : base(ri)
        {
        }

        /// <summary>
        ///     BentlevoVerzioLekerdezes
        /// </summary>
        /// <returns></returns>
        public uint BentlevoVerzioLekerdezes()
        {
            try
            {
                // The version is kept in the verzio table under eszkoz_id 0 and name 'bentlevo';
                // the text has no placeholders, so string.Format returns it unchanged.
                var queryOneData = string.Format("select t1.ertek from verzio t1 where (t1.eszkoz_id = 0) and (t1.nev = 'bentlevo')");
                var ertek = _dataProvider.ReadOneData(queryOneData);
                // A missing row comes back empty and is reported as version 0, so a follow-up
                // BentlevoLekerdezes(0) returns every row whose verzio is above zero.
                if (string.IsNullOrEmpty(ertek))
                    return 0;
                // uint.Parse throws on a negative or non-numeric value, and that exception goes to
                // the catch below.
                return uint.Parse(ertek);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "BentlevoVerzioLekerdezes", "Hiba a bentlevo verzió lekérdezésekor");
            }
        }

        /// <summary>
        ///     BentlevoLekerdezes
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public List<DBBentlevo> BentlevoLekerdezes(uint verzio)
        {
            try
            {
                var list = new List<DBBentlevo>();
                _log.Info("Bentlevők lekérdezése. verzió: {0}", verzio);
                // Only rows with verzio strictly greater than the argument are returned, oldest
                // change first; passing the value from BentlevoVerzioLekerdezes yields only later
                // changes. The inner joins leave out any bentlevo row whose kartya, vendeg or zona
                // row is missing.
                var query =
                    string.Format(
                        "select t1.id, t1.belepesi_azonosito, t1.kartya_id, t1.osszeg, t1.zona_id, t1.datum_ido, " +
                        " t2.szam as kartya_szam, t2.vendeg_id, t3.nev as vendeg_nev, t3.csatolmany, t4.nev as zona_nev " +
                        " from bentlevo t1 " +
                        " inner join kartya t2 on (t1.kartya_id = t2.id)" +
                        " inner join vendeg t3 on (t2.vendeg_id = t3.id)" +
                        " inner join zona   t4 on (t1.zona_id = t4.id)" +
                        " where (t1.verzio > {0}) order by t1.verzio asc",
                        verzio
                        );
                var dt = _dataProvider.ReadDataTable(query);
                foreach (DataRow dataRow in dt.Rows)
                {
                    // The constructor builds the nested Kartya.Vendeg from the row. The attachment
                    // columns are applied to that guest afterwards: first the csatolmany value,
                    // then the image step that is named after it.
                    var dbentity = new DBBentlevo(dataRow);
                    dbentity.Kartya.Vendeg.SetCsatolmanyFromRow(dataRow);
                    dbentity.Kartya.Vendeg.SetCsatolmanyKepFromCsatlomany();
                    list.Add(dbentity);
                }
                return list;
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "BentlevoLekerdezes", "Hiba a bentlevők lekérdezésekor");
            }
        }

        /// <summary>
        ///     BentlevoTablaLekerdezes
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public DataTable BentlevoTablaLekerdezes(uint verzio)
        {
            try
            {
                var list = new List<DBBentlevo>();
                _log.Info("Bentlevők lekérdezése. verzió: {0}", verzio);
                // Same joins as BentlevoLekerdezes, but the filter and the order use
                // verzio_eszkoz. That column is returned under the alias verzio, so readers of the
                // table find the version under the same column name.
                var query =
                    string.Format(
                        "select t1.id, t1.belepesi_azonosito, t1.kartya_id, t1.osszeg, t1.zona_id, t1.datum_ido, t1.verzio_eszkoz as verzio, " +
                        " t2.szam as kartya_szam, t2.vendeg_id, t3.nev as vendeg_nev, t3.csatolmany, t4.nev as zona_nev " +
                        " from bentlevo t1 " +
                        " inner join kartya t2 on (t1.kartya_id = t2.id)" +
                        " inner join vendeg t3 on (t2.vendeg_id = t3.id)" +
                        " inner join zona   t4 on (t1.zona_id = t4.id)" +
                        " where (t1.verzio_eszkoz > {0}) order by t1.verzio_eszkoz asc",
                        verzio
                        );
                // The table goes back as read, with no DBBentlevo objects built and no attachment
                // processing.
                return _dataProvider.ReadDataTable(query);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "BentlevoTablaLekerdezes", "Hiba a bentlevők lekérdezésekor");
            }
        }

        /// <summary>
        ///     BentlevokTablaMeret
        /// </summary>
        /// <returns></returns>
        public int BentlevokTablaMeret()
        {
            try
            {
                // count() yields a number even for an empty table, so int.Parse gets "0" rather
                // than an empty value in that case.
                var queryOneData = string.Format("select count(t1.id) from bentlevo t1");
                var ertek = _dataProvider.ReadOneData(queryOneData);
                return int.Parse(ertek);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "BentlevokTablaMeret", "Hiba a bentlevő tábla méretének lekérdezésekor");
            }
        }

        /// <summary>
        /// VendegBelepes
        /// </summary>
        /// <param name="kartyaId"></param>
        /// <param name="belepesiAzonosito"></param>
        /// <param name="zona"></param>
        /// <param name="dt"></param>
        public void VendegBelepes(int kartyaId, uint belepesiAzonosito, DBZona zona, System.DateTime dt)
        {
            // The list is created outside the try so the catch can pass the parameters added so
            // far to _exceptionHandling.
            var parameters = new List<IDbDataParameter>();
            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@par_kartya_id", kartyaId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameters.Add(_dataProvider.CreateDataParameter("@par_zona_id", zona.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", dt));
                // Only the procedure name differs between the three guest methods. The zona is
                // sent by its Id, so a null zona throws while the parameters are built, and that
                // exception reaches the catch.
                _dataProvider.ExecuteStoredProcedure("vendeg_belepes", parameters, true);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "VendegBelepes", "Hiba a vendég belépés tárolt eljárás hívásakor", parameters);
            }
        }

        /// <summary>
        /// VendegKilepes
        /// </summary>
        /// <param name="kartyaId"></param>
        /// <param name="belepesiAzonosito"></param>
        /// <param name="zona"></param>
        /// <param name="dt"></param>
        public void VendegKilepes(int kartyaId, uint belepesiAzonosito, DBZona zona, System.DateTime dt)
        {
            var parameters = new List<IDbDataParameter>();
            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@par_kartya_id", kartyaId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameters.Add(_dataProvider.CreateDataParameter("@par_zona_id", zona.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", dt));
                // Exit uses the vendeg_kilepes procedure with the same four parameters as entry.
                _dataProvider.ExecuteStoredProcedure("vendeg_kilepes", parameters, true);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "VendegKilepes", "Hiba a vendég kilépés tárolt eljárás hívásakor", parameters);
            }
        }

        /// <summary>
        /// VendegAthaladas
        /// </summary>
        /// <param name="kartyaId"></param>
        /// <param name="belepesiAzonosito"></param>
        /// <param name="zona"></param>
        /// <param name="dt"></param>
        public void VendegAthaladas(int kartyaId, uint belepesiAzonosito, DBZona zona, System.DateTime dt)
        {
            var parameters = new List<IDbDataParameter>();
            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@par_kartya_id", kartyaId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_belepesi_azonosito", belepesiAzonosito));
                parameters.Add(_dataProvider.CreateDataParameter("@par_zona_id", zona.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", dt));
                // Pass-through between zones uses the vendeg_athaladas procedure with the same
                // parameters.
                _dataProvider.ExecuteStoredProcedure("vendeg_athaladas", parameters, true);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "VendegAthaladas", "Hiba a vendég áthaladás tárolt eljárás hívásakor", parameters);
            }
        }

        /// <summary>
        /// BentlevoFoglalt
        /// </summary>
        /// <returns></returns>
        public int BentlevoFoglalt()
        {
            try
            {
                // The count is the FOGLALT column of the first row returned by the
                // BENTLEVO_FOGLALT procedure. An empty result makes Rows[0] throw, and that
                // exception goes to the catch.
                DataTable dataTablename = _dataProvider.ReadDataTable("BENTLEVO_FOGLALT", System.Data.CommandType.StoredProcedure);
                DataRow rowitems = dataTablename.Rows[0];
                return int.Parse(rowitems["FOGLALT"].ToString());
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "BentlevoFoglalt", "Foglalt helyek szamanak lekerdezese sikertelen volt.");
            }
        }

        /// <summary>
        /// Bentlevok
        /// </summary>
        /// <returns></returns>
        public DataTable Bentlevok()
        {
            try
            {
                // Every column of every row is read, with no joins. BentlevoTablaEpites uses this
                // as its snapshot of the rows to register again.
                var query = "select t1.* from bentlevo t1";
                return _dataProvider.ReadDataTable(query);
            }
            catch (System.Exception exception)
            {
                throw _exceptionHandling(exception, "Bentlevok", "Bentlévők lekerdezese sikertelen volt.");
            }
        }

        /// <summary>
        ///     BentlevoTablaEpites
        /// </summary>
        /// <param name="kapacitas"></param>
        public void BentlevoTablaEpites(uint kapacitas)
        {
            // Records whether the caller already had a transaction open. Only when it did not does
            // this method begin, commit or roll back, so a call made inside an outer transaction
            // leaves the outer transaction to its owner.
            bool startTransaction = false;
            try
            {
                startTransaction = _dataProvider.IsTransactionOpen;
                if (!startTransaction)
                    _dataProvider.BeginTransaction(true);
                // The capacity check runs before anything is changed. For example, 120 occupied
                // places with kapacitas 100 stops here and the rebuild procedure never runs.
                var count = BentlevoFoglalt();
                if (count > kapacitas)
                    throw new System.Exception(
                        "Az újraepites nem lehetseges, ha a bent levő vendégek száma nagyobb mint a kapacitás.");
                // db holds the slots left and is decremented for each row registered again.
                var db = (int)kapacitas;
                // The snapshot is read before vendeg_tabla_uj runs, so the loop works from the
                // rows as they were before the rebuild procedure.
                var dt = Bentlevok();
                _dataProvider.ExecuteStoredProcedure("vendeg_tabla_uj",
                    new IDbDataParameter[]
                    {
                _dataProvider.CreateDataParameter("@kapacitas", kapacitas)
                    });
                foreach (DataRow dataRow in dt.Rows)
                {
                    // Rows whose osszeg equals 0xffffffff are not registered again and do not use
                    // up a slot. The cast requires the column to hold a boxed long; any other type
                    // throws InvalidCastException, which goes to the catch.
                    if ((long)dataRow["osszeg"] == 0xffffffff)
                        // Do nothing.
                        continue;
                    _dataProvider.ExecuteStoredProcedure("BENTLEVO_REGISZTRACIO",
                        new IDbDataParameter[]
                        {
                            _dataProvider.CreateDataParameter("@belepesi_azonosito", dataRow["belepesi_azonosito"]),
                            _dataProvider.CreateDataParameter("@kartya_id", dataRow["kartya_id"]),
                            _dataProvider.CreateDataParameter("@osszeg", dataRow["osszeg"]),
                            _dataProvider.CreateDataParameter("@zona_id", dataRow["zona_id"]),
                            _dataProvider.CreateDataParameter("@datum_ido", dataRow["datum_ido"])
                        });
                    // This is a second guard during the loop. With kapacitas 2 and three rows to
                    // register, db goes 1, 0, -1, and the throw after the third registration leads
                    // to a rollback if this method opened the transaction.
                    --db;
                    if (db < 0)
                        throw new System.Exception(
                            "Az újraepites nem lehetseges, ha a bent levő vendégek száma nagyobb mint a kapacitás.");
                }
                // An event of type BentlevoKapacitasFrissites records the new capacity as text; it
                // is written before the commit.
                var esemenyRepository = new EsemenyRepository(_ri);
                esemenyRepository.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.BentlevoKapacitasFrissites, "Bentlévő tábla kapacitásának frissítése", 0, kapacitas.ToString()));

                if (!startTransaction)
                    _dataProvider.Commit();
            }
            catch (System.Exception exception)
            {
                // The method rolls back only a transaction it opened itself; otherwise the
                // exception is passed on and the outer owner decides.
                if (!startTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(exception, "BentlevoTablaEpites", "Hiba a Bentlevo tábla ujraépítésekor");
            }
        }
    }
}
