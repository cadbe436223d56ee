/*
 * Reads and writes per-device PC settings stored as name/value rows in beallitas_pc, plus per-user
 * notification settings. Reads start from the default parameter set Parser builds for the device
 * type and overwrite values of names found in the database, so absent names keep defaults and
 * unknown names are ignored. Writes call stored procedures one parameter at a time; batch and
 * group methods wrap them in one transaction unless the caller already has one open on
 * _dataProvider. Group reads merge several devices' sets, keeping a value only where the devices
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Beallitasok repository
    /// </summary>
    public class BeallitasokPCRepository : ARepository
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ri"></param>
        public BeallitasokPCRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }

        #region PC Beállítások lekérdezése

        /// <summary>
        /// Eszköz PC beállításainak lekérdezése
        /// </summary>
        /// <param name="eszkoz"></param>
        /// <returns></returns>
        public ParametersPC BeallitasokPCLekerdezes(DBDevice eszkoz)
        {
            _log.Debug("Beallitasok PC lekerdezese.");

            try
            {

                // Az eszköz típusához készült default paraméter lista létrehozása 
                ParametersPC ap = Parser.GetEszkozParametersPC(eszkoz.EszkozTipus.Id);
                // An unknown device type yields no template. The exception thrown here is caught
                // below and rethrown through _exceptionHandling.
                if (ap == null)
                    throw new Exception(String.Format("Ismeretlen tipus: {0}",eszkoz.EszkozTipus.Id));

                // Adatbázisból a beállítások kiolvasása
                string sqlCommand = string.Format("select t1.nev, t1.ertek, t1.aktiv " + "from beallitas_pc t1 where t1.eszkoz_id = '{0}'",
                             eszkoz.Id);
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);


                // Sorok végigolvasása, és a megfelelő helyre bepakolása
                foreach (DataRow dr in dt.Rows)
                {
                    // A failing row is reported to _exceptionHandling, but the result is not
                    // thrown. That row is skipped and the remaining rows are still applied to the
                    // returned set.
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
                        _exceptionHandling(ex, "BeallitasokPCLekerdezes", "HIBA a pc paraméter kiolvasásakor az adatbázisból",null);
                    }
                }

                _log.Debug("Beallitasok PC lekerdezese sikeres.");
                return ap;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokPCLekerdezes", "Hiba a pc beállítások lekérdezésekor",null);
            }
        }

        /// <summary>
        /// Returns the stored value of one named PC setting for the device, read directly from
        /// beallitas_pc without building the type's default set.
        /// </summary>
        public string BeallitasokPCLekerdezes(DBDevice eszkoz,string nev)
        {
            _log.Debug("Beallitasok PC lekerdezese.");

            try
            {
                // Stays empty unless exactly one row matches. A null name is searched as an empty
                // string, and single quotes in the name are doubled, so a name such as O'x is
                // compared literally in the SQL text.
                string ret = "";

                // Adatbázisból a beállítások kiolvasása
                string sqlCommand = string.Format("select t1.nev, t1.ertek, t1.aktiv " + "from beallitas_pc t1 where t1.eszkoz_id = '{0}' and t1.nev = '{1}'",
                             eszkoz.Id, (nev ?? "").Replace("'", "''"));
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                // Two or more rows with the same name count as no match, and the method returns
                // the empty string rather than either value.
                if (dt.Rows.Count == 1)
                {
                    try
                    {
                        DataRow dr = dt.Rows[0];
                        ret = dr["ERTEK"].ToString();
                    }
                    catch (Exception ex)
                    {
                        // A failure reading the single row is only reported, and the method still
                        // returns the empty string.
                        _exceptionHandling(ex, "BeallitasokPCLekerdezes", "HIBA a pc paraméter kiolvasásakor az adatbázisból",null);
                    }
                }

                _log.Debug("Beallitasok PC lekerdezese sikeres.");
                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokPCLekerdezes", "Hiba a pc beállítások lekérdezésekor",null);
            }
        }

        #endregion PC Beállítások lekérdezése


        #region PC Beállítás módosítása

        /// <summary>
        /// pc beállítás módosítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="nev"></param>
        /// <param name="ertek"></param>
        /// <param name="parameterIndex"></param>
        /// <param name="isEnabled"></param>
        public void BeallitasPCSet(uint eszkozId, string nev, object ertek, string parameterIndex, bool isEnabled = true)
        {
            // Writes one setting through SP_BEALLITAS_PC_SET_2 without opening a transaction, so
            // it runs inside whatever transaction the caller holds. The list sits outside the try
            // so the bound values appear in the error report.
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            try
            {
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_NEV", nev));
                
                // ertek is stored in its string form, so the integer 15 is sent as "15". A null
                // ertek throws here and is wrapped by _exceptionHandling.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", ertek.ToString()));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_PARAMETER_INDEX", parameterIndex));

                // The active flag is sent as the character T or F.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", isEnabled ? 'T' : 'F'));
                _dataProvider.ExecuteStoredProcedure("SP_BEALLITAS_PC_SET_2", parList);
                
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasPCSet", "Hiba a pc beállítások módosításakor", parList);
            }
        }

        /// <summary>
        /// Pc beállítás módosítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="p"></param>
        public void BeallitasPCSet(uint eszkozId, AParameter p)
        {
            // Same write as the overload above, with the name taken from p.DBName, the value from
            // p.Value as a string, the index from p.Index and the flag from p.IsEnabled.
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            try
            {
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_NEV", p.DBName));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_ERTEK", p.Value.ToString()));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_PARAMETER_INDEX", p.Index));

                parList.Add(_dataProvider.CreateDataParameter("@PAR_AKTIV", p.IsEnabled ? 'T' : 'F'));
                _dataProvider.ExecuteStoredProcedure("SP_BEALLITAS_PC_SET_2", parList);

            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasPCSet", "Hiba a pc beállítások módosításakor", parList);
            }
        }

        /// <summary>
        /// Eszköz pc beállításainak frissítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="parameters"></param>
        public void BeallitasokPCSet(uint eszkozId, List<AParameter> parameters)
        {
            _log.Debug("PC Beállítások mentése. eszközId: {0}", eszkozId);
            bool isTransactionOpen = false;
            try
            {
                // All writes share one transaction. When this method opened it, a failure in any
                // parameter rolls back those already written. An empty list opens and commits an
                // empty transaction.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                foreach (AParameter p in parameters)
                {
                    BeallitasPCSet(eszkozId, p);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                // The exception arriving here was already wrapped by the inner BeallitasPCSet. It
                // passes through _exceptionHandling again under this method's name.
                throw _exceptionHandling(e, "BeallitasokPCSet", "Hiba a pc beállítások módosításakor");
            }
        }
        /// <summary>
        /// Eszköz pc beállításainak frissítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="parameters"></param>
        public void BeallitasokPCSetAll(uint eszkozId, ParametersPC parameters)
        {
            _log.Debug("Összes PC Beállítások mentése. eszközId: {0}", eszkozId);
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // Every parameter in the set is written, not only changed ones, so a set of N
                // parameters makes N stored procedure calls.
                foreach (AParameter p in parameters.DictParameters.Values)
                {
                    BeallitasPCSet(eszkozId, p);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "BeallitasokPCSetAll", "Hiba a pc beállítások módosításakor");
            }
        }
        #endregion PC Beállítás módosítása

        #region Eszközcsoport tagjainak beállításai

        /// <summary>
        /// Az eszközcsoport beállításai
        /// Ha egy adott beállítás minden eszköznél ugyanolyan, akkor az
        /// értékét a visszaadott paraméterbe pakoljuk, és felvesszük
        /// az azonos értékű paraméterek közé.
        /// </summary>
        /// <param name="listDI"></param>
        /// <returns></returns>
        public ParametersPC EszkozCsoportBeallitasokPCLekerdezes(List<DBDevice> listDI)
        {
            _log.Debug("EszkozCsoportBeallitasokPCLekerdezes.");
            // An empty device list returns null before any transaction is touched.
            if (listDI.Count == 0)
                return null;

            List<ParametersPC> listDP = new List<ParametersPC>();
            // The merged result starts from the default set of the first device's type. Each of
            // its keys is then looked up in every device's set through dp[key].
            ParametersPC dpAvg = Parser.GetEszkozParametersPC(listDI[0].EszkozTipus.Id);

            if (dpAvg == null)
                throw new Exception(String.Format("Ismeretlen tipus: {0}",listDI[0].EszkozTipus.Id));

            bool isTransactionOpen = false;

            try
            {
                // The per-device reads run inside one transaction, opened here unless the caller
                // already holds one.
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                foreach (DBDevice di in listDI)
                {
                    ParametersPC dp = BeallitasokPCLekerdezes(di);
                    listDP.Add(dp);
                }

                // For each key, the first non-empty value becomes irtek, and later empty values
                // are ignored. For example, "", "5", "", "5" give irtek "5" with isEqual true,
                // while "5", "7" stop at "7" with isEqual false. If every device has "", the key
                // still counts as equal, with the value "".
                foreach (string key in dpAvg.DictParameters.Keys)
                {
                    string irtek = "";
                    bool isEqual = true;

                    foreach (ParametersPC dp in listDP)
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
                        // Agreeing keys get the common value and are listed in
                        // ListAzonosErtekuParameterek. Disagreeing keys keep the template default
                        // and are not listed.
                        dpAvg[key].Value = irtek;
                        dpAvg.ListAzonosErtekuParameterek.Add(dpAvg[key]);
                    }
                }

                if (!isTransactionOpen)
                    _dataProvider.Commit();

                _log.Debug("EszkozCsoportBeallitasokPCLekerdezes sikeres.");
            
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();

                throw _exceptionHandling(e, "EszkozCsoportBeallitasokPCLekerdezes", "Hiba az eszköz csoport pc beállítások lekérdezésekor");
            }
            // Reached only when the try completed, because the catch always throws.
            return dpAvg;
        }

        /// <summary>
        /// Az eszközcsoport tagjainak mentése
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="listDI"></param>
        public void EszkozCsoportBeallitasokPCSet(List<AParameter> parameters, List<DBDevice> listDI)
        {
            _log.Debug("EszkozCsoportBeallitasokPC mentése.");
            bool isTransactionOpen = false;

            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // Each parameter is written to each device, so 3 devices and 4 parameters make 12
                // stored procedure calls. When this method owns the transaction, they are
                // committed or rolled back together.
                foreach (DBDevice di in listDI)
                {
                    foreach (AParameter p in parameters)
                    {
                        BeallitasPCSet(di.Id,p);
                    }
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "EszkozCsoportBeallitasokPCSet", "Hiba az eszközcsoport eszközeinek pc beállításainak módosításakor");
            }
        }

        /// <summary>
        /// pc beállítás eszköz id-inak lekérdezése
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public List<uint> BeallitasokPCEszkozIdLekerdezes(uint verzio)
        {
            try
            {
                // Collects ids of devices having a beallitas_pc row whose version is above verzio.
                // An empty result gives an empty list.
                List<uint> ret = new List<uint>();

                // Olyan szűrés a beallitasok táblából, amelyek verziója nagyobb, mint a megadott.
                // Az eredményhalmaz verzió szerint rendezett
                string sqlCommand = string.Format("select t1.eszkoz_id " +
                           "from beallitas_pc t1 " +
                           " where (t1.verzio > {0}) " +
                           "order by t1.verzio asc", verzio);
                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);

                // Az eredményhalmaz feldolgozása
                foreach (DataRow dr in dt.Rows)
                {
                    // A non-numeric or negative eszkoz_id makes uint.Parse throw, and the error is
                    // wrapped below.
                    uint id = uint.Parse(dr[0].ToString());
                    // Rows arrive sorted by version ascending, and an id is added only on its
                    // first appearance. Each device therefore appears once, at its lowest
                    // qualifying version: rows (3, v5), (7, v6), (3, v8) give [3, 7].
                    if (!ret.Contains(id))
                        ret.Add(id);
                }
                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "BeallitasokPCEszkozIdLekerdezes", "Hiba a pc beaállítások eszköz id-jának lekérdezésekor");
            }
        }

        #endregion Eszközcsoport tagjainak beállításai

        #region Értesítések

        /// <summary>
        /// Eszköz és felhasználóhoz tartozó értesítések lekérdezése
        /// </summary>
        /// <param name="eszkoz"></param>
        /// <param name="felhasznalo"></param>
        /// <returns></returns>
        public ObservableDictionary<int, DBEszkozFelhasznaloErtesites> FelhasznaloEszkozErtesitesLekerdezes(DBDevice eszkoz, DBFelhasznalo felhasznalo)
        {
            try
            {
                ObservableDictionary<int, DBEszkozFelhasznaloErtesites> retList = new ObservableDictionary<int, DBEszkozFelhasznaloErtesites>();

                _log.Debug("Eszköz - Felhasználó értesítések lekérdezése, eszközId: {0}, felhasznaloId: {1}", eszkoz.Id, felhasznalo.Id);
                // The subquery selects device-user link rows with d = 0 for this device and user.
                // Every notification row attached to one of them is returned.
                string sqlCommand = string.Format(
                    "select t1.id, " + 
                    "t1.rel_eszkoz_felhasznalo_id, " +
                    "t1.ertesites_tipus, " +
                    "t1.sms, " +
                    "t1.email  " +
                    "from eszkoz_felh_ert t1 " +
                    " where (t1.rel_eszkoz_felhasznalo_id IN" +
                    " ( select t2.id " +
                    "from rel_eszkoz_felhasznalo t2 " +
                    "where (t2.eszkoz_id = {0} " +
                    "and t2.felhasznalo_id = {1} " +
                    "and t2.d = 0) ))", eszkoz.Id, felhasznalo.Id);

                DataTable dt = _dataProvider.ReadDataTable(sqlCommand);


                foreach (DataRow dr in dt.Rows)
                {
                    DBEszkozFelhasznaloErtesites erTmp = new DBEszkozFelhasznaloErtesites(dr);
                    // Rows are keyed by ErtesitesTipus, so the result holds one entry per
                    // notification type. What a second row of the same type does depends on
                    // ObservableDictionary.Add.
                    retList.Add(erTmp.ErtesitesTipus, erTmp);
                }
                return retList;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "FelhasznaloEszkozErtesitesLekerdezes", "Hiba az eszköz és felhasználóhoz tartozó értesítések lekérdezésekor");
            }
        }

        /// <summary>
        /// Értesítések módosítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="felhasznaloId"></param>
        /// <param name="efe"></param>
        public void ErtesitesBeallitasSet(uint eszkozId, int felhasznaloId, DBEszkozFelhasznaloErtesites efe)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            try
            {
                // Sets the SMS and email flags of one notification type through
                // SP_U_ESZKOZ_FELH_ERT. The target is identified by device and user ids rather
                // than by the link row id, and no transaction is opened here.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ESZKOZ_ID", eszkozId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_FELHASZNALO_ID", felhasznaloId));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_ERTESITES_TIPUS", efe.ErtesitesTipus));
                // Both flags are sent as the character T or F.
                parList.Add(_dataProvider.CreateDataParameter("@PAR_SMS", efe.IsSMS ? 'T' : 'F'));
                parList.Add(_dataProvider.CreateDataParameter("@PAR_EMAIL", efe.IsEmail ? 'T' : 'F'));
                _dataProvider.ExecuteStoredProcedure("SP_U_ESZKOZ_FELH_ERT", parList);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "ErtesitesBeallitasSet", "Hiba az értesítések módosításakor", parList);
            }
        }

        /// <summary>
        /// Writes each notification entry held in p one by one. Errors come already wrapped from
        /// the single-entry overload, and no transaction is opened, so the caller's transaction
        /// decides what persists.
        /// </summary>
        public void ErtesitesBeallitasSet(uint eszkozId, int felhasznaloId, ParameterErtesites p)
        {
            foreach (DBEszkozFelhasznaloErtesites efe in p.DictEszkozFelhasznaloErtesites.Values)
            {
                ErtesitesBeallitasSet(eszkozId, felhasznaloId, efe);
            }
        }


        /// <summary>
        /// Értesítés beállítások módosítása
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="felhasznaloId"></param>
        /// <param name="parameters"></param>
        public void ErtesitesBeallitasokSet(uint eszkozId, int felhasznaloId, List<AParameter> parameters)
        {
            _log.Debug("Értesítés Beállítások mentése. eszközId: {0}, felhasznalóId: {1}", eszkozId, felhasznaloId);
            bool isTransactionOpen = false;
            try
            {
                isTransactionOpen = _dataProvider.IsTransactionOpen;
                if (!isTransactionOpen)
                    _dataProvider.BeginTransaction(true);

                // The foreach casts each AParameter to ParameterErtesites. Any other parameter
                // type throws InvalidCastException, which rolls back an owned transaction.
                foreach (ParameterErtesites p in parameters)
                {
                    ErtesitesBeallitasSet(eszkozId, felhasznaloId, p);
                }
                if (!isTransactionOpen)
                    _dataProvider.Commit();
            }
            catch (Exception e)
            {
                if (!isTransactionOpen)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "ErtesitesBeallitasokSet", "Hiba a értesítések módosításakor");
            }
        }
        #endregion Értesítések

    }
}
