/*
 * Records device notifications and reads, marks and updates the per-user rows that the
 * felhasznalo_ertesites table links to them. New notifications go to the stored procedure
 * sp_i_ertesites. Every reader joins ertesites with felhasznalo_ertesites, eszkoz and felhasznalo,
 * except ErtesitesLekerdezesVerzio, which joins only eszkoz, and turns each DataRow into a
 * DBErtesites. The two pending-delivery queries select per-user rows whose email_allapot or
 * sms_allapot holds the KuldeniKell code. ErtesitesEmailAllapot and ErtesitesSMSAllapot then write
 * a new state for one row by its FelhasznaloErtesitesId. Apart from the constructor, each method
 * catches any exception and throws whatever _exceptionHandling returns for it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using System.Diagnostics;
using TalsaTix.Classes;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Holds no state of its own; it works only through the inherited _dataProvider, _log and
    /// _exceptionHandling members.
    /// </summary>
    public class ErtesitesRepository: ARepository
    {
        public ErtesitesRepository(IRepositoryInfo ri)
            : base(ri)
        {

        }
        /// <summary>
        /// Hands one notification to sp_i_ertesites with every value bound as a parameter. Besides
        /// the device, type, time and texts, the procedure also gets the byte codes of the
        /// NincsKuldve and KuldeniKell email states. It also gets the two values that
        /// ParametersPC.DictParametersPC holds under KULDOTT_SMS_DARAB and KULDOTT_SMS_HATAR; what
        /// is done with them is decided inside the procedure.
        /// </summary>
        public void ErtesitesRegisztracio(uint eszkozId, int tipus, DateTime dt, string uzenet, string smsUzenet = "")
        {
            // Declared outside the try so the catch can hand the parameters built so far to
            // _exceptionHandling.
            List<IDbDataParameter> listIDPs = new List<IDbDataParameter>();
            try
            {
                // A null or empty SMS text falls back to the full message, so a call with
                // smsUzenet = "" sends uzenet in both text parameters.
                if (string.IsNullOrEmpty(smsUzenet))
                    smsUzenet = uzenet;
                _log.Info("Értesítés Regisztracio;  eszkoz_id: {0}, tipus:{1}", eszkozId, tipus);
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_tipus", tipus));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_uzenet", uzenet));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_sms_uzenet", smsUzenet));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_ertesites_datum_ido", dt));

                // The enum members are cast to byte, the same form in which email_allapot and
                // sms_allapot are compared in the pending queries below.
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_ert_all_nincs_kuldve", (byte)DBErtesitesEmailAllapot.NincsKuldve));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_ert_all_kuldeni_kell", (byte)DBErtesitesEmailAllapot.KuldeniKell));

                listIDPs.Add(_dataProvider.CreateDataParameter("@par_kuldott_sms_darab_nev", ParametersPC.DictParametersPC[ParameterNamePC.KULDOTT_SMS_DARAB]));
                listIDPs.Add(_dataProvider.CreateDataParameter("@par_kuldott_sms_hatar_nev", ParametersPC.DictParametersPC[ParameterNamePC.KULDOTT_SMS_HATAR]));
                _dataProvider.ExecuteStoredProcedure("sp_i_ertesites", listIDPs);

            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesRegisztracio", "Hiba az értesítés regisztrációjakor", listIDPs);
            }
        }

        /// <summary>
        /// Returns the user's visible notifications: only rows with d = 0 in both ertesites and
        /// felhasznalo_ertesites, newest datum_ido first, cut to 100 rows by first 100. The
        /// dictionary is keyed by FelhasznaloErtesitesId, the felhasznalo_ertesites row id, so each
        /// per-user row gives one entry.
        /// </summary>
        public ObservableDictionary<int, DBErtesites> ErtesitesLekerdezes(int felhasznaloId)
        {
            try
            {
                ObservableDictionary<int, DBErtesites> dict = new ObservableDictionary<int, DBErtesites>();

                string query = string.Format(
                    "select first 100 t1.id, t1.eszkoz_id, t2.felhasznalo_id, t3.nev as eszkoz_nev, t4.nev as felhasznalo_nev, "
                    + " t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido "
                    + " from ertesites t1 "
                    + " inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) "
                    + " inner join eszkoz t3 on (t1.eszkoz_id = t3.id) "
                    + " inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) "
                    + " where ((t1.d = 0) and (t2.d = 0) and (t2.felhasznalo_id = {0})) order by t1.datum_ido desc", felhasznaloId);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    // true is passed wherever the query selects the felhasznalo_ertesites columns;
                    // ErtesitesLekerdezesVerzio, which selects none of them, passes false.
                    DBErtesites de = new DBErtesites(dr, true);
                    dict.Add(de.FelhasznaloErtesitesId, de);
                }
                return dict;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesLekerdezes", "Hiba az értesítések lekérdezésekor", null);
            }
        }
        /// <summary>
        /// Returns ertesites rows whose verzio is above the given value, newest first, with no row
        /// limit and no d filter. Rows with d set therefore come back too, and t1.d is selected
        /// with them. With verzio = 0, every row whose verzio is greater than 0 is returned.
        /// </summary>
        public List<DBErtesites> ErtesitesLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBErtesites> list = new List<DBErtesites>();

                string query = string.Format(
                    "select t1.id, t1.eszkoz_id, t2.nev as eszkoz_nev, "
                    + " t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t1.d "
                    + " from ertesites t1 "
                    + " inner join eszkoz t2 on (t1.eszkoz_id = t2.id) "
                    + " where (t1.verzio > {0}) order by t1.datum_ido desc", verzio);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBErtesites de = new DBErtesites(dr, false);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesLekerdezesVerzio", "Hiba az értesítések lekérdezésekor", null);
            }
        }
        /// <summary>
        /// Like ErtesitesLekerdezesVerzio, but for per-user rows. It filters on
        /// felhasznalo_ertesites.verzio, orders by datum_ido ascending, applies no d filter and
        /// selects that table's d as felhasznalo_ertesites_d.
        /// </summary>
        public List<DBErtesites> FelhasznaloErtesitesLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBErtesites> list = new List<DBErtesites>();

                string query = string.Format(
                    "select t1.id, t1.eszkoz_id, t2.felhasznalo_id, t3.nev as eszkoz_nev, t4.nev as felhasznalo_nev, "
                    + " t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido, t2.d as felhasznalo_ertesites_d "
                    + " from ertesites t1 "
                    + " inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) "
                    + " inner join eszkoz t3 on (t1.eszkoz_id = t3.id) "
                    + " inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) "
                    + " where (t2.verzio > {0}) order by t1.datum_ido", verzio);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBErtesites de = new DBErtesites(dr, true);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FelhasznaloErtesitesLekerdezesVerzio", "Hiba a felhasználóhoz tartozó értesítések lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Stamps olvasva_datum_ido with the server time from DateTimeServer.Instance.DTNow. The
        /// row must match both its id and felhasznaloId, so an id belonging to another user updates
        /// nothing.
        /// </summary>
        public void ErtesitesOlvasva(int entityId, int felhasznaloId)
        {
            try
            {
                _log.Info("Értesítés olvasottnak jelölése;  értesítés Id: {0}, felhasználó id: {1}", entityId, felhasznaloId);


                // The DateTime is written into the SQL text by string.Format, so its literal
                // follows the current culture's default DateTime format.
                string query = string.Format(
                        " update felhasznalo_ertesites t1 "
                        + " set t1.olvasva_datum_ido = '{0}' where t1.id = {1} and t1.felhasznalo_id = {2}",
                    DateTimeServer.Instance.DTNow, entityId, felhasznaloId);
                _dataProvider.ExecuteCommand(query, true);

            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesOlvasva", "Hiba az értesítés olvasottnak jelölésekor", null);
            }
        }
        /// <summary>
        /// Sets d = 1 on one per-user row, matched on both id and user. ErtesitesLekerdezes and the
        /// two pending queries skip such rows, while the ertesites row itself is left untouched.
        /// </summary>
        public void FelhasznaloErtesitesTorlese(int entityId, int felhasznaloId)
        {
            try
            {
                _log.Info("Értesítés törlése;  értesítés Id: {0} , felhasználó id: {1}", entityId, felhasznaloId);

                string query = string.Format(
                    " update felhasznalo_ertesites t1 set t1.d = 1 "
                    + " where t1.id = {0} and t1.felhasznalo_id = {1}",
                    entityId, felhasznaloId);
                _dataProvider.ExecuteCommand(query, true);

            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FelhasznaloErtesitesTorlese", "Hiba a felhasználóhoz tartozó értesítés törlésekor", null);
            }
        }
        /// <summary>
        /// Sets d = 1 on every felhasznalo_ertesites row of the user, read or unread.
        /// </summary>
        public void FelhasznaloOsszesErtesitesTorlese(int felhasznaloId)
        {
            try
            {
                _log.Info("Összes értesítés törlése;  felhasznaloId: {0}", felhasznaloId);

                string query = string.Format(
                    " update felhasznalo_ertesites t1 set t1.d = 1 "
                    + " where t1.felhasznalo_id = {0}",
                    felhasznaloId);
                _dataProvider.ExecuteCommand(query, true);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FelhasznaloOsszesErtesitesTorlese", "Hiba a felhsaználóhoz tartozó összes értesítés törlésekor", null);
            }
        }
        /// <summary>
        /// Same as FelhasznaloOsszesErtesitesTorlese, but only rows whose olvasva_datum_ido is set,
        /// as ErtesitesOlvasva does, are marked; unread rows stay visible.
        /// </summary>
        public void OlvasottErtesitesTorleseFelhasznalo(int felhasznaloId)
        {
            try
            {
                _log.Info("Összes olvasott értesítés törlése;  felhasznaloId: {0}", felhasznaloId);

                string query = string.Format(
                    " update felhasznalo_ertesites t1 set t1.d = 1 "
                    + " where t1.felhasznalo_id = {0} and t1.olvasva_datum_ido is not null",
                    felhasznaloId);
                _dataProvider.ExecuteCommand(query, true);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "OlvasottErtesitesTorleseFelhasznalo", "Hiba a felhsaználóhoz tartozó összes olvasott értesítés törlésekor", null);
            }
        }

        /// <summary>
        /// Lists per-user rows waiting for email. It requires d = 0 on the notification, the
        /// per-user row and the user, and email_allapot equal to the KuldeniKell code. Unlike the
        /// SMS query, it has no row limit.
        /// </summary>
        public List<DBErtesites> ErtesitesNincsEmailKuldveLekerdezes()
        {
            try
            {
                List<DBErtesites> list = new List<DBErtesites>();

                string query = string.Format(" select t1.id, t1.eszkoz_id, t3.nev as eszkoz_nev, t2.felhasznalo_id, t4.nev as felhasznalo_nev, t4.email, "
                                + " t1.tipus, t1.uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido "
                        + " from ertesites t1 "
                        + " inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) "
                        + " inner join eszkoz t3 on (t1.eszkoz_id = t3.id) "
                        + " inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) where (t1.d = 0) and (t2.d = 0) and (t4.d = 0) and (t2.email_allapot = {0})", (byte)DBErtesitesEmailAllapot.KuldeniKell);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBErtesites de = new DBErtesites(dr, true);
                    // The email column, selected only by this query, is copied in by a separate
                    // setter after the shared constructor.
                    de.SetFelhasznaloEmailFromRow(dr);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesNincsEmailKuldveLekerdezes", "Hiba az értesítések lekérdezésekor, melyekre nem küldtünk emailt", null);
            }
        }

        /// <summary>
        /// Lists at most 10 per-user rows waiting for SMS, using the same d filters as the email
        /// query and sms_allapot equal to the KuldeniKell code. With no order by, which 10 come
        /// back is left to the database. It selects sms_uzenet instead of uzenet, plus telefonszam
        /// and both verzio columns.
        /// </summary>
        public List<DBErtesites> ErtesitesNincsSMSKuldveLekerdezes()
        {
            try
            {
                List<DBErtesites> list = new List<DBErtesites>();

                string query = string.Format(" select first 10 t1.id, t1.eszkoz_id, t3.nev as eszkoz_nev, t2.felhasznalo_id, t4.nev as felhasznalo_nev, t4.telefonszam, "
                    + " t1.tipus, t1.sms_uzenet, t1.ertesites_datum_ido, t1.datum_ido, t2.id as felhasznalo_ertesites_id, t2.email_allapot, t2.email_datum_ido, t2.sms_allapot, t2.sms_datum_ido, t2.olvasva_datum_ido, t1.verzio, t2.verzio as felhasznalo_ertesites_verzio "
                        + " from ertesites t1 "
                        + " inner join felhasznalo_ertesites t2 on (t1.id = t2.ertesites_id) "
                        + " inner join eszkoz t3 on (t1.eszkoz_id = t3.id) "
                        + " inner join felhasznalo t4 on (t2.felhasznalo_id = t4.id) where (t1.d = 0) and (t2.d = 0) and (t4.d = 0) and (t2.sms_allapot = {0})", (byte)DBErtesitesEmailAllapot.KuldeniKell);

                DataTable dt = _dataProvider.ReadDataTable(query);

                foreach (DataRow dr in dt.Rows)
                {
                    DBErtesites de = new DBErtesites(dr, true);
                    // These setters fill telefonszam, sms_uzenet and the two verzio values, the
                    // columns that only this query selects.
                    de.SetFelhasznaloTelefonszamFromRow(dr);
                    de.SetSMSUzenetFromRow(dr);
                    de.SetVerzioFromRow(dr);
                    de.SetFelhasznaloErtesitesVerzioFromRow(dr);
                    list.Add(de);
                }
                return list;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesNincsSMSKuldveLekerdezes", "Hiba az értesítések lekérdezésekor, melyekre nem küldtünk smst", null);
            }
        }

        /// <summary>
        /// Writes a new email state and its time for one per-user row, matched only by
        /// FelhasznaloErtesitesId. NincsKuldve and KuldeniKell store DateTime.MinValue as the time,
        /// and any other state stores the current server time. Setting a row back to KuldeniKell
        /// therefore also resets its email_datum_ido.
        /// </summary>
        public void ErtesitesEmailAllapot(DBErtesites entity, DBErtesitesEmailAllapot allapot)
        {
            try
            {
                DateTime dt = DateTimeServer.Instance.DTNow;
                if ((allapot == DBErtesitesEmailAllapot.NincsKuldve) || (allapot == DBErtesitesEmailAllapot.KuldeniKell))
                    dt = DateTime.MinValue;
                // entity.Felhasznalo is read only for this log line, but a null value still throws
                // here, before the update runs, and ends in _exceptionHandling.
                _log.Debug("Értesítés email állapot;  értesítés Id: {0}, felhasználó Id: {1}, allapot:{2}", entity.FelhasznaloErtesitesId, entity.Felhasznalo.Id, allapot.ToString());
                string query = string.Format(" update felhasznalo_ertesites t1 "
                        + " set t1.email_allapot = {0}, t1.email_datum_ido = '{1}' where (t1.id = {2})", (byte)allapot, dt, entity.FelhasznaloErtesitesId);

                _dataProvider.ExecuteCommand(query, true);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesEmailAllapot", "Hiba az értesítés email állapotának frissítésekor", null);
            }
        }
        /// <summary>
        /// Same as ErtesitesEmailAllapot, but for sms_allapot and sms_datum_ido using the
        /// DBErtesitesSMSAllapot codes; NincsKuldve and KuldeniKell again store DateTime.MinValue.
        /// </summary>
        public void ErtesitesSMSAllapot(DBErtesites entity, DBErtesitesSMSAllapot allapot)
        {
            try
            {
                DateTime dt = DateTimeServer.Instance.DTNow;
                if (allapot == DBErtesitesSMSAllapot.NincsKuldve || allapot == DBErtesitesSMSAllapot.KuldeniKell)
                    dt = DateTime.MinValue;
                _log.Debug("Értesítés sms allapot;  értesítés Id: {0} felhasználó Id: {1}, allapot:{2}", entity.FelhasznaloErtesitesId, entity.Felhasznalo.Id, allapot.ToString());
                string query = string.Format(" update felhasznalo_ertesites t1 "
                    + " set t1.sms_allapot = {0}, t1.sms_datum_ido = '{1}' where (t1.id = {2})", (byte)allapot, dt, entity.FelhasznaloErtesitesId);
                _dataProvider.ExecuteCommand(query, true);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "ErtesitesSMSAllapot", "Hiba az értesítés sms állapotának frissítésekor", null);
            }
        }

    }
}
