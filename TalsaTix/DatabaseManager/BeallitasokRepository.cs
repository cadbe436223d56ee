/*
 * Keeps per-device settings in the beallitas table and a settings version number in the verzio
 * table. Reading builds the default parameter set for the device type through Parser and overlays
 * stored values by name. Writing sends one parameter at a time to SP_BEALLITAS_SET_2, and batch
 * and group methods group those writes in one transaction unless the caller already has one open
 * on _dataProvider. Group reading merges several devices into one set that carries only shared
 * values, and BeallitasokEszkozIdLekerdezes lists devices with rows above a given version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;


namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Beallitasok repository
    /// </summary>
    public class BeallitasokRepository : ARepository
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ri"></param>
        public BeallitasokRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }

        #region Beállítások verziója

        /// <summary>
        /// Beállítások verziójának lekérdezése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <returns></returns>
        public  ushort BeallitasokVerzioLekerdezes(uint eszkozId)
        {
            try
            {
                // The version is the ertek of this device's verzio row named beallitas. A missing
                // row or empty value reads as 0.
                string strCommand = string.Format("select t1.ertek from verzio t1 where (t1.eszkoz_id = '{0}') and (t1.nev = 'beallitas')", eszkozId);
                string verzio = _dataProvider.ReadOneData(strCommand);
                if (string.IsNullOrEmpty(verzio))
                    return 0;

                // The text is parsed as uint and narrowed to ushort, so in an unchecked context
                // 65537 becomes 1. Negative or non-numeric text throws and is wrapped below.
                return (UInt16)uint.Parse(verzio);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e,  "BeallitasokVerzioLekerdezes", "Hiba a beállítások verzió lekérdezésekor");
            }
        }

        /// <summary>
        /// Beállítás verziójának módosítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="ujertek"></param>
        public void BeallitasokVerzioModositas(uint eszkozId, UInt16 ujertek)
        {
            _log.Debug("BeallitasokVerzioModositas : {0}", ujertek);

            try
            {
                // Only an existing verzio row is changed. If the device has none, the UPDATE
                // matches nothing and no row is created.
                string strCommand = string.Format("UPDATE verzio t1 " +
                                     "SET t1.ertek = {0} " +
                                     "WHERE (t1.eszkoz_id = '{1}') and (t1.nev = 'beallitas')", ujertek, eszkozId);

                _dataProvider.ExecuteCommand(strCommand);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokVerzioModositas", "Hiba a beállítások verzió módosításakor");
            }

        }
        #endregion Beállítások verziója

        #region Beállítás lekérdezés

        /// <summary>
        /// Beállitasok lekérdezése
        /// </summary>
        /// <param name="eszkoz"></param>
        /// <returns></returns>
        public AParameters BeallitasokLekerdezes(DBDevice eszkoz)
        {
            _log.Debug("Beallitasok lekerdezese. EszkozId: {0}", eszkoz.Id);

            try
            {
                // Az eszköz típusához készült default paraméter lista létrehozása 
                AParameters ap = Parser.GetEszkozParameters(eszkoz.EszkozTipus.Id) as AParameters;
                // The as cast gives null both for an unknown type and for a result that is not
                // AParameters. Either case throws and is rethrown through _exceptionHandling.
                if (ap == null)
                    throw new Exception(String.Format("Ismeretlen tipus: {0}",eszkoz.EszkozTipus.Id));

                // Adatbázisból a beállítások kiolvasása
                string sqlCommand = string.Format("select t1.nev, t1.ertek, t1.aktiv " + "from beallitas t1 where t1.eszkoz_id = '{0}'",
                             eszkoz.Id);
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                // Sorok végigolvasása, és a megfelelő helyre bepakolása
                foreach (DataRow dr in dt.Rows)
                {
                    // A failing row is reported and skipped, later rows are still applied, and the
                    // partly filled set is returned.
                    try
                    {
                        // Az adatbázisból kiolvasott név
                        string nevDB = dr["NEV"].ToString();

                        // Megkeressük, hogy az adatbázisból kiolvasott név szerepel-e paraméterek között
                        if (ap.DictParameters.ContainsKey(nevDB))
                        {
                            // Az adatbázisból kiolvasott név szerepel a paraméterek között
                            // az adatbázisból kiolvasott érték bepakolása
                            ap.DictParameters[nevDB].Value = dr["ERTEK"].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        _exceptionHandling(ex, "BeallitasokLekerdezes", "HIBA a paraméter kiolvasásakor az adatbázisból",null);
                    }
                }

                _log.Debug("Beallitasok lekerdezese sikeres");
                return ap;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokLekerdezes", "Hiba a beállítások lekérdezésekor",null);

            }
        }

        #endregion Beállítás lekérdezés

        #region Beállítás módosítása

        /// <summary>
        /// Beallitas modositas
        /// </summary>
        public void BeallitasSet(uint eszkozId, string nev, object ertek, string parameterIndex, bool isEnabled = true)
        {
            // Writes one setting through SP_BEALLITAS_SET_2 inside the caller's transaction, if
            // any. ertek is stored in its string form, and a null ertek throws inside the try so
            // the error report lists the parameters bound so far.
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            try
            {
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_NEV", nev));
                
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", ertek.ToString()));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_PARAMETER_INDEX", parameterIndex));

                // The active flag is sent as the character T or F.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", isEnabled ? 'T' : 'F'));
                _dataProvider.ExecuteStoredProcedure("SP_BEALLITAS_SET_2", parList);
                
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasSet", "Hiba a beállítások módosításakor", parList);
            }
        }

        /// <summary>
        /// Beállítás módosítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="p"></param>
        public void BeallitasSet(uint eszkozId, AParameter p)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            try
            {
                // Every saved parameter is logged, so batch saves produce one log line per
                // parameter.
                _log.Debug("Beállítás mentése. Eszköz: {0}, Név: {1}, Érték: {2}, Aktív: {3}", eszkozId,p.DBName,p.Value,p.IsEnabled);
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_NEV", p.DBName));

                // Unlike the string overload, p.Value is bound directly, without ToString.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", p.Value));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_PARAMETER_INDEX", p.Index));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", p.IsEnabled ? 'T' : 'F'));

                _dataProvider.ExecuteStoredProcedure("SP_BEALLITAS_SET_2", parList);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasSet", "Hiba a beállítások módosításakor", parList);
            }
        }

        /// <summary>
        /// Eszköz beállításainak frissítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="parameters"></param>
        public void BeallitasokSet(uint eszkozId, List<AParameter> parameters)
        {
            _log.Debug("Beállítások mentése.");
            bool isTransactionOpen = false;
            try
            {
                // When this method opens the transaction, all parameters are saved as one unit,
                // and a failing parameter rolls back those already written. Inside a caller's
                // transaction, nothing is committed or rolled back here.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                foreach (AParameter p in parameters)
                {
                    BeallitasSet(eszkozId, p);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "BeallitasSet", "Hiba a beállítások módosításakor");
            }
        }

        /// <summary>
        /// Eszköz beállításainak frissítése az összes paraméter esetén
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="parameters"></param>
        public void BeallitasokSetAll(uint eszkozId, IParameters parameters)
        {
            _log.Debug("Beállítások mentése.");
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // Every entry in DictParameters is saved, not only changed ones. Each value must
                // be an AParameter for the foreach cast to succeed.
                foreach (AParameter p in parameters.DictParameters.Values)
                {
                    BeallitasSet(eszkozId, p);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "BeallitasokSetAll", "Hiba a beállítások módosításakor");
            }
        }

        #endregion

        #region

        /// <summary>
        /// Az eszközcsoport beállításai
        /// Ha egy adott beállítás minden eszköznél ugyanolyan, akkor az
        /// értékét a visszaadott paraméterbe pakoljuk, és felvesszük
        /// az azonos értékű paraméterek közé.
        /// </summary>
        /// <param name="listDI"></param>
        /// <returns></returns>
        public AParameters EszkozCsoportBeallitasokLekerdezes(List<DBDevice> listDI)
        {
            _log.Info("EszkozCsoportBeallitasokLekerdezes");
            // Returns null for an empty list before any transaction is opened. Otherwise, the
            // first device's type decides the template and the set of keys compared.
            if (listDI.Count == 0)
                return null;
            _log.Info("EszkozTipus: {0}", listDI[0].EszkozTipus.Id);
            List<IParameters> listDP = new List<IParameters>();
            AParameters dpAvg = Parser.GetEszkozParameters(listDI[0].EszkozTipus.Id) as AParameters;

            if (dpAvg == null)
                throw new Exception(String.Format("Ismeretlen tipus: {0}", listDI[0].EszkozTipus.Id));
            bool isTransactionOpen = false;

            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                // The per-device reads share one transaction, opened here unless the caller
                // already holds one.
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                foreach (DBDevice di in listDI)
                {
                    AParameters dp = BeallitasokLekerdezes(di);
                    listDP.Add(dp);
                }

                // The first non-empty value per key is the reference, and empty values are
                // skipped. For example, "1", "", "1" agree on "1", while "1", "0" do not. A key
                // empty on every device counts as equal, with the value "".
                foreach (string key in dpAvg.DictParameters.Keys)
                {
                    string irtek = "";
                    bool isEqual = true;

                    foreach (IParameters dp in listDP)
                    {
                        if (irtek == "")
                            irtek = dp[key].Value;

                        else
                        {
                            if (dp[key].Value != "" && dp[key].Value != irtek)
                            {
                                isEqual = false;
                                break;
                            }
                        }
                    }

                    if (isEqual)
                    {
                        // Only keys whose non-empty values all match are overwritten and listed in
                        // ListAzonosErtekuParameterek. The rest keep the type default.
                        dpAvg[key].Value = irtek;
                        dpAvg.ListAzonosErtekuParameterek.Add(dpAvg[key]);
                    }
                }

                if (!isTransactionOpen)
                    _dataProvider.Commit();
                _log.Info("EszkozCsoportBeallitasokLekerdezes vége");
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(e, "EszkozCsoportBeallitasokLekerdezes", "Hiba az eszköz csoport beállítások lekérdezésekor");
            }
            // Reached only after the try completes, because the catch always throws.
            return dpAvg;
        }

        /// <summary>
        /// Az eszközcsoport tagjainak beállításai
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="listDI"></param>
        public void EszkozCsoportBeallitasokSet(List<AParameter> parameters, List<DBDevice> listDI)
        {
            _log.Debug("EszkozCsoportBeallitasok mentése.");
            bool isTransactionOpen = false;

            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // Writes the same parameter list to every device, so 2 devices and 5 parameters
                // make 10 stored procedure calls in one transaction.
                foreach (DBDevice di in listDI)
                {
                    foreach (AParameter p in parameters)
                    {
                        BeallitasSet(di.Id, p);
                    }
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozCsoportBeallitasokSet", "Hiba az eszközcsoport eszközeinek beállításainak módosításakor");
            }
        }

        /// <summary>
        /// beállítás eszköz id-inak lekérdezése
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public List<uint> BeallitasokEszkozIdLekerdezes(uint verzio)
        {
            try
            {
                // Ids of devices having a beallitas row whose version is above verzio, each listed
                // once. An empty result gives an empty list.
                List<uint> ret = new List<uint>();

                // Olyan szűrés a beallitasok táblából, amelyek verziója nagyobb, mint a megadott.
                // Az eredményhalmaz verzió szerint rendezett
                string sqlCommand = string.Format("select t1.eszkoz_id " +
                           "from beallitas t1 " +
                           " where (t1.verzio > {0}) " +
                           "order by t1.verzio asc", verzio);
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                // Az eredményhalmaz feldolgozása
                foreach (DataRow dr in dt.Rows)
                {
                    // uint.Parse throws on a non-numeric or negative id. The Contains check drops
                    // repeat ids, so with rows sorted by version each device appears at its lowest
                    // newer version: (4, v2), (9, v3), (4, v7) give [4, 9].
                    uint id = uint.Parse(dr[0].ToString());
                    if (!ret.Contains(id))
                        ret.Add(id);
                }
                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokEszkozIdLekerdezes", "Hiba a beaállítások eszköz id-jának lekérdezésekor");
            }
        }
        #endregion

    }
}
